/*
 * Exposes each item's text (NullOne) and its sheet visibility, kept in the two low bits of a byte:
 * 1 means hidden, 2 very hidden, and 0 or 3 visible.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ImportsClause : ImageTag<ViewController>
	{
		internal string CheckOut(int ResponseLength)
		{
			return this[ResponseLength].NullOne;
		}

		internal void InitMocks(int Boolean2, string StreamsToSend)
		{
			this[Boolean2].NullOne = StreamsToSend;
		}
		
		internal TXlsSheetVisible GetFieldIndex(int MaxColor)
		{
			switch (this[MaxColor].SnOmapToSrc & 3)
			{
				case 1:
					return TXlsSheetVisible.Hidden;
				case 2:
					return TXlsSheetVisible.VeryHidden;
				default:
					return TXlsSheetVisible.Visible;
			}
		}

		internal void NoRulesTest(int GivenName, TXlsSheetVisible IsoDateLocal)
		{
			byte b = this[GivenName].KeyType;
			// Clears the two visibility bits and keeps the other six; Visible leaves them cleared.
			b = (byte)(b & 252);
			switch (IsoDateLocal)
			{
				case TXlsSheetVisible.Hidden:
					b = (byte)(b | 1);
					break;
				case TXlsSheetVisible.VeryHidden:
					b = (byte)(b | 2);
					break;
			}
			this[GivenName].KeyType = b;
		}
	}
}
