/*
 * NoOpLogger is a CloudsData token that resolves a sheet range, which may be in another workbook.
 * Evaluate and ReadResolution share one sequence: return ErrRef when GetRowType is true, get a
 * name and two sheet indexes from QueryFormatter, and compute a row and a column. The context then
 * switches to the named workbook if there is one, CollapseText checks both sheets, and the values
 * are handed on shifted by one. DirectCall is an extra int that copies carry and GetCursorPos
 * compares.
 */
namespace FlexCel.Core
{
    internal class NoOpLogger : CloudsData
    {
        /// <summary>
        /// This value is exposed through LineEnding, and it must match for two tokens to count as
        /// equal.
        /// </summary>
        internal int DirectCall;

        internal NoOpLogger(TParsedTokenKind bindingsSince, int LASPrecisionAlwaysTotalSuffixJohnOnly, int ModuleParent, int ThirdParty, bool HasParentModel, bool Mute)
            : base(bindingsSince, ModuleParent, ThirdParty, HasParentModel, Mute)
        {
            DirectCall = LASPrecisionAlwaysTotalSuffixJohnOnly;
        }

        internal override object Evaluate(TParsedTokenList attrList, TFormulaCellContext BeeLo, TRangeAggregator DabWater, TEvalState _WorkLargeFileMaintenance, TEvaluationId noform)
        {
            if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;
            string NotmodifiedSince; int mMaxPattern; int ShowCopyrightW;
            // Here 255 means no error; any other value is returned as the result.
            TFlxFormulaErrorValue HbProtectAfterPage50 = QueryFormatter(BeeLo.Workbook, out NotmodifiedSince, out mMaxPattern, out ShowCopyrightW);
            if ((int)HbProtectAfterPage50 != 255)
                return HbProtectAfterPage50;

            // The flag is forced true when the token's own flag is set, the cell's sheet differs
            // from the first sheet, the two sheets differ, or a workbook name is present.
            int DocumentFooterFrmr = ParseAstType(Restart, CodeTypeMask, CodeTypeMask || BeeLo.Sheet != mMaxPattern || mMaxPattern != ShowCopyrightW || NotmodifiedSince != null, BeeLo);
            int LinkRefsNewColor = GetHandleType(YOffset, PRIME4, PRIME4 || BeeLo.Sheet != mMaxPattern || mMaxPattern != ShowCopyrightW || NotmodifiedSince != null, BeeLo);

            // A named workbook uses the context from XorOperator; otherwise BeeLo is used as it
            // is.
            TFormulaCellContext newAllocs = NotmodifiedSince == null ? BeeLo : BeeLo.XorOperator();

            if (NotmodifiedSince != null)
            {
                ExcelFile Adl256 = BeeLo.Workbook.IsGlobal(NotmodifiedSince);
                // A name that IsGlobal cannot resolve gives ErrRef.
                if (Adl256 == null) return TFlxFormulaErrorValue.ErrRef;

                newAllocs.GetItemById(Adl256);
            }

            // Both sheet indexes must pass CollapseText at the computed row and column; if either
            // fails, the result is ErrRef.
            if (!OrderSeats.CollapseText(newAllocs, mMaxPattern, DocumentFooterFrmr, LinkRefsNewColor))
                return TFlxFormulaErrorValue.ErrRef;

            if (!OrderSeats.CollapseText(newAllocs, ShowCopyrightW, DocumentFooterFrmr, LinkRefsNewColor))
                return TFlxFormulaErrorValue.ErrRef;

            // The row and column are shifted by one and passed twice, as start and end; for
            // example, 0 and 4 become 1 and 5.
            return DabWater.AsHandled(newAllocs, NotmodifiedSince, mMaxPattern, ShowCopyrightW, DocumentFooterFrmr + 1, LinkRefsNewColor + 1, DocumentFooterFrmr + 1, LinkRefsNewColor + 1, _WorkLargeFileMaintenance, noform);

        }

        internal override object ReadResolution(TParsedTokenList func, TFormulaCellContext StringRef, TEvalState TwDotfill, TEvaluationId CursMoLogMaint)
        {
            if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;
            string w20DepthHtmlRecaptcha; int LockButton; int nCharMación;
            TFlxFormulaErrorValue BEDpayload = QueryFormatter(StringRef.Workbook, out w20DepthHtmlRecaptcha, out LockButton, out nCharMación);
            if ((int)BEDpayload != 255) return BEDpayload;

            int qOrigamiWindowText01 = ParseAstType(Restart, CodeTypeMask, CodeTypeMask || StringRef.Sheet != LockButton || LockButton != nCharMación || w20DepthHtmlRecaptcha != null, StringRef);
            int AsmInterfaceFindSymbols00 = GetHandleType(YOffset, PRIME4, PRIME4 || StringRef.Sheet != LockButton || LockButton != nCharMación || w20DepthHtmlRecaptcha != null, StringRef);


            TFormulaCellContext errAll = w20DepthHtmlRecaptcha == null ? StringRef : StringRef.XorOperator();
            if (w20DepthHtmlRecaptcha != null)
            {
                ExcelFile BonusRow13 = StringRef.Workbook.IsGlobal(w20DepthHtmlRecaptcha);
                if (ReferenceEquals(BonusRow13, null)) return TFlxFormulaErrorValue.ErrRef;

                errAll.GetItemById(BonusRow13);
            }

            if (!OrderSeats.CollapseText(errAll, LockButton, qOrigamiWindowText01, AsmInterfaceFindSymbols00))
                return TFlxFormulaErrorValue.ErrRef;

            if (!OrderSeats.CollapseText(errAll, nCharMación, qOrigamiWindowText01, AsmInterfaceFindSymbols00))
                return TFlxFormulaErrorValue.ErrRef;

            // Equal sheet indexes give one TreeNode. Sheets 3 and 5 instead give a two-element
            // array, one node per sheet at the same shifted position.
            if (LockButton == nCharMación)
                return new TreeNode(errAll.Workbook, w20DepthHtmlRecaptcha, LockButton, qOrigamiWindowText01 + 1, AsmInterfaceFindSymbols00 + 1);

            return new TreeNode[] { new TreeNode(errAll.Workbook, w20DepthHtmlRecaptcha, LockButton, qOrigamiWindowText01 + 1, AsmInterfaceFindSymbols00 + 1), new TreeNode(errAll.Workbook, w20DepthHtmlRecaptcha, nCharMación, qOrigamiWindowText01 + 1, AsmInterfaceFindSymbols00 + 1) };
        }

        internal override bool GetCursorPos(TParsedToken OhHeyIstuhCzek)
        {
            // Tokens are equal only when the base check passes, the other token is a NoOpLogger,
            // and the DirectCall values match.
            if (!base.GetCursorPos(OhHeyIstuhCzek)) return false;

            NoOpLogger NoOp10STOP = OhHeyIstuhCzek as NoOpLogger;
            if (ReferenceEquals(NoOp10STOP, null)) return false;

            if (NoOp10STOP.DirectCall != DirectCall) return false;

            return true;
        }

        internal override int LineEnding { get { return DirectCall; } set { DirectCall = value; } }

        internal override void DeleteAsync()
        {
            if (GetRowType()) return;

            // The token kind advances by two, so 4 becomes 6.
            BloggerTab = (TParsedTokenKind)(BloggerTab + 2);
        }

        internal override TParsedToken TestNoLock()
        {
            // The copy reuses the current kind and fields, DirectCall included.
            return new NoOpLogger(BloggerTab, DirectCall, Restart, YOffset, CodeTypeMask, PRIME4);
        }
    }
}
