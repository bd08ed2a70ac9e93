/*
 * A PropertyKey token built with the fixed base arguments 0, true and false. Evaluation is
 * delegated to WriteEnd with NodeOutput.DataFromFake, and the range aggregator is not used.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class PdbFunction : PropertyKey
	{
		internal PdbFunction(int OriginalPath, TParsedTokenKind HasDynamic, TFunctionAndCache Attendees):base(OriginalPath, HasDynamic, Attendees, 0, true, false)
		{
		}

		internal override object Evaluate(TParsedTokenList Marker, TFormulaCellContext InvalidUri, TRangeAggregator StartLocation, TEvalState HasRows, TEvaluationId TokenValidator)
		{
			return this.WriteEnd(Marker, InvalidUri, NodeOutput.DataFromFake, HasRows, TokenValidator, false);
		}
	}
}
