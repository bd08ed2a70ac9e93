using System;
using FlexCel.Core; 

namespace FlexCel.Report
{
	/// <summary>
	/// Defines a data source that returns at least a fixed number of rows; rows past the end of the inner state return an empty value.
	/// </summary>
	/// <remarks>You probably don't need to create instances of this class directly, as TFlexCelReport will do it for you.</remarks>
	internal class OrderUpdated : VirtualDataTableState
	{
        private readonly VirtualDataTableState FDataSetState;
        private readonly int FPopulatesDropdowns;
        private readonly object FTheResponse;

		public override int RowCount
		{
			get
			{
                // A 2-row inner state with a count of 5 reports 5 rows. The last 3 rows return
                // FTheResponse. A count of zero or less adds no rows.
                return Math.Max(FDataSetState.RowCount, FPopulatesDropdowns);
			}
		}

		public override object GetValue(int columnIndex)
		{
            // Rows at or past the inner row count hold no data and yield the empty value.
            if (Position >= FDataSetState.RowCount) return FTheResponse;
            return FDataSetState.GetValue(columnIndex);
		}

		public override object GetValue(int row, int column)
		{
            // The first argument is checked against the inner row count before the inner state is
            // asked for it.
            if (row >= FDataSetState.RowCount) return FTheResponse;
            return FDataSetState.GetValue(row, column);
		}

		public override void MoveFirst()
		{
            FDataSetState.FillFrom();
		}

		public override void MoveNext()
		{
            // The inner state stops at its end, while this state goes on walking the padded rows.
            if (!FDataSetState.Eof())
                FDataSetState.SetSingle();
		}

		public override void MoveMasterRecord(TMasterDetailLink[] thisFields, TSplitLink innerFields)
		{
            FDataSetState.MoveMasterRecord(thisFields, innerFields);
		}

		public override int FilteredRowCount(TMasterDetailLink[] queryFilters)
		{	
            int ret = FDataSetState.FilteredRowCount(queryFilters);
			// Padding applies to filtered counts too, so they never drop below
			// FPopulatesDropdowns.
			return Math.Max(ret, FPopulatesDropdowns);
		}

        /// <summary>
        /// Creates a VirtualDataTableState that returns at least <paramref name="count"/> rows.
        /// </summary>
        /// <param name="aSource">Virtual data table that defines this data.</param>
        /// <param name="count">Minimum number of rows.</param>
        /// <param name="anEmptyValue">Value returned for the rows past the end of the inner state.</param>
        /// <param name="aVirtualDataTableState">State that returns the actual rows.</param>
		public OrderUpdated(VirtualDataTable aSource, int count, object anEmptyValue, VirtualDataTableState aVirtualDataTableState)
			:base(aSource)
		{
            FDataSetState = aVirtualDataTableState;
            FPopulatesDropdowns = count;
            FTheResponse = anEmptyValue;
        }
	}
}
