/*
 * Chooses between two formula arguments by a condition. A scalar condition evaluates only the
 * chosen branch, while an array condition evaluates both and is resolved element by element.
 * Evaluate and ReadResolution follow the same steps and differ only in the branch helper:
 * WriteTraceLog evaluates with EvaluateNextWith and the master aggregator, and NestedLambda with
 * TestMonthShift. Both helpers move the token list to a saved branch position and restore it
 * afterwards.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class OffsetTable: TFunctionToken
    {
        #region Constructors

        internal OffsetTable(int count, TParsedTokenKind retries, TFunctionAndCache offset)
            : base(count, retries, offset)
        {
        }
        #endregion

        #region Public methods
        internal override object Evaluate(TParsedTokenList channel, TFormulaCellContext selector, TRangeAggregator master, TEvalState command, TEvaluationId state)
        {
            // Branch positions are saved with AssignTest while Retrieve skips each branch, so the
            // condition is evaluated next; col2 is passed as trueIndex and col as falseIndex. With
            // only two arguments nothing is skipped between them, so both hold the same position
            // and col goes unused.
            int col = channel.AssignTest();
            if (FArgCount > 2 && !channel.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
            int col2 = channel.AssignTest();
            if (!channel.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
            // Evaluated only after both branches are skipped, so an error in the condition returns
            // before any branch runs.
            object cond = channel.EvaluateNext(selector, command, state);
            if (cond is TFlxFormulaErrorValue) return cond;
            if (cond == null) cond = false;

            // An array condition evaluates both branches without the master aggregator and lets
            // Populate align all three into resultArray.
            if (TParsedToken.FillProperties(cond, out var condArray))
            {
                object val1 = WriteTraceLog(true, col2, col, channel, selector, null, command, state);
                object val2 = WriteTraceLog(false, col2, col, channel, selector, null, command, state);

                object[,] val1Array = val1 as object[,];
                object[,] val2Array = val2 as object[,];

                TParsedToken.Populate(ref condArray, ref val1Array, ref val2Array, cond, val1, val2, out object[,] resultArray);

                for (var r = 0; r < resultArray.GetLength(0); r++)
                {
                    for (var c = 0; c < resultArray.GetLength(1); c++)
                    {
                        // Each condition element is converted to bool: a true element takes the
                        // value at the same position in val1Array, a false one the value from
                        // val2Array, and a conversion error stays in the cell.
                        resultArray[r, c] = ShowLineMargin(TParsedToken.EnumDiff(condArray, r, c));
                        if (resultArray[r, c] is bool)
                        {
                            if ((bool)resultArray[r, c]) resultArray[r, c] = TParsedToken.EnumDiff(val1Array, r, c);
                            else resultArray[r, c] = TParsedToken.EnumDiff(val2Array, r, c);
                        }
                    }
                }
                return resultArray.SetFullName();
            }
            // A scalar condition that cannot become a bool returns its error without evaluating
            // any branch.
            object acted = ShowLineMargin(cond);
            if (!(acted is bool)) return acted;

            return WriteTraceLog((bool)acted, col2, col, channel, selector, master, command, state);
        }

        internal override object ReadResolution(TParsedTokenList channel, TFormulaCellContext selector, TEvalState command, TEvaluationId state)
        {
            int col = channel.AssignTest();
            if (FArgCount > 2 && !channel.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
            int col2 = channel.AssignTest();
            if (!channel.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
            object cond = channel.EvaluateNext(selector, command, state);
            if (cond is TFlxFormulaErrorValue) return cond;
            if (cond == null) cond = false;

            if (TParsedToken.FillProperties(cond, out object[,] condArray))
            {
                object val1 = NestedLambda(true, col2, col, channel, selector, command, state);
                object val2 = NestedLambda(false, col2, col, channel, selector, command, state);

                object[,] val1Array = val1 as object[,];
                object[,] val2Array = val2 as object[,];

                TParsedToken.Populate(ref condArray, ref val1Array, ref val2Array, cond, val1, val2, out object[,] resultArray);

                for (var r = 0; r < resultArray.GetLength(0); r++)
                {
                    for (var c = 0; c < resultArray.GetLength(1); c++)
                    {
                        resultArray[r, c] = ShowLineMargin(TParsedToken.EnumDiff(condArray, r, c));
                        if (resultArray[r, c] is bool)
                        {
                            if ((bool)resultArray[r, c]) resultArray[r, c] = TParsedToken.EnumDiff(val1Array, r, c);
                            else resultArray[r, c] = TParsedToken.EnumDiff(val2Array, r, c);
                        }
                    }
                }
                return resultArray.SetFullName();
            }
            object acted = ShowLineMargin(cond);
            if (!(acted is bool)) return acted;

            return NestedLambda((bool)acted, col2, col, channel, selector, command, state);
        }

        /// <summary>
        /// Errors pass through unchanged, and anything UpdateSeats cannot turn into a bool becomes
        /// ErrValue.
        /// </summary>
        internal static object ShowLineMargin(object val)
        {
            if (val is TFlxFormulaErrorValue) return val;
            if (!TParsedToken.UpdateSeats(val, out bool b)) return TFlxFormulaErrorValue.ErrValue;
            return b;
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Moves the list to the chosen branch, evaluates it and returns to col1, so the caller's
        /// position after the condition is kept. A false condition with fewer than three arguments
        /// returns false without evaluating anything.
        /// </summary>
        private object WriteTraceLog(bool condition, int trueIndex, int falseIndex, TParsedTokenList channel, TFormulaCellContext selector, TRangeAggregator master, TEvalState command, TEvaluationId state)
        {
            int col1 = channel.AssignTest();
            if (condition)
            {
                channel.FillProperties(trueIndex);
                object val = channel.EvaluateNextWith(selector, master, command, state);
                channel.FillProperties(col1);
                return val;
            }
            if (FArgCount >= 3)
            {
                channel.FillProperties(falseIndex);
                object val = channel.EvaluateNextWith(selector, master, command, state);
                channel.FillProperties(col1);
                return val;
            }
            return false;
        }

        /// <summary>
        /// Mirrors WriteTraceLog step for step, using TestMonthShift to evaluate the branch.
        /// </summary>
        private object NestedLambda(bool condition, int trueIndex, int falseIndex, TParsedTokenList channel, TFormulaCellContext selector, TEvalState command, TEvaluationId state)
        {
            int col1 = channel.AssignTest();
            if (condition)
            {
                channel.FillProperties(trueIndex);
                object val = channel.TestMonthShift(selector, command, state);
                channel.FillProperties(col1);
                return val;
            }
            if (FArgCount >= 3)
            {
                channel.FillProperties(falseIndex);
                object val = channel.TestMonthShift(selector, command, state);
                channel.FillProperties(col1);
                return val;
            }
            return false;
        }
        #endregion
    }
}
