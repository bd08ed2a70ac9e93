/*
 * Wraps another VirtualDataTable so a report always sees at least a minimum number of rows.
 * HttpUtility passes column metadata, locale and relations to the wrapped table. FilterData and
 * GetDistinct wrap their results again with the same minimum and fill value, so the padding
 * survives derived tables. CreateState first builds the wrapped table's state and then hands it to
 * Input1CheckerA. That state reports the larger of the real and minimum row counts and returns the
 * fill value for any row past the real data.
 */
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
   {
   /// <summary>
   /// A VirtualDataTable that returns at least a given number of rows, filling the missing ones with a fixed value.
   /// </summary>  
   internal class HttpUtility: VirtualDataTable
      {
      /// <summary>
      /// The wrapped source table; every metadata call and every derived table starts from it.
      /// </summary>
      internal VirtualDataTable PathPredicates;
      /// <summary>
      /// Minimum row count handed to each state this table creates.
      /// </summary>
      internal int WinExe;
      /// <summary>
      /// Value returned for padding rows that lie beyond the source's real rows.
      /// </summary>
      internal object CommaArray;

      public HttpUtility(string aTableName, VirtualDataTable aCreatedBy, VirtualDataTable aData, int aMinRows, object aFillValue): base(aTableName, aCreatedBy)
	      {
         PathPredicates = aData;
         WinExe = aMinRows;
         CommaArray = aFillValue;
	      }

      public override CultureInfo Locale { get {return PathPredicates.Locale;}}

      public override FlexCel.Report.VirtualDataTableState CreateState(string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
         {
         return new Input1CheckerA(this, WinExe, CommaArray, PathPredicates.CreateState(aSort, aMasterDetailLinks, aSplitLink));
         }


      public override int ColumnCount
         {
         get
            {
            return PathPredicates.ColumnCount;
            }
         }

      public override int GetColumn(string aName)
         {
         return PathPredicates.GetColumn(aName);
         }

      public override string GetColumnName(int aColumnIndex)
         {
         return PathPredicates.GetColumnName(aColumnIndex);
         }

      public override string GetColumnCaption(int aColumnIndex)
         {
         return PathPredicates.GetColumnCaption(aColumnIndex);
         }

      public override VirtualDataTable FilterData(string aNewDataName, string aRowFilter)
         {
         // The filter runs on the wrapped data and the result is wrapped again with the same
         // minimum. For example, a filter that leaves 2 rows under a minimum of 5 still reports 5
         // rows.
         return new HttpUtility(aNewDataName, this, PathPredicates.FilterData(aNewDataName, aRowFilter), WinExe, CommaArray);
         }

      public override VirtualDataTable GetDistinct(string aNewDataName, int[] aFilterFields)
         {
         return new HttpUtility(aNewDataName, this, PathPredicates.GetDistinct(aNewDataName, aFilterFields), WinExe, CommaArray);
         }

      public override TRelation GetRelationWith(VirtualDataTable aOtherTable)
         {
         return PathPredicates.GetRelationWith(aOtherTable);
         }




      }

   /// <summary>
   /// A VirtualDataTableState that returns at least a given number of rows, filling the missing ones with a fixed value.
   /// </summary>
   internal class Input1CheckerA: VirtualDataTableState
      {
      private VirtualDataTableState FData;
      private int FMinRows;
      private object FFillValue;

      public Input1CheckerA(VirtualDataTable aTableData, int aMinRows, object aFillValue, VirtualDataTableState aData): base(aTableData)
	      {
         FData = aData;
         FMinRows = aMinRows;
         FFillValue = aFillValue;
	      }

      public override int RowCount
         {
         get
            {
            // Example: 3 real rows with a minimum of 5 gives 5, while 8 real rows gives 8.
            if (FData.RowCount > FMinRows) return FData.RowCount;
            return FMinRows;
            }
         }

      public override object GetValue(int aColumn)
         {
         // Uses the inherited Position, compared against the wrapped state's real row count. Rows
         // at or past that count are padding and return the fill value without reading the wrapped
         // state.
         if (Position >= FData.RowCount)
            return FFillValue;

         return FData.GetValue(aColumn);
         }

      public override object GetValue(int aRow, int aColumn)
         {
         if (aRow >= FData.RowCount)
            return FFillValue;

         return FData.GetValue(aRow, aColumn);
         }

      public override void MoveFirst()
         {
         FData.ArglistAccess();
         }

      public override void MoveNext()
         {
         // The wrapped state is only advanced while it is not at Eof, so moving through padding
         // rows leaves it at its end.
         if (!FData.Eof()) FData.FindBigWord1();
         }

      public override void MoveMasterRecord(TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
         {
         FData.MoveMasterRecord(aMasterDetailLinks, aSplitLink);
         }

      public override int FilteredRowCount(TMasterDetailLink[] aMasterDetailLinks)
         {
         int RowCount = FData.FilteredRowCount(aMasterDetailLinks);
         // The minimum also applies to each master record's detail rows. A detail with 0 matches
         // still shows FMinRows rows of fill value.
         if (RowCount < FMinRows) return FMinRows;
         return RowCount;
         }


      }
   }
