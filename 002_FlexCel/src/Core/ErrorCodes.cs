/*
 * Constant node that keeps a formula error value in the base's Writers slot. IDString casts that
 * slot back to the error value, and NtlmEmailTest returns a new node holding the same error.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class ErrorCodes : RawConnection
    {

        internal ErrorCodes(TFlxFormulaErrorValue ParentControls) : base(ParentControls) { }


        internal override FieldGetter TypeMap { get { return FieldGetter.TheUrlResolver; } }
        internal TFlxFormulaErrorValue IDString() { return (TFlxFormulaErrorValue)Writers; }
        internal override HomeAddress NtlmEmailTest() { return new ErrorCodes((TFlxFormulaErrorValue)Writers); }

    }
}
