/*
 * Exposes four flags, bits 0x1, 0x2, 0x10 and 0x20 of the word at 0. Each property reads the word
 * again, so nothing is cached.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class NotFoundRoute : TChartDataRecord
	{
		internal NotFoundRoute(int maxStack, byte[] expressionArray, TContinueRecord table)
			: base(maxStack, expressionArray, table)
		{
		}

		internal bool FBtnMoveText 
		{
			get
			{
				return (GenericEnum(0) & 0x1) != 0;
			}
		}
		internal bool UseXLTools 
		{
			get
			{
				return (GenericEnum(0) & 0x2) != 0;
			}
		}
		internal bool FilteredKeysListCount 
		{
			get
			{
				return (GenericEnum(0) & 0x10) != 0;
			}
		}
		internal bool Dy 
		{
			get
			{
				return (GenericEnum(0) & 0x20) != 0;
			}
		}
		

	}
}
