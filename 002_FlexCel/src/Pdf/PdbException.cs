/*
 * Dictionary from strings to encoders that also carries a string list. The list stays null until
 * WriteSByte replaces it with a new empty list.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	using FlexCel.Core;
    using FlexImage = System.Drawing.Image;
    using StringFormat = System.Drawing.StringFormat;

    internal sealed class PdbException : Dictionary<string, UlongParser>
	{
        internal List<string> PixAutoHide;

        public PdbException()
            : base()
        {
        }

        internal void WriteSByte()
        {
            PixAutoHide = new List<string>();
        }
	}
}
