/*
 * Computes z = (mean − successes) / trials · √n over the values of the value argument, and returns
 * 1 − SetLifetime(z). The optional trailing argument supplies trials. When it is absent, the
 * values are read a second time after rewinding the token list, and their sample spread is used
 * instead.
 */
using System;
using FlexCel.Core;
using FlxFormulaErrorValue = FlexCel.Core.TFlxFormulaErrorValue;

namespace FlexCel.Core
{
    internal sealed class JReMatcher : StringExpr
    {
        internal JReMatcher(int Id, TParsedTokenKind env, TFunctionAndCache options)
            : base(Id, env, options)
        {
        }

        internal override object Evaluate(TParsedTokenList mapper, TFormulaCellContext sheet, TRangeAggregator expr,
            TEvalState parent, TEvaluationId stack)
        {
            object result;

            // −1 marks trials as not supplied; a supplied value must be positive, so it can never
            // collide with the marker.
            double trials = -1;
            if (FArgCount > 2)
            {
                result = mapper.EvaluateNext(sheet, parent, stack);
                if (result is TFlxFormulaErrorValue) return result;
                if (!TParsedToken.Whitespace(result, out trials, sheet.Dates1904)) return FlxFormulaErrorValue.ErrValue;
                if (trials <= 0) return FlxFormulaErrorValue.ErrNum;
            }

            double successes;
            result = mapper.EvaluateNext(sheet, parent, stack);
            if (result is TFlxFormulaErrorValue) return result;
            if (!TParsedToken.Whitespace(result, out successes, sheet.Dates1904)) return FlxFormulaErrorValue.ErrValue;
            
            // The position is saved before the value argument so the spread pass can re-read the
            // same values.
            int oldRef = mapper.AssignTest();

            // With TaskStrings.DisposeMe the result must be a CodedIndex whose Value and Count
            // give the mean; anything else is #VALUE! and an empty set is #N/A.
            object meanResult = mapper.EvaluateNextWith(sheet, TaskStrings.DisposeMe, parent, stack);
            if (meanResult is TFlxFormulaErrorValue) return meanResult;
            CodedIndex cum = meanResult as CodedIndex;
            if (cum == null) return FlxFormulaErrorValue.ErrValue;
            if (cum.InsideGrip) return cum.Custom;
            if (cum.Count == 0) return FlxFormulaErrorValue.ErrNA;
            double mean = cum.Value / cum.Count;

            if (trials < 0)
            {
                mapper.FillProperties(oldRef);
                object varResult = mapper.EvaluateNextWith(sheet, new BoolParser(mean, false), parent, stack);
                if (varResult is TFlxFormulaErrorValue) return varResult;
                CodedIndex varCum = varResult as CodedIndex;
                if (varCum == null) return FlxFormulaErrorValue.ErrValue;
                if (varCum.InsideGrip) return varCum.Custom;
                if (varCum.Count <= 1) return FlxFormulaErrorValue.ErrDiv0;
                // The variance is the second-pass total divided by Count − 1, so a single value
                // gives #DIV/0!.
                double var = varCum.Value / (varCum.Count - 1);
                if (var <= 0) return FlxFormulaErrorValue.ErrDiv0;
                trials = Math.Sqrt(var);
                if (trials <= 0) return FlxFormulaErrorValue.ErrDiv0;
            }

            double sampleSize = cum.Count;

            // Example: a mean of 4 from three values, successes 3 and trials 2 give z = 0.5·√3 ≈
            // 0.866, and the result is 1 − SetLifetime(0.866).
            return 1 - SetLifetime((mean - successes)/ trials * Math.Sqrt(sampleSize));
        }
    }
}
