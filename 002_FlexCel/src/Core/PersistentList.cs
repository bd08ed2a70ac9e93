/*
 * Parses the trailing arguments of a sort function that orders its source by its own contents.
 * These are an optional by-column flag, sort orders and one-based sort indexes, each given as a
 * scalar or as a single row or column. It then builds one key per source row or column from the
 * values at those indexes, for either a worksheet range or an in-memory array. Sensor.Evaluate
 * drives both steps and does the sorting and copying.
 */
#region Using directives

using System.Drawing.Imaging;
using System.Drawing.Printing;


#endregion

namespace FlexCel.Core
{
    internal sealed class PersistentList : Sensor
    {
        /// <inheritdoc />
        internal PersistentList(int member, TParsedTokenKind fileCtx, TFunctionAndCache entry2) : base(member, fileCtx, entry2) { }

        protected override object AddSubscriber(TParsedTokenList stack, TFormulaCellContext fCtx, TEvalState formulaErr, TEvaluationId flags, out bool byCol, out TSortOrder[] sortOrders, out int[] sortIndexes, out ArrayContainer[] byArrays)
        {
            sortIndexes = null;
            byArrays = null;
            sortOrders = null;
            byCol = false;
            // Arguments are popped last-first: the by-column flag when there are four, then the
            // orders when there are at least three, then the indexes when there are at least two.
            if (ArgCount > 3)
            {
                object temp = stack.EvaluateNext(fCtx, formulaErr, flags);
                if (temp is TFlxFormulaErrorValue)
                {
                    return temp;
                }

                // Null or Factory keeps byCol false; a value UpdateSeats cannot read as a bool
                // gives #VALUE!.
                if (temp != null && !(temp is Factory) && !TParsedToken.UpdateSeats(temp, out byCol))
                {
                    return TFlxFormulaErrorValue.ErrValue;
                }
            }

            // A one-slot default that AddType replaces with a sized array when the argument is an
            // array; a scalar order is written into slot 0.
            TSortOrder[] sortOrder = new TSortOrder[1];
            if (ArgCount > 2)
            {
                object temp = stack.EvaluateNext(fCtx, formulaErr, flags);
                if (temp is TFlxFormulaErrorValue)
                {
                    return temp;
                }

                TFlxFormulaErrorValue err = AddType(temp, delegate(int count)
                {
                    sortOrder = new TSortOrder[count];
                }, delegate(int i, int value)
                {
                    // Orders other than 1 or -1 make AddType return #VALUE!.
                    if (value != -1 && value != 1)
                    {
                        return false;
                    }

                    sortOrder[i] = GatherComments(value);
                    return true;
                });
                if (err != (TFlxFormulaErrorValue)255)
                {
                    return err;
                }
            }

            sortOrders = sortOrder;
            // Defaults to a single index of 1, the first position within each row, or within each
            // column when sorting by column.
            int[] key = new int[] { 1 };
            if (ArgCount > 1)
            {
                object temp = stack.EvaluateNext(fCtx, formulaErr, flags);
                if (temp is TFlxFormulaErrorValue)
                {
                    return temp;
                }

                TFlxFormulaErrorValue err = AddType(temp, delegate(int count)
                {
                    key = new int[count];
                }, delegate(int i, int value)
                {
                    // Indexes must be positive here; their upper bound depends on the source, so
                    // the Fill methods check it later.
                    if (value <= 0)
                    {
                        return false;
                    }

                    key[i] = value;
                    return true;
                });
               if (err != (TFlxFormulaErrorValue)255)
               {
                   return err;
               }
            }

            sortIndexes = key;
            // For example, indexes {2,3} with the single order -1 become orders {Descending,
            // Descending}, while indexes {1,2} with orders {1,-1,1} fail the length check below
            // and give #VALUE!.
            if (sortOrders.Length == 1 && sortIndexes.Length > 1)
            {
                //Repeat the same sort order for each sort index.
                TSortOrder order0 = sortOrders[0];
                sortOrders = new TSortOrder[sortIndexes.Length];
                for (int i = 0; i < sortOrders.Length; i++) sortOrders[i] = order0;
            }

            if (sortOrders.Length != sortIndexes.Length) return TFlxFormulaErrorValue.ErrValue;

            return null;
        }

        protected override object TestCapacity(TFormulaCellContext fCtx, TEvalState formulaErr, TEvaluationId flags, TCellRef rangeStart, bool byCol, BasicBehavior[] keys, TCellRef rangeEnd, int[] sortIndexes, TSortOrder[] sortOrders, object[,] arrayValues, ArrayContainer[] byArrays)
        {
            // A range source is read cell by cell and an array source directly; a source that is
            // neither gives #N/A, and any index beyond the source width gives #VALUE!.
            if (rangeStart != null)
            {
                if (byCol) { if (!FillRangeColumnKeys(fCtx, formulaErr, flags, keys, rangeStart, rangeEnd, sortIndexes, sortOrders)) return TFlxFormulaErrorValue.ErrValue; }
                else { if (!FillRangeRowKeys(fCtx, formulaErr, flags, keys, rangeStart, rangeEnd, sortIndexes, sortOrders)) return TFlxFormulaErrorValue.ErrValue; }
            }
            else if (arrayValues != null)
            {
                if (byCol) { if (!FillArrayColumnKeys(keys, arrayValues, sortIndexes, sortOrders, fCtx.Workbook.OptionsDates1904)) return TFlxFormulaErrorValue.ErrValue; }
                else { if (!FillArrayRowKeys(keys, arrayValues, sortIndexes, sortOrders, fCtx.Workbook.OptionsDates1904)) return TFlxFormulaErrorValue.ErrValue; }
            }
            else
            {
                return TFlxFormulaErrorValue.ErrNA;
            }

            return null;
        }

        /// <summary>
        /// Builds one key per GetterRole step of the range: for a range starting at Scrollable 2
        /// and ending at Scrollable 4, index 3 reads Scrollable 4 of each step, and the key for the
        /// first step goes to slot 0.
        /// </summary>
        private static bool FillRangeRowKeys(TFormulaCellContext fCtx, TEvalState formulaErr, TEvaluationId flags, BasicBehavior[] keys, TCellRef rangeStart, TCellRef rangeEnd, int[] sortIndexes, TSortOrder[] sortOrders)
        {
            for (int j = rangeStart.GetterRole; j <= rangeEnd.GetterRole; j++)
            {
                object[] args = new object[sortIndexes.Length];
                for (int i = 0; i < sortIndexes.Length; i++)
                {
                    // A bad index makes the whole call fail at the first key it is used on.
                    if (sortIndexes[i] <= 0 || sortIndexes[i] > rangeEnd.Scrollable - rangeStart.Scrollable + 1) return false;
                    args[i] = rangeStart.Defaulto.Adjust(rangeStart.FireMethod, j, rangeStart.Scrollable + sortIndexes[i] - 1, -1, formulaErr, flags);
                }
                keys[j - rangeStart.GetterRole] = new BasicBehavior(j - rangeStart.GetterRole, args, sortOrders, null, fCtx.Workbook.OptionsDates1904);
            }
            return true;
        }

        /// <summary>
        /// Works like FillRangeRowKeys with the axes swapped: one key per Scrollable step, with
        /// each index counted from the start GetterRole.
        /// </summary>
        private static bool FillRangeColumnKeys(TFormulaCellContext fCtx, TEvalState formulaErr, TEvaluationId flags, BasicBehavior[] keys, TCellRef rangeStart, TCellRef rangeEnd, int[] sortIndexes, TSortOrder[] sortOrders)
        {
            for (int i = rangeStart.Scrollable; i <= rangeEnd.Scrollable; i++)
            {
                object[] args = new object[sortIndexes.Length];
                for (int j = 0; j < sortIndexes.Length; j++)
                {
                    if (sortIndexes[j] <= 0 || sortIndexes[j] > rangeEnd.GetterRole - rangeStart.GetterRole + 1) return false;
                    args[j] = rangeStart.Defaulto.Adjust(rangeStart.FireMethod, rangeStart.GetterRole + sortIndexes[j] - 1, i, -1, formulaErr, flags);
                }
                keys[i - rangeStart.Scrollable] = new BasicBehavior(i - rangeStart.Scrollable, args, sortOrders, null, fCtx.Workbook.OptionsDates1904);
            }
            return true;
        }

        /// <summary>
        /// Array column mode makes one key per second-dimension index j, and each one-based sort
        /// index selects a first-dimension position, so index 1 reads values[0, j].
        /// </summary>
        private static bool FillArrayColumnKeys(BasicBehavior[] keys, object[,] values, int[] sortIndexes, TSortOrder[] sortOrders, bool dates1904)
        {
            for (int j = 0; j < values.GetLength(1); j++)
            {
                object[] args = new object[sortIndexes.Length];
                for (int i = 0; i < sortIndexes.Length; i++)
                {
                    if (sortIndexes[i] <= 0 || sortIndexes[i] > values.GetLength(0)) return false;
                    args[i] = values[sortIndexes[i] - 1, j];
                }
                keys[j] = new BasicBehavior(j, args, sortOrders, null, dates1904);
            }
            return true;
        }

        /// <summary>
        /// Array row mode makes one key per first-dimension index i, reading values[i, index - 1]
        /// for each sort index.
        /// </summary>
        private static bool FillArrayRowKeys(BasicBehavior[] keys, object[,] values, int[] sortIndexes, TSortOrder[] sortOrders, bool dates1904)
        {
            for (int i = 0; i < values.GetLength(0); i++)
            {
                object[] args = new object[sortIndexes.Length];
                for (int j = 0; j < sortIndexes.Length; j++)
                {
                    if (sortIndexes[j] <= 0 || sortIndexes[j] > values.GetLength(1)) return false;
                    args[j] = values[i, sortIndexes[j] - 1];
                }
                keys[i] = new BasicBehavior(i, args, sortOrders, null, dates1904);
            }
            return true;
        }
    }
}
