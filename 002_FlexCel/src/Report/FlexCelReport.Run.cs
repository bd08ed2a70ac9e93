using System;
using System.Collections.Generic;
using System.ComponentModel;
using FlexCel.Core;

namespace FlexCel.Report
{
	public partial class FlexCelReport : Component, IReportDataSets
	{
		#region Run
		/// <summary>
		/// Fills the template open in the workbook with the data registered in this report. The workbook is changed in
		/// place: sheets whose names are expressions over a data set become one sheet per record, every sheet's bands
		/// are filled, and the config sheet is removed.
		/// </summary>
		/// <param name="workbook">Workbook with the template.</param>
		public void Run(ExcelFile workbook)
		{
			Canceled = false;
			SelfId.Clear();
			OldOffset = workbook;
			AllBands = new TBandSet();
			ProductSum sheetData = new ProductSum();
			SimpleVaryBy nextRecord = new SimpleVaryBy();
			// Sheets are made active one by one, and copied or removed: the caller's sheet is found again by its id.
			Guid callerSheet = workbook.SheetID;
			try
			{
				// What the config sheet defines is read again on each run.
				CommitTimeout.Clear();
				ContainsKey.Clear();
				Event1.Clear();
				Label6 = new TReportDataSetList(true, this);

				SelfId.SetPhase(FlexCelReportProgressPhase.OrganizeData);
				int configSheet = 0;
				TestOneBinary(sheetData, nextRecord, ref configSheet);
				// The config sheet adds the expressions set from code to those in use (SetAssigned); without one, they are all there are.
				if (configSheet == 0) foreach (var k in VerMinor) CommitTimeout[k.Key] = k.Value;

				for (int sheet = 1; sheet <= workbook.SheetCount && !Canceled; sheet++)
				{
					if (sheet == configSheet) continue;
					SelfId.SetSheet(sheet);
					workbook.ActiveSheet = sheet;

					// A sheet made for a record of its data set reads that record: the first sheet of the data set
					// starts at the first record, and each copy after it moves to the next one.
					TBand data = sheetData[sheet];
					if (data != null)
					{
						if (nextRecord[sheet]) data.MoveNext(TBandMoveScope.All);
						else data.MoveFirst(TBandMoveScope.All);
					}

					FillSheet(data);
				}

				SelfId.SetPhase(FlexCelReportProgressPhase.FinalCleanup);
				if (configSheet > 0 && !Canceled) AddLocation(configSheet);
			}
			finally
			{
				foreach (TBand data in sheetData.Values)
				{
					if (data != null) data.ShortenThis(AllBands);
				}
				CreateChange();
				RunAnimateHide();
				SelfId.Clear();
				int active = workbook.GetSheetIndexFromID(callerSheet);
				if (active > 0) workbook.ActiveSheet = active;
			}
		}

		/// <summary>
		/// Reads the bands of the active sheet and fills them.
		/// </summary>
		/// <param name="sheetData">The band of the data set that the sheet's name reads, or null.</param>
		private void FillSheet(TBand sheetData)
		{
			TBand root = GetJobKeys(null, sheetData, string.Empty);
			List<TKeepTogetherRange> keepRowsTogether = new List<TKeepTogetherRange>();
			List<TKeepTogetherRange> keepColsTogether = new List<TKeepTogetherRange>();
			Test2793(ref root, false, keepRowsTogether, keepColsTogether);

			CharSpecBasics(keepRowsTogether, keepColsTogether);
			SetTimeRange(root);
			TSheetEndSettings item = new TSheetEndSettings();
			CreateWikiPage(root, item);
			if (Canceled) return;
			VisitElement(item, keepRowsTogether.Count > 0, keepColsTogether.Count > 0);
		}

		/// <summary>
		/// Starts the fill of a band tree: the step counter that the progress shows for the fill phase starts again.
		/// </summary>
		/// <param name="band">The root band about to be filled.</param>
		private void ComputeHashKey(TBand band)
		{
			SelfId.SetCounter(0);
		}

		/// <summary>
		/// Finishes a filled sheet: the rows and columns that autofit tags marked (or, with the global autofit of the
		/// autofit settings tag on, every row) are autofitted with the sheet's autofit settings; then, where the sheet's
		/// page-break tag set a percent of the used sheet (and a scale), the page breaks are laid as Excel would, which
		/// keeps the ranges marked to stay together on one page.
		/// </summary>
		/// <param name="item">What the tags of the sheet left for its end; -1 where no tag set it.</param>
		/// <param name="keepRows">True when ranges of rows were marked to stay together.</param>
		/// <param name="keepCols">True when ranges of columns were marked to stay together.</param>
		private void VisitElement(TSheetEndSettings item, bool keepRows, bool keepCols)
		{
			TAutofitInfo autofit = item.Autofit;
			if (autofit.AutofitType != TAutofitType.None)
				OldOffset.AutofitMarkedRowsAndCols(autofit.AutofitType == TAutofitType.Sheet, autofit.KeepSizes, autofit.Adjustment, autofit.AdjustmentFixed, autofit.MergedMode);
			if (item.AutoPageBreaksPercent < 0) return;
			OldOffset.AutoPageBreaks(item.AutoPageBreaksPercent, item.AutoPageBreaksScale < 0 ? 100 : item.AutoPageBreaksScale);
		}
		#endregion
	}
}
