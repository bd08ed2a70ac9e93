/*
 * Computes the level payment per period that settles a loan, given rate, period count, present
 * value, future value and a timing flag. Evaluate reads arguments with ReadLoanArgs, returns any
 * error, and rejects a zero period count with ErrDiv0. It then passes all but the second value
 * read to PrintTokenList, which ArrayForeach also calls directly.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class Tracks : TFinancialFunction
    {
        internal Tracks(int IsolationLevel, TParsedTokenKind AddNewLayer, TFunctionAndCache NextRowKey)
            : base(IsolationLevel, AddNewLayer, NextRowKey)
        {
        }


        internal override object Evaluate(TParsedTokenList CurrentFrame, TFormulaCellContext Callstack, TRangeAggregator IsTypeBuilder, TEvalState CachedChunks, TEvaluationId Applies)
        {
            double DefaultCharSet;
            double MessageDeadline;
            double ConnectTime;
            double HeadQueryTime;
            double CopyTraces;
            int GivenDefaultValue;

            object ReplacementKey = ReadLoanArgs(CurrentFrame, Callstack, CachedChunks, Applies, false, out DefaultCharSet, out MessageDeadline,
                out ConnectTime, out HeadQueryTime, out CopyTraces, out GivenDefaultValue);

            if (ReplacementKey != null) return ReplacementKey;

            if (ConnectTime == 0) return TFlxFormulaErrorValue.ErrDiv0;

            return PrintTokenList(DefaultCharSet, ConnectTime, HeadQueryTime, CopyTraces, GivenDefaultValue);
        }


        internal static object PrintTokenList(double HasInterfaces, double AvatarUrl, double FindNews, double WriteLog, int VersionMinor)
        {
            // With no interest the payment splits pv + fv evenly, so pv 100 and fv 0 over 4
            // periods give -25.
            if (HasInterfaces == 0) return -(WriteLog + FindNews) / AvatarUrl;

            double Multiplier = 1;
            // A nonzero flag divides the payment by (1 + rate) once more.
            if (VersionMinor != 0)
                Multiplier += HasInterfaces;

            double Pow = Math.Pow(1 + HasInterfaces, AvatarUrl);

            // Example: rate 0.1, 2 periods, pv 100, fv 0 and flag 0 give Pow 1.21 and -121 / 0.21
            // * 0.1 = -57.62.
            return -(WriteLog + (Pow * FindNews)) / Multiplier / (Pow - 1) * HasInterfaces;
        }
    }
}
