/*
 * Holds a constant two-dimensional array as a parse token whose kind is set per instance.
 * Evaluation hands a copy of the array to the current aggregator, whose Test1747Case2 decides how
 * the entries count.
 */
using FlexCel.Core;


namespace FlexCel.Core
{
	/// <summary>
	/// A constant array token.
	/// </summary>
	internal class RareFields: TParsedToken
	{
		private readonly TParsedTokenKind Steps;
		private readonly object[,] StateCollapsed;

		internal RareFields(TParsedTokenKind NextStatement, object[,] ReadWriteProp): base(0)
		{
			Steps = NextStatement;
			StateCollapsed = ReadWriteProp;
		}

		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return Steps;
			}
		}

		/// <summary>
		/// When the kind already matches, this token is returned; otherwise a new token shares the
		/// same array under the new kind.
		/// </summary>
		internal override TParsedToken ForController(TParsedTokenKind ToolBar, TTokenCache BlobStorage)
		{
			if (Steps == ToolBar) return this;
			return new RareFields(ToolBar, StateCollapsed);
		}

		internal override object Evaluate(TParsedTokenList SomeProperty, TFormulaCellContext SpaSwedish, TRangeAggregator FieldMap, TEvalState Previous, TEvaluationId BirthDate)
		{
			// A null or zero-element array gives #VALUE! and is never passed to the aggregator.
			if (StateCollapsed == null || StateCollapsed.Length == 0) return TFlxFormulaErrorValue.ErrValue;
			// Array.Clone is shallow, but the aggregator gets its own array object, so writes into
			// its slots do not reach the stored one.
			return FieldMap.Test1747Case2((object[,])StateCollapsed.Clone());
		}

		internal object[,] DialogType
		{
			get
			{
				return StateCollapsed;
			}
		}

		internal override bool GetCursorPos(TParsedToken VariableType)
		{
			if (!base.GetCursorPos(VariableType)) return false;

			RareFields Other = VariableType as RareFields;
			if (Other == null) return false;

			if (Other.StateCollapsed.GetLength(0) != StateCollapsed.GetLength(0) || Other.StateCollapsed.GetLength(1) != StateCollapsed.GetLength(1)) return false;

			for (int r = StateCollapsed.GetLength(0) - 1; r >= 0; r--)
			{
				for (int c = StateCollapsed.GetLength(1) - 1; c >= 0; c--)
				{
					if (StateCollapsed[r, c] != Other.StateCollapsed[r, c]) return false;
				}
			}

			return true;
		}

		/// <summary>
		/// The array token is returned as itself rather than copied.
		/// </summary>
		internal override TParsedToken TestNoLock()
		{
			return this;
		}
	}
}
