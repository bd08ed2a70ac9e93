/*
 * Solves the annuity equation for the number of periods, given rate, payment, present value,
 * future value and a timing flag. Evaluate reads the arguments through ReadLoanArgs, returns any
 * error, and rejects rates of -1 or below. It then hands the rate plus the third to sixth values
 * read to CloneContext; the second value read is not used.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class FormHelper : TFinancialFunction
    {
        internal FormHelper(int MethodName, TParsedTokenKind AllTypes, TFunctionAndCache LastCallToGo)
            : base(MethodName, AllTypes, LastCallToGo)
        {
        }


        internal override object Evaluate(TParsedTokenList WatermarkText, TFormulaCellContext Logout, TRangeAggregator CanDragDrop, TEvalState AskForLocation, TEvaluationId ReturnValue)
        {
            double BeginRegexType;
            double CleanShutdown;
            double ShowSpinner;
            double AssemblyList;
            double KeepIdentity;
            int BaseAuthority;

            object ReplacementKey = ReadLoanArgs(WatermarkText, Logout, AskForLocation, ReturnValue, false, out BeginRegexType, out CleanShutdown,
                out ShowSpinner, out AssemblyList, out KeepIdentity, out BaseAuthority);

            if (ReplacementKey != null) return ReplacementKey;

            // At these rates Log(1 + rate) in CloneContext would be the log of zero or of a
            // negative number.
            if (BeginRegexType <= -1) return TFlxFormulaErrorValue.ErrNum;

            return CloneContext(BeginRegexType, ShowSpinner, AssemblyList, KeepIdentity, BaseAuthority);
        }


        internal static object CloneContext(double BeginRegexType, double CleanShutdown, double ShowSpinner, double AssemblyList, int FinalValue)
        {
            // With a zero rate the periods are -(pv + fv) / payment, so pv 100, fv 0 and payment
            // -25 give 4. A zero payment then has no answer.
            if (BeginRegexType == 0)
            {
                if (CleanShutdown == 0) return TFlxFormulaErrorValue.ErrDiv0;
                return (-ShowSpinner - AssemblyList) / CleanShutdown;
            }

            // A nonzero FinalValue adds a factor of (1 + rate) to payment / rate.
            double C = (FinalValue != 0 ? CleanShutdown * (BeginRegexType + 1) / BeginRegexType : CleanShutdown / BeginRegexType);
            double Num = (-AssemblyList + C);
            double Denom = (ShowSpinner + C);
            // Both logarithms need positive arguments. Two negative values are flipped, which
            // keeps their ratio, while mixed signs or a zero have no solution. Example: rate 0.1,
            // payment -57.619, pv 100, fv 0 gives C -576.19, Num -576.19 and Denom -476.19; after
            // flipping, ln(1.21) / ln(1.1) = 2.
            if (Num < 0 && Denom < 0)
            {
                Num = -Num;
                Denom = -Denom;
            }
            else if (Denom <= 0 || Num <= 0) return TFlxFormulaErrorValue.ErrNum;


            return (Math.Log(Num) - Math.Log(Denom)) / Math.Log(1 + BeginRegexType);
        }
    }
}
