/*
 * Wraps a list of SubSubSource items that can only be appended, read by zero-based index and
 * counted; it offers no removal or replacement.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class TwitterConfig
    {
        private readonly List<SubSubSource> BufferLength;

        internal TwitterConfig()
        {
            BufferLength = new List<SubSubSource>();
        }

        public void FullUrl(SubSubSource Indices)
        {
            BufferLength.Add(Indices);
        }

        public SubSubSource this[int Localization]
        {
            get { return BufferLength[Localization]; }
        }

        public int CommandLine
        {
            get { return BufferLength.Count; }
        }
    }
}
