/*
 * Formula token with one argument that adds no work of its own. Evaluate and ReadResolution both
 * hand the same context, state and id to the next token in the list and return its result. The
 * private constructor leaves VisualLocation as the only instance.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class AtomSpecs : ThingDto
    {

        private AtomSpecs() : base(1) { }


        internal override TParsedTokenKind TypeMap { get { return TParsedTokenKind.BufferStream; } }
        internal override object Evaluate(TParsedTokenList Shortened, TFormulaCellContext FindNextText, TRangeAggregator CreateInstance, TEvalState RequestOptions, TEvaluationId UndoPrimitives) { return Shortened.EvaluateNextWith(FindNextText, CreateInstance, RequestOptions, UndoPrimitives); }
        internal override object ReadResolution(TParsedTokenList IsInt32, TFormulaCellContext IsSelected, TEvalState WrappedMap, TEvaluationId VerifiedEmail) { return IsInt32.TestMonthShift(IsSelected, WrappedMap, VerifiedEmail); }

        internal static readonly AtomSpecs VisualLocation = new AtomSpecs();
    }
}
