/*
 * Extends the single-cell PropertyGetter with LoggerFactory, an int carried and compared with the
 * cell. Evaluate and ReadResolution get an optional workbook name and a first and last sheet from
 * ResetPassword, and return any error it reports. When a name is present they switch to that
 * workbook's context, then check the cell on both sheets and report it 1-based. GetCursorPos,
 * LineEnding, BindInvoke and TestNoLock all read or copy LoggerFactory along with the inherited
 * cell fields.
 */
namespace FlexCel.Core
{
    internal class NoopPublisher : PropertyGetter
    {
        /// <summary>
        /// This value is compared in GetCursorPos, exposed as LineEnding and handed to
        /// ExcelFile.OptimizePng in BindInvoke.
        /// </summary>
        internal int LoggerFactory;
        internal NoopPublisher(TParsedTokenKind StartCalled, int ViewName, int IntroSent, int CryptoKeyStore, bool Formats, bool IsCSSHack) : base(StartCalled, IntroSent, CryptoKeyStore, Formats, IsCSSHack) {
			LoggerFactory = ViewName;
		}
		
        internal override object Evaluate(TParsedTokenList LogOnType, TFormulaCellContext CustomMapper, TRangeAggregator ActualPolicies, TEvalState ScriptPack, TEvaluationId Compilation)
        {
            if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;
            string Qtypes;
            int Qt1, Qt2;
            TFlxFormulaErrorValue IntValue = ResetPassword(CustomMapper.Workbook, out Qtypes, out Qt1, out Qt2);
            // Evaluation continues only when the result is (TFlxFormulaErrorValue)255; any other
            // result is returned as it is.
            if (IntValue != (TFlxFormulaErrorValue)255) return IntValue;
			// The second flag argument becomes true when the flag is set, when the context's sheet
			// differs from the first sheet, when the two sheets differ, or when a workbook name is
			// present.
			int DestField = GoAfter(Restart, CodeTypeMask, CodeTypeMask || CustomMapper.Sheet != Qt1 || Qt1 != Qt2 || Qtypes != null, CustomMapper);
			int MyMessageType = Intersects(TextViewList, AllLower, AllLower || CustomMapper.Sheet != Qt1 || Qt1 != Qt2 || Qtypes != null, CustomMapper);

			// GetItemById is called only on the context XorOperator returns, never on the caller's
			// CustomMapper.
			TFormulaCellContext MyLookup = (Qtypes == null) ? CustomMapper : CustomMapper.XorOperator();
            if (Qtypes != null) 
            {
                ExcelFile SearchOrder = CustomMapper.Workbook.IsGlobal(Qtypes);
                // A workbook name that IsGlobal cannot find gives ErrRef.
                if (SearchOrder == null) return TFlxFormulaErrorValue.ErrRef;
                MyLookup.GetItemById(SearchOrder);
            }
            // The cell must pass LessThanTest on both the first and the last sheet.
            if (!LessThanTest(MyLookup, Qt1, DestField, MyMessageType)) return TFlxFormulaErrorValue.ErrRef;
            if (!LessThanTest(MyLookup, Qt2, DestField, MyMessageType)) return TFlxFormulaErrorValue.ErrRef;
			// The same 1-based cell goes in as both corners, along with the workbook name and both
			// sheets, so a resolved row 4 and column 0 become 5 and 1.
			return (object)(ActualPolicies.OnFailed(MyLookup, Qtypes, Qt1, Qt2, DestField + 1, MyMessageType + 1, DestField + 1, MyMessageType + 1, ScriptPack, Compilation));
		}
		
        internal override object ReadResolution(TParsedTokenList ForeignKeys, TFormulaCellContext AggregateType, TEvalState Int32N, TEvaluationId HostName)
        {
            if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;
            string SearchOrder;
            int SearchOrdinal, SearchOptions;
            TFlxFormulaErrorValue StringValue = ResetPassword(AggregateType.Workbook, out SearchOrder, out SearchOrdinal, out SearchOptions);
            if (StringValue != (TFlxFormulaErrorValue)255) return StringValue;
			int Key = GoAfter(Restart, CodeTypeMask, CodeTypeMask || AggregateType.Sheet != SearchOrdinal || SearchOrdinal != SearchOptions || SearchOrder != null, AggregateType);
			int NewLookup = Intersects(TextViewList, AllLower, AllLower || AggregateType.Sheet != SearchOrdinal || SearchOrdinal != SearchOptions || SearchOrder != null, AggregateType);

            TFormulaCellContext MyLookup = (SearchOrder == null) ? AggregateType : AggregateType.XorOperator();
            if (SearchOrder != null) 
            {
                ExcelFile SearchOrder1 = AggregateType.Workbook.IsGlobal(SearchOrder);
                if (SearchOrder1 == null) return TFlxFormulaErrorValue.ErrRef;
                MyLookup.GetItemById(SearchOrder1);
            }
            if (!LessThanTest(MyLookup, SearchOrdinal, Key, NewLookup)) return TFlxFormulaErrorValue.ErrRef;
            if (!LessThanTest(MyLookup, SearchOptions, Key, NewLookup)) return TFlxFormulaErrorValue.ErrRef;
            // Equal sheets give a single TCellRef, while different sheets give an array holding
            // the same cell once for each sheet.
            if (SearchOrdinal == SearchOptions) return new TCellRef(MyLookup.Workbook, SearchOrder, SearchOrdinal, Key + 1, NewLookup + 1);
			return new TCellRef[] {
                        new TCellRef(MyLookup.Workbook, SearchOrder, SearchOrdinal, Key + 1, NewLookup + 1),
                        new TCellRef(MyLookup.Workbook, SearchOrder, SearchOptions, Key + 1, NewLookup + 1)
                     };
        }
        
        internal override bool GetCursorPos(TParsedToken TestMember)
        {
            if (!base.GetCursorPos(TestMember)) return false;
            NoopPublisher PublicClass = TestMember as NoopPublisher;
            if (PublicClass == null) return false;       
            // Besides the base fields, only LoggerFactory is compared.
            if (PublicClass.LoggerFactory != LoggerFactory) return false;
			return true;
        }
        
        internal override int LineEnding
        {
            get
            {
                return LoggerFactory;
            }
            set
            {
                LoggerFactory = value;
            }
        }
        
        internal bool BindInvoke(ExcelFile RefNum, string FavoriteTeams)
        {
            // Only a CellReference3d token can match.
            if (BloggerTab != TParsedTokenKind.CellReference3d) return false;
            bool ServiceExists;
			string TestStrName, TestStrQualifier, TestOwner;
            RefNum.OptimizePng(LoggerFactory, out ServiceExists, out TestStrName, out TestStrQualifier, out TestOwner);

            // Returns true only if OptimizePng's first out value is false, its last two out
            // strings are equal, and FavoriteTeams equals them.
            if (ServiceExists || TestStrQualifier != TestOwner || FavoriteTeams != TestStrQualifier) return false;
            return true;
        }
        
		internal override void DeleteAsync() 
		{
			if (GetRowType()) return;
			// Raises the kind by 2 unless GetRowType reports true; ModelObject2 inherits this.
			BloggerTab = (TParsedTokenKind)((int)BloggerTab + 2);
		}
        
        internal override TParsedToken TestNoLock()
        {
            // The clone copies the kind, LoggerFactory and the four cell fields.
            return new NoopPublisher(BloggerTab ,LoggerFactory, Restart, TextViewList, CodeTypeMask, AllLower);
        }
    	
    }
}
