/*
 * Three PropertyKey kinds whose Evaluate ignores the aggregator passed in and calls the base
 * WriteEnd with a fixed object of their own. FooLayout passes Evaluator.ReadingMode and false as
 * the last argument; TwoEndpoint and MongoUtils pass true with AMapEntry.AtomJson and
 * DtoObject.NoCheckpoints. MongoUtils also sets the first base flag, which the other two leave
 * false.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class FooLayout: PropertyKey
	{
        internal FooLayout(int UnixEpoch, TParsedTokenKind SystemState, TFunctionAndCache InnerValidator)
			: base(UnixEpoch, SystemState, InnerValidator, 0, false, false)
		{
		}

        internal override object Evaluate(TParsedTokenList MoveLayerDown, TFormulaCellContext Unacknowledged, TRangeAggregator FinallyToken, TEvalState NavigatePage, TEvaluationId ReverseOrder)
		{
            return WriteEnd(MoveLayerDown, Unacknowledged, Evaluator.ReadingMode, NavigatePage, ReverseOrder, false);
		}
	}

	
	internal class TwoEndpoint: PropertyKey
	{
        internal TwoEndpoint(int Original, TParsedTokenKind CountryRegion, TFunctionAndCache LengthInMeters)
			: base(Original, CountryRegion, LengthInMeters, 0, false, false)
		{
		}

        internal override object Evaluate(TParsedTokenList Dependencies, TFormulaCellContext Counter5, TRangeAggregator IncludeLinks, TEvalState IsDefinition, TEvaluationId PreField)
		{
            return WriteEnd(Dependencies, Counter5, AMapEntry.AtomJson, IsDefinition, PreField, true);
		}
	}

	
	internal class MongoUtils: PropertyKey
	{
        internal MongoUtils(int KILOMETERS, TParsedTokenKind UndoStack, TFunctionAndCache Projector)
			: base(KILOMETERS, UndoStack, Projector, 0, true, false)
		{
		}

        internal override object Evaluate(TParsedTokenList BeginRegex, TFormulaCellContext AString, TRangeAggregator IsConnecting, TEvalState MetaData, TEvaluationId DateFormat)
		{
            return WriteEnd(BeginRegex, AString, DtoObject.NoCheckpoints, MetaData, DateFormat, true);
		}
	}
}
