/*
 * Wraps another VirtualDataTable so a report sees at most a given number of rows. ParensFixture
 * passes metadata, locale and relations to the wrapped table. It wraps FilterData and GetDistinct
 * results again with the same cap, so derived tables stay limited. CreateState pairs the cap with
 * the wrapped table's state in SparkleChange. That state clips RowCount and FilteredRowCount and
 * passes values, moves and Position straight through.
 */
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
/// <summary>
/// A VirtualDataTable that returns at most a given number of rows.
/// </summary>  
internal class ParensFixture: VirtualDataTable
   {
   /// <summary>
   /// The wrapped source table that supplies columns, data and derived tables.
   /// </summary>
   internal VirtualDataTable PARAMS;
   /// <summary>
   /// Row cap handed to each state this table creates.
   /// </summary>
   internal int Where;

   public ParensFixture(string aTableName, VirtualDataTable aCreatedBy, VirtualDataTable aData, int aMaxRows): base(aTableName, aCreatedBy)
	   {
      PARAMS = aData;
      Where = aMaxRows;
	   }


   public override CultureInfo Locale { get {return PARAMS.Locale;}}

   public override FlexCel.Report.VirtualDataTableState CreateState(string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
      {
      // The inner state receives the caller's sort and links unchanged; only the count is capped
      // on top of it.
      return new SparkleChange(this, Where, PARAMS.CreateState(aSort, aMasterDetailLinks, aSplitLink));
      }


   public override int ColumnCount
      {
      get
         {
         return PARAMS.ColumnCount;
         }
      }

   public override int GetColumn(string aName)
      {
      return PARAMS.GetColumn(aName);
      }

   public override string GetColumnName(int aColumnIndex)
      {
      return PARAMS.GetColumnName(aColumnIndex);
      }

   public override string GetColumnCaption(int aColumnIndex)
      {
      return PARAMS.GetColumnCaption(aColumnIndex);
      }

   public override VirtualDataTable FilterData(string aNewDataName, string aRowFilter)
      {
      return new ParensFixture(aNewDataName, this, PARAMS.FilterData(aNewDataName, aRowFilter), Where);
      }

   public override VirtualDataTable GetDistinct(string aNewDataName, int[] aFilterFields)
      {
      return new ParensFixture(aNewDataName, this, PARAMS.GetDistinct(aNewDataName, aFilterFields), Where);
      }

   public override TRelation GetRelationWith(VirtualDataTable aOtherTable)
      {
      return PARAMS.GetRelationWith(aOtherTable);
      }


   }

/// <summary>
/// A VirtualDataTableState that returns at most a given number of rows.
/// </summary>
internal class SparkleChange: VirtualDataTableState
   {
   private VirtualDataTableState FData;
   private int FMaxRows;

   public SparkleChange(VirtualDataTable aTableData, int aMaxRows, VirtualDataTableState aData): base(aTableData)
	   {
      FData = aData;
      FMaxRows = aMaxRows;
	   }

   public override int RowCount
      {
      get
         {
         // Example: 10 real rows with a cap of 3 gives 3, while 2 real rows gives 2.
         if (FData.RowCount < FMaxRows) return FData.RowCount;
         else return FMaxRows;
         }
      }

   public override object GetValue(int aColumn)
      {
      return FData.GetValue(aColumn);
      }

   public override object GetValue(int aRow, int aColumn)
      {
      // Rows are not checked against the cap here. The limit shows only through RowCount and
      // FilteredRowCount, which callers use to bound their loops.
      return FData.GetValue(aRow, aColumn);
      }

   public override void MoveFirst()
      {
      FData.ArglistAccess();
      }

   public override void MoveNext()
      {
      FData.FindBigWord1();
      }

   /// <summary>
   /// Taken from the wrapped state, so it stays in step with the moves passed through to it.
   /// </summary>
   public override int Position
      {
      get
         {
         return FData.Position;
         }
      }

   public override void MoveMasterRecord(TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
      {
      FData.MoveMasterRecord(aMasterDetailLinks, aSplitLink);
      }

   public override int FilteredRowCount(TMasterDetailLink[] aMasterDetailLinks)
      {
      int RowCount = FData.FilteredRowCount(aMasterDetailLinks);
      // The same cap applies per master record, so a detail with 7 matches and a cap of 5 reports
      // 5.
      if (RowCount < FMaxRows) return RowCount;
      else return FMaxRows;
      }



   }
}
