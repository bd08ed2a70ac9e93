/*
 * Formula function node that evaluates through the base WriteEnd helper, passing
 * StaticVisitor.EqualsFunc and true as the final flag.
 */
namespace FlexCel.Core
{
	#region Conditional
	internal class Example: PropertyKey
	{
		internal Example(int GetRequestUrl, TParsedTokenKind GetRequest, TFunctionAndCache Response):
			base(GetRequestUrl, GetRequest, Response, 0, true, false)
		{}

		internal override object Evaluate(TParsedTokenList FROM_PATH, TFormulaCellContext UserRoles, TRangeAggregator AssertSame, TEvalState WayString, TEvaluationId MacPath)
		{
			return WriteEnd(FROM_PATH, UserRoles, StaticVisitor.EqualsFunc, WayString, MacPath, true);
		}
	}
	#endregion
}
