/*
 * Reads and writes a child's string, and turns the low two bits of a child's flag byte into a
 * sheet visibility and back.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class KeyFrame: ChildPrivate<TypeIcon> //This is a contained object with children stored in memory.
	{
		internal string TryGetVal(int TypeArgument)
		{
			return this[TypeArgument].OutStream;
		}

		internal void MakeExpression(int ServerVersion, string UnderlyingList)
		{
			this[ServerVersion].OutStream = UnderlyingList;
		}

		internal TXlsSheetVisible Unregister(int IsLiteral)
		{
			// Bits 1 give Hidden, 2 gives VeryHidden, and 0 or 3 give Visible.
			switch (this[IsLiteral].MasterName & 0x3)
			{
				case 1: return TXlsSheetVisible.Hidden;
				case 2: return TXlsSheetVisible.VeryHidden;
				default: return TXlsSheetVisible.Visible;
			}
		}

		internal void IsLiteralMatch(int BlobString, TXlsSheetVisible Evaluating)
		{
			byte OptionFlags = this[BlobString].NumberOfHits;
			// The mask clears the two visibility bits and keeps the rest, so Visible leaves them
			// 0; for example 0x07 set to VeryHidden becomes 0x06.
			OptionFlags = (byte)(OptionFlags & 0xFC);
			switch (Evaluating)
			{
				case TXlsSheetVisible.Hidden: OptionFlags = (byte)(OptionFlags | 1); break;
				case TXlsSheetVisible.VeryHidden: OptionFlags = (byte)(OptionFlags | 2); break;
			}
			this[BlobString].NumberOfHits = OptionFlags;
		}
	}
}
