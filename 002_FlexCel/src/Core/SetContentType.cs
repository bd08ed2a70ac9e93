namespace FlexCel.Core
{
	/// <summary>
	/// Integer constant of a parsed formula: a whole number from 0 to 65535, which files store in
	/// two bytes. The value is kept as a double, as the other number constants.
	/// </summary>
	internal sealed class SetContentType: TConstantToken
	{
		readonly double Value;

		internal SetContentType(int aValue)
		{
			this.Value = aValue;
		}

		internal override object Evaluate(TParsedTokenList Tokens, TFormulaCellContext Context, TRangeAggregator Calc, TEvalState Options, TEvaluationId Stack)
		{
			return Value;
		}

		internal override bool GetCursorPos(TParsedToken Other)
		{
			if (!base.GetCursorPos(Other)) return false;
			SetContentType OtherInt = Other as SetContentType;
			if (OtherInt == null) return false;

			return OtherInt.Value == this.Value;
		}

		internal override TParsedTokenKind TokenKind => TParsedTokenKind.IntConst;

		internal double FindOnPath()
		{
			return this.Value;
		}

		internal override TParsedToken TestNoLock()
		{
			return new SetContentType((int)this.Value);
		}
	}
}
