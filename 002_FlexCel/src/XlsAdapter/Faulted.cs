/*
 * Extends MsgMessage with a BinContainer array; the four integers go to the base constructor and
 * the array reference is stored as passed.
 */
using FlexCel.Core;
namespace FlexCel.XlsAdapter

{
    internal class Faulted: MsgMessage


    {
        public BinContainer[] Permanent;
        public Faulted(int CreatedDate, int Charset, int SegmentCount, int NullableDate, BinContainer[] Visible)
            : base (CreatedDate, Charset, SegmentCount, NullableDate)
        {
            Permanent = Visible;
		}
	}
}
