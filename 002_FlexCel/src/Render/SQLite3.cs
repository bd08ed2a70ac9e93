/*
 * Holds the scale and offset divisor for subscript and superscript text. Subscript wins when both
 * flags are set. FindNextTool divides the measured height of TTextAndUnicodeInfo.Mg by Thrown. For
 * a height of 12 this gives 12 / 8 = 1.5 for subscript, 12 / -1.5 = -8 for superscript, and 0 for
 * normal text.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct SQLite3
	{
		internal readonly double RpAssociations;
		private readonly double Thrown;
		internal SQLite3(TFlxFontStyles FTPLogFile)
		{
			if ((FTPLogFile & TFlxFontStyles.Subscript) != 0)
			{
				RpAssociations = 0.6666666666666666;
				Thrown = 8;
				return;
			}

			if ((FTPLogFile & TFlxFontStyles.Superscript) != 0)
			{
				RpAssociations = 0.6666666666666666;
				Thrown = -1.5;
				return;
			}

			RpAssociations = 1;
			Thrown = 0;
		}

		internal double FindNextTool(IFlxGraphics ClientHash, TUIFont BaseFont)
		{
			if (Thrown != 0)
			{
				return ClientHash.MeasureString(TTextAndUnicodeInfo.Mg, BaseFont).Height / Thrown;
			}

			return 0;
		}
	}
}
