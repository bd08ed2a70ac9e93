/*
 * Returns the height of its one argument as a number. For a reference, the height is the count of
 * GetterRole positions between its corners, inclusive. For an array, it is the length along the
 * first dimension.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class OpcodeCast : TFunctionToken
    {
        internal OpcodeCast(TParsedTokenKind ModulesFolder, TFunctionAndCache RootNamespace) : base(1, ModulesFolder, RootNamespace) { }
        internal override object Evaluate(TParsedTokenList StartColor, TFormulaCellContext FakeContainer, TRangeAggregator Truncated, TEvalState NaughtyStuff, TEvaluationId IsTableEntity)
        {
            TCellRef HitTestMessage = null;
            TCellRef ViewName = null;
            object[,] Row = null;
            TFlxFormulaErrorValue thError = TParsedToken.Listen(StartColor, FakeContainer, NaughtyStuff, IsTableEntity, out HitTestMessage, out ViewName, out Row, true);
            // Listen reports success as the value 255 cast to the error type. Other values are
            // returned as the result.
            if (thError != (TFlxFormulaErrorValue)255) return thError;



            if (HitTestMessage != null && ViewName != null)
            {
                // Corners with different Defaulto or FireMethod values give #REF!. GetterRole 10
                // and 4 give |4-10|+1 = 7.
                if (HitTestMessage.Defaulto != ViewName.Defaulto || HitTestMessage.FireMethod != ViewName.FireMethod) return TFlxFormulaErrorValue.ErrRef;
                return (double)(Math.Abs(ViewName.GetterRole - HitTestMessage.GetterRole) + 1);
            }
            else if (Row != null)
            {
                return (double)Row.GetLength(0);
            }
            // Nothing usable came back, so the result is #REF!.
            return TFlxFormulaErrorValue.ErrRef;
        }
    }
}
