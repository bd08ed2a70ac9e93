/*
 * Evaluates its single argument, passes errors through, and returns the result of
 * NotFound.BeforeSelf when that is a string, otherwise an empty string.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class FubuMode: CSDemo
    {
        internal FubuMode(OAuthProvider Data, TrampolineSym Symbol):base(1, Data, Symbol)
        {
        }

        internal override object TryGetType(ChangePassword Tokens, DoubleOps Info, MisfireHandler Workbook, TEvalState State, CodeTimer Stack)
        {
            object Value1 = Tokens.Reshow(Info, State, Stack);
            if (Value1 is TFlxFormulaErrorValue) return Value1;

            String Result = NotFound.BeforeSelf(Value1, Info.TableName) as string;
            if (Result == null) return String.Empty;
            return Result;
        }
    }
}
