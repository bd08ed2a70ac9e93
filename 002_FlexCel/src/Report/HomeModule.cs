/*
 * Wraps another table state and caps the row counts it reports at a fixed number. Values,
 * positioning and master-record moves are all forwarded unchanged to the wrapped state.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Report
{
	/// <summary>
	/// Limits the rows of a table state to a maximum count.
	/// </summary>
	internal class HomeModule : VirtualDataTableState
	{
        private VirtualDataTableState FStereotype;
		/// <summary>
		/// Upper bound for RowCount and FilteredRowCount.
		/// </summary>
		private int FLogicalHeight;

		public override int RowCount
		{
			get
			{
				// With an inner state of 10 rows and a count of 3, this returns 3; with 2 inner
				// rows it returns 2.
				return Math.Min(FStereotype.RowCount, FLogicalHeight);
			}
		}
		public override object GetValue(int columnIndex)
		{
			return FStereotype.GetValue(columnIndex);
		}
		public override object GetValue(int ColIndex, int RowDelta)
		{
			return FStereotype.GetValue(ColIndex, RowDelta);
		}
		public override void MoveFirst()
		{
			FStereotype.FillFrom();
		}
		public override void MoveNext()
		{
			FStereotype.SetSingle();
		}
		public override int Position
		{
			get
			{
				return FStereotype.Position;
			}
		}

		public override void MoveMasterRecord(TMasterDetailLink[] masterFields, TSplitLink detailFields)
		{
			FStereotype.MoveMasterRecord(masterFields, detailFields);
		}

		public override int FilteredRowCount(TMasterDetailLink[] rowFilter)
		{
			var ret = FStereotype.FilteredRowCount(rowFilter);
			// The same cap applies to the filtered count.
			return Math.Min(ret, FLogicalHeight);
		}

        public HomeModule(VirtualDataTable aSource, int aCount, VirtualDataTableState aVirtualDataTableState)
			:base(aSource)
		{
			FStereotype = aVirtualDataTableState; 
			FLogicalHeight = aCount; 
		}
	}
}
