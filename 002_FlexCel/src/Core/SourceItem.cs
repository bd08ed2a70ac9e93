/*
 * An ArrayRangeNode token with one extra integer that resolves a range which may span two sheet
 * indices and may point at another workbook named by GetFields. Evaluate and ReadResolution share
 * the same steps. They run error checks, compute two positions, optionally switch to the other
 * workbook's context, and run LessThanTest on both sheets.
 */
namespace FlexCel.Core
{
	internal class SourceItem : ArrayRangeNode 
	{
		/// <summary>
		/// The value is exposed through Ethnicity and compared in GetCursorPos.
		/// </summary>
		internal int InlineI8;
		
		internal SourceItem(TParsedTokenKind CorDebug, int ExplainEndKey, int CommitStampEnd, int BadExtension, bool LifetimeEvent, bool WorkerThreads):
			base(CorDebug, CommitStampEnd, BadExtension, LifetimeEvent, WorkerThreads)
		{
			InlineI8 = ExplainEndKey;
		}

		internal override object Evaluate(TParsedTokenList DataPath, SimpleList ReservedSeats, TRangeAggregator Departures, TEvalState IsListening, TEvaluationId InputProperty)
		{
			if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;
					
			string NewName;
			int SheetIndex;
			int SheetIndexToLoc;
			TFlxFormulaErrorValue fe = GetFields(ReservedSeats.Workbook, out NewName, out SheetIndex, out SheetIndexToLoc);
			// Any GetFields result other than the 0xFF value is returned as the formula result.
			if (fe != (TFlxFormulaErrorValue)0xFF) return fe;

			// The extra flag term is true when the context's sheet differs from SheetIndex, when
			// the two sheet indices differ, or when a workbook name is present; any one of these
			// sets the flag passed on.
			int r1 = NotJson3(Restart, CodeTypeMask, CodeTypeMask || ReservedSeats.Sheet != SheetIndex || SheetIndex != SheetIndexToLoc || NewName != null, ReservedSeats);
			int r2 = Intersects(HexInteger, Paths, Paths || ReservedSeats.Sheet != SheetIndex || SheetIndex != SheetIndexToLoc || NewName != null, ReservedSeats);
			// For a named workbook, the context from GetLookupName receives that workbook through
			// OnAdded, and ErrRef is returned when GetSchemaTable finds none.
			SimpleList SimpleList = NewName == null ? ReservedSeats : ReservedSeats.GetLookupName();
			if (NewName != null)
			{
				ExcelFile xls = ReservedSeats.Workbook.GetSchemaTable(NewName);
				if (xls == null) return TFlxFormulaErrorValue.ErrRef;
				SimpleList.OnAdded(xls);
			}
			if (!LessThanTest(SimpleList, SheetIndex, r1, r2)) return TFlxFormulaErrorValue.ErrRef;
			if (!LessThanTest(SimpleList, SheetIndexToLoc, r1, r2)) return TFlxFormulaErrorValue.ErrRef;

			// The same two positions are passed for both the row pair and the column pair.
			return Departures.OnFailed(SimpleList, NewName, SheetIndex, SheetIndexToLoc, r1 + 1, r2 + 1, r1 + 1, r2 + 1, IsListening, InputProperty);
		}

		internal override object ReadResolution(TParsedTokenList Predecessor, SimpleList IsFire, TEvalState RangeStart, TEvaluationId NoElement)
		{
			if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;
					
			string NewName;
			int SheetIndex;
			int SheetIndexToLoc;
			TFlxFormulaErrorValue fe = GetFields(IsFire.Workbook, out NewName, out SheetIndex, out SheetIndexToLoc);
			if (fe != (TFlxFormulaErrorValue)0xFF) return fe;
			int r1 = NotJson3(Restart, CodeTypeMask, CodeTypeMask || IsFire.Sheet != SheetIndex || SheetIndex != SheetIndexToLoc || NewName != null, IsFire);
			int r2 = Intersects(HexInteger, Paths, Paths || IsFire.Sheet != SheetIndex || SheetIndex != SheetIndexToLoc || NewName != null, IsFire);
			SimpleList SimpleList = NewName == null ? IsFire : IsFire.GetLookupName();
			if (NewName != null)
			{
				ExcelFile xls = IsFire.Workbook.GetSchemaTable (NewName);
				if (xls == null) return TFlxFormulaErrorValue.ErrRef;
				SimpleList.OnAdded (xls);
			}
			if (!LessThanTest(SimpleList, SheetIndex, r1, r2)) return TFlxFormulaErrorValue.ErrRef;
			if (!LessThanTest(SimpleList, SheetIndexToLoc, r1, r2)) return TFlxFormulaErrorValue.ErrRef;

            // A single TCellRef is returned when both sheet indices match; otherwise the result is
            // an array with one TCellRef for each sheet.
            if(SheetIndex == SheetIndexToLoc)
			    return new TCellRef(SimpleList.Workbook, NewName, SheetIndex, r1 + 1, r2 + 1);

            return new TCellRef[]{new TCellRef(SimpleList.Workbook, NewName, SheetIndex, r1 + 1, r2 + 1),
                new TCellRef(SimpleList.Workbook, NewName, SheetIndexToLoc, r1 + 1, r2 + 1)};
		}
		
		internal override bool GetCursorPos(TParsedToken ExceptionCode)
		{	
			if (!base.GetCursorPos(ExceptionCode)) return false;
			SourceItem other = ExceptionCode as SourceItem;
			if (other == null) return false;

			if (other.InlineI8 != InlineI8) return false;
			return true;
		}
		
		internal override int Ethnicity
		{
			get
			{
				return InlineI8;
			}
			set
			{
				InlineI8 = value;
			}
		}

		internal override void DeleteAsync()
		{
			if (GetRowType()) return;
			BloggerTab = (TParsedTokenKind)((int)BloggerTab + 2);
		}

        internal override TParsedToken TestNoLock()
		{
			// Constructor order is kind, InlineI8, then the two inherited values and their two
			// flags.
			return new SourceItem(BloggerTab, InlineI8, Restart, HexInteger, CodeTypeMask, Paths);
		}
	}
}
