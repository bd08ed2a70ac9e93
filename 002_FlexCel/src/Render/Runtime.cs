/*
 * Buckets printable, visible, non-comment drawing objects into a coarse grid over a cell range so
 * later lookups touch only nearby buckets. PopulateForm must run first to fill the grid from a
 * workbook. ResolveBase then gathers every object whose anchor overlaps a cell rectangle into one
 * sorted result. FGridX sets the bucket height in rows, and FGridY sets the bucket width in
 * columns.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Render
{
  internal class Runtime
  {
   private int FGridX;
   private int FGridY;
   private int FRow1;
   private int FCol1;

   private XmlBamlElement[,] FGrid;

   internal Runtime(int gridX, int gridY, TXlsCellRange rg)
   {
    // Clamping to at least 1 avoids a division by zero in every bucket calculation.
    FGridX = Math.Max(gridX, 1);
    FGridY = Math.Max(gridY, 1);

    // Ceiling division: 10 rows with gridX 4 gives (10-1)/4+1 = 3 row buckets.
    FGrid = new XmlBamlElement[(rg.RowCount - 1)/FGridX + 1, (rg.ColCount - 1)/FGridY + 1];
    FRow1 = rg.Top;
    FCol1 = rg.Left;
   }

   internal void PopulateForm(ExcelFile workbook)
   {
    // Walks objects from the last index down to 1. Each object is stamped with its index in
    // StartMode before it is stored.
    for (int i = workbook.ObjectCount; i >= 1; i--)
    {
     TShapeProperties sp = workbook.GetObjectProperties(i, true);
     if (!sp.Print || !sp.Visible || sp.ObjectType == TObjectType.Comment) continue;
     TClientAnchor ca = sp.NestedAnchor;

     if (ca == null) continue;

     // Offsets are truncated to bucket numbers, then clamped so anchors reaching outside the range
     // land in the edge buckets.
     int row1 = (ca.Row1 - FRow1) / FGridX;
     if (row1 < 0) row1 = 0;
     int row2 = (ca.Row2 - FRow1) / FGridX;
     if (row2 >= FGrid.GetLength(0)) row2 = FGrid.GetLength(0) - 1;

     int col1 = (ca.Col1 - FCol1) / FGridY;
     if (col1 < 0) col1 = 0;
     int col2 = (ca.Col2 - FCol1) / FGridY;
     if (col2 >= FGrid.GetLength(1)) col2 = FGrid.GetLength(1) - 1;



     for (int r = row1; r <= row2; r++)
      for (int c = col1; c <= col2; c++)
      {
       sp.StartMode = i;
       if (FGrid[r,c] == null) FGrid[r,c] = new XmlBamlElement();
       // An object spanning several buckets is added to each one.
       FGrid[r,c].IsNextToMargin(sp);
      }
    }
   }

   internal XmlBamlElement ResolveBase(int row1, int col1, int row2, int col2)
   {
    int start_row = (row1 - FRow1)/FGridX;
    if (start_row < 0) start_row = 0;

    int end_row = (row2 - FRow1)/FGridX;
    if (end_row >= FGrid.GetLength(0)) end_row = FGrid.GetLength(0)-1;

    int start_col = (col1 - FCol1)/FGridY;
    if (start_col < 0) start_col = 0;

    int end_col = (col2 - FCol1)/FGridY;
    if (end_col >= FGrid.GetLength(1)) end_col = FGrid.GetLength(1)-1;


    XmlBamlElement res = new XmlBamlElement();

    for (int r = start_row; r <= end_row; r++)
     for (int c = start_col; c <= end_col; c++)
     {
      if (FGrid[r,c] == null) continue;

      for (int i = FGrid[r,c].IDoWork - 1; i >= 0; i--)
      {
       TClientAnchor ca = FGrid[r,c][i].NestedAnchor;
       // Buckets are coarse, so each candidate's real anchor is checked against the requested
       // rectangle.
       if (ca.Row1 > row2 || ca.Row2 < row1 || ca.Col1 > col2 || ca.Col2 < col1) continue;


       // A negative result is the complement of the insertion point. An object already present
       // from another bucket is therefore inserted only once, keeping res ordered by
       // FZOrderComparer.
       int index = res.LogData(FGrid[r, c][i], FZOrderComparer);
       if (index < 0)
       {
        index = ~index;
        res.Succeed(index, FGrid[r, c][i]);
       }

      }
     }
    return res;
   }

   private static readonly SimpleBehavior FZOrderComparer = new SimpleBehavior();
  }
}
