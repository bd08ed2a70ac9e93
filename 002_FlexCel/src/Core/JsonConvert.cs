/*
 * Builds a rows-by-cols array of random numbers between a minimum and a maximum, optionally
 * limited to whole numbers. Arguments are read from the last one to the first: whole-number flag,
 * max, min, cols, rows. Each keeps its default (false, 1, 0, 1, 1) when it is absent or evaluates
 * to SecurityBuffer. The flag, min and max may each be an array; EnumDiff then supplies the value
 * for each output cell, and that value is checked per cell instead of once. A new Random is
 * created for every evaluation.
 */
using System;

namespace FlexCel.Core
{
    internal class JsonConvert : TFunctionToken
    {
        internal JsonConvert(int NavigateBack, TParsedTokenKind CheckSum, TFunctionAndCache AggregateId) : base(NavigateBack, CheckSum, AggregateId) { }

        internal override object Evaluate(TParsedTokenList TargetUri, TFormulaCellContext Deletetrigger, TRangeAggregator Visibility, 
            TEvalState CreateDirs, TEvaluationId MTA2STA)
        {
            bool IsIntegral = false;
            object[,] ArrCols = null;

            if (FArgCount > 4) //fourth param
            {
                object Param4 = TargetUri.EvaluateNext(Deletetrigger, CreateDirs, MTA2STA);
                if (Param4 is TFlxFormulaErrorValue) return Param4;
                if (!(Param4 is SecurityBuffer))
                {
                    // An array argument is kept in ArrCols for per-cell use. Any other value must
                    // convert to a boolean through UpdateSeats, or the whole result is #VALUE!.
                    if (!TParsedToken.IsBaseProperty(Param4, out ArrCols)) //it may be a null value too.
                    {
                        if (!TParsedToken.UpdateSeats(Param4, out IsIntegral)) return TFlxFormulaErrorValue.ErrValue; //Param4 is optional, it defaults to false.
                    }
                }
            }

            double MaxValue = 1;
            object[,] ArrMaxLocal = null;
            if (FArgCount > 3) //Third param
            {
                object Param3 = TargetUri.EvaluateNext(Deletetrigger, CreateDirs, MTA2STA);
                if (Param3 is TFlxFormulaErrorValue) return Param3;
                if (!(Param3 is SecurityBuffer))
                {
                    // Non-array bounds are converted to numbers by Whitespace using the context's
                    // Dates1904 setting. Anything it rejects makes the whole result #VALUE!.
                    if (!TParsedToken.IsBaseProperty(Param3, out ArrMaxLocal) && !TParsedToken.Whitespace(Param3, out MaxValue, Deletetrigger.Dates1904))
                        return TFlxFormulaErrorValue.ErrValue; //Param3 is optional, it defaults to 1
                }
            }
            double MinValue = 0;
            object[,] ArrMinLocal = null;
            if (FArgCount > 2) //Second Param
            {
                object Param2 = TargetUri.EvaluateNext(Deletetrigger, CreateDirs, MTA2STA);
                if (Param2 is TFlxFormulaErrorValue) return Param2;
                if (!(Param2 is SecurityBuffer))
                {
                    if (!TParsedToken.IsBaseProperty(Param2, out ArrMinLocal) && !TParsedToken.Whitespace(Param2, out MinValue, Deletetrigger.Dates1904))
                        return TFlxFormulaErrorValue.ErrValue; //Param2 is optional, it defaults to 0
                }
            }

            // These scalar checks run before rows and columns are read, so a min greater than max
            // fails even when the size arguments are valid. Array bounds are checked per cell.
            if (ArrMinLocal == null && ArrMaxLocal == null && MinValue > MaxValue) return TFlxFormulaErrorValue.ErrValue;
            // With a scalar whole-number flag, fractional scalar bounds are rejected at once, so
            // min 1.5 gives #VALUE! for the whole call.
            if (IsIntegral)
            {
                if (Math.Round(MinValue) != MinValue) return TFlxFormulaErrorValue.ErrValue;
                if (Math.Round(MaxValue) != MaxValue) return TFlxFormulaErrorValue.ErrValue;
            }

            int cols = 1;
            if (FArgCount > 1)
            {
                object Param1 = TargetUri.EvaluateNext(Deletetrigger, CreateDirs, MTA2STA);
                if (Param1 is TFlxFormulaErrorValue) return Param1;
                if (!(Param1 is SecurityBuffer))
                {
                    TFlxFormulaErrorValue err;
                    // SpecTestSub converts the column count to an int and supplies its own error
                    // when that fails. A count of zero or less gives #VALUE!.
                    if (!TParsedToken.SpecTestSub(Param1, out cols, out err)) return err;
                    if (cols < 1) return TFlxFormulaErrorValue.ErrValue;
                }
            }
            int rows = 1;
            if (FArgCount > 0)
            {
                object Param0 = TargetUri.EvaluateNext(Deletetrigger, CreateDirs, MTA2STA);
                if (Param0 is TFlxFormulaErrorValue) return Param0;
                if (!(Param0 is SecurityBuffer))
                {
                    TFlxFormulaErrorValue err;
                    if (!TParsedToken.SpecTestSub(Param0, out rows, out err)) return err;
                    if (rows < 1) return TFlxFormulaErrorValue.ErrValue;
                }
            }

            // Each cell first reads its flag, min and max from any array arguments. A failed
            // conversion marks only that cell #N/A, and later cells still get numbers. Values read
            // here overwrite IsIntegral, MinValue and MaxValue; arguments that are not arrays keep
            // their scalar value for every cell.
            Random r = new Random();
            object[,] Data = new object[rows, cols];
            for (int row = 0; row < rows; row++)
            {
                for (int c = 0; c < cols; c++)
                {
                    if (ArrCols != null && !TParsedToken.UpdateSeats(TParsedToken.EnumDiff(ArrCols, row, c), out IsIntegral)) { Data[row, c] = TFlxFormulaErrorValue.ErrNA; continue; }
                    if (ArrMinLocal != null && !TParsedToken.Whitespace(TParsedToken.EnumDiff(ArrMinLocal, row, c), out MinValue, Deletetrigger.Dates1904)) { Data[row, c] = TFlxFormulaErrorValue.ErrNA; continue; }
                    if (ArrMaxLocal != null && !TParsedToken.Whitespace(TParsedToken.EnumDiff(ArrMaxLocal, row, c), out MaxValue, Deletetrigger.Dates1904)) { Data[row, c] = TFlxFormulaErrorValue.ErrNA; continue; }

                    // A min above the max, or fractional bounds under the whole-number flag, mark
                    // only this cell #VALUE!.
                    if (MinValue > MaxValue) { Data[row, c] = TFlxFormulaErrorValue.ErrValue; continue; }
                    if (IsIntegral)
                    {
                        if (Math.Round(MinValue) != MinValue || Math.Round(MaxValue) != MaxValue) { Data[row, c] = TFlxFormulaErrorValue.ErrValue; continue; }
                    }
                    double val;
                    // For whole numbers the span is widened by 1 and then floored, so both ends
                    // can be hit. For example min 1 and max 6 gives 1 to 6.
                    if (IsIntegral) val = Math.Floor(MinValue + r.NextDouble() * (MaxValue - MinValue + 1));
                    else val = MinValue + r.NextDouble() * (MaxValue - MinValue);
                    // Non-integral values fall in [min, max) because NextDouble stays below 1. The
                    // two checks below hold every stored result inside the bounds.
                    Data[row, c] = val;
                    if (val < MinValue) Data[row, c] = MinValue;
                    if (val > MaxValue) Data[row, c] = MaxValue;
                }
            }
            return Data;
        }
    }
}
