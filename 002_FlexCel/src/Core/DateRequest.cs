/*
 * A MethodPattern that also carries an error value. Two instances match only when the base match
 * holds, the other object is a DateRequest, and both error values are equal.
 */
namespace FlexCel.Core
{
    internal class DateRequest : MethodPattern
    {
        internal TFlxFormulaErrorValue FnDo11;

        internal DateRequest(OperationType Centimeters, TFlxFormulaErrorValue Headers, int IsFire)
            : base(Centimeters, IsFire)
        {
            FnDo11 = Headers;
        }

        internal override bool TestSetByName(Matcher OldReference)
        {
            if (!base.TestSetByName(OldReference)) return false;

            DateRequest oh = OldReference as DateRequest;
            if (oh == null) return false;

            if (oh.FnDo11 != FnDo11) return false;
    
            return true;
        }

    }
}
