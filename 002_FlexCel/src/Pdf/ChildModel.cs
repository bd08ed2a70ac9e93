/*
 * Matches when AuthRequest.Normalize recognises the first input item, then applies the EndElement
 * record at position 0.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Pdf
{
	internal class ChildModel : Asserts
	{
        public ReaderNode EndElement;
        public override bool IsWhitespace(IconBarMargin IsStruct, TypeCast NonSerialized, int WebMethod, int[] IsStatic, int ResponseType, Int32Enum IsInitOnly, ushort ReservationId)
        {
            // A negative index means the first item is not covered, so the method reports no match
            // and makes no change.
            if (AuthRequest.Normalize(IsStruct.StaleQueries(0)) < 0)
            {
                return false;
            }

            EndElement.ToEnumerables(IsStruct, 0);
            return true;
        }
	}
}
