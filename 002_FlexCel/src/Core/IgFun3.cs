/*
 * Two PropertyKey kinds that differ only in the flag passed to the base and in the aggregator they
 * force into evaluation. Each keeps a running maximum in BuildCache, and in Evaluate ignores the
 * aggregator it is given and hands the base a fixed one taken from RefSym2 instead.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class RefreshToken : PropertyKey
    {
        internal RefreshToken(int HasEquals, TParsedTokenKind ProfileValues, TFunctionAndCache CurrentProcess)
            : base(HasEquals, ProfileValues, CurrentProcess, 0, false, false)
        {
        }

        /// <summary>
        /// Replaces the cached value when SomeField1 is set or the new value is larger; with a
        /// cache of 5, a value of 7 replaces it while 3 or 5 leave it.
        /// </summary>
        internal override void BuildCache(double IsProcessing, ref double FauxResultPath, bool SomeField1, TRangeAggregator RequestFormat)
        {
            if (SomeField1 || IsProcessing > FauxResultPath)
            {
                FauxResultPath = IsProcessing;
            }
        }

        internal override object Evaluate(TParsedTokenList OperationType, TFormulaCellContext CustomerId, TRangeAggregator Member1, TEvalState IsDecrement, TEvaluationId FileReader)
        {
            // The incoming aggregator is dropped; RefSym2.PendingCalls is cast and passed in its
            // place.
            return base.Evaluate(OperationType, CustomerId, (TRangeAggregator)RefSym2.PendingCalls, IsDecrement, FileReader);
        }
    }

    internal sealed class People : PropertyKey
    {
        internal People(int NonSerialized, TParsedTokenKind MarkMap, TFunctionAndCache IsCompiling)
            : base(NonSerialized, MarkMap, IsCompiling, 0, true, false)
        {
        }

        internal override void BuildCache(double ReadOutEvents, ref double IsMultiline, bool NewInfoPrompt, TRangeAggregator MainToolBar)
        {
            if (NewInfoPrompt || ReadOutEvents > IsMultiline)
            {
                IsMultiline = ReadOutEvents;
            }
        }

        internal override object Evaluate(TParsedTokenList MessageType, TFormulaCellContext ArrowVisible, TRangeAggregator AllEvents1, TEvalState Manifest, TEvaluationId AccelGroup)
        {
            // Same substitution as RefreshToken, with RefSym2.TfPos2 as the aggregator.
            return base.Evaluate(MessageType, ArrowVisible, (TRangeAggregator)RefSym2.TfPos2, Manifest, AccelGroup);
        }
    }
}
