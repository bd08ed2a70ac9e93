/*
 * Filters a range by a boolean vector. EvaluateNext yields, in order, the value returned when
 * nothing is selected (read when Location exceeds 2), the condition range, and the values range.
 * The condition's orientation decides whether rows or columns of the values are kept. The kept
 * lines are copied into a new array in their original order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlexCel.Core
{
    internal sealed class ProjectedList : TFunctionToken
    {
        internal ProjectedList(int Buttons, TParsedTokenKind Expanded, TFunctionAndCache IsWindows)
            : base(Buttons, Expanded, IsWindows)
        {
        }

        internal override object Evaluate(TParsedTokenList XrdElements, TFormulaCellContext Combine, TRangeAggregator DefaultVisible, TEvalState AllRules, TEvaluationId TabStrip)
        {
            #region Calc params
            // An empty selection defaults to ErrCalc, and a ServiceAdded argument also falls back
            // to it. Any other value, even an error, is returned as is when nothing matches.
            object CalcErrorValues = TFlxFormulaErrorValue.ErrCalc;
            if (this.Location > 2)
            {
                CalcErrorValues = XrdElements.EvaluateNext(Combine, AllRules, TabStrip);
                if (CalcErrorValues is ServiceAdded) CalcErrorValues = TFlxFormulaErrorValue.ErrCalc;
            }
            #endregion

            #region Find Condition Range
            object[,] ConditionRange;
            int MaxRow1;
            int MaxCol1;
            TCellRef ConditionRegion;
            TCellRef FullConditionRegion;
            TFlxFormulaErrorValue ConditionError = TParsedToken.GetStackValue(XrdElements, Combine, AllRules, TabStrip, out ConditionRegion, out FullConditionRegion, out ConditionRange, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (ConditionError != (TFlxFormulaErrorValue)255)
            {
                return ConditionError;
            }

            object Condition;
            if (!TParsedToken.IsInReplace2(ConditionRegion, FullConditionRegion, ConditionRange, out MaxRow1, out MaxCol1, out Condition))
            {
                return Condition;
            }
            #endregion

            #region Find Values Range
            object[,] ValuesDelim;
            int MaxRow;
            int MaxCol;
            TCellRef ValuesDelimRegion;
            TCellRef FullValuesDelimRegion;

            TFlxFormulaErrorValue ValuesError = TParsedToken.GetStackValue(XrdElements, Combine, AllRules, TabStrip, out ValuesDelimRegion, out FullValuesDelimRegion, out ValuesDelim, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (ValuesError != (TFlxFormulaErrorValue)255)
            {
                return ValuesError;
            }

            object ValuesSizeResult;
            if (!TParsedToken.IsInReplace2(ValuesDelimRegion, FullValuesDelimRegion, ValuesDelim, out MaxRow, out MaxCol, out ValuesSizeResult))
            {
                return ValuesSizeResult;
            }
            #endregion

            // A single-row condition selects columns and needs the same column count as the
            // values. A 1x1 condition over single-row values instead selects rows, so it picks row
            // 0. A multi-row condition selects rows and needs the same row count.
            if (MaxRow1 != 1 && MaxCol1 != 1) return TFlxFormulaErrorValue.ErrValue; //the condition must always be a vector.
            bool ConditionVertical;
            if (MaxRow1 == 1)
            {
                if (MaxRow == 1 && MaxCol1 == 1)
                {
                    ConditionVertical = true;
                }
                else
                {
                    if (MaxCol1 != MaxCol) return TFlxFormulaErrorValue.ErrValue;
                    ConditionVertical = false;
                }
            }
            else
            {
                if (MaxCol == 1 && MaxRow1 == 1)
                {
                    ConditionVertical = false;
                }
                else
                {
                    if (MaxRow1 != MaxRow) return TFlxFormulaErrorValue.ErrValue;
                    ConditionVertical = true;
                }
            }

            List<int> SelectedPos = new List<int>(Math.Max(MaxRow1, MaxCol1));
            for (int i = 0; i < MaxRow1; i++)
            {
                for (int j = 0; j < MaxCol1; j++)
                {
                    // Every condition cell is read, even after a match. An error cell returns that
                    // error, and a value that UpdateSeats cannot convert to bool gives ErrValue.
                    object ItemResult = AddToLog(AllRules, TabStrip, ConditionRange, ConditionRegion, FullConditionRegion, i, j);
                    if (ItemResult is TFlxFormulaErrorValue) return ItemResult;
                    bool ImageUrl;
                    if (!TParsedToken.UpdateSeats(ItemResult, out ImageUrl))
                    {
                        return TFlxFormulaErrorValue.ErrValue;
                    }
                    // The stored index is the row for a vertical condition and the column
                    // otherwise.
                    if (ImageUrl) SelectedPos.Add(ConditionVertical ? i : j);
                }
            }

            if (SelectedPos.Count == 0)
            {
                return CalcErrorValues;
            }

            // For example, condition {TRUE, FALSE, TRUE} across values of 4 rows and 3 columns
            // selects columns 0 and 2, giving a 4x2 result.
            object[,] acs = ConditionVertical ? new object[SelectedPos.Count, MaxCol] : new object[MaxRow, SelectedPos.Count];
            for (int s = 0; s < SelectedPos.Count; s++)
            {
                if (ConditionVertical)
                {
                    for (int j = 0; j < MaxCol; j++)
                    {
                        object ErrorColumn = AddToLog(AllRules, TabStrip, ValuesDelim, ValuesDelimRegion, FullValuesDelimRegion, SelectedPos[s], j);
                        acs[s, j] = ErrorColumn;
                    }
                }
                else //Horizontal
                {
                    for (int i = 0; i < MaxRow; i++)
                    {
                        object CantReadColumn = AddToLog(AllRules, TabStrip, ValuesDelim, ValuesDelimRegion, FullValuesDelimRegion, i, SelectedPos[s]);
                        acs[i, s] = CantReadColumn;
                    }
                }
            }

            return acs;
        }
    }
}
