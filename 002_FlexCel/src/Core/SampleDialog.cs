/*
 * Evaluates a SWITCH-style lookup. One expression is compared with case values in turn, and the
 * result paired with the first equal case is returned; an unpaired trailing entry serves as a
 * default. Argument positions come from TestMoveLeft. EvaluateSwitch moves the shared position on
 * arg1 between them and restores it in a finally block. A scalar expression goes through
 * EvaluateScalar, while an array expression goes through EvaluateArray, which resolves each cell
 * separately. GetSetting3 runs the same path with alternateEval set, so results are evaluated with
 * AddUndefine instead of PeekByte.
 */
namespace FlexCel.Core
{
    /// <summary>
    /// This function implements the SWITCH function.
    /// </summary>
    internal sealed class SampleDialog : CSDemo
    {
        internal SampleDialog(int argCount, OAuthProvider valueFunc, TrampolineSym endToken) :
            base(argCount, valueFunc, endToken)
        {
        }

        #region IFlxFunction Members

        internal override object TryGetType(ChangePassword arg1, DoubleOps arg2, MisfireHandler arg3, TEvalState arg4, CodeTimer arg5)
        {
            return EvaluateSwitch(arg1, arg2, arg3, arg4, arg5, false);
        }

        private object EvaluateSwitch(ChangePassword arg1, DoubleOps arg2, MisfireHandler arg3, TEvalState arg4, CodeTimer arg5, bool alternateEval)
        {
            bool valueInColumn = false;
            int[] arrArgIndexes = TestMoveLeft(arg1, out valueInColumn);

            int curCol = arg1.GetCredentials();
            try
            {
                // When TestMoveLeft reports the value lies in a column, the result is ErrNA; the
                // finally block still restores the position.
                if (valueInColumn) return TFlxFormulaErrorValue.ErrNA;

                // The last entry of arrArgIndexes holds the expression to match, and case/result
                // pairs lie below it. With an even number of entries, index 0 is the default.
                int lastColumnEval = arrArgIndexes.Length - 1;
                arg1.WriteLabelList(arrArgIndexes[lastColumnEval]);
                object arg1Val = arg1.Reshow(arg2, arg4, arg5);
                if (arg1Val is TFlxFormulaErrorValue) return arg1Val;
                // A blank expression is matched as false.
                if (arg1Val == null) arg1Val = false;

                object[,] arrArg1;
                if (NotFound.Search(arg1Val, out arrArg1))
                {
                    return EvaluateArray(arg1, arg2, arg3, arg4, arg5, arrArgIndexes, lastColumnEval, ref arg1Val, ref arrArg1, alternateEval);
                }

                return EvaluateScalar(arg1, arg2, arg3, arg4, arg5, arrArgIndexes, lastColumnEval, ref arg1Val, alternateEval);
            }
            finally
            {
                arg1.WriteLabelList(curCol);
            }
        }

        private static object EvaluateScalar(ChangePassword arg1, DoubleOps arg2, MisfireHandler arg3, TEvalState arg4, CodeTimer arg5, int[] arrArgIndexes, int lastColumnEval, ref object arg1Val, bool alternateEval)
        {
            // Walks the cases from the top down in steps of two, with each result at col - 1. E.g.
            // with 6 entries col takes 4, 2 and 0; with 5 entries it takes 3 and 1, so there is no
            // default.
            for (int col = lastColumnEval - 1; col >= 0; col -= 2)
            {
                arg1.WriteLabelList(arrArgIndexes[col]);
                object arg2Val = arg1.Reshow(arg2, arg4, arg5);
                // Reaching col 0 means no case matched and a default exists. The default is
                // returned as read, even if it is an error.
                if (col == 0) return arg2Val;
                if (arg2Val is TFlxFormulaErrorValue) return arg2Val;
                // A comparison error, or a value that does not convert to a boolean, ends the
                // lookup with that value.
                object bArg1 = SharedSteps.ToBsonValue(ValuesEqual(arg1Val, arg2Val));
                if (!(bArg1 is bool)) return bArg1;
                if ((bool)bArg1)
                {
                    arg1.WriteLabelList(arrArgIndexes[col - 1]);
                    // Only the matched result is evaluated: AddUndefine when alternateEval is set,
                    // otherwise PeekByte with arg3.
                    object ret = alternateEval ? arg1.AddUndefine(arg2, arg4, arg5) : arg1.PeekByte(arg2, arg3, arg4, arg5);
                    arg1.WriteLabelList(arrArgIndexes[0]);
                    return ret;
                }
            }

            return TFlxFormulaErrorValue.ErrNA;

        }

        private static object ValuesEqual(object value1, object value2)
        {
            TFlxFormulaErrorValue error;
            // ErrInError is taken to mean the comparison succeeded. Any other error value is
            // returned instead of a boolean, and a comparison result of 0 means equal.
            int comp = NotFound.ReplaceNumber(value1, value2, out error);
            if (error != TFlxFormulaErrorValue.ErrInError) return error;
            return comp == 0;
        }

        private static object EvaluateArray(ChangePassword arg1, DoubleOps arg2, MisfireHandler arg3, TEvalState arg4, CodeTimer arg5, int[] arrArgIndexes, int lastColumnEval, ref object arg1Val, ref object[,] arrArg1, bool alternateEval)
        {
            // Every cell starts as ErrNA, which is what cells matched by no case keep.
            object[,] ret = new object[arrArg1.GetLength(0), arrArg1.GetLength(1)];
            bool[,] Resolved = new bool[arrArg1.GetLength(0), arrArg1.GetLength(1)];

            // checked makes an oversized cell count throw OverflowException instead of wrapping.
            int unresolved = checked(arrArg1.GetLength(0) * arrArg1.GetLength(1));

            for (int i = 0; i < ret.GetLength(0); i++)
                for (int j = 0; j < ret.GetLength(1); j++)
                {
                    ret[i, j] = TFlxFormulaErrorValue.ErrNA;
                }

            for (int col = lastColumnEval - 1; col >= 0; col -= 2)
            {
                arg1.WriteLabelList(arrArgIndexes[col]);

                object[,] arg2Arr;

                if (col > 0)
                {
                    // Case values overwrite arg1Val, while the expression itself stays in arrArg1.
                    // Moving to col - 1 afterwards makes a later PeekByte or AddUndefine read the
                    // paired result.
                    arg1Val = arg1.Reshow(arg2, arg4, arg5);
                    if (arg1Val is TFlxFormulaErrorValue) return arg1Val;
                    arg1.WriteLabelList(arrArgIndexes[col - 1]);
                    arg2Arr = ToArray(arg1Val);
                }
                else
                {
                    // For the default, the expression array is compared with itself, so each open
                    // cell that compares equal takes the default. The position stays on index 0,
                    // which holds the default.
                    arg2Arr = arrArg1;
                }

                object ret1 = null;
                bool alreadyGotRet1 = false;

                for (int i = 0; i < ret.GetLength(0); i++)
                    for (int j = 0; j < ret.GetLength(1); j++)
                    {
                        if (!Resolved[i, j])
                        {
                            // Compares the (i, j) cell of the expression with the (i, j) cell of
                            // the case, both read through NotFound.ParseTimeSpan.
                            object bArg1 = SharedSteps.ToBsonValue(ValuesEqual(NotFound.ParseTimeSpan(arrArg1, i, j), NotFound.ParseTimeSpan(arg2Arr, i, j)));

                            
                            if (bArg1 is bool)
                            {
                                if ((bool)bArg1)
                                {
                                    // The result is evaluated at most once per case, and only when
                                    // some cell matches. An array result supplies its own (i, j)
                                    // cell, and a scalar result fills every matching cell.
                                    if (!alreadyGotRet1)
                                    {
                                        if (alternateEval)
                                            ret1 = arg1.AddUndefine(arg2, arg4, arg5);
                                        else
                                            ret1 = arg1.PeekByte(arg2, arg3, arg4, arg5);
                                        alreadyGotRet1 = true;
                                    }

                                    object[,] arrRet1 = ret1 as object[,];
                                    if (arrRet1 != null)
                                        ret[i, j] = NotFound.ParseTimeSpan(arrRet1, i, j);
                                    else
                                        ret[i, j] = ret1;

                                    Resolved[i, j] = true;
                                    unresolved--;
                                    // Returns as soon as every cell is resolved, so the remaining
                                    // cases are never read.
                                    if (unresolved <= 0) return NotFound.CreateFolder(ret);
                                }
                            }
                            else
                            {
                                // A comparison error resolves the cell without storing the error,
                                // so the cell keeps ErrNA.
                                Resolved[i, j] = true;
                                unresolved--;
                                if (unresolved <= 0) return NotFound.CreateFolder(ret);
                            }
                        }
                    }
            }

            return NotFound.CreateFolder(ret);
        }

        private static object[,] ToArray(object value)
        {
            // A non-array value casts to null and is passed by ref, with the original value, to
            // NotFound.AddColumns, which may set it before it is returned.
            object[,] arrValue = value as object[,];
            NotFound.AddColumns(ref arrValue, value);
            return arrValue;
        }

        #endregion

        internal override object GetSetting3(ChangePassword arg1, DoubleOps arg2,TEvalState arg4, CodeTimer arg5)
        {
            // Takes the same path with alternateEval true, passing PossibleMatch.FIsParam as arg3.
            return EvaluateSwitch(arg1, arg2, PossibleMatch.FIsParam, arg4, arg5, true);
        }

    }
}
