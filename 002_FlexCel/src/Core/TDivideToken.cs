namespace FlexCel.Core
{
	/// <summary>
	/// The division operator (/) of a formula.
	/// </summary>
	internal sealed class TDivideToken: TArithmeticToken
	{
		TDivideToken(): base(2) {}

		internal override TParsedTokenKind TokenKind => TParsedTokenKind.Divide;

		#region TArithmeticToken Members

		/// <summary>
		/// The operands come last first: Divisor is the second one. A zero divisor gives #DIV/0!.
		/// </summary>
		protected override object ReferenceLocal(double Divisor, double Dividend)
		{
			if (Divisor == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return Dividend / Divisor;
		}

		#endregion

		internal static readonly TDivideToken ContextEntries = new TDivideToken();
	}
}
