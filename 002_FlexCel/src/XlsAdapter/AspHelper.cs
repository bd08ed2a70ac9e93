/*
 * Holds two strings read from a byte record; every other override returns null, zero or a fixed
 * number, or does nothing.
 */
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal class AspHelper : ItemsSample
	{
		internal AspHelper(int RangeValidator, byte[] StartOver)
		{
			long num;
			HomeModule.TestTake(true, StartOver, 16, true, FlexCel.Core.ByteArrayOps.GetUInt16(StartOver, 12), out this.Unresolved, out num);
			// The second string starts where the first ended, at offset 16 plus the bytes the
			// first read used. Its length field is the UInt16 at offset 14, not 12.
			HomeModule.TestTake(true, StartOver, 16 + (int)num, true, FlexCel.Core.ByteArrayOps.GetUInt16(StartOver, 14), out this.ActionMessage, out num);
		}

		protected override ItemsSample SetPluralizer(CreateBug RefireCount)
		{
			return null;
		}

		internal override void GetProfile(MessageOpcode ShowRequestId, AMapEntry DateTime2, int FileSuffix)
		{
		}

		internal override int InitToolbar()
		{
			return 0;
		}

		internal override int GetTsiToken()
		{
			return 0;
		}

		internal override int InterfaceName
		{
			get
			{
				return 2196;
			}
		}

		public string ActionMessage;

		public string Unresolved;
	}
}
