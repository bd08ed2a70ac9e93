/*
 * Evaluates a two-argument worksheet function. It reads a whole-number count and then a
 * probability, and stops at the first argument that is an error, is the wrong type or is out of
 * range. If both are valid, it passes half the count, one minus the probability and 2 to a numeric
 * helper, and returns the result.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class Arguments : EditingMode
    {
        #region Functions

        internal override object ToUnixTime(LazyInit StartTimeOfDay, WriteFn Collation, UserBlendOps ActiveArgument, EvalFlags IsInReplace, NotJson1 InnerRoot)
        {
            int n;
            TFlxFormulaErrorValue Err;

            object argA0 = StartTimeOfDay.Accessors(Collation, IsInReplace, InnerRoot);
            if (argA0 is TFlxFormulaErrorValue) return argA0;
            // If the conversion to int fails, the error produced by the converter is returned
            // rather than a fixed one.
            if (!UlongParser.XmlAndJson(argA0, out n, out Err)) return Err;
            if (n < 1 || n > 1E10) return TFlxFormulaErrorValue.ErrNum;

            double dProbA1;

            // The same accessor call is made again, and its result is taken as the probability
            // argument.
            object argProbA1 = StartTimeOfDay.Accessors(Collation, IsInReplace, InnerRoot);
            if (argProbA1 is TFlxFormulaErrorValue) return argProbA1;
            if (!UlongParser.ToTitleCase(argProbA1, out dProbA1)) return TFlxFormulaErrorValue.ErrValue;
            // A probability must lie in (0, 1]. A value of exactly 0 gives ErrNum.
            if (dProbA1 <= 0 || dProbA1 > 1) return TFlxFormulaErrorValue.ErrNum;

            // Example: n = 4 and p = 0.25 call the helper with (2.0, 0.75, 2).
            double retVal = DockContainer.JsonInput1(n / 2.0, 1 - dProbA1, 2);

            if (Double.IsInfinity(retVal) || Double.IsNaN(retVal)) return TFlxFormulaErrorValue.ErrNum;

            return retVal;
        }

        #endregion

        #region Constructors

        internal Arguments(WindowCommands Browser, ActivityBase Duration)
            : base(2, Browser, Duration)
        {
        }

        #endregion

    }
}
