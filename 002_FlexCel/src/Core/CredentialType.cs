/*
 * Returns true when the given value is a formula error value of any kind, and false for every
 * other value, null included.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class CredentialType: DockObject
    {
        internal CredentialType(TParsedTokenKind conditionType, TFunctionAndCache eventReaderEof):
            base(conditionType, eventReaderEof)
        { }

        protected override object FindPackage(object advertFurManId)
        {
            return advertFurManId is TFlxFormulaErrorValue;
        }
    }
}
