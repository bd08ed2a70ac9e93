using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The power operator (^) of a formula.
	/// </summary>
	internal sealed class TPowerToken: TArithmeticToken
	{
		TPowerToken(): base(2) {}

		internal override TParsedTokenKind TokenKind => TParsedTokenKind.Power;

		#region TArithmeticToken Members

		/// <summary>
		/// The operands come last first: Exponent is the second one. 0^0, a negative base with a fractional
		/// exponent and a result too big give #NUM!; 0 to a negative power gives #DIV/0!.
		/// </summary>
		protected override object ReferenceLocal(double Exponent, double Base)
		{
			if (Base == 0)
			{
				if (Exponent == 0) return TFlxFormulaErrorValue.ErrNum;
				if (Exponent < 0) return TFlxFormulaErrorValue.ErrDiv0;
			}

			double Result = Math.Pow(Base, Exponent);
			if (double.IsNaN(Result) || double.IsInfinity(Result)) return TFlxFormulaErrorValue.ErrNum;
			return Result;
		}

		#endregion

		internal static readonly TPowerToken PositionInFile = new TPowerToken();
	}
}
