/*
 * Chooses between two arguments by a condition: the condition is evaluated first, then only the
 * chosen branch for a scalar, or both branches with a per-element pick for an array condition.
 * Positions in editLine are saved before each Retrieve, and OrOperator and VisitColor jump to a
 * saved position, evaluate one branch and jump back, so both branches can be read in either order.
 * PrimitiveType evaluates branches with EvaluateNextWith and ReadResolution with TestMonthShift;
 * ShowLineMargin turns each condition into a bool or an error.
 */
namespace FlexCel.Core
{
    internal sealed class UserCast : TFunctionToken
    {
        internal UserCast(int theCount, TParsedTokenKind guidbytes, TFunctionAndCache ftpsite)
            : base(theCount, guidbytes, ftpsite)
        {}

        internal override object PrimitiveType(TParsedTokenList editLine, TFormulaCellContext lParams, TRangeAggregator targetParent, TEvalState appDir, TEvaluationId PageContext)
        {
            // stackPoint marks the else argument, present only when FArgCount > 2, and
            // saveresCount2 the then argument; the condition is read from where the Retrieve calls
            // leave editLine, and a failed Retrieve gives #N/A.
            int stackPoint = editLine.AssignTest();           
            if (FArgCount > 2 && !editLine.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
            int saveresCount2 = editLine.AssignTest();
            if (!editLine.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
            
            object r = editLine.EvaluateNext(lParams, appDir, PageContext);
            if (r is TFlxFormulaErrorValue) return r;
            // An empty condition counts as false.
            if (r == null) r = false;

            if (TParsedToken.GetCurFile(r, out var gtarray))
            {
                // For an array condition both branches are evaluated, with a null aggregator.
                object cond1 = OrOperator(true, saveresCount2, stackPoint, editLine, lParams, null, appDir, PageContext);
                object cond2 = OrOperator(false, saveresCount2, stackPoint, editLine, lParams, null, appDir, PageContext);
                
                object[,] cond1arr = cond1 as object[,] ;
                object[,] cond2arr = cond2 as object[,];
                // TParsedToken.Populate receives the three arrays and the scalar values by
                // reference and supplies the result array res.
                TParsedToken.Populate(ref gtarray, ref cond1arr, ref cond2arr, r, cond1, cond2, out var res);

                for (int i = 0; i < res.GetLength(0); i++)
                {
                    for (int j = 0; j < res.GetLength(1); j++)
                    {
                        // Each cell's condition becomes a bool or an error; a bool is replaced by
                        // the matching element of the then or else array, while an error stays in
                        // the cell.
                        res[i, j] = ShowLineMargin(TParsedToken.EnumDiff(gtarray, i, j));
                        if (res[i,j] is bool)
                        {
                            if ((bool)res[i, j]) res[i, j] = TParsedToken.EnumDiff(cond1arr, i, j);
                            else res[i, j] = TParsedToken.EnumDiff(cond2arr, i, j);
                        }
                    }
                }
                return TParsedToken.SetFullName(res);
            }
            else
            {
                // For a scalar condition only the chosen branch is evaluated, with the caller's
                // aggregator; a non-bool condition, such as an error, is returned instead.
                object vr = ShowLineMargin(r);
                if (vr is not bool b) return vr;
                return OrOperator(b, saveresCount2, stackPoint, editLine, lParams, targetParent, appDir, PageContext);
            }
        }

        internal override object ReadResolution(TParsedTokenList editLine, TFormulaCellContext lParams, TEvalState appDir, TEvaluationId PageContext)
        {
            int stackPoint = editLine.AssignTest();
            if (FArgCount > 2 && !editLine.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
            int savesCount2 = editLine.AssignTest();
            if (!editLine.Retrieve()) return TFlxFormulaErrorValue.ErrNA;

            object r = editLine.EvaluateNext(lParams, appDir, PageContext);
            if (r is TFlxFormulaErrorValue) return r;
            if (r == null) r = false;

            if (TParsedToken.GetCurFile(r, out var gtarray))
            {
                // Same branching as PrimitiveType, but branches are read through VisitColor, which
                // uses TestMonthShift and takes no aggregator.
                object cond1 = VisitColor(true, savesCount2, stackPoint, editLine, lParams, appDir, PageContext);
                object cond2 = VisitColor(false, savesCount2, stackPoint, editLine, lParams, appDir, PageContext);

                object[,] cond1arr = cond1 as object[,] ;
                object[,] cond2arr = cond2 as object[,];
                TParsedToken.Populate(ref gtarray, ref cond1arr, ref cond2arr, r, cond1, cond2, out var res);

                for (int i = 0; i < res.GetLength(0); i++)
                {
                    for (int j = 0; j < res.GetLength(1); j++)
                    {
                        res[i, j] = ShowLineMargin(TParsedToken.EnumDiff(gtarray, i, j));
                        if (res[i,j] is bool)
                        {
                            if ((bool)res[i, j]) res[i, j] = TParsedToken.EnumDiff(cond1arr, i, j);
                            else res[i, j] = TParsedToken.EnumDiff(cond2arr, i, j);
                        }
                    }
                }
                return TParsedToken.SetFullName(res);
            }
            else
            {
                object vr = ShowLineMargin(r);
                if (vr is not bool b) return vr;
                return VisitColor(b, savesCount2, stackPoint, editLine, lParams, appDir, PageContext);
            }
        }

        /// <summary>
        /// Errors pass through unchanged; a value UpdateSeats cannot convert becomes #VALUE!,
        /// otherwise its bool is returned.
        /// </summary>
        internal static object ShowLineMargin(object isChecked)
        {
            if (isChecked is TFlxFormulaErrorValue) return isChecked;
            if (!TParsedToken.UpdateSeats(isChecked, out bool res)) return TFlxFormulaErrorValue.ErrValue;
            return res;
        }

        private object OrOperator(bool useFirst, int saveresCount, int stackPoint, TParsedTokenList editLine, TFormulaCellContext lParams, TRangeAggregator targetParent, TEvalState appDir, TEvaluationId PageContext)
        {
            // The current position is saved and restored after the jump, so the caller's place in
            // editLine is unchanged.
            int stackPoint2 = editLine.AssignTest();
            if (useFirst)
            {
                editLine.FillProperties(saveresCount);
                object r1 = editLine.EvaluateNextWith(lParams, targetParent, appDir, PageContext);
                editLine.FillProperties(stackPoint2);
                return r1;
            }

            // Without an else argument the false branch yields false.
            if (FArgCount < 3) return false;

            editLine.FillProperties(stackPoint);
            object r2 = editLine.EvaluateNextWith(lParams, targetParent, appDir, PageContext);
            editLine.FillProperties(stackPoint2);
            return r2;
        }

        private object VisitColor(bool useFirst, int saveresCount, int stackPoint, TParsedTokenList editLine, TFormulaCellContext lParams, TEvalState appDir, TEvaluationId PageContext)
        {
            // Mirrors OrOperator but evaluates with TestMonthShift instead of EvaluateNextWith.
            int stackPoint2 = editLine.AssignTest();
            if (useFirst)
            {
                editLine.FillProperties(saveresCount);
                object r1 = editLine.TestMonthShift(lParams, appDir, PageContext);
                editLine.FillProperties(stackPoint2);
                return r1;
            }

            if (FArgCount < 3) return false;

            editLine.FillProperties(stackPoint);
            object r2 = editLine.TestMonthShift(lParams, appDir, PageContext);
            editLine.FillProperties(stackPoint2);
            return r2;
        }

    }
}
