/*
 * Pairs a text writer with a string; AutoCreate reads the writer's encoding and TestSerialize2
 * disposes and releases the writer.
 */
using System;
using System.Text;
using System.IO;

namespace FlexCel.Render
{
    internal class CustomDateTime
    {
        public string Super;
        public TextWriter Covariant;
        public UrlHelper Labelloc;

        public CustomDateTime()
        {
            Labelloc = null;
        }

        public CustomDateTime(TextWriter FilterStart, String IsWin32)
        {
            Labelloc = null;
            Super = IsWin32;
            Covariant = FilterStart;
        }

        /// <summary>
        /// Throws NullReferenceException when Covariant is null, as after the parameterless
        /// constructor or after TestSerialize2.
        /// </summary>
        public Encoding AutoCreate
        {
            get { return Covariant.Encoding; }
        }

        internal void TestSerialize2()
        {
            // Clearing the field after disposing makes a repeat call do nothing.
            if (Covariant != null) Covariant.Dispose();
            Covariant = null;
        }
    }
}
