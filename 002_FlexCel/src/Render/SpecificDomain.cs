/*
 * Pairs a TextWriter with a string; both constructors leave the IsString reference null.
 */
using System.Text;
using System.IO;

namespace FlexCel.Render
{
    internal class SpecificDomain
    {
        public string BindingType;
        public TextWriter Active;
        public IsString Rotate90CW;

        public SpecificDomain()
        {
            Rotate90CW = null;
        }

        public SpecificDomain(TextWriter RequestQueue, string DirectDelegate)
        {
            Rotate90CW = null;
            BindingType = DirectDelegate;
            Active = RequestQueue;
        }

        /// <summary>
        /// Reads the writer's encoding, so Active must be set first.
        /// </summary>
        public Encoding SnapshotAge => Active.Encoding;

        /// <summary>
        /// Clearing the field after disposing makes a second call do nothing.
        /// </summary>
        internal void Replace7()
        {
            if (Active != null) Active.Dispose();
            Active = null;
        }
    }
}
