using System;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The view of a sheet in one window of the workbook: its options record (grid, headers,
	/// selection flag, first visible cell and zooms), the page layout view, the zoom, the panes
	/// with their selections, and the view's own extension elements. A sheet holds one of these
	/// for each workbook window.
	/// </summary>
	internal class TSheetWindowView
	{
		#region Records
		/// <summary>The view options record; every view has one once it is set up.</summary>
		internal TWindow2Record NicknameRow;
		/// <summary>The page layout view, or null.</summary>
		internal FadeInFunction Inclock;
		/// <summary>The zoom of the view, or null for 100%.</summary>
		internal TZoomFraction Alias;
		/// <summary>The frozen or split panes, or null when the view has none.</summary>
		internal AdalConfig StatIndex;
		/// <summary>The selected cells of each pane.</summary>
		internal TPaneSelectionList OriginalColor;

		/// <summary>True when the view zooms to fit the selection.</summary>
		internal bool ZoomToFit;

		/// <summary>The extension elements of the view, kept as they were read.</summary>
		internal TKeptXmlElementList ef91771ee78954dfc9619d4e4614ead7b;
		#endregion

		internal TSheetWindowView()
		{
			OriginalColor = new TPaneSelectionList();
		}

		/// <summary>
		/// The zoom-to-fit flag, under the name the xlsx reader sets it by.
		/// </summary>
		internal bool eddb4b9345c27481e80d3e54b2f2cbaf9
		{
			get { return ZoomToFit; }
			set { ZoomToFit = value; }
		}

		/// <summary>
		/// Makes the options record when the view has none: chart sheets take the short form of the
		/// record.
		/// </summary>
		internal void AddMoreTask(TSheetType sheetType)
		{
			if (NicknameRow == null)
			{
				NicknameRow = new TWindow2Record(sheetType == TSheetType.Chart);
			}
		}

		/// <summary>
		/// Keeps an extension element of the view that is not read into the records, so it is
		/// written back as it came.
		/// </summary>
		internal void CreateForLine(TKeptXmlElement element)
		{
			TKeptXmlElementList.ForProperty(ref ef91771ee78954dfc9619d4e4614ead7b, element);
		}

		#region Copy
		/// <summary>
		/// A copy of the view for a copy of its sheet: each record is copied (through the copy context),
		/// as are the selections of the panes, the zoom-to-fit flag and the kept extension elements.
		/// </summary>
		internal TSheetWindowView Clone(TCopyContext context)
		{
			TSheetWindowView result = new TSheetWindowView();
			result.NicknameRow = (TWindow2Record)TBaseRecord.CopyOrNull(NicknameRow, context);
			result.Inclock = (FadeInFunction)TBaseRecord.CopyOrNull(Inclock, context);
			result.Alias = (TZoomFraction)TBaseRecord.CopyOrNull(Alias, context);
			result.StatIndex = (AdalConfig)TBaseRecord.CopyOrNull(StatIndex, context);
			result.OriginalColor = TPaneSelectionList.OnInlineSingle(OriginalColor);
			result.ZoomToFit = ZoomToFit;
			result.ef91771ee78954dfc9619d4e4614ead7b = TKeptXmlElementList.GetRootScope(ef91771ee78954dfc9619d4e4614ead7b);
			return result;
		}
		#endregion

		#region Save
		/// <summary>
		/// Writes the view's records in file order: options, page layout view, zoom, panes and the
		/// selections of the panes that are written. Dialog sheets have no page layout view or zoom.
		/// </summary>
		internal void SaveToStream(IXlsStreamWriter writer, TSaveData saveData, bool isDialog)
		{
			NicknameRow.SaveToStream(writer, saveData, 0);
			if (!isDialog)
			{
				if (Inclock != null) Inclock.SaveToStream(writer, saveData, 0);
				if (Alias != null) Alias.SaveToStream(writer, saveData, 0);
			}
			if (StatIndex != null) StatIndex.SaveToStream(writer, saveData, 0);
			OriginalColor.TestManyPoints(writer, saveData, this);
		}

		/// <summary>
		/// The size of what <see cref="SaveToStream"/> writes, with the same rule for dialog sheets.
		/// </summary>
		internal long TotalStreamSize(bool isDialog)
		{
			long optional = (Inclock == null ? 0 : Inclock.TotalStreamSize()) + (Alias == null ? 0 : Alias.TotalStreamSize());
			if (isDialog) optional = 0;
			return NicknameRow.TotalStreamSize()
				+ optional
				+ (StatIndex == null ? 0 : StatIndex.TotalStreamSize())
				+ OriginalColor.UseIfValid(this);
		}

		/// <summary>
		/// Writes the options record and the panes in the other binary form.
		/// </summary>
		internal void ScanProperties(TPxlStream writer, TPxlSaveData context)
		{
			NicknameRow.SaveToPxl(writer, 0, context);
			if (StatIndex != null) StatIndex.SaveToPxl(writer, 0, context);
		}
		#endregion
	}
}
