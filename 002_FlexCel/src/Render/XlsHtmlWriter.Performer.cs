/*
 * Holds a TextWriter with a string, and lets the writer be closed before the object is dropped.
 */
using System.Text;
using System.IO;
using FlexCel.Core;

#pragma warning disable 1591 //  Missing XML comment for publicly visible type or member
namespace FlexCel.Render
{
    #region Performer
    internal class Performer
    {
        public string NextStatement;

        public TextWriter StringUpper; //This is null while we are in an statement that should not be saved.

        public Performer()
        {
        }

        public Performer(TextWriter AutoScroll, string SubProp)
        {
            NextStatement = SubProp;
            StringUpper = AutoScroll;
        }

        /// <summary>
        /// Reads the writer's encoding, so it throws NullReferenceException after SeekRandomly or
        /// after the empty constructor.
        /// </summary>
        public Encoding FileFound
        {
            get
            {
                return StringUpper.Encoding;
            }
        }

        /// <summary>
        /// Disposes the writer and clears the field, so a second call does nothing and later users
        /// must check for null.
        /// </summary>
        internal void SeekRandomly()
        {
            if (StringUpper != null) StringUpper.Dispose();
            StringUpper = null;
        }
    }
    #endregion
}
