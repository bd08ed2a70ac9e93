/*
 * Gives, for a font style, a size factor and a divisor that ParseAsset turns into a vertical
 * offset.
 */
using FlexCel.Core;


namespace FlexCel.Render
{
	internal struct MyWrapper
	{
		internal MyWrapper(TFlxFontStyles fontStyle)
		{
			if ((fontStyle & TFlxFontStyles.Subscript) != 0)
			{
				UsingString = 2d / 3d;
				Receiver = 8;
			}
			else if ((fontStyle & TFlxFontStyles.Superscript) != 0)
			{
				UsingString = 2d / 3d;
				Receiver = -1.5;
			}
			else
			{
				UsingString = 1;
				Receiver = 0;
			}
		}

		internal double ParseAsset(SC_ACTION_TYPE canvas, TUIFont font)
		{
			// Font height 12 gives 12/8 = 1.5 for subscript and 12/-1.5 = -8 for superscript;
			// plain text gives 0. Subscript is tested first, so it wins if both flags are set.
			if (Receiver != 0) 
				return canvas.GetEventRecord(Create.NullableOf, font, null).Height / Receiver;
			return 0;
		}
		internal double UsingString;
		internal double Receiver;
	}

}
