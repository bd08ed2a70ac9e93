/*
 * Evaluates two arguments and returns the first error value it meets; otherwise it reports, as a
 * bool, whether the text forms of the two values are identical, with booleans written as the
 * formula's true/false tokens.
 */
namespace FlexCel.Core
{
	internal sealed class ArrayShape: TFunctionToken
	{
		 internal ArrayShape(TParsedTokenKind OutputType, TFunctionAndCache LocalInfo) : base(2, OutputType, LocalInfo) { }

		internal override object Evaluate(TParsedTokenList BookingPlace, TFormulaCellContext DatabaseReset, TRangeAggregator IsPaused, TEvalState PostRequest, TEvaluationId TabCount)
		{
			object Response20_2 = BookingPlace.EvaluateNext(DatabaseReset, PostRequest, TabCount);
			// An error in the first argument is returned before the second argument is evaluated.
			if (Response20_2 is TFlxFormulaErrorValue) return Response20_2;
			object ElementCount0 = BookingPlace.EvaluateNext(DatabaseReset, PostRequest, TabCount);
			if (ElementCount0 is TFlxFormulaErrorValue) return ElementCount0;

			string DocContextPs1 = ReactiveList.ValueToText(Response20_2);
			// A boolean uses the formula's own true/false token text instead of ValueToText's
			// output, so a true argument matches text equal to that token.
			if (Response20_2 is bool)
			{
				if ((bool)Response20_2)
					DocContextPs1 = TFormulaMessages.TokenString(TFormulaToken.fmTrue);
				else
					DocContextPs1 = TFormulaMessages.TokenString(TFormulaToken.fmFalse);
			}

			string SerializationSelfReferenceState = ReactiveList.ValueToText(ElementCount0);
			if (ElementCount0 is bool)
			{
				if ((bool)ElementCount0)
					SerializationSelfReferenceState = TFormulaMessages.TokenString(TFormulaToken.fmTrue);
				else
					SerializationSelfReferenceState = TFormulaMessages.TokenString(TFormulaToken.fmFalse);
			}


			// String == compares ordinally and is case-sensitive, so "abc" against "ABC" gives
			// false.
			return DocContextPs1 == SerializationSelfReferenceState;
		}
	}
}
