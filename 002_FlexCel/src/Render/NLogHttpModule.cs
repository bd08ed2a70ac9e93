/*
 * Keeps a rectangular block of cell formats anchored at a first row and column, and maps sheet
 * coordinates to array offsets by subtracting that anchor. Callers can test coordinates with
 * VisitComment or ArrayFloat before reading with GetTables.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
 /// <summary>
 /// Stores the formats applied by table styles to each cell in the range.
 /// </summary>
  internal class NLogHttpModule
  {
   #region Private variables
   private TFlxFormat[,] FCellFormats;
   private int FRow1;
   private int FCol1;

   #endregion

   #region Constructors
   internal NLogHttpModule(int row1, int col1, int rowCount, int colCount)
   {
    FRow1 = row1;
    FCol1 = col1;

    FCellFormats = new TFlxFormat[rowCount, colCount];
   }
   #endregion

   #region Methods
   internal bool VisitComment(int row, int col)
   {
    // Bounds are half-open: with row1 = 5 and rowCount = 3, rows 5, 6 and 7 are inside and row 8
    // is not.
    return row >= FRow1 && row < FRow1 + FCellFormats.GetLength(0) && col >= FCol1 && col < FCol1 + FCellFormats.GetLength(1);
   }

   internal bool ArrayFloat(int row, int col)
   {
    return VisitComment(row, col) && FCellFormats[row - FRow1, col - FCol1] != null;
   }


   internal void IsEnumerable(int row, int col, TFlxFormat format)
   {
    // Coordinates outside the block are ignored silently rather than throwing.
    if (!VisitComment(row, col)) return;

    FCellFormats[row - FRow1, col - FCol1] = format;
   }

   /// <summary>
   /// No range check here, so out-of-block coordinates throw IndexOutOfRangeException.
   /// </summary>
   internal TFlxFormat GetTables(int row, int col)
   {
    return FCellFormats[row - FRow1, col - FCol1];
   }
   #endregion
  }
}
