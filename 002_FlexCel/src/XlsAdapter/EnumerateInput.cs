/*
 * Reads a font index from the start of the record and builds a chart font from the workbook font
 * at that index, with a scale the caller supplies; cloning also passes the raw bytes through
 * XrdsPublisher.TrickyCast3 between the context's source and destination.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A ctFont object. It has the info of the font in a chart.
	/// </summary>
	internal class EnumerateInput:ButtonMixin
	{
        internal EnumerateInput(int class5, byte[] _continuingText, DebuggerObject OverviewHtml)
            : base(class5, _continuingText, OverviewHtml)
        {
			
		}

		internal int ShowLogo
		{
			get{return GetThisValue(0);}
		}

		internal TFlxChartFont WriteBlob(ExcelFile D8Tag, double uniqueIDGenerator)
		{
			int fi = ShowLogo;
			// Indexes below 0 or above FontCount fall back to font 0.
			if (fi<0 || fi> D8Tag.FontCount) fi = 0;
			return new TFlxChartFont{Font = D8Tag.GetFont(fi), Scale = uniqueIDGenerator};
		}

        internal override ItemsSample TestBinary(OptionalOrder mode, CreateBug context)
        {
            EnumerateInput clonedFrt = (EnumerateInput)base.TestBinary(mode, context);
            Model4 from = context.MessageElement;
            Model4 to = context.WriteConcern;
            XrdsPublisher.TrickyCast3(0, from, to, DirtyBaseText, clonedFrt.DirtyBaseText);
            return clonedFrt;
        }
	}
}
