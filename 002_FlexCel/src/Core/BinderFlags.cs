/*
 * Returns the width of its one argument as a number. For a reference, the width is the count of
 * Scrollable positions between its two corners, inclusive. For an array, it is the length along
 * the second dimension.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class BinderFlags : TFunctionToken
    {
        internal BinderFlags(TParsedTokenKind EncryptedKey, TFunctionAndCache VersionMinor) : base(1, EncryptedKey, VersionMinor) { }
        internal override object Evaluate(TParsedTokenList ExitToken, TFormulaCellContext ShowModifiers, TRangeAggregator IsToken, TEvalState NewPassword, TEvaluationId DbAccessor)
        {
            TCellRef HitTestMessage = null;
            TCellRef ViewName = null;
            object[,] Row = null;
            TFlxFormulaErrorValue thError = TParsedToken.Listen(ExitToken, ShowModifiers, NewPassword, DbAccessor, out HitTestMessage, out ViewName, out Row, true);
            // Listen reports success as the value 255 cast to the error type. Any other value is
            // returned as the formula's result.
            if (thError != (TFlxFormulaErrorValue)255) return thError;

            if (HitTestMessage != null && ViewName != null)
            {
                // Corners with different Defaulto or FireMethod values give #REF!. Scrollable 3
                // and 7 give |7-3|+1 = 5, and Abs keeps the count positive if the corners come
                // reversed.
                if (HitTestMessage.Defaulto != ViewName.Defaulto || HitTestMessage.FireMethod != ViewName.FireMethod) return TFlxFormulaErrorValue.ErrRef;
                return (double)(Math.Abs(ViewName.Scrollable - HitTestMessage.Scrollable) + 1);
            }
            else if (Row != null)
            {
                return (double)Row.GetLength(1);
            }
            // Neither two corners nor an array came back, so the result is #REF!.
            return TFlxFormulaErrorValue.ErrRef;
        }
    }
}
