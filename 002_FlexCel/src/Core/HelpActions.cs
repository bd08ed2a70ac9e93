/*
 * A cell-range reference token that also carries a STATIC index, which is resolved against the
 * workbook to a sheet span and an optional other workbook name. Evaluate and ReadResolution share
 * the same steps. They resolve STATIC with Typical, compute both corners with GoAfter and
 * Intersects, point the context at the named workbook if any, and validate both corners with
 * LessThanTest. Evaluate then aggregates the range, while ReadResolution returns it as a TCellRef
 * pair.
 */
namespace FlexCel.Core
{
    internal class HelpActions : JsonSerializer
    {
        #region variables 
        /// <summary>
        /// Index handed to Typical and WhenEqualTest; it is exposed as PasswordFormat and is part
        /// of equality.
        /// </summary>
        internal int STATIC;
        #endregion variables 
        #region Alloc/Init 
        internal HelpActions(TParsedTokenKind ListItemText, int Schedules, int SUCCEEDED, int JsonResponses, bool CheckedToken, bool ResourceId, int Serializers, int IsSpecialName, bool Tenant, bool ExecutingJobs)
            :base(ListItemText, SUCCEEDED, JsonResponses, CheckedToken, ResourceId, Serializers, IsSpecialName, Tenant, ExecutingJobs)
        {
            STATIC = Schedules;
        }
        #endregion Alloc/Init 

        #region Formulas 
        internal override object Evaluate(TParsedTokenList LowerBound, TFormulaCellContext MarkerColor, TRangeAggregator PropertyA, TEvalState ArrowVisible, TEvaluationId SpaPackage3)
        {
            if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;

            string SheetName;
            int ColumnA;
            int ColumnB;
            // Typical yields a sheet name and two sheet indices, and 255 cast to the error type
            // means success. A non-null SheetName is later looked up as another workbook.
            TFlxFormulaErrorValue ret = Typical(MarkerColor.Workbook, out SheetName, out ColumnA, out ColumnB);
            if (ret != (TFlxFormulaErrorValue)255) return ret;

            // Each corner's flag is forced true whenever the reference leaves the current sheet.
            // That happens when the first index differs from the context's Sheet, when the two
            // indices differ, or when another workbook is named.
            int startRow = GoAfter(this.NewAlias, CodeTypeMask, (CodeTypeMask || MarkerColor.Sheet != ColumnA || ColumnA != ColumnB || SheetName != null), MarkerColor);
            int startCol = Intersects(this.GridFile, this.AllLower, (AllLower || MarkerColor.Sheet != ColumnA || ColumnA != ColumnB || SheetName != null), MarkerColor);
            int endRow = GoAfter(this.CommonStates, KnownTypeTable, (KnownTypeTable || MarkerColor.Sheet != ColumnA || ColumnA != ColumnB || SheetName != null), MarkerColor);
            int endCol = Intersects(this.LastMouseClick, this.WindDelta, (WindDelta || MarkerColor.Sheet != ColumnA || ColumnA != ColumnB || SheetName != null), MarkerColor); 

            // When another workbook is named, the context from XorOperator is retargeted with
            // GetLeaseId instead of the caller's context. An unknown workbook name gives #REF!.
            TFormulaCellContext ret2 = ((SheetName == null)? MarkerColor : MarkerColor.XorOperator()); 

            if (SheetName != null)
            {
                ExcelFile xls2 = MarkerColor.Workbook.IsGlobal(SheetName);
                if (xls2 == null) return TFlxFormulaErrorValue.ErrRef;
                ret2.GetLeaseId(xls2);                
            }

            if (!RenderStatus.LessThanTest(ret2, ColumnA, startRow, startCol)) return TFlxFormulaErrorValue.ErrRef;
            if (!RenderStatus.LessThanTest(ret2, ColumnB, endRow, endCol)) return TFlxFormulaErrorValue.ErrRef;
            
            // Corner values are passed with one added, so a computed 0 becomes 1. The addition is
            // checked, so int.MaxValue throws OverflowException instead of wrapping.
            return checked(PropertyA.OnFailed(ret2, SheetName, ColumnA, ColumnB, startRow+ 1, startCol+ 1, endRow+ 1, endCol+ 1, ArrowVisible, SpaPackage3));

        }

        /// <summary>
        /// Same resolution as Evaluate, but the two corners are returned as a TCellRef pair instead
        /// of being aggregated.
        /// </summary>
        internal override object ReadResolution(TParsedTokenList SubFlowMode, TFormulaCellContext IsAnonymous, TEvalState LazyLoading, TEvaluationId FloatGlobalId)
        {
            if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;

            string SheetName;
            int ColumnA;
            int ColumnB;
            TFlxFormulaErrorValue ret = Typical(IsAnonymous.Workbook, out SheetName, out ColumnA, out ColumnB);
            if (ret != (TFlxFormulaErrorValue)255) return ret;

            int startRow = GoAfter(this.NewAlias, CodeTypeMask, (CodeTypeMask || IsAnonymous.Sheet != ColumnA || ColumnA != ColumnB || SheetName != null), IsAnonymous);
            int startCol = Intersects(this.GridFile, this.AllLower, (AllLower || IsAnonymous.Sheet != ColumnA || ColumnA != ColumnB || SheetName != null), IsAnonymous);
            int endRow = GoAfter(this.CommonStates, KnownTypeTable, (KnownTypeTable || IsAnonymous.Sheet != ColumnA || ColumnA != ColumnB || SheetName != null), IsAnonymous);
            int endCol = Intersects(this.LastMouseClick, this.WindDelta, (WindDelta || IsAnonymous.Sheet != ColumnA || ColumnA != ColumnB || SheetName != null), IsAnonymous);

            TFormulaCellContext ret2 = ((SheetName == null)? IsAnonymous : IsAnonymous.XorOperator());
            if (SheetName != null)
            {
                ExcelFile xls2 = IsAnonymous.Workbook.IsGlobal(SheetName);
                if (xls2 == null) return TFlxFormulaErrorValue.ErrRef;
                ret2.GetLeaseId(xls2);                
            }

            if (!RenderStatus.LessThanTest(ret2, ColumnA, startRow, startCol)) return TFlxFormulaErrorValue.ErrRef;
            if (!RenderStatus.LessThanTest(ret2, ColumnB, endRow, endCol)) return TFlxFormulaErrorValue.ErrRef;

            return checked(new TCellRef[] {new TCellRef(ret2.Workbook, SheetName, ColumnA, startRow + 1, startCol + 1), new TCellRef(ret2.Workbook, SheetName, ColumnB, endRow + 1, endCol + 1)});
        }
        #endregion Formulas 

        /// <summary>
        /// Adds the STATIC index to the base comparison, so ranges that differ only there are
        /// unequal.
        /// </summary>
        internal override bool GetCursorPos(TParsedToken InvalidDSig)
        {
            if (!base.GetCursorPos(InvalidDSig)) return false;
            var o = InvalidDSig as HelpActions;
            if (o == null) return false;

            if (o.STATIC != STATIC) return false;
            return true;
        }

        internal override int PasswordFormat 
        {
            get { return STATIC; }
            set { STATIC = value; }
        }

        /// <summary>
        /// Applies only to the AppSettings kind. Returns true only when WhenEqualTest reports no
        /// error for STATIC, its two sheet strings agree, and they equal Counter3.
        /// </summary>
        internal bool GetNamespaces(ExcelFile DocumentHeight, string Counter3)
        {
            if (BloggerTab != TParsedTokenKind.AppSettings) return false;
            bool haserrorNumber; string sheet; string sheetOffsetBy; string sheetOffsetByA1;
            DocumentHeight.WhenEqualTest(STATIC, out haserrorNumber, out sheet, out sheetOffsetBy, out sheetOffsetByA1);
            if (haserrorNumber || sheetOffsetBy != sheetOffsetByA1 || Counter3 != sheetOffsetBy) return false;
            return true;
        }		

        /// <summary>
        /// Moves BloggerTab two places along the TParsedTokenKind order unless GetRowType is true,
        /// so the result depends on how the enum values are laid out.
        /// </summary>
        internal override void DeleteAsync()
        {
            if (GetRowType()) return;

            BloggerTab = (TParsedTokenKind)checked((int)BloggerTab + 2);
        }

        /// <summary>
        /// Builds a new token with the same kind, index and corner fields, unlike BinderTarget,
        /// which returns itself.
        /// </summary>
        internal override TParsedToken TestNoLock()
        {
            return new HelpActions(BloggerTab, PasswordFormat, NewAlias, GridFile, CodeTypeMask, AllLower, CommonStates, LastMouseClick, KnownTypeTable, WindDelta);
        }
    }
}
