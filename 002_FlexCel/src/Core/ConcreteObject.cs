/*
 * Applies a two-number calculation, supplied by subclasses through WriteNull, to formula arguments
 * that may be single values or 2-D arrays. Evaluate reads one or two arguments, returns any error
 * value it finds, and converts plain values to doubles with TParsedToken.Whitespace using the
 * workbook's 1904 date setting. When either argument is an array, the other is wrapped as a 1x1
 * array. SetText then walks both arrays cell by cell, and one-row or one-column arrays are
 * stretched to the size of the larger one.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
	internal abstract class ConcreteObject: Input1
	{
        protected abstract object WriteNull(double Stateless, double NormalizedUri);
        protected ConcreteObject(int SegmentCount): base(SegmentCount)
        {
        }

        /// <summary>
        /// Combines two arrays cell by cell. When EvalComplete accepts both arrays, the results are
        /// written back into TimeToLive, and that same array is returned. Otherwise a new array is
        /// built and a single row or column is stretched. Any cell that cannot be read as a number
        /// turns the whole result into #VALUE.
        /// </summary>
        private object SetText(object[,] TimeToLive, object[,] DifferentProp, bool Intents)
        {
            //First check for complete arrays.
            if (TParsedToken.EvalComplete(TimeToLive, DifferentProp))
            {
                for (int i = 0; i < TimeToLive.GetLength(0); i++)
                    for (int j = 0; j < TimeToLive.GetLength(1); j++)
                    {
                        double cellV;
                        if (!TParsedToken.Whitespace(TimeToLive[i, j], out cellV, Intents)) return TFlxFormulaErrorValue.ErrValue;
                        double from;
                        if (!TParsedToken.Whitespace(DifferentProp[i, j], out from, Intents)) return TFlxFormulaErrorValue.ErrValue;
                        TimeToLive[i, j] = WriteNull(cellV, from);
                    }

                return TimeToLive;
            }

            //Check for singles
            if (TimeToLive.GetLength(0) != DifferentProp.GetLength(0) && TimeToLive.GetLength(0) != 1 && DifferentProp.GetLength(0) != 1) return TFlxFormulaErrorValue.ErrNA;
            if (TimeToLive.GetLength(1) != DifferentProp.GetLength(1) && TimeToLive.GetLength(1) != 1 && DifferentProp.GetLength(1) != 1) return TFlxFormulaErrorValue.ErrNA;

            // For example, a 3x1 array with a 1x4 array gives a 3x4 result.
            int iMax = Math.Max(TimeToLive.GetLength(0), DifferentProp.GetLength(0));
            int jMax = Math.Max(TimeToLive.GetLength(1), DifferentProp.GetLength(1));
            object[,] vret = new object[iMax, jMax];

            for (int i = 0; i < iMax; i++)
            {
                // A dimension of size 1 always reads index 0, which repeats that single row or
                // column across the result.
                int iCell = 0; if (TimeToLive.GetLength(0) > 1) iCell = i;
                int iFrom = 0; if (DifferentProp.GetLength(0) > 1) iFrom = i;

                for (int j = 0; j < jMax; j++)
                {
                    int jCell = 0; if (TimeToLive.GetLength(1) > 1) jCell = j;
                    int jFrom = 0; if (DifferentProp.GetLength(1) > 1) jFrom = j;

                    // The first error value met in either array is returned as the result of the
                    // whole call.
                    if (TimeToLive[iCell, jCell] is TFlxFormulaErrorValue) return TimeToLive[iCell, jCell];
                    if (DifferentProp[iFrom, jFrom] is TFlxFormulaErrorValue) return DifferentProp[iFrom, jFrom];

                    double cellV;
                    if (!TParsedToken.Whitespace(TimeToLive[iCell, jCell], out cellV, Intents)) return TFlxFormulaErrorValue.ErrValue;
                    double from;
                    if (!TParsedToken.Whitespace(DifferentProp[iFrom, jFrom], out from, Intents)) return TFlxFormulaErrorValue.ErrValue;

                    vret[i, j] = WriteNull(cellV, from);
                }
            }
            return vret;
        }

        internal override object Evaluate(TParsedTokenList IsComment, TFormulaCellContext MyselfConst, TRangeAggregator ShowRoot, TEvalState IsUnrealized, TEvaluationId Destination)
        {
            object cell = IsComment.EvaluateNext(MyselfConst, IsUnrealized, Destination);

            // With only one argument, the same value is used as both inputs to WriteNull.
            object baseLocation = FArgCount < 2 ? cell : IsComment.EvaluateNext(MyselfConst, IsUnrealized, Destination);
            // The second argument's error is checked first, so when both arguments are errors, the
            // second one is returned.
            if (baseLocation is TFlxFormulaErrorValue) return baseLocation;
            if (cell is TFlxFormulaErrorValue) return cell;
            object[,] aCell = cell as object[,];
            object[,] aBase = baseLocation as object[,];

            if (aCell != null)
            {
                // A scalar paired with an array is first converted to a double and then boxed as a
                // 1x1 array, so SetText stretches it over every cell.
                if (aBase == null)
                {
                    double cellV1;
                    if (!TParsedToken.Whitespace(baseLocation, out cellV1, MyselfConst.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

                    aBase = new object[1, 1];
                    aBase[0, 0] = cellV1;
                }
                return SetText(aCell, aBase, MyselfConst.Dates1904);
            }
            else if (aBase != null)
            {
                double cellV1;
                if (!TParsedToken.Whitespace(cell, out cellV1, MyselfConst.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

                aCell = new object[1, 1];
                aCell[0, 0] = cellV1;
                return SetText(aCell, aBase, MyselfConst.Dates1904);
            }

            {
                double cellV1;
                if (!TParsedToken.Whitespace(cell, out cellV1, MyselfConst.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

                double from;
                if (!TParsedToken.Whitespace(baseLocation, out from, MyselfConst.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

                return WriteNull(cellV1, from);
            }
        }
    }
}
