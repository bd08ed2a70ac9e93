/*
 * Multiplies the binomial coefficient of n and k by PostXml of k cast to int, and gives #NUM! when
 * n is below k.
 */
namespace FlexCel.Core
{
    internal sealed class WriterNode: BsonObject
    {
        internal WriterNode(TParsedTokenKind EmailHash, TFunctionAndCache Confirm): base(EmailHash, Confirm)
        {
        }

        protected override object RedirectToCall(long CanShutdown, long ImageId)
        {
            return (CanShutdown < ImageId) ? TFlxFormulaErrorValue.ErrNum : FieldsWrapper.ProcessDefault(CanShutdown, ImageId) * OpenQasmDriver.PostXml((int)ImageId);
        }
    }
}
