/*
 * Supplies a cursor state with a fixed row count and no data. Each GetValue returns null and both
 * moves do nothing, so callers see the given number of empty rows.
 */
using FlexCel.Core;

namespace FlexCel.Report
   {
   /// <summary>
   /// A VirtualDataTableState with a fixed number of rows and no values.
   /// </summary>
   internal class GraphVizNode: VirtualDataTableState
      {
      private int FRowCount;

      public GraphVizNode(VirtualDataTable aTableData, int aRowCount): base(aTableData)
	      {
         FRowCount = aRowCount;
	      }

      public override int RowCount
         {
         get
            {
            return FRowCount;
            }
         }

      public override object GetValue(int aColumn)
         {
         return null;
         }

      public override object GetValue(int aRow, int aColumn)
         {
         return null;
         }

      public override void MoveFirst()
         {
         }

      public override void MoveNext()
         {
         }

      }
   }
