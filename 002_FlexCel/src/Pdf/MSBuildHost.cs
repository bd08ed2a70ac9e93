/*
 * Holds a string array with an int, and maps flag bits to a font style.
 */
using FlexCel.Core;

namespace FlexCel.Pdf;

internal struct MSBuildHost
{
	public string[] StatsPeriodCmd;

	public int Typename;

	public MSBuildHost(string[] AsRegex, int InstanceCache)
	{
		StatsPeriodCmd = AsRegex;
		Typename = InstanceCache;
	}

	/// <summary>
	/// Bit 0x40000 adds Bold and bit 0x40 adds Italic; e.g. 0x40040 gives Bold | Italic and 0 gives
	/// Regular.
	/// </summary>
	internal static TUIFontStyle MvxWrap(int VarianceToken)
	{
		TUIFontStyle tUIFontStyle = TUIFontStyle.Regular;
		if ((VarianceToken & 0x40000) != 0)
		{
			tUIFontStyle |= TUIFontStyle.Bold;
		}
		if ((VarianceToken & 0x40) != 0)
		{
			tUIFontStyle |= TUIFontStyle.Italic;
		}
		return tUIFontStyle;
	}
}
