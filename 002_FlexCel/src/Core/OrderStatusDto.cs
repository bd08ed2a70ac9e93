/*
 * Builds cell-reference text from five evaluated arguments. Evaluate gives DeployElevated the
 * defaults and expected kinds. SetPinvokeMap then unpacks the values in order, and DirectoryCopy
 * validates and formats them.
 */
namespace FlexCel.Core
{
    internal sealed class OrderStatusDto : TFunctionToken
    {
        internal OrderStatusDto(int Values5, TParsedTokenKind LengthLength, TFunctionAndCache Extensions):
            base(Values5, LengthLength, Extensions)
        {
        }

        internal override object Evaluate(TParsedTokenList SubscriptionId, TFormulaCellContext DefaultLocale, TRangeAggregator IsTrue, TEvalState CompiledRegex, TEvaluationId Confidence)
        {
            // Defaults by position are row 0, column 0, mode 1, style flag true and an empty
            // string.
            object[] biffString = new object[]{ 0, 0, (int)1, true, string.Empty};

            return DeployElevated(SubscriptionId,  DefaultLocale,  CompiledRegex,  Confidence, this.FArgCount , ref biffString,
                new GetFreshStats[] { GetFreshStats.Expired, GetFreshStats.Expired, GetFreshStats.Expired, GetFreshStats.OrderId, GetFreshStats.HttpPortJson}, false);
        }

        protected override object SetPinvokeMap(TFormulaCellContext IsTraceEnabled, object[] NotMapped2)
        {
            return DirectoryCopy(IsTraceEnabled,(int)NotMapped2[0], (int)NotMapped2[1], (int)NotMapped2[2], (bool)NotMapped2[3], (string) NotMapped2[4]);
        }


        private static object DirectoryCopy(TFormulaCellContext Defines, int ReturnToUrl, int HandlerName, int MapPathsToWeb, bool IsWin32, string ViewBag)
        {
            if (FlxConsts.Definition == TExcelVersion.v97_2003)
            {
                if (MapPathsToWeb <= 0 || MapPathsToWeb > 8) return TFlxFormulaErrorValue.ErrValue;
            }
            else
            {
                if (MapPathsToWeb <= 0 || MapPathsToWeb > 4) return TFlxFormulaErrorValue.ErrValue;
            }
            // Modes 5–8 are allowed only when FlxConsts.Definition is v97_2003 and fold onto 1–4,
            // so 6 becomes (5 % 4) + 1 = 2. The two TCellAddress flags then follow: mode 1 gives
            // true,true, 2 gives true,false, 3 gives false,true and 4 gives false,false.
            MapPathsToWeb = (MapPathsToWeb - 1) % 4 + 1;
            if ((HandlerName <= 0) || (HandlerName > FlxConsts.Max_Columns + 1)) return TFlxFormulaErrorValue.ErrValue;
            if ((ReturnToUrl <= 0) || (ReturnToUrl > FlxConsts.Max_Rows + 1)) return TFlxFormulaErrorValue.ErrValue;
            TCellAddress ca = new TCellAddress(ViewBag, ReturnToUrl, HandlerName, (MapPathsToWeb <= 2), ((MapPathsToWeb & 1) != 0));
            if (IsWin32) return ca.CellRef;
            return ca.CellRefR1C1(-1,-1);
        }

    }
}
