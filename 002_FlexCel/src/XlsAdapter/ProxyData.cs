/*
 * A single break: a position, and a start and end on the other axis. It sorts by position and
 * turns into a six-byte entry for the binary writer.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ProxyData: PartialClass, IComparable
	{
		#region Constructors
		internal ProxyData(int cmd, int axis, int col, bool convert, bool blendColor)
			: base(blendColor)
		{
			ValueOf = cmd;
			PtReserved = axis;
			// Only when convert is set is the column passed through TIndexChecks.Repeat1.
			if (convert)
			{
				Webhook = TIndexChecks.Repeat1(col);
			}
			else
			{
				Webhook = col;
			}
		}

		internal ProxyData EnumTest()
		{
			 // The copy passes false so the stored end value is not converted a second time.
			 return new ProxyData(ValueOf, PtReserved, Webhook, false, BlendColor);
		}
		#endregion

		#region Methods

		internal override byte[] PromoteTypes()
		{
			byte[] ret = new byte[6];

			TIndexChecks.ToLinkedList(ValueOf);
			TIndexChecks.BuildPartial(PtReserved);
			// End values above 0xff are written as 0xff.
			int tempCol = TIndexChecks.TryFocus(Webhook <= 0xff ? Webhook : 0xff);

			ret.SetUInt16(0, ValueOf);
			ret.SetUInt16(2, PtReserved);
			ret.SetUInt16(4, tempCol);

			return ret;
		}
		#endregion

		#region Internal
		protected override int Split2()
		{
			return ValueOf;
		}

		protected override void GetExtensions(int value)
		{
			ValueOf = value;
		}

		internal override int Position
		{
			get
			{
				return ValueOf;
			}
		}
		internal override int RangeStart
		{
			get
			{
				return PtReserved;
			}
		}
		internal override int RangeEnd
		{
			get
			{
				return Webhook;
			}
		}
		#endregion

		#region Variables
		internal int ValueOf;
		internal int PtReserved;
		internal int Webhook;
		#endregion

		#region IComparable Members

        public int CompareTo(object obj)
        {
            ProxyData apid = (ProxyData)obj;
            // Only ValueOf is compared, so breaks at the same position compare equal whatever
            // their ranges; a non-ProxyData argument throws on the cast.
            if (apid == null) return -1;

            if (ValueOf < apid.ValueOf)
                return -1;
            else if (ValueOf > apid.ValueOf)
                return +1;

            return 0;
        }

        #endregion
    }
}
