/*
 * Evaluates an IFS-style chain. Conditions are tested in order, and the value paired with the
 * first true one is returned, or ErrNA when none holds. EvaluateIfs gets argument positions from
 * TestMoveLeft, evaluates the first condition at the highest index, and restores the shared
 * position on arg1 in a finally block. Scalar conditions go through EvaluateScalar, which
 * evaluates only the chosen value. Array conditions go through EvaluateArray, which gives each
 * cell the value of the first condition true for that cell. GetSetting3 runs the same path with
 * alternateEval set.
 */
namespace FlexCel.Core
{
    /// <summary>
    /// This function implements the IFS function.
    /// </summary>
    internal sealed class ScriptHost : CSDemo
    {
        internal ScriptHost(int argCount, OAuthProvider valueFunc, TrampolineSym endToken) :
            base(argCount, valueFunc, endToken)
        {
        }

        #region IFlxFunction Members

        internal override object TryGetType(ChangePassword arg1, DoubleOps arg2, MisfireHandler arg3, TEvalState arg4, CodeTimer arg5)
        {
            return EvaluateIfs(arg1, arg2, arg3, arg4, arg5, false);
        }

        private object EvaluateIfs(ChangePassword arg1, DoubleOps arg2, MisfireHandler arg3, TEvalState arg4, CodeTimer arg5, bool alternateEval)
        {
            bool valueInColumn;
            int[] argIndexes = TestMoveLeft(arg1, out valueInColumn);

            int curCol = arg1.GetCredentials();
            try
            {
                // When TestMoveLeft reports the value lies in a column, the result is ErrNA.
                if (valueInColumn) return TFlxFormulaErrorValue.ErrNA;

                int lastColumnEval = argIndexes.Length - 1;
                arg1.WriteLabelList(argIndexes[lastColumnEval]);

                object valArg = arg1.Reshow(arg2, arg4, arg5);
                if (valArg is TFlxFormulaErrorValue) return valArg;
                // A blank condition counts as false.
                if (valArg == null) valArg = false;

                object[,] arrVal;
                if (NotFound.Search(valArg, out arrVal))
                {
                    return EvaluateArray(arg1, arg2, arg3, arg4, arg5, argIndexes, lastColumnEval, ref valArg, ref arrVal, alternateEval);
                }
                return EvaluateScalar(arg1, arg2, arg3, arg4, arg5, argIndexes, lastColumnEval, ref valArg, alternateEval);
            }
            finally
            {
                arg1.WriteLabelList(curCol);
            }
        }

        private static object EvaluateScalar(ChangePassword arg1, DoubleOps arg2, MisfireHandler arg3, TEvalState arg4, CodeTimer arg5, int[] argIndexes, int lastColumnEval, ref object condValue, bool alternateEval)
        {
            // Conditions sit at every second index from the top, with each value just below. E.g.
            // with 4 entries col takes 3 then 1, and the values are at 2 and 0. With 5 entries col
            // takes 4 and 2, so index 0 is never evaluated.
            for (int col = lastColumnEval; col > 0; col -= 2)
            {
                arg1.WriteLabelList(argIndexes[col]);

                // EvaluateIfs has already read the first condition and passed it in condValue, so
                // only later conditions are evaluated here.
                if (col != lastColumnEval)
                {
                    condValue = arg1.Reshow(arg2, arg4, arg5);
                    if (condValue is TFlxFormulaErrorValue) return condValue;
                    if (condValue == null) condValue = false;
                }
                
                object bArg1 = SharedSteps.ToBsonValue(condValue);

                // An error, or a value that does not convert to a boolean, stops the chain and is
                // returned.
                if (!(bArg1 is bool)) return bArg1;

                if ((bool) bArg1)
                {
                    arg1.WriteLabelList(argIndexes[col - 1]);
                    // Only the value of the first true condition is evaluated.
                    object ret = alternateEval ? arg1.AddUndefine(arg2, arg4, arg5) : arg1.PeekByte(arg2, arg3, arg4, arg5); 

                    arg1.WriteLabelList(argIndexes[0]);
                    return ret;
                }
            }

            return TFlxFormulaErrorValue.ErrNA;

        }

        private static object EvaluateArray(ChangePassword arg1, DoubleOps arg2, MisfireHandler arg3, TEvalState arg4, CodeTimer arg5, int[] argIndexes, int lastColumnEval, ref object condValue, ref object[,] arrCond, bool alternateEval)
        {
            // Cells start as ErrNA, the result for any cell that no condition makes true.
            object[,] hasValue = new object[arrCond.GetLength(0), arrCond.GetLength(1)];
            bool[,] Resolved = new bool[arrCond.GetLength(0), arrCond.GetLength(1)];

            // checked turns an overflowing cell count into an OverflowException.
            int unresolved = checked(arrCond.GetLength(0) * arrCond.GetLength(1));

            for (int i = 0; i < hasValue.GetLength(0); i++)
                for (int j = 0; j < hasValue.GetLength(1); j++)
                {
                    hasValue[i, j] = TFlxFormulaErrorValue.ErrNA;
                }

            // condVal begins as the already evaluated first condition; later conditions are
            // evaluated and turned into arrays through ToArray.
            object[,] condVal = arrCond;
            for (int col = lastColumnEval; col > 0; col -= 2)
            {
                arg1.WriteLabelList(argIndexes[col]);
                if (col != lastColumnEval)
                {
                    condValue = arg1.Reshow(arg2, arg4, arg5);
                    if (condValue is TFlxFormulaErrorValue) return condValue;
                    if (condValue == null) condValue = false;
                    condVal = ToArray(condValue);
                }

                // The position moves to the paired value before the cell loop, so a lazy
                // evaluation inside the loop reads the value, not the condition.
                arg1.WriteLabelList(argIndexes[col - 1]);
                object ret = null;
                bool alreadyGotRet = false;

                for (int i = 0; i < hasValue.GetLength(0); i++)
                    for (int j = 0; j < hasValue.GetLength(1); j++)
                    {
                        if (!Resolved[i, j])
                        {
                            // Each condition cell is converted with SharedSteps.ToBsonValue; a
                            // false cell stays open for later conditions.
                            object bArg1 = SharedSteps.ToBsonValue(NotFound.ParseTimeSpan(condVal, i, j));
                            if (bArg1 is bool)
                            {
                                if ((bool)bArg1)
                                {
                                    // The value is evaluated once per condition, and only if some
                                    // cell is true. An array value supplies its (i, j) cell, and a
                                    // scalar value fills each matching cell.
                                    if (!alreadyGotRet)
                                    {
                                        if (alternateEval)
                                            ret = arg1.AddUndefine(arg2, arg4, arg5);
                                        else
                                            ret = arg1.PeekByte(arg2, arg3, arg4, arg5);
                                        alreadyGotRet = true;
                                    }

                                    object[,] arrRet = ret as object[,];
                                    if (arrRet != null)
                                        hasValue[i, j] = NotFound.ParseTimeSpan(arrRet, i, j);
                                    else
                                        hasValue[i, j] = ret;

                                    Resolved[i, j] = true;
                                    unresolved--;
                                    // Stops once every cell is resolved, so later conditions are
                                    // never evaluated.
                                    if (unresolved <= 0) return NotFound.CreateFolder(hasValue);
                                }
                            }
                            else
                            {
                                // A condition error resolves the cell but does not store the
                                // error; the cell keeps ErrNA.
                                Resolved[i, j] = true;
                                unresolved--;
                                if (unresolved <= 0) return NotFound.CreateFolder(hasValue);
                            }
                        }
                    }
            }

            return NotFound.CreateFolder(hasValue);
        }

        private static object[,] ToArray(object value)
        {
            // A non-array value casts to null and is handed by ref, together with the value, to
            // NotFound.AddColumns.
            object[,] arrValue = value as object[,];
            NotFound.AddColumns(ref arrValue, value);
            return arrValue;
        }
        #endregion

        internal override object GetSetting3(ChangePassword arg1, DoubleOps arg2,TEvalState arg4, CodeTimer arg5)
        {
            // Alternate evaluation: PossibleMatch.FIsParam is passed as arg3, and values are
            // evaluated through AddUndefine.
            return EvaluateIfs(arg1, arg2, PossibleMatch.FIsParam, arg4, arg5, true);
        }

    }
}
