/*
 * Two report tags size, hide, show or autofit a single sheet row or column when they are evaluated
 * for a cell. Each override asks the shared RowColSizeTag base for the per-cell mode and values.
 * It writes the result to result.FileBlobType at the 1-based index shifted by the offset, then
 * hands on to the base implementation.
 */
#pragma warning disable IDE0060, IDE1006, CA1822
using FlexCel.Core;
using FlexCel.Render;
using System;

namespace FlexCel.Report
{
	#region Row height and column width

	/// <summary>
	/// Sets the Height of row R.
	/// </summary>
	internal class RowHeightTag : RowColSizeTag
	{
		internal RowHeightTag(string tagName, TOneCellValue value, TRichString[] tagParams, ExcelFile xls, SetterBinder binder, PullOperation pull, FlexCelReport report) : 
			base(tagName, value, TValueType.RowHeight, tagParams, xls, binder, pull, report)
		{
		}
		
		protected override void ReadXmlString(int row, int col, int rowOffset, int colOffset, UpdateHelper result)            
		{
			if (result.FileBlobType != null)
			{
				switch (GetMode(row, col, rowOffset, colOffset))
				{
					case OpCodeNames.BindingType:
						result.FileBlobType.SetRowHidden(row + 1 + rowOffset, true);
						break;
					case OpCodeNames.NoCheckpoints:
						result.FileBlobType.SetRowHidden(row + 1 + rowOffset, false);
						break;
					case OpCodeNames.Visual:
						// The merged bounds are looked up once, at the unshifted 1-based cell, and
						// cached in MergedRange for every later call on this tag instance. Only a
						// range spanning more than one row counts as merged.
						if (MergedRange == null) MergedRange = result.FileBlobType.CellMergedBounds(row + 1, col + 1);
						bool isMerged = MergedRange.RowCount > 1;
						GetMinMax(row, col, rowOffset, colOffset, out double minHeight, out double maxHeight);
						// Limits are scaled by 20 and rounded, so a minimum of 12.5 becomes 250,
						// and a -1 limit from the don't-shrink or don't-grow keywords becomes -20.
						result.FileBlobType.MarkRowForAutofit(row + 1 + rowOffset, true, GetAdjustment(row, col, rowOffset, colOffset), GetAdjustmentFixed(row, col, rowOffset, colOffset), (int)Math.Round(minHeight * 20), (int)Math.Round(maxHeight * 20), isMerged);
						// Only a ScoreThreshold still at V2Loader.None is switched to Localhost;
						// any other value is left alone.
						if (result.Defines != null && result.Defines.ScoreThreshold == V2Loader.None)
							result.Defines.ScoreThreshold = V2Loader.Localhost;

						break;
					default:
						// Any other mode sets a fixed height: a size of 15 becomes 300, and a null
						// expression result gives 0.
						result.FileBlobType.SetRowHeight(row + 1 + rowOffset, (int)Math.Round(GetSize(row, col, rowOffset, colOffset) * 20));
						break;
				}
			}
			base.ReadXmlString(row, col, rowOffset, colOffset, result);
		}
    }

	/// <summary>
	/// Sets the Width of Column C.
	/// </summary>
	internal class ColWidthTag : RowColSizeTag
	{
        internal ColWidthTag(string tagName, TOneCellValue value, TRichString[] tagParams, ExcelFile xls, SetterBinder binder, PullOperation pull, FlexCelReport report) : 
			base(tagName, value, TValueType.ColumnWidth, tagParams, xls, binder, pull, report)
		{
		}
	
		protected override void ReadXmlString(int row, int col, int rowOffset, int colOffset, UpdateHelper result)          
		{
			if (result.FileBlobType != null)
			{
				switch (GetMode(row, col, rowOffset, colOffset))
				{
					case OpCodeNames.BindingType:
						result.FileBlobType.SetColHidden(col + 1 + colOffset, true);
						break;
					case OpCodeNames.NoCheckpoints:
						result.FileBlobType.SetColHidden(col + 1 + colOffset, false);
						break;
					case OpCodeNames.Visual:
						if (MergedRange == null) MergedRange = result.FileBlobType.CellMergedBounds(row + 1, col + 1);
						bool isMerged = MergedRange.ColCount > 1;
						GetMinMax(row, col, rowOffset, colOffset, out double minWidth, out double maxWidth);
						// Same scaling as rows but by 256, so a width of 8.43 becomes 2158 after
						// rounding.
						result.FileBlobType.MarkColForAutofit(col + 1 + colOffset, true, GetAdjustment(row, col, rowOffset, colOffset), GetAdjustmentFixed(row, col, rowOffset, colOffset), (int)Math.Round(minWidth * 256), (int)Math.Round(maxWidth * 256), isMerged);
						if (result.Defines != null && result.Defines.ScoreThreshold == V2Loader.None)
							result.Defines.ScoreThreshold = V2Loader.Localhost;
						break;
					default:
						result.FileBlobType.SetColWidth(col + 1 + colOffset, (int)Math.Round(GetSize(row, col, rowOffset, colOffset) * 256));
						break;
				}
			}
			base.ReadXmlString(row, col, rowOffset, colOffset, result);
		}
	}


	#endregion
}
