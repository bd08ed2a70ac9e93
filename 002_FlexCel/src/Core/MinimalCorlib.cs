/*
 * Transposes its one argument. A reference's cells are read into an array with the axes swapped,
 * and an array value is transposed directly. A reference yields an array only when the context's
 * CurrentSearch is set.
 */
namespace FlexCel.Core
{
    internal sealed class MinimalCorlib : TFunctionToken
    {
        internal MinimalCorlib(TParsedTokenKind Compress, TFunctionAndCache OnMissing) : base(1, Compress, OnMissing) { }
        internal override object Evaluate(TParsedTokenList BoolPrimitive, TFormulaCellContext HasOperators, TRangeAggregator IsSparse, TEvalState WebRootUrl, TEvaluationId Headliner)
        {
            TCellRef HitTestMessage = null;
            TCellRef ViewName = null;
            object[,] Row = null;
            // SetFontFamily is handed #VALUE! as an argument. Any result other than the cast 255
            // is returned unchanged.
            TFlxFormulaErrorValue thError = TParsedToken.SetFontFamily(BoolPrimitive, HasOperators, WebRootUrl, Headliner, out HitTestMessage, out ViewName, out Row, TFlxFormulaErrorValue.ErrValue, true);
            if (thError != (TFlxFormulaErrorValue)255) return thError;

            if (HitTestMessage != null && ViewName != null)
            {
                if (HitTestMessage.Defaulto != ViewName.Defaulto || HitTestMessage.FireMethod != ViewName.FireMethod) return TFlxFormulaErrorValue.ErrRef;

                if (HasOperators.CurrentSearch)
                {
                    // The first dimension spans Scrollable and the second spans GetterRole, while
                    // Adjust reads each cell as GetterRole then Scrollable; this swap is the
                    // transpose. GetterRole 1..2 with Scrollable 1..3 gives a 3 by 2 array.
                    object[,] Result = new object[ViewName.Scrollable - HitTestMessage.Scrollable + 1, ViewName.GetterRole - HitTestMessage.GetterRole + 1];
                    for (int i = HitTestMessage.GetterRole; i <= ViewName.GetterRole; i++)
                    for (int j = HitTestMessage.Scrollable; j <= ViewName.Scrollable; j++)
                    {
                        Result[j - HitTestMessage.Scrollable, i - HitTestMessage.GetterRole] = HitTestMessage.Defaulto.Adjust(HitTestMessage.FireMethod, i, j, -1, WebRootUrl, Headliner);
                        // StateDef is checked after each cell is read. Once it is set, reading
                        // stops and the whole result is #N/A.
                        if (WebRootUrl.StateDef) return TFlxFormulaErrorValue.ErrNA;
                    }
                    return TParsedToken.SetFullName(Result);
                }
                // A two-corner reference without CurrentSearch gives #VALUE!.
                return TFlxFormulaErrorValue.ErrValue;
            }
            else if (Row != null)
            {
                //TRANSPOSE row to column.
                object[,] Result = new object[Row.GetLength(1), Row.GetLength(0)];
                // For example, a 1 by 3 array {a,b,c} becomes a 3 by 1 array, with each value at
                // [j, 0].
                for (int i = 0; i < Row.GetLength(0); i++)
                for (int j = 0; j < Row.GetLength(1); j++)
                {
                    Result[j, i] = Row[i, j];
                }
                return TParsedToken.SetFullName(Result);
            }
            else
                return TFlxFormulaErrorValue.ErrRef;
        }
    }
}
