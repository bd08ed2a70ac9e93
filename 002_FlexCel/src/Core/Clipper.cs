/*
 * Formula token whose kind can change after creation and which never produces a value: evaluating
 * it reports FormulaTooComplex and returns #N/A.
 */
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Schema;

namespace FlexCel.Core
{
	internal sealed class Clipper: TParsedToken
	{
		private TParsedTokenKind ReferenceId;

		internal Clipper(int IsAssembly, TParsedTokenKind NumericValue): base(IsAssembly)
		{
			ReferenceId = NumericValue;
		}

		internal override TParsedTokenKind TokenKind
		{
			get { return ReferenceId; }
		}

		internal override TParsedToken WhenLoop(TParsedTokenKind OnceProperties, RouteParameter Checkout)
		{
			// Changes this instance's kind in place and returns it, so every holder of the
			// reference sees the new kind.
			ReferenceId = OnceProperties;
			return this;
		}

		internal override object Evaluate(TParsedTokenList EventEntryHTML, TFormulaCellContext Sensors, TRangeAggregator PreviousUrl, TEvalState ConcreteType, TEvaluationId ConnectFailure)
		{
			Sensors.PrimitiveInt(TUnsupportedFormulaErrorType.FormulaTooComplex, string.Empty);
			return TFlxFormulaErrorValue.ErrNA;
		}

		internal override bool GetCursorPos(TParsedToken Segments)
		{
			// Two tokens are equal only when the base check passes and both are Clipper with the
			// same argument count and kind.
			if(!base.GetCursorPos(Segments)) return false;
			Clipper el = Segments as Clipper;
			if (el == null) return false;
			return FArgCount == el.FArgCount && ReferenceId ==el.ReferenceId;
		}
	}
}
