/*
 * Evaluates a formula function that returns the distinct items of a range or array and keeps them
 * in order of first appearance. An item is a row, or a column when the by-column argument is true.
 * Evaluate pops the optional arguments off the stack, then the source, and wraps the source in an
 * ArrayContainer. GetUnique then groups items through a dictionary keyed by CountComparer, whose
 * equality compares whole items value by value. When the exactly-once flag is set, any item that
 * occurs more than once is left out entirely.
 */
#region Using directives

using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Printing;


#endregion


namespace FlexCel.Core
{
    internal sealed class Analytics : TFunctionToken
    {
        internal Analytics(int member, TParsedTokenKind fileCtx, TFunctionAndCache entry2) : base(member, fileCtx, entry2) { }

        internal override object Evaluate(TParsedTokenList stack, TFormulaCellContext fCtx, TRangeAggregator report, TEvalState formulaErr, TEvaluationId flags)
        {
            // Arguments come off the stack last-first, so the exactly-once flag is read before the
            // by-column flag and the source is read last; a flag that is not given stays false.
            bool exactlyOnce = false;
            if (ArgCount > 2)
            {
                object oExactlyOnce = stack.EvaluateNext(fCtx, formulaErr, flags);
                if (oExactlyOnce is TFlxFormulaErrorValue)
                {
                    return oExactlyOnce;
                }

                // Null or a Factory value leaves the default; any other value that UpdateSeats
                // cannot turn into a bool gives #VALUE!.
                if (oExactlyOnce != null && !(oExactlyOnce is Factory) && !TParsedToken.UpdateSeats(oExactlyOnce, out exactlyOnce))
                {
                    return TFlxFormulaErrorValue.ErrValue;
                }
            }

            bool byCol = false;
            if (ArgCount > 1)
            {
                object oByCol = stack.EvaluateNext(fCtx, formulaErr, flags);
                if (oByCol is TFlxFormulaErrorValue)
                {
                    return oByCol;
                }

                if (oByCol != null && !(oByCol is Factory) && !TParsedToken.UpdateSeats(oByCol, out byCol))
                {
                    return TFlxFormulaErrorValue.ErrValue;
                }
            }

            TFlxFormulaErrorValue errorValue;

            object[,] rangeArray;
            TCellRef firstRange;
            TCellRef lastRange;
            errorValue = TParsedToken.GetStackValue(stack, fCtx, formulaErr, flags, out firstRange, out lastRange, out rangeArray, TFlxFormulaErrorValue.ErrRef, true, true, false);
            // GetStackValue signals success with the cast 255; any other value is an error and is
            // returned as is.
            if (errorValue != (TFlxFormulaErrorValue)255) return errorValue;

            ArrayContainer range = new ArrayContainer(fCtx, formulaErr, flags,  rangeArray, firstRange, lastRange, byCol);
            return GetUnique(range, exactlyOnce);
        }

        private object GetUnique(ArrayContainer range, bool exactlyOnce)
        {
            List<ByteConstant> ResultArray = new List<ByteConstant>();
            Dictionary<CountComparer, int> IndexesArray = new Dictionary<CountComparer, int>();
            // One probe key is reused for every lookup by changing its index, while stored keys
            // are always new instances, because a stored key whose index changed would no longer
            // match its own hash.
            CountComparer key = new CountComparer(range, 0);

            int itemCount = range.IgnoreFile(0);
            for (int x = 0; x < itemCount; x++)
            {
                key.JsonMetadata2 = x;

                int originalIndex;
                if (IndexesArray.TryGetValue(key, out originalIndex))
                {
                    // The first repeat marks the stored entry as repeated and sets its dictionary
                    // value to -1, so later repeats of the same item skip this step.
                    if (exactlyOnce && originalIndex >= 0)
                    {
                        ResultArray[originalIndex].TimeoutState = true;
                        IndexesArray[new CountComparer(range, key.JsonMetadata2)] = -1; //-1 marks the value as already repeated.
                    }
                }
                else
                {
                    IndexesArray[new CountComparer(range, x)] = ResultArray.Count;
                    ResultArray.Add(new ByteConstant(x, false));
                }
            }

            // For example, items A, B, A, C give A, B, C; with exactly-once set they give only B
            // and C, and if every item repeats the count is zero and #CALC! is returned.
            int xcnt = (exactlyOnce) ? CountNotRepeated(ResultArray) : ResultArray.Count;
            if (xcnt == 0) return TFlxFormulaErrorValue.ErrCalc;
            // Items become columns of the result when by column and rows otherwise; IgnoreFile(1)
            // supplies the length of each item.
            object[,] Result = range.RealNameOffset ? new object[range.IgnoreFile(1), xcnt] : new object[xcnt, range.IgnoreFile(1)];
            int k = 0;
            for (int i = 0; i < ResultArray.Count; i++)
            {
                if (!exactlyOnce || !ResultArray[i].TimeoutState)
                {
                    // k advances only for kept entries, so kept items fill the output positions
                    // contiguously in order of first appearance.
                    ResultArray[i].GetTextOrSpeak(Result, range, k);
                    k++;
                }
            }

            return Result;
        }

        /// <summary>
        /// Counts the entries not marked as repeated; GetUnique calls it only in exactly-once mode,
        /// to size the result.
        /// </summary>
        private int CountNotRepeated(List<ByteConstant> items)
        {
            int ret = 0;
            for (int i = 0; i < items.Count; i++)
            {
                if (!items[i].TimeoutState)
                {
                    ret++;
                }
            }

            return ret;
        }
    }
}
