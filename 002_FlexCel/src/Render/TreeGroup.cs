/*
 * Holds the header and footer items: each IteratorStorey keeps a position, text, flag, image
 * format and id, and DocProto lists them.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class IteratorStorey
	{
		internal THeaderAndFooterPos Readonly;
		internal string InputVariables;
		internal string MaskErrors;
		internal bool EventCategory;
		internal THtmlImageFormat Function;

		internal IteratorStorey(THeaderAndFooterPos position, string text, bool flag, THtmlImageFormat imageFormat, string id)
        {
            Readonly = position;
            InputVariables = text;
            EventCategory = flag;
            Function = imageFormat;
			MaskErrors = id;
		}
	}

	internal class DocProto : List<IteratorStorey>
	{
		public DocProto(){}
	}
}
