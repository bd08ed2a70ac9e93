/*
 * Numeric constant token that keeps its value boxed as a double, so Evaluate hands back the same
 * boxed object on every call.
 */
using FlexCel.Core;


namespace FlexCel.Core
{
	internal sealed class SecretStore: TParsedToken
	{
		private readonly object Cell;

		internal SecretStore(int CloseId)
		{
			Cell = (double)CloseId;
		}

		internal SecretStore(object BalanceSettings)
		{
			// The argument must already be a boxed double; unboxing a boxed int with this cast
			// throws InvalidCastException.
			Cell = (double)BalanceSettings;
		}

		internal override object Evaluate(TParsedTokenList Favorites, TFormulaCellContext Files, TRangeAggregator Supplied, TEvalState ShowNodeId, TEvaluationId WellKnownNnns)
		{
			return Cell;
		}

		internal override bool GetCursorPos(TParsedToken TargetSection)
		{
			if (!base.GetCursorPos(TargetSection)) return false;

			SecretStore IsLambdaExpr = TargetSection as SecretStore;
			if (IsLambdaExpr == null) return false;

			// Both values are unboxed first, because == on two object references would compare
			// identity, not value.
			return (double)IsLambdaExpr.Cell == (double)Cell ;
		}

		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.LayoutText;
			}
		}

		internal double VisitAttribute()
		{
			return (double)Cell;
		}

		internal override TParsedToken TestNoLock()
		{
			return new SecretStore(Cell); //we need to create a new instance for doubles.
		}
	}
}
