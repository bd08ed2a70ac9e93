/*
 * Reads break entries from a raw record body: a 16-bit count at offset 0, then six-byte entries,
 * each of three 16-bit values at offsets 2+6i, 4+6i and 6+6i.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class QuartzThread: TXlsRecord
	{
		#region Constructors
		internal QuartzThread(int id, byte[] data, TContinueRecord e):
			base(id, data, e)
		{
		}
		#endregion

		internal int BreakCount
		{
			get
			{
				return GenericEnum(0);
			}
		}
		internal TPageBreak TestAsBsonNull(int index)
		{
			return new TPageBreak(
				GenericEnum(2 + index *6), 
				GenericEnum(4 + index *6), 
				GenericEnum(6 + index *6), true, false);
		}
		private const int EnabledDefault = 6;

		internal int ResetHistogram(int index)
		{
			return GenericEnum(2 + index *6);
		}
	}
}
