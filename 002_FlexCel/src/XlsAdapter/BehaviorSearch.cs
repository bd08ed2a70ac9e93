/*
 * Reads a record from a byte buffer: two 16-bit counts at offsets 0 and 2, each stored as one less
 * than its value, and a string decoded from offset 6 with the given Encoding. GetIdAsync always
 * throws an internal error.
 */
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region BehaviorSearch
	internal class BehaviorSearch: CallsiteInfo
	{
		public int Bearer;
		public int ChildSections;
		public string Outlining;
		public BehaviorSearch(byte[] IsSized, Encoding SkipReason)
		{
			// Example: bytes 04 00 at offset 0 give Bearer 5.
			Bearer = FlexCel.Core.LittleEndian.GetUInt16(IsSized, 0) + 1;
			ChildSections = FlexCel.Core.LittleEndian.GetUInt16(IsSized, 2) + 1;
			Outlining = SeatDifference.MergeColor(true, IsSized, 6, IsSized.Length - 6, SkipReason);
		}

		internal override int Collation
		{
			get
			{
				return 28;
			}
		}

		internal override byte ProcessEndRead()
		{
			return 0;
		}


		internal override void GetIdAsync(PlainStylizer PreviousTool, ProdTypeB ExitToken, int GrandParent)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}
	}
	#endregion
}
