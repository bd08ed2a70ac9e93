/*
 * Token for a function it cannot evaluate: evaluation reports FormulaTooComplex through the cell
 * context and yields #N/A.
 */
namespace FlexCel.Core
{
	internal sealed class Binary : TParsedToken
	{
		private TParsedTokenKind Resolving;

		internal Binary(int SystemFlags, TParsedTokenKind Tracks):
			base(SystemFlags)
		{
			Resolving = Tracks;
		}

		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return Resolving;
			}
		}


		/// <summary>
		/// Changes the kind on this same instance and returns it, so every holder of the reference
		/// sees the new kind.
		/// </summary>
		internal override TParsedToken ForController(TParsedTokenKind ScopeOption, TTokenCache SecondOne)
		{
			Resolving = ScopeOption;
			return this;
		}


		internal override object Evaluate(TParsedTokenList Commands, TFormulaCellContext ResponseCodec, TRangeAggregator LineContent, TEvalState MainWindowBusy, TEvaluationId UrlReferrer)
		{
			ResponseCodec.ListIterations(TUnsupportedFormulaErrorType.FormulaTooComplex, string.Empty);
			return TFlxFormulaErrorValue.ErrNA;
		}


		internal override bool GetCursorPos(TParsedToken LastMessage)
		{
			if (!base.GetCursorPos(LastMessage)) return false;

			Binary b = LastMessage as Binary;
			if (b == null) return false;
			return b.FArgCount == this.FArgCount && b.Resolving == this.Resolving;

		}
	}

}
