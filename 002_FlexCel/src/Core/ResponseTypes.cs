/*
 * Returns true for any formula error value except ErrNA, and false both for ErrNA and for every
 * value that isn't an error value.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class ResponseTypes: DockObject
    {
        internal ResponseTypes(TParsedTokenKind conditionType, TFunctionAndCache eventReaderEof):
            base(conditionType, eventReaderEof)
        { }

        protected override object FindPackage(object teaLeafs)
        {
            if (teaLeafs is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)teaLeafs != TFlxFormulaErrorValue.ErrNA)
                return true;
            
            return false;
        }
    }
}
