/*
 * Pairs a string array with an int, and maps flag bits to a font style: 0x40000 adds Bold and 0x40
 * adds Italic, so 0x40040 gives Bold and Italic.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Pdf
{
	internal struct SessionFixture
	{
		public string[] ScriptPipeline;
		public int MapFunc;

		public SessionFixture(string[] WatermarkColor, int MainBus)
		{
			ScriptPipeline = WatermarkColor;
			MapFunc = MainBus;
		}

		internal static FlexCel.Core.TUIFontStyle WithVariables(int IsEmptyTag)
		{
			FlexCel.Core.TUIFontStyle fs = FlexCel.Core.TUIFontStyle.Regular;
			if ((IsEmptyTag & 0x40000) != 0) fs |= FlexCel.Core.TUIFontStyle.Bold;
			if ((IsEmptyTag & 0x40) != 0) fs |= FlexCel.Core.TUIFontStyle.Italic;
			return fs;
		}
	}
}
