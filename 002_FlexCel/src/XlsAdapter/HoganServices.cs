/*
 * Walks a sheet range for a GlowBlendOp, either down each column or across each row. The walk
 * begins just after a given cell, wrapping to the next column or row. It stops at the first cell
 * for which AppendPrintTo returns true; otherwise it calls ConvertMode once the range is
 * exhausted.
 */
using System;
using FlexCel.Core;

#nullable disable
namespace FlexCel.XlsAdapter;

internal static class HoganServices
{
  /// <summary>
  /// With a null range, the search covers rows 1 to RowCount and columns 1 to ColCountOnlyData.
  /// IsSynchronized is the last found cell, and the search resumes one step past it in scan order.
  /// </summary>
  public static void SetValidator(
    ExcelFile Classification,
    TXlsCellRange AuthorName,
    TCellAddress IsSynchronized,
    bool IsStaticCache,
    GlowBlendOp Slider)
  {
    int num1 = 1;
    int num2 = 0;
    int num3 = 1;
    int num4 = 0;
    if (AuthorName != (TXlsCellRange) null)
    {
      num1 = AuthorName.Top;
      num2 = AuthorName.Bottom;
      num3 = AuthorName.Left;
      num4 = AuthorName.Right;
    }
    else
    {
      num2 = Classification.RowCount;
      num4 = Classification.ColCountOnlyData;
    }
    int index1 = num3;
    int index2 = num1;
    if (IsSynchronized != null)
    {
      index2 = IsSynchronized.Row;
      if (IsStaticCache)
        index2 = checked (index2 + 1);
      index1 = IsSynchronized.Col;
      if (!IsStaticCache)
        index1 = checked (index1 + 1);
      if (IsStaticCache && index2 > num2)
      {
        index2 = num1;
        index1 = checked (index1 + 1);
      }
      // Row-wise wrap example: resuming from row 5 at the last column moves to the first column of
      // row 6.
      if (!IsStaticCache && index1 > num4)
      {
        index1 = num3;
        index2 = checked (index2 + 1);
      }
    }
    if (IsStaticCache)
      HoganServices.SearchByColumns(Classification, index2, num1, num2, index1, num4, Slider);
    else
      HoganServices.SearchByRows(Classification, index2, num2, index1, num3, num4, Slider);
  }

  /// <summary>
  /// Column-wise scan. The first column starts at StartRow, and later columns start at FirstRow.
  /// </summary>
  private static void SearchByColumns(
    ExcelFile Xls,
    int StartRow,
    int FirstRow,
    int LastRow,
    int StartCol,
    int LastCol,
    GlowBlendOp Searcher)
  {
    // Rows past the sheet's RowCount are never read.
    int num1 = Math.Min(Xls.RowCount, LastRow);
    int num2 = 0;
    for (int index1 = StartCol; index1 <= LastCol; index1 = checked (index1 + 1))
    {
      int num3;
      if (index1 == StartCol)
      {
        num3 = StartRow;
      }
      else
      {
        num3 = FirstRow;
        // From the third scanned column on, the scan stops once it passes num2, the rightmost used
        // column seen in the rows of the first two columns.
        if (index1 > checked (StartCol + 1) && index1 > num2)
          break;
      }
      for (int index2 = num3; index2 <= num1; index2 = checked (index2 + 1))
      {
        if (index1 <= checked (StartCol + 1))
        {
          // Column of the last stored cell in this row, which widens the num2 bound.
          int Col = Xls.ColFromIndex(index2, Xls.ColCountInRow(index2));
          if (Col > num2)
            num2 = Col;
        }
        object CellValue = Xls.GetCellValue(index2, index1);
        if (Searcher.AppendPrintTo(Xls, CellValue, index2, index1))
          return;
      }
    }
    Searcher.ConvertMode();
  }

  /// <summary>
  /// Row-wise scan that steps through each row's stored-cell indexes rather than every column, so
  /// cells with no stored entry are never passed to the searcher.
  /// </summary>
  private static void SearchByRows(
    ExcelFile Xls,
    int StartRow,
    int LastRow,
    int StartCol,
    int FirstCol,
    int LastCol,
    GlowBlendOp Searcher)
  {
    int num1 = Math.Min(Xls.RowCount, LastRow);
    for (int index = StartRow; index <= num1; index = checked (index + 1))
    {
      // The first row resumes at StartCol; later rows start from FirstCol.
      int num2 = index == StartRow ? Xls.ColToIndex(StartRow, StartCol) : Xls.ColToIndex(index, FirstCol);
      int num3 = Xls.ColCountInRow(index);
      while (num2 <= num3)
      {
        int IndexFound = -1;
        int Col = Xls.ColFromIndex(index, num2);
        // Stored cells left of FirstCol are skipped, and the first one past LastCol ends the row.
        if (Col < FirstCol)
        {
          num2 = checked (num2 + 1);
        }
        else
        {
          if (Col > LastCol)
            break;
          object CellValueIndexed = Xls.GetCellValueIndexed(index, num2, ref IndexFound);
          if (Searcher.AppendPrintTo(Xls, CellValueIndexed, index, Col))
            return;
          num2 = checked (num2 + 1);
        }
      }
    }
    Searcher.ConvertMode();
  }
}
