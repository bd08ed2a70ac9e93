/*
 * Function token whose evaluation is handed entirely to the inherited BindBlob, choosing the
 * GetSubstring.SchemaChngd mode and passing true as the last flag.
 */
namespace FlexCel.Core
{
	internal class DoubleConstant: PropertyKey
	{
		internal DoubleConstant(int ptgPos, TParsedTokenKind wwAnotherThing, TFunctionAndCache wwNewListName)
			: base(ptgPos, wwAnotherThing, wwNewListName, 0, true, false)
		{
		}

		internal override object Evaluate(TParsedTokenList wwChrome, TFormulaCellContext wwDirectionToken, TRangeAggregator wwCompensateId, TEvalState wwActiveDocument, TEvaluationId wwSendEmail)
		{
			return BindBlob(wwChrome, wwDirectionToken, GetSubstring.SchemaChngd, wwActiveDocument, wwSendEmail, true);
		}
	}
}
