/*
 * Applies FloorFunction.FromHex to a single number, returning #NUM! for zero or negative input;
 * the boolean argument is ignored.
 */
namespace FlexCel.Core
{
	internal sealed class QnAMakerDialog: BaseObject
    {
        internal QnAMakerDialog(TParsedTokenKind WrappedTarget, TFunctionAndCache SmtpServer): base(WrappedTarget, SmtpServer)
        {
		}

        protected override object InvokeCommand(double ProxyFormat, bool ServerVersion)
        {
            if (ProxyFormat <= 0) return TFlxFormulaErrorValue.ErrNum;
            
            return FloorFunction.FromHex(ProxyFormat);
        }
    }
}
