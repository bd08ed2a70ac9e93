/*
 * Builds the PDF structure tree of a workbook: a Workbook element whose children are sheet
 * elements holding row and cell object ids. Callers set the next sheet's type and cell count with
 * NormalCurve, queue content with SetColorBgra and Encode, and mark the sheet finished with
 * AppendHeaders. Each TagsInPage call then opens the sheet if needed, flushes queued content into
 * it and closes it if marked; TagsTeardown closes any open sheet and writes the workbook element.
 */
using FlexCel.Pdf;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class UsingScope:IPdfTagActions
	{
		private ScreenFunction PendingContent;
		private readonly List<int> SheetIds = new List<int>();
		private GotoCase CurrentSheet;
		private int WorkbookId = -1;

		private int CellCount;

		private bool SheetEnded;

		private readonly bool Writable;

		private TSheetType SheetType;


		public UsingScope(bool writable)
		{
			Writable = writable;
		}

        #region IPdfTagActions Members

        public void TagsInPage(int pageNumber, IPdfPageTagger tagger)
		{
			// The workbook id is reserved on the first page so later closed sheets can refer to
			// it.
			if (WorkbookId <= 0) WorkbookId = tagger.GetObjectIds(1);

			if (CurrentSheet == null)
			{
				int SheetStart = tagger.GetObjectIds(1);
				// Rows needed for CellCount cells, rounded up. Example: if IgnoreMethods returned
				// 100, 250 cells give 249/100+1 = 3 rows, and 0 cells give -1/100+1 = 1.
				int RowCount = checked((CellCount - 1) / LeafNestType.IgnoreMethods(Writable) + 1);
				if (RowCount < 1) RowCount = 1;

				// Chart sheets get no row ids; -1 marks that.
				int RowStarts = SheetType != TSheetType.Chart? tagger.GetObjectIds(RowCount): -1;
				int CellStarts = tagger.GetObjectIds(CellCount);

				CurrentSheet = new GotoCase(SheetStart, RowStarts, RowCount, CellStarts, CellCount, Writable, SheetType);
			}

			// Queued content joins the current sheet, which is why the sheet is opened before this
			// and closed only after it.
			if (PendingContent != null)
			{
                PendingContent.ResetTimer(CurrentSheet, tagger);
				PendingContent = null;
			}

			if (SheetEnded)
			{
                CurrentSheet.OnLeaveScript(WorkbookId, tagger);
				SheetIds.Add(CurrentSheet.TypeResolver);
				CurrentSheet = null;
				SheetEnded = false;
			}
		}

		public void TagsTeardown(IPdfTeardownTagger tagger)
		{
			// No page was ever tagged, so no workbook id exists and nothing is written.
			if (WorkbookId < 0) return;
		    if (CurrentSheet != null)
		    {
		        CurrentSheet.OnLeaveScript(WorkbookId, tagger);
		        SheetIds.Add(CurrentSheet.TypeResolver);
		    }

		    tagger.AddStructTag(WorkbookId, -1, SheetIds, "Workbook", null);
		}

	    /// <summary>
	    /// Maps the element names used here to standard PDF structure types.
	    /// </summary>
	    public void DefineRoles(IPdfRoleTag roleTag)
		{
			roleTag.AddRole("Chart", "Figure");
			roleTag.AddRole("Chartsheet", "Sect");
			roleTag.AddRole("Diagram", "Figure");
			roleTag.AddRole("Dialogsheet", "Sect");
			roleTag.AddRole("Macrosheet", "Sect");
			roleTag.AddRole("TextBox", "Art");
			roleTag.AddRole("Workbook", "Document");
			roleTag.AddRole("Worksheet", "Sect");
		}
        #endregion

        internal void AppendHeaders()
		{
			SheetEnded = true;
		}

		internal void NormalCurve(TSheetType sheetType, int cellCount)
		{
			CellCount = cellCount;
			SheetType = sheetType;
		}

		internal void SetColorBgra(int index, string name, CustomFrame frame)
		{
			EnsurePendingContent();
			PendingContent.UnApply(index, name, frame);
		}

		private void EnsurePendingContent()
		{
			if (PendingContent == null) PendingContent = new ScreenFunction();
		}

		internal void Encode(int id, int start, int end)
		{
			EnsurePendingContent();
			PendingContent.CreateDB(id, start, end);
		}
	}
}
