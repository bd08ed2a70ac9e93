/*
 * Holds the size factor and the vertical offset divisor for subscript and superscript text, chosen
 * from the font style. ClassNameTest measures CurrentChain.Readers on a canvas and divides the
 * height by Overlay.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	#region ChainPredicate
	internal struct ChainPredicate
	{
		internal double CurrentHi;
		internal double Overlay;

		internal ChainPredicate(TFlxFontStyles fontStyles)
		{
			// Subscript is checked first, so it wins when both flags are set.
			if ((fontStyles & TFlxFontStyles.Subscript) != 0)
			{
				CurrentHi = 2.0 / 3.0;
				Overlay = 8.0;
			}
			else if ((fontStyles & TFlxFontStyles.Superscript) != 0)
			{
				CurrentHi = 2.0 / 3.0;
				Overlay = -1.5;
			}
			else
			{
				CurrentHi = 1;
				Overlay = 0;
			}
		}

		internal double ClassNameTest(MainClass canvas, TUIFont font) 
		{
			// Zero means normal text, which also avoids a division by zero.
			if (Overlay != 0)
			{
				TUISize size = canvas.IsNullable(CurrentChain.Readers, font, null);
				// With a measured height of 12, subscript gives 12 / 8 = 1.5 and superscript gives
				// 12 / -1.5 = -8, so the two shift in opposite directions.
				return size.Height / Overlay;
			}
			return 0;
		}
	}
	#endregion
}
