/*
 * Holds a size factor and a divisor for subscript, superscript or normal text; subscript wins when
 * both flags are set.
 */
using FlexCel.Core;

namespace FlexCel.Render 
{
	internal struct StringCrypto 
	{
		internal double Removal;
		internal double BufferPtr;

		internal StringCrypto(TFlxFontStyles fst)
		{
			if ((fst & TFlxFontStyles.Subscript) != 0)
			{
                Removal = (2d / 3d);
                BufferPtr = 8;
			}
			else if ((fst & TFlxFontStyles.Superscript) != 0)
			{
                Removal = (2d / 3d);
                BufferPtr = -1.5;
			}
			else
			{
                Removal = (1);
                BufferPtr = 0;
			}
		}

		internal double ConvertInvoke(Action2 dest, TUIFont font)
		{
			// Text height divided by BufferPtr: a height of 12 gives 1.5 for subscript and -8 for
			// superscript.
			if (BufferPtr != 0) return dest.Support(StubConnection.StateLock, font, null).Height / BufferPtr;
			return 0;
		}
	}
}
