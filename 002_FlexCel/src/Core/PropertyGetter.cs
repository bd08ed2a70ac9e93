/*
 * Models a reference to one cell on the current sheet: Restart holds the row and TextViewList the
 * column, with CodeTypeMask and AllLower as their flags. Evaluate and ReadResolution resolve both
 * coordinates through GoAfter and Intersects and return ErrRef when GetRowType is true or
 * LessThanTest fails; otherwise they report the cell with 1 added. ImportMethod and QuoteWraps
 * read the coordinates through the virtual TestDivRem and AddTerminal, so Model11 can combine them
 * with offsets, while GetStatistics and ByName edit them through GetIntensity.
 */
namespace FlexCel.Core
{
    internal class PropertyGetter : CastExpression
    {
        internal int Restart;
        /// <summary>
        /// The column is held as a short, so the constructor and ByName cast back from int.
        /// </summary>
        internal short TextViewList;
        internal bool CodeTypeMask;
        internal bool AllLower;
        internal PropertyGetter(TParsedTokenKind DesiredValue, int ChainIndex, int AlsoInPath,  bool InternalId, bool DaysFormat) : base(0, DesiredValue) 
		{
			Restart = ChainIndex;
			TextViewList = (short)AlsoInPath;
			CodeTypeMask = InternalId;
			AllLower = DaysFormat;
		}
        internal override object Evaluate(TParsedTokenList Nonces, TFormulaCellContext MyLookup, TRangeAggregator IsRejected, TEvalState ClassSize, TEvaluationId IsCollapsed)
        {
            if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;
			int XManager = GoAfter(Restart, CodeTypeMask, CodeTypeMask, MyLookup);
			int XManager1 = Intersects(TextViewList, AllLower, AllLower, MyLookup);
			if (!LessThanTest(MyLookup, MyLookup.Sheet, XManager, XManager1)) return TFlxFormulaErrorValue.ErrRef;
			// The cell is passed as both corners of a one-cell range, with an empty workbook name
			// and the current sheet as both sheet bounds.
			return (object)(IsRejected.OnFailed(MyLookup, "", MyLookup.Sheet, MyLookup.Sheet,  XManager + 1, XManager1 + 1, XManager + 1, XManager1 + 1, ClassSize, IsCollapsed));
        }
        
        internal override object ReadResolution(TParsedTokenList CastType, TFormulaCellContext MethodInfos, TEvalState TokenEndpoint, TEvaluationId EventId)
        {
            if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;
			int BalanceOperator = GoAfter(Restart, CodeTypeMask, CodeTypeMask, MethodInfos);
			int ForeignKeys = Intersects(TextViewList, AllLower, AllLower, MethodInfos);
			if (!LessThanTest(MethodInfos, MethodInfos.Sheet, BalanceOperator, ForeignKeys)) return TFlxFormulaErrorValue.ErrRef;
			// Same resolution as Evaluate, but it builds the single-cell result directly.
			return (object)(new TCellRef(MethodInfos.Workbook, MethodInfos.Sheet,  BalanceOperator + 1, ForeignKeys + 1));
        }
        
        internal override bool GetCursorPos(TParsedToken IsSpecialName)
        {
            // The as cast accepts subclasses, so any further distinction between them rests on
            // base.GetCursorPos.
            if (!base.GetCursorPos(IsSpecialName)) return false;
            PropertyGetter SimpleObject = IsSpecialName as PropertyGetter;
            if (SimpleObject == null) return false;            
            if (SimpleObject.Restart != Restart || SimpleObject.TextViewList != TextViewList || SimpleObject.CodeTypeMask != CodeTypeMask || SimpleObject.AllLower != AllLower) return false;
			return true;
        }
		
        internal int ImportMethod(int Employees)
        {
            // Returns the row as adjusted by offset Employees, with 0 as the extra term; the
            // arithmetic used depends on the subclass override of TestDivRem.
            return TestDivRem(Restart, CodeTypeMask, CodeTypeMask, Employees, 0);
        }
        
        internal int QuoteWraps(int DatetimeV2)
        {
            return AddTerminal(TextViewList, AllLower, AllLower, DatetimeV2, 0);
        }
        
        internal override void DeleteAsync()
        {
            if (GetRowType()) return;
            // Raises the kind by 6 unless GetRowType reports true.
            BloggerTab = (TParsedTokenKind)((int)BloggerTab + 6);
        }
		
        internal void GetStatistics(int ContinueToken, int BlacklistHosts, int PresetBorder, bool NamingStyle)
        {
            GetIntensity(ref Restart, ContinueToken, BlacklistHosts, PresetBorder, NamingStyle);
        }
        
        internal void ByName(int LineId, int AnyElement, int ADateTime, bool CanEvaluate)
        {
            // A short cannot be passed as ref int, so the column goes through a local and is cast
            // back.
            int TempTextViewList = TextViewList;
            GetIntensity(ref TempTextViewList, LineId, AnyElement, ADateTime, CanEvaluate);
            TextViewList = (short)TempTextViewList;
        }
        
        
        internal override TParsedToken TestNoLock()
        {
            // The clone copies the kind and the four cell fields directly.
            return new PropertyGetter(BloggerTab, Restart, TextViewList, CodeTypeMask, AllLower);
        }
    	
    }
    
}
