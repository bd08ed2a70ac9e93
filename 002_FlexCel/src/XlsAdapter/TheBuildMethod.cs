/*
 * Drives virtual-mode reading: each cell is held in PrefixAlias until the next one arrives and is
 * then reported through ExcelFile.OnVirtualCellRead, together with the default and full list of
 * sheet names. The handler can pick another sheet through NextSheet. A change sets ORDERBY, which
 * stops further cells from being buffered, and an empty choice also sets UseGrouping; either flag
 * makes ServiceTypes true. A LookupGroup holds per-cell StatusForDto entries that are registered
 * by range.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	class TheBuildMethod
	{
		private int OpenIdCategory; //0 based
		private int FirstLineStart; //0 based
		private Immortal PrefixAlias;
		[Borrower]private readonly ExcelFile LastOperator;
		internal bool UseGrouping;
		internal bool ORDERBY;
		internal string Admin;
		private string[] Normals;
		public UnassignSeat GitBranchName;
		private readonly LookupGroup MinimumAge;

		public TheBuildMethod(ExcelFile NoCallback, V2Loader HasContent)
		{
			GitBranchName = new UnassignSeat(NoCallback, HasContent);
			MinimumAge = new LookupGroup();
			LastOperator = NoCallback;
		}

		public void SetShouldRaise()
		{
			GitBranchName.AddEnumMember();
			MinimumAge.Process1();
		}

		internal void ShortAndInt(int ValueIUser, int TitleCaps, Immortal ThreadName)
		{
			// Flushes the previously buffered cell before storing this one, using ValueIUser - 1
			// as the index into the sheet-name array.
			ViewEngines(ValueIUser - 1);

			if (!ORDERBY) //We ignore suppositions if what we get does not affect the current sheet.
			{
				OpenIdCategory = ValueIUser;
				FirstLineStart = TitleCaps;
				PrefixAlias = ThreadName;
			}
		}

		internal void ViewEngines(int ExtentWidth)
		{
			if (PrefixAlias.OnFound)
			{
				AppendToLog();
				// Nothing is buffered, so only the default name is set; an index past the end
				// gives null.
				Admin = ExtentWidth >= Normals.Length ? null : Normals[ExtentWidth];
				return;
			}

			AppendToLog();
			var OldNextSheet = ExtentWidth >= Normals.Length ? null : Normals[ExtentWidth];
			var vcr = new VirtualCellReadEventArgs(new CellValue(OpenIdCategory, FirstLineStart, PrefixAlias.FirstItem + 1, PrefixAlias.AddSort(GitBranchName, ref GitBranchName.LockOwners.LogOnMode.Received), PrefixAlias.OriginalPath), OldNextSheet, Normals);
			LastOperator.OnVirtualCellRead(LastOperator, vcr);
			Admin = vcr.NextSheet;
			if (Admin != OldNextSheet)
				ORDERBY = true;

			if (ORDERBY && String.IsNullOrEmpty(Admin))
				UseGrouping = true;
			
			// Resets to the empty value so that the same cell is never reported twice.
			PrefixAlias = Immortal.Weights;
		}

		private void AppendToLog()
		{
			if (Normals != null) return;

			// Names are loaded once, on first use. GetSheetName takes 1-based numbers, so index i
			// holds sheet i+1.
			Normals = new string[LastOperator.SheetCount];
			for (int i = 0; i < LastOperator.SheetCount; i++)
				Normals[i] = LastOperator.GetSheetName(i+1);
		}


		internal void AddDefinition(TXlsCellRange DeviceInfo, StatusForDto HasVariables)
		{
			MinimumAge.SaveNewValue(DeviceInfo, HasVariables);
		}

		internal StatusForDto SetRawPosition(int HttpNotFound, int IsSilhouette)
		{
			StatusForDto FormulaDefinition = MinimumAge.AddBaseType(HttpNotFound, IsSilhouette);
			if (FormulaDefinition == null) return null;
			// Returns null when the cell was not registered. Otherwise it builds a new entry at
			// the requested position that reuses the stored entry's StartListener(), EmptyView and
			// ToolbarIcon.
			return new StatusForDto(HttpNotFound, IsSilhouette, null, FormulaDefinition.StartListener(), null, null, FormulaDefinition.EmptyView, false, 0, FormulaDefinition.ToolbarIcon);
		}

		internal void GetValueAsLong()
		{
			var ScriptStateId = new VirtualCellStartReadingEventArgs(LastOperator);
			LastOperator.OnVirtualCellStartReading(LastOperator, ScriptStateId);
			UseGrouping = string.IsNullOrEmpty(ScriptStateId.NextSheet);
			Admin = ScriptStateId.NextSheet;
		}

		public bool ServiceTypes
		{
			get
			{
				return UseGrouping || ORDERBY;
				
			}
		}
	}
}
