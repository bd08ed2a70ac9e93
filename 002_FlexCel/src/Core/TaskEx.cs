/*
 * Base for functions of a string and an integer. Evaluate puts the defaults, an empty string and
 * 1, in a two-slot array. It passes that array by reference to DeployElevated, together with the
 * argument count and two read directions. GenAccess unpacks the two slots and calls the subclass's
 * ContentType.
 */
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using System;

namespace FlexCel.Core
{
    internal abstract class TaskEx : TFunctionToken
    {
        internal abstract object ContentType(String SyncingFolder, int Offset);

        protected TaskEx(int Iteration, TParsedTokenKind Primitive, TFunctionAndCache ScrolledWindow) : base(Iteration, Primitive, ScrolledWindow) { }


        internal override object Evaluate(TParsedTokenList NonceContext, TFormulaCellContext SelectionStart, TRangeAggregator JobTitle, TEvalState YieldToken, TEvaluationId IDontWork)
        {
            Object[] NetworkWrites = new Object[] { String.Empty, 1 };
            return DeployElevated(NonceContext, SelectionStart, YieldToken, IDontWork, StartsLine, ref NetworkWrites, new ReadDirection[] { ReadDirection.DesiredSize, ReadDirection.TotalRecived }, false);
        }


        protected override Object GenAccess(TFormulaCellContext StorageSize, Object[] NetworkWrites)
        {
            // Slot 0 must hold a String or null and slot 1 a boxed Int32; otherwise the casts
            // throw.
            return ContentType((String)NetworkWrites[0], (Int32)NetworkWrites[1]);
        }
    }
}
