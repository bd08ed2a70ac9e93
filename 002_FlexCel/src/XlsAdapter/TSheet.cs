using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	//************************************************************
	/// <summary>
	/// One sheet of a workbook, as the sheet list (<see cref="TSheetList"/>) holds it: its
	/// bounds (begin and end records, kept by <see cref="ArraySeq_sbyte"/>), its options, columns,
	/// cells, drawing, notes, protection and page setup. Worksheets and dialog sheets are
	/// <see cref="TWorksheet"/>, macro sheets <see cref="CustomStore"/>, and sheets of other kinds
	/// <see cref="ModuleReader"/>.
	/// </summary>
	internal abstract partial class TSheet : ArraySeq_sbyte
	//************************************************************
	{
		#region Parts
		/// <summary>
		/// The workbook data this sheet belongs to.
		/// </summary>
		internal TWorkbookGlobals OpenId11;

		/// <summary>
		/// The identifier of this sheet; it does not change while the sheet lives, and the sheet
		/// list finds a sheet by it.
		/// </summary>
		internal readonly Guid IsControl;

		/// <summary>The sheet options (dialog flag, outline and sync settings).</summary>
		internal HostBase DefaultUser;
		/// <summary>The column list: widths, formats and options of the columns.</summary>
		internal TSheetColumns LocalId;
		/// <summary>The cells and rows of the sheet.</summary>
		internal TCellList FindContact;
		/// <summary>The chart records of the sheet (a chart sheet's chart; empty for other kinds).</summary>
		internal TChartRecords TokenMissing;
		/// <summary>The objects of the sheet (images, shapes, comments' boxes, controls).</summary>
		internal TDrawing NonceLock;
		/// <summary>The images of the page headers and footers.</summary>
		internal TDrawing EventUpdated;
		/// <summary>The notes (comments) of the sheet.</summary>
		internal TimedLock PARAMS;
		/// <summary>The protection of the sheet.</summary>
		internal SQLiteDelegate AllToDoItems;
		/// <summary>The page setup (margins, centering, printer settings).</summary>
		internal TSheetPageSetup RouteTries;
		/// <summary>
		/// The sheet's extra options: its tab color, and whether it is published and its conditional
		/// formats calculated; null when it has none.
		/// </summary>
		internal ParseMaster XmlOpenTag;
		/// <summary>The sheet's background image, or null.</summary>
		internal TaskCheckpoint BadPipe;
		/// <summary>The tables of the sheet.</summary>
		internal Service1 InvalidRequest;
		/// <summary>The hyperlinks of the sheet.</summary>
		internal BigIntOps PropertyTest;
		/// <summary>The merged cells of the sheet.</summary>
		internal TMergedCellList Executed;
		/// <summary>The conditional formats of the sheet.</summary>
		internal TConditionalFormatList ResetContent;
		/// <summary>The filter mode and kept extension of the sheet's autofilter.</summary>
		internal SheetAutoFilter Cres3;
		/// <summary>The single cells mapped to XML elements.</summary>
		internal Model1 vd50b16e54ca54c298aef6d2b9a1534f9;
		/// <summary>The code name of the sheet, or null when it has none.</summary>
		internal TCodeNameRecord CodeNameRecord;

		/// <summary>The slicer lists of the sheet (the slicer parts they point to), as the xlsx reader adds them.</summary>
		internal List<string> WindowTitle;
		/// <summary>The table slicer lists of the sheet (the slicer parts they point to), as the xlsx reader adds them.</summary>
		internal List<string> SimpleCharacters;
		/// <summary>The extension elements of the sheet that are kept as read and written back.</summary>
		internal TKeptXmlElementList le62f88aba6a74b27b3542ab3672bb40e;

		/// <summary>The timelines of the sheet (the ids of their references), as the xlsx reader adds them.</summary>
		internal List<RouteResponses> TryingToNotify;
		/// <summary>
		/// The query tables of the sheet, each the XML of its part as the xlsx reader read it, written back
		/// as they came.
		/// </summary>
		internal DeleteHelper z0de07fca5b604059b8ce8d0f9a4a6722;
		/// <summary>The pivot tables of the sheet, as the xlsx reader adds them.</summary>
		internal PivotTableList IgnoreFinal;
		#endregion

		#region Names the xlsx reader and writer use
		/// <summary>The slicers of the sheet, under the name the xlsx writer reads them by.</summary>
		internal List<string> d6d10ea9b03604cda975ed62e5834922b => WindowTitle;
		/// <summary>The table slicers of the sheet, under the name the xlsx writer reads them by.</summary>
		internal List<string> qb43d4b32581d4c049af3d75133686458 => SimpleCharacters;
		/// <summary>The timelines of the sheet, under the name the xlsx writer reads them by.</summary>
		internal List<RouteResponses> z83990a1715d1491fbdb1fea988b77e1c => TryingToNotify;

		/// <summary>
		/// Keeps an extension element of the sheet that is not read into its parts, so it is written
		/// back as it came.
		/// </summary>
		internal void GetScanner(TKeptXmlElement element)
		{
			TKeptXmlElementList.ForProperty(ref le62f88aba6a74b27b3542ab3672bb40e, element);
		}

		/// <summary>The hyperlinks of the sheet (<see cref="PropertyTest"/>), under the name the xls record target adds them by.</summary>
		internal BigIntOps Annotations => PropertyTest;

		/// <summary>
		/// The width an xls file gives column col (0 based), in 1/256 of a character; with bestFit the
		/// width is marked as measured by autofit.
		/// </summary>
		internal void RecordEvents(int col, int width, bool bestFit)
		{
			LocalId.SeatGrid(col, col, width);
			if (bestFit)
			{
				MyAsyncTarget block = LocalId.AddBeforeStop(col);
				if (block != null) block.FnDo10 |= 4;
			}
		}

		/// <summary>The single cells mapped to XML elements, under the name the xlsx reader uses.</summary>
		internal Model1 Model => vd50b16e54ca54c298aef6d2b9a1534f9;
		#endregion

		#region Bounds
		/// <summary>
		/// The record that opens the sheet (the same as <see cref="ArraySeq_sbyte.Source"/>).
		/// </summary>
		internal TBofRecord apiType
		{
			get { return Source; }
			set { Source = value; }
		}

		/// <summary>
		/// The record that closes the sheet (the same as <see cref="ArraySeq_sbyte.TableKeywords"/>).
		/// </summary>
		internal TEofRecord secPathSegment
		{
			get { return TableKeywords; }
			set { TableKeywords = value; }
		}
		#endregion

		#region Creation
		/// <summary>
		/// Builds the parts of a sheet. When isCopy and isClone are both true only the workbook and
		/// the id are set, and the caller fills every part. When only isCopy is true, the options,
		/// protection, page setup and views stay null here, for the caller to hand over from the
		/// sheet it copies.
		/// </summary>
		internal TSheet(TWorkbookGlobals parent, bool isCopy, bool isClone, Guid id, bool isMacro)
		{
			IsControl = id;
			OpenId11 = parent;
			if (isCopy && isClone) return;

			if (!isCopy)
			{
				DefaultUser = new HostBase();
			}
			// Made before the cells, which take it in their constructor.
			LocalId = new TSheetColumns(parent, false);
			FindContact = new TCellList(parent, LocalId, DefaultUser, isMacro);
			TokenMissing = new TChartRecords(parent);
			NonceLock = new TDrawing();
			EventUpdated = new TDrawing();
			// The drawings of the sheet make their records in the drawing groups of the workbook.
			NonceLock.DataReader = parent.DrawingGroup;
			EventUpdated.DataReader = parent.HeaderDrawingGroup;
			NonceLock.Workbook = parent.Xls;
			EventUpdated.Workbook = parent.Xls;
			PARAMS = new TimedLock();
			if (!isCopy)
			{
				AllToDoItems = new SQLiteDelegate();
				RouteTries = new TSheetPageSetup();
				IntentProperty = new TSheetWindowView[] { new TSheetWindowView() };
			}
			InvalidRequest = new Service1();
			PropertyTest = new BigIntOps();
			Executed = new TMergedCellList();
			ResetContent = new TConditionalFormatList();
			Cres3 = new SheetAutoFilter();
			vd50b16e54ca54c298aef6d2b9a1534f9 = new Model1();

			WindowTitle = new List<string>();
			SimpleCharacters = new List<string>();
			TryingToNotify = new List<RouteResponses>();
			z0de07fca5b604059b8ce8d0f9a4a6722 = new DeleteHelper();
			IgnoreFinal = new PivotTableList();
		}

		/// <summary>
		/// Makes a new, empty sheet of the same kind as this one.
		/// </summary>
		protected abstract TSheet OnMouseClick(TWorkbookGlobals parent, bool background, bool formula, Guid localUri);

		/// <summary>
		/// A new, empty sheet of the same kind and with the same id, to take the place of this one when the
		/// sheet is cleared: it gets its default records and keeps the code name of this sheet.
		/// </summary>
		internal TSheet CheckRethrow()
		{
			string codeName = CodeName;
			TSheet result = OnMouseClick(OpenId11, false, false, IsControl);
			result.MatchFor();
			result.ArglistCall(codeName, false);
			return result;
		}
		#endregion

		#region Sheet type
		/// <summary>
		/// The kind of this sheet (worksheet, dialog, chart, macro or other).
		/// </summary>
		internal abstract TSheetType SubPath { get; }

		/// <summary>The kind of this sheet, under the name the workbook reads it by.</summary>
		internal TSheetType _sheetType => SubPath;
		/// <summary>The kind of this sheet, under the name the xlsx writer reads it by.</summary>
		internal TSheetType ybd5d52be74d44e0a9df1657eb8501f85 => SubPath;
		/// <summary>The kind of this sheet, under the name the page-setup writer reads it by.</summary>
		internal TSheetType WriteOnce => SubPath;

		/// <summary>
		/// Off for this base class, and setting it changes nothing; macro sheets keep the value they
		/// are given.
		/// </summary>
		internal virtual bool IsIgnoreable
		{
			get { return false; }
			set { }
		}

		/// <summary>
		/// True for an international macro sheet, under the name the xlsx writer reads it by to pick
		/// the part it writes the sheet to: the same as <see cref="IsIgnoreable"/>.
		/// </summary>
		internal bool z992c6785a2d640728cdcba19920aa799 => IsIgnoreable;
		#endregion

		#region Windows
		/// <summary>
		/// The view of this sheet in each workbook window, in window order.
		/// </summary>
		internal TSheetWindowView[] IntentProperty;

		/// <summary>
		/// The kind of this sheet, as a new view is set up for it.
		/// </summary>
		internal TSheetType PendingBlock => SubPath;

		/// <summary>
		/// Puts back the objects of the sheet that do not resize (or move) with the cells at the size
		/// they had, once the row heights changed (after an autofit of the rows).
		/// </summary>
		internal void GetAllTypeMaps()
		{
			if (NonceLock != null) NonceLock.AddAllTypesOf(this);
		}

		/// <summary>
		/// The number of charts of the sheet: 1 for a chart sheet (its own chart), else the top-level
		/// objects of the drawing that hold a chart.
		/// </summary>
		internal int w721a5941756f430195a72be5d24f20ac
		{
			get
			{
				if (this is TChartSheet) return 1;
				if (NonceLock == null || NonceLock.RefType == null || NonceLock.RefType.Payment == null) return 0;
				int result = 0;
				for (int i = NonceLock.ObjectCount - 1; i >= 0; i--)
				{
					if (NonceLock.MatchNumber(i, null) != null) result++;
				}
				return result;
			}
		}

		/// <summary>
		/// Adds an empty view at the end, for a window added to the workbook; the caller sets it up.
		/// </summary>
		internal void ParseBlobEntry()
		{
			if (IntentProperty == null)
			{
				IntentProperty = new TSheetWindowView[1];
			}
			else
			{
				Array.Resize(ref IntentProperty, IntentProperty.Length + 1);
			}

			IntentProperty[IntentProperty.Length - 1] = new TSheetWindowView();
		}

		/// <summary>
		/// Sets the view of window <paramref name="window"/>, as read from a file. Windows that the
		/// workbook does not have are ignored.
		/// </summary>
		internal void RemoveLink(TSheetWindowView view, int window)
		{
			if (window < 0 || window >= OpenId11.ClauseHandlers.Length) return;

			if (IntentProperty == null)
			{
				IntentProperty = new TSheetWindowView[window + 1];
			}
			else if (window >= IntentProperty.Length)
			{
				Array.Resize(ref IntentProperty, window + 1);
			}

			IntentProperty[window] = view;
		}

		/// <summary>
		/// Removes the view of a window deleted from the workbook. An index outside the views is
		/// ignored.
		/// </summary>
		internal void CreateCommand(int window)
		{
			if (IntentProperty == null || IntentProperty.Length == 0) return;
			if (window < 0 || window >= IntentProperty.Length) return;

			TSheetWindowView[] views = new TSheetWindowView[IntentProperty.Length - 1];
			int j = 0;
			for (int i = 0; i < IntentProperty.Length; i++)
			{
				if (i != window)
				{
					views[j] = IntentProperty[i];
					j++;
				}
			}

			IntentProperty = views;
		}

		/// <summary>
		/// Makes sure there is at least one view, set up for the kind of this sheet.
		/// </summary>
		private void EnsureView()
		{
			if (IntentProperty == null || IntentProperty.Length == 0)
			{
				ParseBlobEntry();
				IntentProperty[0].AddMoreTask(SubPath);
			}
		}

		/// <summary>
		/// Gives the sheet one view for each window of the workbook (one when the workbook has no
		/// window list), each set up for the kind of this sheet.
		/// </summary>
		internal void GetTaskType()
		{
			int windows = OpenId11.ClauseHandlers == null ? 1 : OpenId11.ClauseHandlers.Length;

			if (IntentProperty == null)
			{
				IntentProperty = new TSheetWindowView[windows];
			}
			else if (IntentProperty.Length != windows)
			{
				Array.Resize(ref IntentProperty, windows);
			}

			for (int i = 0; i < windows; i++)
			{
				if (IntentProperty[i] == null) IntentProperty[i] = new TSheetWindowView();
				IntentProperty[i].AddMoreTask(SubPath);
			}
		}

		/// <summary>
		/// The last view of the sheet; a sheet with no view gets one first.
		/// </summary>
		internal TSheetWindowView a23f72c4729144a6daa6b79f20e7bbc01
		{
			get
			{
				EnsureView();
				return IntentProperty[IntentProperty.Length - 1];
			}
		}

		/// <summary>
		/// The last view of the sheet, under the name the record reader sets its pane and selections on.
		/// </summary>
		internal TSheetWindowView SymMethod => a23f72c4729144a6daa6b79f20e7bbc01;

		/// <summary>
		/// True when the sheet is selected in window <paramref name="window"/>.
		/// </summary>
		internal bool DoEscapeTest(int window)
		{
			return IntentProperty[window].NicknameRow.IsSelected;
		}

		/// <summary>
		/// Selects or unselects the sheet in window <paramref name="window"/>.
		/// </summary>
		internal void FromStringTest(int window, bool selected)
		{
			IntentProperty[window].NicknameRow.IsSelected = selected;
		}

		/// <summary>
		/// Makes this the sheet a new workbook opens on: it gets its views (one for each window) and is
		/// selected in each of them.
		/// </summary>
		internal void SetTop()
		{
			GetTaskType();
			for (int i = 0; i < IntentProperty.Length; i++)
			{
				FromStringTest(i, true);
			}
		}

		/// <summary>
		/// The zoom of the sheet in window <paramref name="window"/>; 100 when the view has no zoom.
		/// </summary>
		internal int HandleProvider(int window)
		{
			if (IntentProperty[window].Alias == null) return 100;
			return IntentProperty[window].Alias.Zoom;
		}

		/// <summary>
		/// Sets the zoom of the sheet in window <paramref name="window"/>, and the zoom of the view
		/// type that the window shows.
		/// </summary>
		internal void CreateMap(int window, int zoom)
		{
			TSheetWindowView view = IntentProperty[window];
			if (view.Alias == null) view.Alias = new TZoomFraction(100);
			view.Alias.Zoom = zoom;

			switch (GetViewType(window))
			{
				case TSheetViewType.Normal:
					view.NicknameRow.NormalZoom = zoom;
					return;
				case TSheetViewType.PageBreakPreview:
					view.NicknameRow.PageBreakZoom = zoom;
					return;
				case TSheetViewType.PageLayout:
					if (view.Inclock != null) view.Inclock.Zoom = zoom;
					return;
			}
		}

		/// <summary>
		/// The view type that window <paramref name="window"/> shows. Page break preview wins over
		/// page layout when both are set.
		/// </summary>
		private TSheetViewType GetViewType(int window)
		{
			TSheetWindowView view = IntentProperty[window];
			TSheetViewType viewType = TSheetViewType.Normal;

			if (view.Inclock != null && view.Inclock.PageLayoutView) viewType = TSheetViewType.PageLayout;
			if ((view.NicknameRow.SheetZoom & TSheetOptions.PageBreakView) != 0) viewType = TSheetViewType.PageBreakPreview;

			return viewType;
		}

		/// <summary>
		/// The view settings of the sheet in window <paramref name="window"/>: view type, zooms, rulers
		/// and white space.
		/// </summary>
		internal TSheetView SingleQuotes(int window)
		{
			TSheetWindowView view = IntentProperty[window];
			TSheetViewType viewType = GetViewType(window);
			int zoomNormal = view.NicknameRow.NormalZoom;
			int zoomPageBreakPreview = view.NicknameRow.PageBreakZoom;

			bool showWhitespace = true;
			bool showRulers = true;
			int zoomPageLayout = 0;

			if (view.Inclock != null)
			{
				showWhitespace = view.Inclock.WhitespaceVisible;
				showRulers = view.Inclock.RulerVisible;
				zoomPageLayout = view.Inclock.Zoom;
			}

			return new TSheetView(viewType, showWhitespace, showRulers, zoomNormal, zoomPageLayout, zoomPageBreakPreview);
		}

		/// <summary>
		/// Sets the view settings of the sheet in window <paramref name="window"/>. The zoom of the
		/// window becomes the zoom of the view type set; a zoom of 0 there means 100, or 60 for page
		/// break preview. A null value changes nothing.
		/// </summary>
		internal void TogglePause(TSheetView sheetView, int window)
		{
			if (sheetView == null) return;
			TSheetWindowView view = IntentProperty[window];

			if (view.Inclock == null)
			{
				view.Inclock = new FadeInFunction(sheetView.ZoomPageLayout, sheetView.ViewType == TSheetViewType.PageLayout, sheetView.ShowRulers, !sheetView.ShowWhitespace);
			}
			else
			{
				view.Inclock.Zoom = sheetView.ZoomPageLayout;
				view.Inclock.PageLayoutView = sheetView.ViewType == TSheetViewType.PageLayout;
				view.Inclock.RulerVisible = sheetView.ShowRulers;
				view.Inclock.WhitespaceVisible = sheetView.ShowWhitespace;
			}

			view.NicknameRow.NormalZoom = sheetView.ZoomNormal;
			view.NicknameRow.PageBreakZoom = sheetView.ZoomPageBreakPreview;

			if (view.Alias == null) view.Alias = new TZoomFraction(100);

			switch (sheetView.ViewType)
			{
				case TSheetViewType.Normal:
					view.NicknameRow.OptionFlags &= ~(int)TSheetOptions.PageBreakView;
					view.Alias.Zoom = ZoomOrDefault(sheetView.ZoomNormal, 100);
					return;
				case TSheetViewType.PageLayout:
					view.NicknameRow.OptionFlags &= ~(int)TSheetOptions.PageBreakView;
					view.Alias.Zoom = ZoomOrDefault(sheetView.ZoomPageLayout, 100);
					return;
				case TSheetViewType.PageBreakPreview:
					view.NicknameRow.OptionFlags |= (int)TSheetOptions.PageBreakView;
					view.Alias.Zoom = ZoomOrDefault(sheetView.ZoomPageBreakPreview, 60);
					return;
			}
		}

		private static int ZoomOrDefault(int zoom, int defaultZoom)
		{
			if (zoom == 0) return defaultZoom;
			return zoom;
		}
		#endregion

		#region Range operations
		/// <summary>
		/// Inserts range, rowCount times down and colCount times across, at (destRow, destCol) of this
		/// sheet (the one the change happens on), copying its contents into the new cells as copyMode
		/// says. The cells and notes shift and are copied by their lists; the merged cells, hyperlinks,
		/// conditional formats, data validations and tables shift with the inserted block (a table the block goes into grows), and those inside range are copied into
		/// it; the objects move (and the chart series and object formulas follow), those inside range are
		/// copied into it; the cells mapped to XML elements and the page breaks after whole inserted rows or columns shift.
		/// </summary>
		internal void CreateDb(TXlsCellRange range, int destRow, int destCol, int rowCount, int colCount, TRangeCopyMode copyMode, TFlxInsertMode insertMode, TCopyContext builder)
		{
			FindContact.RunAction(range, insertMode, destRow, destCol, rowCount, colCount, copyMode, builder);
			PARAMS.RunAction(range, insertMode, destRow, destCol, rowCount, colCount, copyMode, builder);

			Executed.TestTwoInt32s(range.InsertText(destRow, destCol, insertMode), rowCount, colCount, builder);
			if (copyMode != TRangeCopyMode.None) Executed.MatchDelegate(range, destRow, destCol, rowCount, colCount);
			TokenMissing.ClearPageImpl(range.InsertText(destRow, destCol, insertMode), rowCount, colCount, builder);
			NonceLock.ArrangeInsertRange(range.InsertText(destRow, destCol, insertMode), rowCount, colCount, builder);
			if (copyMode == TRangeCopyMode.All || copyMode == TRangeCopyMode.AllIncludingDontMoveAndSizeObjects || copyMode == TRangeCopyMode.OnlyFormulas)
				NonceLock.CopyObjectsInRange(range, destRow, destCol, rowCount, colCount, copyMode == TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, builder, builder.DoKeywordRole);

			PropertyTest.VisitAnyNode(range, insertMode, destRow, destCol, rowCount, colCount, copyMode, builder);
			InvalidRequest.WindowClosed(range, destRow, destCol, rowCount, colCount, copyMode, insertMode, builder);
			ResetContent.InsertAndCopy(range, destRow, destCol, rowCount, colCount, copyMode, insertMode, builder);
			NoTitle.InsertAndCopy(range, destRow, destCol, rowCount, colCount, copyMode, insertMode, builder);
			vd50b16e54ca54c298aef6d2b9a1534f9.ReplyTryAgain(range.InsertText(destRow, destCol, insertMode), rowCount, colCount, builder);
			ShiftPageBreaks(range.InsertText(destRow, destCol, insertMode), rowCount, colCount, false);
		}

		/// <summary>
		/// The page breaks follow whole rows (or columns) inserted or deleted in area, count times: those after them move,
		/// and those between deleted rows go.
		/// </summary>
		private void ShiftPageBreaks(TXlsCellRange area, int rowCount, int colCount, bool delete)
		{
			if (DefaultUser == null) return;
			if (rowCount > 0 && area.Left <= 0 && area.Right >= FlxConsts.Max_Columns)
			{
				if (delete) DefaultUser.Dialog.MyClassCleanup(area.Top, rowCount * area.RowCount);
				else DefaultUser.Dialog.MoveToRVA(area.Top, rowCount * area.RowCount);
			}
			if (colCount > 0 && area.Top <= 0 && area.Bottom >= FlxConsts.Max_Rows)
			{
				if (delete) DefaultUser.UserGuid.MyClassCleanup(area.Left, colCount * area.ColCount);
				else DefaultUser.UserGuid.MoveToRVA(area.Left, colCount * area.ColCount);
			}
		}

		/// <summary>
		/// Copies the cells of range in source (this sheet or another, of this workbook or of another one, as builder
		/// says) rowCount times down or colCount times across onto this sheet at (destRow, destCol), moving no cell,
		/// with the merged cells, the hyperlinks and, as the copy mode says, the objects inside range.
		/// </summary>
		internal void CopyRangeFrom(TSheet source, TXlsCellRange range, int destRow, int destCol, int rowCount, int colCount, TRangeCopyMode copyMode, TCopyContext builder)
		{
			FindContact.CopyRangeFrom(source.FindContact, range, destRow, destCol, rowCount, colCount, copyMode, builder);
			// Rows that received cells during the copy get a row record.
			FindContact.GetOwner(destRow);
			// The merged cells inside range are merged in each copy (all found before any is added, as the source may be this sheet).
			List<TXlsCellRange> copies = new List<TXlsCellRange>();
			for (int i = 0; i < source.Executed.AppendRecordTo(); i++)
			{
				TXlsCellRange merged = source.Executed.HiWord(i);
				if (merged == null || !range.HasRow(merged.Top - 1) || !range.HasRow(merged.Bottom - 1) || !range.HasCol(merged.Left - 1) || !range.HasCol(merged.Right - 1)) continue;
				for (int b = 0; b < Math.Max(1, Math.Max(rowCount, colCount)); b++)
				{
					copies.Add(merged.Dec().Offset(merged.Top - 1 + destRow - range.Top + (rowCount > 0 ? b * range.RowCount : 0), merged.Left - 1 + destCol - range.Left + (rowCount > 0 ? 0 : b * range.ColCount)));
				}
			}
			foreach (TXlsCellRange merged in copies) Executed.BasicDefault(merged);
			// The hyperlinks inside range go with each copy, as an inserting copy takes them (VisitAnyNode), and replace
			// those of the cells the copies overwrite; the links of this sheet are taken first, as the copies may overlap them.
			int copyCount = Math.Max(1, Math.Max(rowCount, colCount));
			TXlsCellRange dest = new TXlsCellRange(destRow, destCol, destRow + range.RowCount * (rowCount > 0 ? copyCount : 1) - 1, destCol + range.ColCount * (rowCount > 0 ? 1 : copyCount) - 1);
			BigIntOps links = source.PropertyTest;
			if (source == this) (links = new BigIntOps()).AddLeaseId(PropertyTest, range, 0, 0, builder);
			PropertyTest.CancelAll(dest);
			for (int b = 0; b < copyCount; b++)
			{
				PropertyTest.AddLeaseId(links, range, destRow - range.Top + (rowCount > 0 ? b * range.RowCount : 0), destCol - range.Left + (rowCount > 0 ? 0 : b * range.ColCount), builder);
			}
			if (copyMode == TRangeCopyMode.All || copyMode == TRangeCopyMode.AllIncludingDontMoveAndSizeObjects || copyMode == TRangeCopyMode.OnlyFormulas)
				NonceLock.CopyObjectsFrom(source.NonceLock, range, destRow, destCol, rowCount, colCount, copyMode == TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, builder);
		}

		/// <summary>
		/// Deletes range, rowCount times down and colCount times across, from this sheet (the one the
		/// change happens on), and closes the gap: cells, notes, merged cells, hyperlinks, conditional
		/// formats, tables, objects, cells mapped to XML elements and the page breaks of whole deleted rows or columns move up
		/// or left, and those inside range go.
		/// </summary>
		internal void MakeByteBlob(TXlsCellRange range, int rowCount, int colCount, TCopyContext builder)
		{
			FindContact.Sanity1(range, rowCount, colCount, builder);
			PARAMS.Sanity1(range, rowCount, colCount, builder);
			Executed.TestTwoInt32s(range, -rowCount, -colCount, builder);
			TokenMissing.ClearPageImpl(range, -rowCount, -colCount, builder);
			NonceLock.DeleteObjectsInRange(range, rowCount, colCount);
			NonceLock.ArrangeInsertRange(range, -rowCount, -colCount, builder);

			PropertyTest.MD5BigDataTest(range, rowCount, colCount, builder);
			InvalidRequest.CreateRevert(range, rowCount, colCount, builder);
			ResetContent.Delete(range, rowCount, colCount, builder);
			NoTitle.Delete(range, rowCount, colCount, builder);
			vd50b16e54ca54c298aef6d2b9a1534f9.UnitToString(range, -rowCount, -colCount, builder);
			ShiftPageBreaks(range, rowCount, colCount, true);
		}

		/// <summary>
		/// Tells this sheet that rowCount times the rows and colCount times the columns of range were
		/// inserted (positive counts) or deleted (negative counts) on another sheet, so the references of
		/// its formulas and notes to that sheet follow.
		/// </summary>
		internal void HomogenizeImpl(TXlsCellRange range, int rowCount, int colCount, TCopyContext builder)
		{
			FindContact.GetFoldingsAt(range, rowCount, colCount, builder);
			PARAMS.GetFoldingsAt(range, rowCount, colCount, builder);
			TokenMissing.ClearPageImpl(range, rowCount, colCount, builder);
			NonceLock.ArrangeInsertRange(range, rowCount, colCount, builder);
			NoTitle.ShiftOnOtherSheet(range, rowCount, colCount, builder);
		}

		/// <summary>
		/// Moves range of this sheet (the one the change happens on) so that its top left cell lands on
		/// (destRow, destCol); what was there before is replaced, and the merged cells, hyperlinks,
		/// conditional formats, tables and objects inside it move with it. With updateReferences, formulas (of
		/// cells, objects and chart series) that point at the moved cells follow them.
		/// </summary>
		internal void Rebalance(TXlsCellRange range, int destRow, int destCol, TCopyContext builder, bool updateReferences)
		{
			FindContact.GetCurrentUser(range, destRow, destCol, builder, updateReferences);
			PARAMS.GetCurrentUser(range, destRow, destCol, builder, updateReferences);
			Executed.JRawValue(range, destRow, destCol, builder);
			if (updateReferences) TokenMissing.GetRouteValues(range, destRow, destCol, builder);
			NonceLock.MoveObjectsInRange(range, destRow, destCol, builder, updateReferences);

			PropertyTest.ConvertItems(range, destRow, destCol, builder);
			InvalidRequest.Move(range, destRow, destCol, builder);
			ResetContent.Move(range, destRow, destCol, builder);
			NoTitle.Move(range, destRow, destCol, builder);
		}

		/// <summary>
		/// Tells this sheet that range was moved to (destRow, destCol) on another sheet, so the references
		/// of its formulas, objects and chart series to the moved cells follow them.
		/// </summary>
		internal void MarkFoldStart(TXlsCellRange range, int destRow, int destCol, TCopyContext builder)
		{
			FindContact.FullDelegate(range, destRow, destCol, builder);
			PARAMS.FullDelegate(range, destRow, destCol, builder);
			TokenMissing.GetRouteValues(range, destRow, destCol, builder);
			NonceLock.MoveObjectsInRange(range, destRow, destCol, builder, true);
			NoTitle.MoveOnOtherSheet(range, destRow, destCol, builder);
		}

		/// <summary>
		/// Clears range of this sheet without moving anything around it: its cells, the notes of those
		/// cells and the hyperlinks that lie wholly inside it are removed.
		/// </summary>
		internal void TestFunction(TXlsCellRange range)
		{
			FindContact.MoveArea(range);
			PARAMS.MoveArea(range);
			PropertyTest.CancelAll(range);
		}

		/// <summary>
		/// Before sheets are deleted from the workbook: hands the formulas of this sheet's cells to
		/// viewer, which notes their references to the sheets that go.
		/// </summary>
		internal void OnLeaveScript(TNameUsageMap viewer)
		{
			FindContact.IgnoreResponse(viewer);
		}
		#endregion

		#region Row heights and column widths
		/// <summary>
		/// The default height of the rows, in twips: the height of the sheet options, 255 when they
		/// have none.
		/// </summary>
		internal int PartId
		{
			get
			{
				if (DefaultUser.Owner == null) return 255;
				return DefaultUser.Owner.RowHeight;
			}
			set
			{
				DefaultUser.WriteMembers();
				DefaultUser.Owner.RowHeight = value;
			}
		}

		/// <summary>The default height of the rows, under the name the xlsx reader and writer use.</summary>
		internal int k420c358e9685490bbd7ca81de9587f01
		{
			get { return PartId; }
			set { PartId = value; }
		}

		/// <summary>
		/// The default height of the rows as shown: 0 when rows are hidden by default and, with
		/// <paramref name="visual"/>, the height that the default font gives when the height is not
		/// custom.
		/// </summary>
		internal int ExecuteSQL(bool visual)
		{
			return DefaultUser.ResetEnum(OpenId11, visual);
		}

		/// <summary>
		/// The height of a row (0 based), in twips. A row with no height of its own has the default
		/// height; with <paramref name="visual"/> a hidden row has height 0.
		/// </summary>
		internal int SerializeXNode(int row, bool visual)
		{
			int result = FindContact.DoXmlEscape(row, visual);
			if (result < 0) return ExecuteSQL(false);
			return result;
		}

		/// <summary>
		/// The signed sum of the heights of the rows from <paramref name="firstRow"/> up to, and not
		/// including, <paramref name="lastRow"/>, each in 1/255 of a twip; going up gives the same sum
		/// negated.
		/// </summary>
		internal long OnModulesAdded(int firstRow, int lastRow)
		{
			long result = 0;
			for (int row = firstRow; row < lastRow; row++)
			{
				result += SerializeXNode(row, true) * 255;
			}
			for (int row = firstRow; row > lastRow; row--)
			{
				result -= SerializeXNode(row - 1, true) * 255;
			}
			return result;
		}

		/// <summary>
		/// The width of a column (0 based), in 1/256 of a character. A column with no block, one that
		/// takes the default width, or a hidden one of width 0 has the default width; with
		/// <paramref name="visual"/> a hidden column has width 0.
		/// </summary>
		internal int RunAsPrompt(int col, bool visual)
		{
			MyAsyncTarget column = LocalId.AddBeforeStop(col);
			if (column == null) return LocalId.SyncCount;
			bool hidden = (column.FnDo10 & 1) == 1;
			if (visual && hidden) return 0;
			if (column.RequireColumns()) return LocalId.SyncCount;
			if (column.LetfnSym == 0 && hidden) return LocalId.SyncCount;
			return column.LetfnSym;
		}
		#endregion

		#region Code name and tab color
		/// <summary>
		/// The code name of the sheet; an empty string when it has none.
		/// </summary>
		internal string CodeName
		{
			get
			{
				if (CodeNameRecord == null) return string.Empty;
				return CodeNameRecord.OperatorsMask;
			}
		}

		/// <summary>The code name of the sheet, under the name the workbook reads it by.</summary>
		internal string SheetName => CodeName;

		/// <summary>
		/// Sets the code name of the sheet; null or an empty string removes it. With
		/// <paramref name="check"/> an invalid name throws.
		/// </summary>
		internal void ArglistCall(string codeName, bool check)
		{
			if (codeName == null || codeName.Length == 0)
			{
				CodeNameRecord = null;
				return;
			}

			if (check) TCodeNameRecord.BoolValueBasic(codeName, true);
			CodeNameRecord = new TCodeNameRecord(codeName);
		}

		/// <summary>
		/// The color of the sheet's tab; automatic when it has none.
		/// </summary>
		internal TExcelColor OnMouseHover()
		{
			if (XmlOpenTag == null) return TExcelColor.Automatic;
			return XmlOpenTag.LocalTimeTest();
		}

		/// <summary>
		/// Sets the color of the sheet's tab; automatic removes it.
		/// </summary>
		internal void ReadInt16(TExcelColor tabColor)
		{
			if (tabColor.IsAutomatic)
			{
				XmlOpenTag = null;
				return;
			}

			if (XmlOpenTag == null) XmlOpenTag = new ParseMaster(tabColor);
			else XmlOpenTag.RenderContacts(tabColor);
		}
		#endregion

		#region Protection
		/// <summary>
		/// What the protection of the sheet protects. A missing objects or scenarios record means
		/// they are protected; the extended record, when the sheet has it, decides those two and the
		/// rest, and without it cells can be selected.
		/// </summary>
		internal TSheetProtectionOptions GetMsgTypeId()
		{
			TSheetProtectionOptions protection = new TSheetProtectionOptions();
			SQLiteDelegate records = AllToDoItems;

			protection.Contents = records.LowerBounds != null && records.LowerBounds.IsEnabled;
			protection.Objects = records.VimBufferImpl == null || records.VimBufferImpl.IsEnabled;
			protection.Scenarios = records.JsonMetadata2 == null || records.JsonMetadata2.IsEnabled;

			ValueConverter ext = records.FlagSealed;
			if (ext != null)
			{
				// Objects and scenarios are kept inverted in the extended record.
				protection.Objects = !ext.PopMode(0);
				protection.Scenarios = !ext.PopMode(1);
				protection.CellFormatting = ext.PopMode(2);
				protection.ColumnFormatting = ext.PopMode(3);
				protection.RowFormatting = ext.PopMode(4);
				protection.InsertColumns = ext.PopMode(5);
				protection.InsertRows = ext.PopMode(6);
				protection.InsertHyperlinks = ext.PopMode(7);
				protection.DeleteColumns = ext.PopMode(8);
				protection.DeleteRows = ext.PopMode(9);
				protection.SelectLockedCells = ext.PopMode(10);
				protection.SortCellRange = ext.PopMode(11);
				protection.EditAutoFilters = ext.PopMode(12);
				protection.EditPivotTables = ext.PopMode(13);
				protection.SelectUnlockedCells = ext.PopMode(14);
			}
			else
			{
				protection.SelectLockedCells = true;
				protection.SelectUnlockedCells = true;
			}

			return protection;
		}

		/// <summary>
		/// Sets what the protection of the sheet protects; null means nothing is protected.
		/// </summary>
		internal void WarnException(TSheetProtectionOptions protection)
		{
			SQLiteDelegate records = AllToDoItems;
			if (protection == null) protection = new TSheetProtectionOptions(false);

			if (records.LowerBounds == null) records.LowerBounds = new EmbossEffect();
			records.LowerBounds.IsEnabled = protection.Contents;

			if (records.JsonMetadata2 == null) records.JsonMetadata2 = new CurvesData();
			records.JsonMetadata2.IsEnabled = protection.Scenarios;

			if (records.VimBufferImpl == null) records.VimBufferImpl = new DataBuilder();
			records.VimBufferImpl.IsEnabled = protection.Objects;

			if (records.FlagSealed == null) records.FlagSealed = new ValueConverter();
			ValueConverter ext = records.FlagSealed;
			ext.TestMapMember(0, !protection.Objects);
			ext.TestMapMember(1, !protection.Scenarios);
			ext.TestMapMember(2, protection.CellFormatting);
			ext.TestMapMember(3, protection.ColumnFormatting);
			ext.TestMapMember(4, protection.RowFormatting);
			ext.TestMapMember(5, protection.InsertColumns);
			ext.TestMapMember(6, protection.InsertRows);
			ext.TestMapMember(7, protection.InsertHyperlinks);
			ext.TestMapMember(8, protection.DeleteColumns);
			ext.TestMapMember(9, protection.DeleteRows);
			ext.TestMapMember(10, protection.SelectLockedCells);
			ext.TestMapMember(11, protection.SortCellRange);
			ext.TestMapMember(12, protection.EditAutoFilters);
			ext.TestMapMember(13, protection.EditPivotTables);
			ext.TestMapMember(14, protection.SelectUnlockedCells);
		}
		#endregion

		#region Default values
		/// <summary>
		/// Gives the sheet the records it needs and did not read: the begin record for its kind,
		/// the end record, the required sheet options and page setup, and one view for each
		/// workbook window. Records read from a file are kept.
		/// Derived sheet kinds can add their own defaults.
		/// </summary>
		internal virtual void MatchFor()
		{
			if (Source == null) Source = TBofRecord.EnumeratorTest(SubPath);
			if (TableKeywords == null) TableKeywords = new TEofRecord();
			if (DefaultUser != null) DefaultUser.WriteMembers();
			if (RouteTries != null) RouteTries.WriteRaw(false);
			GetTaskType();
		}

		/// <summary>
		/// Makes sure the sheet options have the parts that writing them needs (outline levels and
		/// default row height), making them with their defaults when missing; outline levels the file
		/// did not give are taken from the rows and columns, as the xls save does.
		/// </summary>
		internal void NotOfType()
		{
			DefaultUser.WriteMembers();
			// ShowAll works them out once and clears its flag; the flag stays for the saves after this one.
			bool levelsToWorkOut = DefaultUser.Trials.CenterBefore;
			DefaultUser.ShowAll(FindContact, LocalId);
			DefaultUser.Trials.CenterBefore = levelsToWorkOut;
		}

		/// <summary>
		/// Before the part of the sheet in an xlsx file is read: the sheet gets the records it needs and an
		/// xlsx part has none of (the begin and end records, the parts of the sheet options, the page setup
		/// and one view for each window), so what the part holds is read over them, as a sheet read from
		/// an xls file gets them after its records (<see cref="MatchFor"/>).
		/// </summary>
		internal void GetBundles()
		{
			MatchFor();
		}
		#endregion

		#region Save
		/// <summary>
		/// Gives every row of the cells that holds cells and has no row record a default one, so the
		/// row is measured and written; the workbook does this for each sheet after loading a file and
		/// before saving one.
		/// </summary>
		internal void CreateTableOk()
		{
			FindContact.GetOwner(0);
		}

		/// <summary>
		/// Puts the box of each note where its cell is now, before the sheet is saved: the notes keep
		/// their boxes' offsets from their cells, and rows and columns may have moved or changed size
		/// since the boxes were placed.
		/// </summary>
		internal void QueueWorkItem()
		{
			PARAMS.SetProxy(this);
		}

		/// <summary>
		/// Writes the records of a worksheet, dialog or macro sheet to an xls file, in file order: the
		/// begin record, the calculation options of the workbook, the sheet options, the page setup, the
		/// background image, the protection, the columns, the scenarios, the AutoFilter, the dimensions,
		/// rows and cells, the objects and notes, the pivot table views, the data consolidation, one view
		/// for each workbook window, the custom views, the standard width, the merged cells, the query
		/// tables, the hyperlinks, the data validations, the code name, the tab color, the sheet
		/// protection options, the tables (list objects) and the end record. With a range (0-based) only the cells, columns,
		/// custom views, merged cells, hyperlinks and data validations inside it are written, and no
		/// objects, notes or kept record blocks; a null range writes the whole sheet. Dialog sheets
		/// have no background, AutoFilter, standard width, merged cells, hyperlinks or data
		/// validations, and only the first
		/// protection records. <see cref="ApplyTo"/> and <see cref="SetupContent"/> measure the same
		/// records, so the three must change together.
		/// </summary>
		internal void DoImpersonate(IXlsStreamWriter writer, TSaveData data, TXlsCellRange range)
		{
			if (Source == null || TableKeywords == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);
			bool isDialog = SubPath == TSheetType.Dialog;

			Source.SaveToStream(writer, data, 0);
			OpenId11.ForceJson.WriteSheetRecords(writer);
			DefaultUser.DropTable(FindContact, LocalId, writer, data, range);
			RouteTries.ClearSubject(writer, data, Guid.Empty);
			if (!isDialog && BadPipe != null) BadPipe.SaveToStream(writer, data, 0);

			if (isDialog)
			{
				AllToDoItems.IdentitySingle(writer, data);
				LocalId.WriteAsset(writer, data);
			}
			else
			{
				AllToDoItems.SaveModule(writer, data);
				LocalId.CreateTarget(writer, data, range);
				if (range == null) GroupWatermark.WriteTo(writer, data);
				Cres3.StaticEvents.CreateFolder(writer, data);
			}

			FindContact.ReverseRule(writer, data, range);
			if (range == null)
			{
				NonceLock.GetAllValues(writer, data);
				EventUpdated.GetAllValues(writer, data);
				PARAMS.ReverseRule(writer, data, null);
				BannerArt.WriteTo(writer, data);
				OutAccess.WriteTo(writer, data);
			}

			for (int i = 0; i < IntentProperty.Length; i++)
			{
				IntentProperty[i].SaveToStream(writer, data, isDialog);
			}
			SubtractRole.GenerateArgs(writer, data, range);

			if (!isDialog)
			{
				LocalId.OnFrameEnter(writer);
				Executed.WriteMerged(writer, data, range);
				AsyncEndpoint.ResolveUrl(ResetContent, writer, data, range);
				if (range == null) Lpart.WriteTo(writer, data);
				PropertyTest.VerifyAssigned(writer, data, range);
				NoTitle.WriteXls(writer, data, range);
			}

			if (CodeNameRecord != null) CodeNameRecord.SaveToStream(writer, data, 0);
			if (XmlOpenTag != null) XmlOpenTag.SaveToStream(writer, data, 0);
			AllToDoItems.ForceSync(writer, data);
			// The tables (list objects) of the sheet as read: FEATHEADR11, FEAT11/FEAT12, LIST12 and their AUTOFILTER12 and SORTDATA.
			if (range == null) Adaptor.SimpleType(writer, data, 0);
			// The records of the sheet kept as read (those the loader does not know), before its end.
			if (range == null) PixClose.SimpleType(writer, data, 0);

			TableKeywords.SaveToStream(writer, data, 0);
		}

		/// <summary>
		/// The size of the records <see cref="DoImpersonate"/> writes for a range (0-based), or for the
		/// whole sheet when range is null.
		/// </summary>
		private long MeasureRecords(TXlsCellRange range)
		{
			if (Source == null || TableKeywords == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);
			bool isDialog = SubPath == TSheetType.Dialog;

			long result = Source.TotalStreamSize() + CalcOptions.SheetRecordsSize + DefaultUser.FindSection(range) + RouteTries.AddOAuthData();
			if (!isDialog && BadPipe != null) result += BadPipe.TotalStreamSize();

			if (isDialog)
			{
				result += AllToDoItems.CalendarExists();
				result += TWordRecordWriter.EqualBytes();
			}
			else
			{
				result += AllToDoItems.TranslateCount();
				result += LocalId.GetUsage(range);
				if (range == null) result += GroupWatermark.DataSize;
				result += Cres3.StaticEvents.CreateOne();
			}

			result += FindContact.ParseFontStyle(range);
			if (range == null)
			{
				result += NonceLock.IsNullableInt();
				result += EventUpdated.IsNullableInt();
				result += PARAMS.ParseFontStyle(null);
				result += BannerArt.DataSize;
				result += OutAccess.DataSize;
			}

			for (int i = 0; i < IntentProperty.Length; i++)
			{
				result += IntentProperty[i].TotalStreamSize(isDialog);
			}
			result += SubtractRole.GetCastType(range);

			if (!isDialog)
			{
				result += LocalId.ReadElem();
				result += Executed.MergedSize(range);
				result += AsyncEndpoint.TestAndInNotIn(ResetContent, range, OpenId11);
				if (range == null) result += Lpart.DataSize;
				result += PropertyTest.TDivEx(range);
				result += NoTitle.XlsSize(OpenId11, range);
			}

			if (CodeNameRecord != null) result += CodeNameRecord.TotalStreamSize();
			if (XmlOpenTag != null) result += XmlOpenTag.TotalStreamSize();
			result += AllToDoItems.CollectText();
			if (range == null) result += Adaptor.DataSize;
			if (range == null) result += PixClose.DataSize;

			return result + TableKeywords.TotalStreamSize();
		}

		/// <summary>
		/// The size of the whole sheet in an xls file, as <see cref="DoImpersonate"/> writes it.
		/// </summary>
		internal override long ApplyTo(TEncryptionData formulaCellArray, bool strict)
		{
			return MeasureRecords(null);
		}

		/// <summary>
		/// The size in an xls file of the part of the sheet inside range (0-based), as
		/// <see cref="DoImpersonate"/> writes it.
		/// </summary>
		internal override long SetupContent(int optimizedContextHashId, TXlsCellRange optimizedRange, TEncryptionData optimized2DFormulaCellArray, bool formulaIsArrayFormulaRange)
		{
			return MeasureRecords(optimizedRange);
		}
		#endregion

		#region Sheet copied
		/// <summary>
		/// A new sheet of the same kind for the workbook the copy context writes to (its ScssOption),
		/// that takes this sheet's settings but none of its contents: the begin and end records, the
		/// sheet options, the page setup, the protection, the default and standard column widths, a copy
		/// of each view, the tab color, the background image and the kept extension elements. Cells,
		/// columns, objects and the rest start empty, for a range copy to fill; the code name is left
		/// out, as two sheets cannot share one.
		/// </summary>
		internal TSheet Backslashes(TCopyContext context)
		{
			TWorkbookGlobals parent = context.ScssOption ?? OpenId11;
			TSheet result = OnMouseClick(parent, true, false, Guid.NewGuid());

			result.Source = (TBofRecord)TBaseRecord.CopyOrNull(Source, context);
			result.TableKeywords = (TEofRecord)TBaseRecord.CopyOrNull(TableKeywords, context);
			result.DefaultUser = DefaultUser == null ? new HostBase() : DefaultUser.ExitThread(context);
			// The cells read the default row height from the sheet options, so they are made again
			// over the copied ones.
			result.FindContact = new TCellList(parent, result.LocalId, result.DefaultUser, FindContact.VersionStacks);
			result.LocalId.SetIndexRecord = LocalId.SetIndexRecord;
			result.LocalId.EnsureBlockThreshold = LocalId.EnsureBlockThreshold;
			result.RouteTries = RouteTries == null ? new TSheetPageSetup() : RouteTries.ContainsGetter(context);
			result.AllToDoItems = SQLiteDelegate.PushToken(AllToDoItems, context);

			if (IntentProperty != null)
			{
				result.IntentProperty = new TSheetWindowView[IntentProperty.Length];
				for (int i = 0; i < IntentProperty.Length; i++)
				{
					result.IntentProperty[i] = IntentProperty[i] == null ? null : IntentProperty[i].Clone(context);
				}
			}
			result.GetTaskType();

			result.XmlOpenTag = (ParseMaster)TBaseRecord.CopyOrNull(XmlOpenTag, context);
			result.BadPipe = (TaskCheckpoint)TBaseRecord.CopyOrNull(BadPipe, context);
			result.le62f88aba6a74b27b3542ab3672bb40e = TKeptXmlElementList.GetRootScope(le62f88aba6a74b27b3542ab3672bb40e);
			return result;
		}
		#endregion

		#region Sheet copied in its workbook
		/// <summary>
		/// A copy of source inside its workbook: its settings, views and kept elements (see <see cref="Backslashes"/>)
		/// and its contents (see <see cref="TakeContents"/>).
		/// </summary>
		internal static TSheet ChooseReader(TSheet source, TCopyContext context)
		{
			TSheet result = source.Backslashes(context);
			result.TakeContents(source, context);
			return result;
		}

		/// <summary>
		/// This empty sheet takes the contents of source (a sheet of this workbook or of the workbook the copy context
		/// reads), each part made for the copy context: its columns, a chart sheet's chart, its rows (their records and
		/// cells; text from another workbook goes to this workbook's shared strings), its merged cells, its drawing
		/// (objects, pictures and the boxes of the notes) and the images of its page headers and footers, its notes
		/// (each pointing at the copy of its box), its hyperlinks, its conditional formats and data validations (with
		/// their formulas), its autofilter records, its tables (each under a name of its own in the workbook) and its
		/// cells mapped to XML elements. Its pivot tables, slicers, timelines and query tables are not copied.
		/// </summary>
		internal void TakeContents(TSheet source, TCopyContext context)
		{
			LocalId.WeakSeparator(source.LocalId);
			FindContact.OpenService(source.FindContact, context);
			for (int row = 0; row < source.FindContact.oc35139c6e941408bae3911419038ee0c; row++)
			{
				TRowRecord rowRecord = source.FindContact.ToBigInt(row).BusyWorkers;
				if (rowRecord != null) FindContact.ToBigInt(row).BusyWorkers = (TRowRecord)TBaseRecord.CopyOrNull(rowRecord, context);
			}
			for (int i = 0; i < source.Executed.AppendRecordTo(); i++)
			{
				TXlsCellRange merged = source.Executed.HiWord(i);
				if (merged != null) Executed.BasicDefault(merged.Dec());
			}
			// The notes point at the boxes of their copies, which the drawings make under one copy of the context.
			context.ToLineRange();
			NonceLock.TakeDrawing(source.NonceLock, context);
			EventUpdated.TakeDrawing(source.EventUpdated, context);
			// A chart sheet's chart records point at the shapes on the chart in the drawing's copy.
			TokenMissing = source.TokenMissing.TestInc(context, NonceLock.RefType);
			PARAMS.OpenService(source.PARAMS, context);
			PARAMS.CheckField(NonceLock, this, false, context.Exporter);
			PropertyTest.CreateSession(source.PropertyTest, context);
			for (int i = 0; i < source.ResetContent.h3e7b7e731a0d429cbe63171117d32988; i++)
			{
				ResetContent.FixUpOldFormat(source.ResetContent[i].TestHelloWorld(context));
			}
			Cres3 = source.Cres3.IsNotHidden(context);
			NoTitle.CopyFrom(source.NoTitle, context);
			// A table's copy takes a name of its own in the workbook, and its uid from the sheet it goes to.
			context.IoDispatcher = this;
			source.InvalidRequest.TestYearChange(InvalidRequest, context);
			source.vd50b16e54ca54c298aef6d2b9a1534f9.ReadFatSection(vd50b16e54ca54c298aef6d2b9a1534f9, context);
		}

		/// <summary>
		/// Once the copy is in the sheet list (the context's IoDispatcher), its formulas, its chart's series and
		/// its objects' formulas (with the series of their charts) are made to point at the sheets as they are now.
		/// </summary>
		internal void SumAggregate(TCopyContext context)
		{
			FindContact.GetIdGenerator(context);
			TokenMissing.GoToState(context);
			NonceLock.SheetCopied(context);
		}
		#endregion

		#region Sheet removed or formats copied
		/// <summary>
		/// Releases the contents of a sheet that was taken out of the sheet list: each row of its cells
		/// and of its notes is released (with the formula data the cells keep), and the lists are left
		/// empty.
		/// </summary>
		internal void GetStore()
		{
			FindContact.EmitOperation();
			PARAMS.EmitOperation();
		}

		/// <summary>
		/// Takes the row and column formatting of <paramref name="source"/>: its default row height,
		/// its columns (widths, formats and options, replacing the ones this sheet had) and its rows.
		/// </summary>
		internal void TestFindModulo(TSheet source)
		{
			DefaultUser.NoSecret(source.DefaultUser);
			LocalId.TryCreate();
			LocalId.WeakSeparator(source.LocalId);
			FindContact.NoFormatting(source.FindContact);
		}
		#endregion

		#region Range cleared as an array
		/// <summary>
		/// Clears the values and formulas of the cells in range (0-based) and keeps their formats: each
		/// such cell becomes a blank cell with the format it had.
		/// </summary>
		internal void AsInt64Test(TXlsCellRange range)
		{
			FindContact.ExportGraph(range);
		}
		#endregion

		#region AutoFilter
		/// <summary>
		/// After the cells from row top to bottom and column left to right (0-based) of this sheet
		/// (0-based sheetIndex) were inserted, copied, deleted or moved there: when the header row of the sheet's
		/// AutoFilter lies in that block, and with <paramref name="resetFilter"/> (columns moved), the
		/// drop-down arrows are made again over the columns the filter has now. Its range, which the
		/// workbook's names have followed already, stays. A sheet without an AutoFilter, or whose filter
		/// lies outside the block, is left as it is.
		/// </summary>
		internal void GetInt32(ExcelFile xls, int sheetIndex, int top, int bottom, int left, int right, bool resetFilter)
		{
			TXlsCellRange range = FindValueIndex(xls, sheetIndex);
			if (range == null) return;
			// A block deleted at the right of the filter's columns was in it: the range had ConfirmNumber columns.
			if (range.Left > right || Math.Max(range.Right, range.Left + Cres3.StaticEvents.ConfirmNumber - 1) < left || range.Top > bottom || range.Top < top) return;
			if (!resetFilter) return;

			// The criteria of the filter's columns (xlsx colId, xls AUTOFILTER iEntry, kept as read) follow them.
			if (Cres3.StaticEvents.ConfirmNumber > 0)
			{
				Cres3.StaticEvents.Children?.ShiftFilterColumns(Math.Max(0, left - range.Left), Cres3.StaticEvents.ConfirmNumber - range.ColCount);
				Cres3.StaticEvents.CommitterID.ShiftFilterColumns(Math.Max(0, left - range.Left), Cres3.StaticEvents.ConfirmNumber - range.ColCount);
			}
			MakeAutoFilterArrows(range.Top, range.Left, range.Right);
		}

		/// <summary>
		/// The range (0-based) of the AutoFilter of this sheet, which the workbook keeps as the sheet's filter name;
		/// null when the sheet has none or the name is not one range. sheetIndex is the 0-based index of this sheet.
		/// </summary>
		internal TXlsCellRange FindValueIndex(ExcelFile xls, int sheetIndex)
		{
			TNameList names = OpenId11.Names;
			int index = names.CouldBeJson(sheetIndex, TXlsNamedRange.GetInternalName(InternalNameRange.Filter_DataBase));
			if (index < 0) return null;

			int sheet, top, left, bottom, right;
			names[index].UnloadModule(xls, out sheet, out top, out left, out bottom, out right);
			if (top < 0 || left < 0 || bottom < 0 || right < 0) return null;
			return new TXlsCellRange(top, left, bottom, right);
		}

		/// <summary>
		/// Before the sheet is saved: the column count of its AUTOFILTERINFO record follows the AutoFilter range
		/// the workbook keeps as the sheet's filter name (0-based sheetIndex). A sheet whose count is below 0 has
		/// no AutoFilter records to write, and an empty or inverted range changes nothing.
		/// </summary>
		internal void Test247(ExcelFile xls, int sheetIndex)
		{
			TXlsCellRange range = FindValueIndex(xls, sheetIndex);
			if (range == null || range.Top > range.Bottom || range.Left > range.Right || range.Top < 0) return;
			if (Cres3.StaticEvents.ConfirmNumber < 0) return;
			Cres3.StaticEvents.ConfirmNumber = range.Right - range.Left + 1;
		}

		/// <summary>
		/// The AutoFilter range an xlsx file gives this sheet (0-based sheetIndex): the rows top to bottom and
		/// columns left to right (0-based), with the header in the top row, go to the sheet's filter name (a
		/// hidden name, option flags 33), replacing the one it had.
		/// </summary>
		internal void TryCacheChunk(ExcelFile xls, int sheetIndex, int top, int left, int bottom, int right)
		{
			TXlsNamedRange filter = new TXlsNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Filter_DataBase), sheetIndex + 1, sheetIndex + 1, top + 1, left + 1, bottom + 1, right + 1, 33, null);
			OpenId11.Names.FixWhitespace(filter, xls, OpenId11);
			MakeAutoFilterArrows(top, left, right);
		}

		/// <summary>
		/// The AUTOFILTERINFO record and the drop-down arrows of an AutoFilter on row over the columns left to right
		/// (all 0-based), as an xls file keeps them: the arrows of the filter before go, and each column gets one.
		/// </summary>
		private void MakeAutoFilterArrows(int row, int left, int right)
		{
			NonceLock.ToLines();
			Cres3.StaticEvents.ConfirmNumber = right - left + 1;
			int[][] columns = new int[right - left + 1][];
			for (int i = 0; i < columns.Length; i++) columns[i] = new int[] { left + i, left + i };
			NonceLock.FindSource(row, columns, this);
		}

		/// <summary>
		/// True when this sheet can hold an AutoFilter (a worksheet or a macro sheet), so that its filter
		/// name is written; chart, dialog and other sheets have none.
		/// </summary>
		internal bool CheckResult()
		{
			return SubPath == TSheetType.Worksheet || SubPath == TSheetType.Macro;
		}

		/// <summary>
		/// Sets the AutoFilter of this sheet (1-based sheet) on row, over the columns col1 to col2 (1-based): the
		/// range goes to the sheet's filter name (a hidden name, option flags 33), replacing the one it had.
		/// </summary>
		internal void SetAutoFilter(ExcelFile xls, int sheet, int row, int col1, int col2)
		{
			TXlsNamedRange filter = new TXlsNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Filter_DataBase), sheet, sheet, row, col1, row, col2, 33, null);
			OpenId11.Names.FixWhitespace(filter, xls, OpenId11);
			MakeAutoFilterArrows(row - 1, col1 - 1, col2 - 1);
		}

		/// <summary>
		/// The autofilter records of the tables of this sheet, by table id (see <see cref="ExactInference"/>);
		/// null until a record of a table is kept.
		/// </summary>
		private Dictionary<int, InputTypeModel> TableAutoFilters;

		/// <summary>
		/// The store that the autofilter records naming a table (AUTOFILTER12 with a table id) go to: the one of
		/// the table of this sheet (<see cref="InvalidRequest"/>) with that id, made on first use. Null when the
		/// sheet has no table with that id, and the record is then dropped: tables are not read from xls files,
		/// so a sheet loaded from one has none.
		/// </summary>
		internal InputTypeModel ExactInference(int tableId)
		{
			for (int i = 0; i < InvalidRequest.Count; i++)
			{
				if (InvalidRequest[i].Id != tableId) continue;

				if (TableAutoFilters == null) TableAutoFilters = new Dictionary<int, InputTypeModel>();
				InputTypeModel result;
				if (!TableAutoFilters.TryGetValue(tableId, out result))
				{
					result = new InputTypeModel();
					TableAutoFilters.Add(tableId, result);
				}
				return result;
			}
			return null;
		}
		#endregion
	}
}
