/*
 * Matches one expression against candidate values and returns the result paired with the first
 * equal candidate, with an optional trailing default. StopEditing gives the indexes FillProperties
 * moves editLine to for each argument; the expression at the last index is read first, then
 * candidates are walked downward in pairs. A scalar expression goes through AsDelete, an array one
 * through ParseBlockItem, which matches each element separately. Evaluate and ReadResolution
 * differ only in aggregator and in reading results with TestMonthShift.
 */
namespace FlexCel.Core
{
    internal sealed class UsageProcessor : TFunctionToken
    {
        internal UsageProcessor(int theCount, TParsedTokenKind guidbytes, TFunctionAndCache ftpsite)
            : base(theCount, guidbytes, ftpsite)
        {
        }

        internal override object Evaluate(TParsedTokenList editLine, TFormulaCellContext lParams, TRangeAggregator targetParent, TEvalState appDir, TEvaluationId PageContext)
        {
            return ParseOptions(editLine, lParams, targetParent, appDir, PageContext, false);
        }

        private object ParseOptions(TParsedTokenList editLine, TFormulaCellContext lParams, TRangeAggregator targetParent, TEvalState appDir, TEvaluationId PageContext, bool noFollow)
        {
            int[] indexes = StopEditing(editLine, out bool hasError);
            // The current position is saved so the finally block puts editLine back whichever
            // branch or early return is taken.
            int stackPoint = editLine.AssignTest();
            try
            {
                if (hasError) return TFlxFormulaErrorValue.ErrNA;

                int last = indexes.Length - 1;
                editLine.FillProperties(indexes[last]);
                // The expression comes from the last index; a null value is compared as false.
                object lastCond = editLine.EvaluateNext(lParams, appDir, PageContext);
                if (lastCond is TFlxFormulaErrorValue) return lastCond;
                if (lastCond == null) lastCond = false;

                if (TParsedToken.GetCurFile(lastCond, out var lastcondArray)) return ParseBlockItem(editLine, lParams, targetParent, appDir, PageContext, indexes, last, ref lastCond, ref lastcondArray, noFollow);
                return AsDelete(editLine, lParams, targetParent, appDir, PageContext, indexes, last, ref lastCond, noFollow);
            }
            finally
            {
                editLine.FillProperties(stackPoint);
            }
        }

        private static object AsDelete(TParsedTokenList editLine, TFormulaCellContext lParams, TRangeAggregator targetParent, TEvalState appDir, TEvaluationId PageContext, int[] indexes, int saveCount, ref object lastCond, bool noFollow)
        {
            // Candidates sit at odd offsets below the last index, each with its result just
            // beneath it: with 6 indexes, candidates 4 and 2 pair with results 3 and 1 and index 0
            // is the default; with 5 indexes there is no default and an unmatched expression gives
            // #N/A.
            for (int i = saveCount - 1; i >= 0; i -= 2)
            {
                editLine.FillProperties(indexes[i]);
                object cond = editLine.EvaluateNext(lParams, appDir, PageContext);
                // Reaching index 0 means no candidate matched, so that argument is the default and
                // is returned as evaluated.
                if (i == 0) return cond;
                if (cond is TFlxFormulaErrorValue) return cond;

                // Anything CV_prop.ShowLineMargin yields other than a bool ends the search as the
                // result.
                object condr = CV_prop.ShowLineMargin(TestLocal(lastCond, cond));
                if (condr is not bool b) return condr;

                if (b)
                {
                    editLine.FillProperties(indexes[i - 1]);
                    // Only the matching result is evaluated; noFollow picks TestMonthShift over
                    // EvaluateNextWith with the aggregator.
                    object ret = noFollow ?
                        editLine.TestMonthShift(lParams, appDir, PageContext) :
                        editLine.EvaluateNextWith(lParams, targetParent, appDir, PageContext);

                    editLine.FillProperties(indexes[0]);
                    return ret;
                }
            }
            return TFlxFormulaErrorValue.ErrNA;
        }

        private static object TestLocal(object a, object b)
        {
            // An error other than the value 255 from GenerateId is returned as is; otherwise the
            // comparison is true when GenerateId gives 0.
            int res = TParsedToken.GenerateId(a, b, out TFlxFormulaErrorValue err);
            if (err != (TFlxFormulaErrorValue) 255) return err;
            return res == 0;
        }
        
        private static object ParseBlockItem(TParsedTokenList editLine, TFormulaCellContext lParams, TRangeAggregator targetParent, TEvalState appDir, TEvaluationId PageContext, int[] indexes, int saveCount, ref object lastCond, ref object[,] lastCondArray, bool noFollow)
        {
            // Each result cell starts as #N/A and unresolved; counting unresolved cells lets the
            // method return as soon as the last one is settled.
            object[,] ares = new object[lastCondArray.GetLength(0), lastCondArray.GetLength(1)];
            bool[,] resolved = new bool[lastCondArray.GetLength(0), lastCondArray.GetLength(1)];
            int remainingToResolve = lastCondArray.GetLength(0) * lastCondArray.GetLength(1);
            for (int i = 0; i < ares.GetLength(0); i++)
                for (int j = 0; j < ares.GetLength(1); j++)
                    ares[i, j] = TFlxFormulaErrorValue.ErrNA;

            for (int i = saveCount - 1; i >= 0; i -= 2)
            {
                editLine.FillProperties(indexes[i]);
                object[,] cond;
                // At index 0 there is no candidate, so the expression array is compared with
                // itself and editLine stays at the default argument.
                if (i > 0)
                {
                    // The candidate is evaluated into lastCond, replacing the caller's value
                    // through the ref, before moving to its paired result.
                    lastCond = editLine.EvaluateNext(lParams, appDir, PageContext);
                    if (lastCond is TFlxFormulaErrorValue) return lastCond;
                    editLine.FillProperties(indexes[i - 1]);
                    cond = ToThisAssembly(lastCond);

                }
                else cond = lastCondArray;

                object res = null;
                bool add = false;
                for (int ai = 0; ai < ares.GetLength(0); ai++)
                {
                    for (int aj = 0; aj < ares.GetLength(1); aj++)
                    {
                        if (!resolved[ai, aj])
                        {
                            object tempres = CV_prop.ShowLineMargin(TestLocal(TParsedToken.EnumDiff(lastCondArray, ai, aj), TParsedToken.EnumDiff(cond, ai, aj)));
                            if (tempres is bool b)
                            {
                                if (b)
                                {
                                    // A result is evaluated at most once per candidate, on the
                                    // first matching cell, and reused for later cells in the same
                                    // pass.
                                    if (!add)
                                    {
                                        add = true;
                                        if (noFollow) res = editLine.TestMonthShift(lParams, appDir, PageContext);
                                        else res = editLine.EvaluateNextWith(lParams, targetParent, appDir, PageContext);
                                    }
                                    // An array result contributes its element at the same row and
                                    // column; a scalar result fills every matching cell.
                                    object[,] gtarres = res as object[,];
                                    if (gtarres != null)
                                        ares[ai, aj] = TParsedToken.EnumDiff(gtarres, ai, aj);
                                    else
                                        ares[ai, aj] = res;
                                    resolved[ai, aj] = true;
                                    if (--remainingToResolve <= 0) return TParsedToken.SetFullName(ares);
                                }
                            }
                            else
                            {
                                // A non-bool comparison settles the cell but leaves its #N/A in
                                // place.
                                resolved[ai, aj] = true;
                                if (--remainingToResolve <= 0) return TParsedToken.SetFullName(ares);
                            }
                        }
                    }
                }
            }
            return TParsedToken.SetFullName(ares);
        }

        private static object[,] ToThisAssembly(object condition)
        {
            // The value is cast to an array and handed by reference, with the original, to
            // TParsedToken.SetName, whose output serves as the per-cell condition.
            object[,] lastcondarray = condition as object[,];
            TParsedToken.SetName(ref lastcondarray, condition);
            return lastcondarray;
        }

        internal override object ReadResolution(TParsedTokenList editLine, TFormulaCellContext lParams, TEvalState appDir, TEvaluationId PageContext)
        {
            // Same matching as Evaluate, but with ContinueType.NextPos as aggregator and results
            // read through TestMonthShift.
            return ParseOptions(editLine, lParams, ContinueType.NextPos, appDir, PageContext, true);
        }
    }
}
