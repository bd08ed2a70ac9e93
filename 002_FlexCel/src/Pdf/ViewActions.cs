/*
 * Pairs a string array with an int. DualIdentifier turns PDF font flag bits into a TUIFontStyle.
 */
#region Using directives

using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using FlexCel.Core;

#endregion

namespace FlexCel.Pdf
{
	internal struct ViewActions
	{
		public string[] NullableRole;
		public int RegisterSingle;
		public ViewActions(string[] IsActive, int NullableEnum)
		{
			NullableRole = IsActive;
			RegisterSingle = NullableEnum;
		}

		internal static TUIFontStyle DualIdentifier(int ContentMd5)
		{
            TUIFontStyle Style = TUIFontStyle.Regular;
			// Only the Bold and Italic bits are read. For example, Bold|Italic gives both styles,
			// and other bits leave the result Regular.
			if ((ContentMd5 & (int)TPdfFontFlags.Bold) != 0) Style |= TUIFontStyle.Bold;
			if ((ContentMd5 & (int)TPdfFontFlags.Italic) != 0) Style |= TUIFontStyle.Italic;

			return Style;
		}
	}
}
