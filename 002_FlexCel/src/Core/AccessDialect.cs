/*
 * Parsed formula token holding a fixed boolean. Evaluate returns the stored value whatever the
 * context. Two tokens match only when the base comparison passes, both are this type and their
 * booleans are equal. TestNoLock returns a new token with the same value.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Saves a boolean in a stack.
	/// </summary>
    internal sealed class AccessDialect : NLogger
	{
		#region Variables
		private bool ProperName;
		#endregion

		#region Constructors
        internal AccessDialect(bool TokenPosition)
		{
			ProperName = TokenPosition;
		}
		#endregion

		#region Abstract Overrides

		internal override TParsedTokenKind TokenKind => TParsedTokenKind.FixedValue;

        internal override object Evaluate(TParsedTokenList HasParams, TFormulaCellContext ShowToDoList, TRangeAggregator CheckedToken, TEvalState IdGenerator, TEvaluationId Dispatched)
		{
			return ProperName;
		}

        internal override bool GetCursorPos(TParsedToken SomeCoolValues)
		{
			// The base check runs first, and a false there wins before the type or value is looked
			// at.
			if (!base.GetCursorPos(SomeCoolValues)) return false;
            AccessDialect tmp = SomeCoolValues as AccessDialect;
			if (tmp == null) return false;
			return tmp.ProperName == ProperName;
		}

		#endregion

		#region Internals

		internal bool EnumFieldProps()//Avoid property
		{
			return ProperName;
		}
		internal override TParsedToken TestNoLock()
		{
			return new AccessDialect(ProperName);
		}
		#endregion
	}
}
