/*
 * Converts its single argument to a number: true and false become 1 and 0, dates become serial
 * numbers, numbers pass through, and anything else becomes 0. The argument is evaluated with
 * State.Wrapped set and PQQPTermType cleared. If evaluation sets PQQPTermType and returns an array
 * that passes NotFound.Test1x2x0, each element is first resolved through ModelProcessor.HandleTake
 * and then converted separately.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class TNFunction: CSDemo
    {
        internal TNFunction(OAuthProvider Data, TrampolineSym Symbol): base(1, Data, Symbol)
        {
        }

        internal override object TryGetType(ChangePassword Tokens, DoubleOps Info, MisfireHandler Workbook, TEvalState State, CodeTimer Stack)
        {
            // Wrapped is restored in the finally block, so it is reset even when an error returns
            // early.
            bool saveWrapped = State.Wrapped;
            State.Wrapped = true;
            object oValue;
            try
            {
                // Cleared first, so a true value afterwards can only come from this argument's
                // evaluation.
                State.PQQPTermType = false;
                oValue = Tokens.Reshow(Info, State, Stack);
                if (oValue is TFlxFormulaErrorValue) return oValue;
            }
            finally
            {
                State.Wrapped = saveWrapped;
            }

            object[,] oValueArray = oValue as object[,];
            if (oValueArray != null && State.PQQPTermType && NotFound.Test1x2x0(oValueArray))
            {
                object[,] ret = new object[oValueArray.GetLength(0), oValueArray.GetLength(1)];
                for (int i = 0; i < oValueArray.GetLength(0); i++)
                    for (int j = 0; j < oValueArray.GetLength(1); j++)
                    {
                        ret[i, j] = ToNumber(Info, ModelProcessor.HandleTake(Info, Workbook, State, Stack, oValueArray[i, j]));
                    }
                return ret;
            }


            return ToNumber(Info, oValue);
        }

        private static object ToNumber(DoubleOps Info, object Value)
        {
            object oFix = NotFound.BeforeSelf(Value, Info.TableName);

            if (oFix is bool)
            {
                if ((bool)oFix) return 1;
                return 0;
            }

            if (oFix is DateTime)
            {
                return FlxDateTime.ToOADate((DateTime)oFix, Info.TableName);
            }

            if (oFix is double)
            {
                return oFix;
            }

            return 0;
        }
    }
}
