/*
 * Counts combinations with repetition by calling ProcessDefault with n+k-1 and n-1, so n=3, k=2
 * gives 6. Zero items with a positive k give #NUM!.
 */
namespace FlexCel.Core
{
    internal sealed class WarningRegions: BsonObject
    {
        internal WarningRegions(TParsedTokenKind SystemFlags, TFunctionAndCache StreetName): base(SystemFlags, StreetName)
        {
        }

        protected override object RedirectToCall(long SelectionLayer, long NextChar)
        {
            return (SelectionLayer == 0 && NextChar > 0) ? TFlxFormulaErrorValue.ErrNum : FieldsWrapper.ProcessDefault(SelectionLayer + NextChar - 1, SelectionLayer - 1);
        }
    }
}
