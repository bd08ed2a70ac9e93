using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// Table View used to align the number of rows in a table.
    /// If the Max number of rows is not multiple of the alignment factor, blank
    /// values will be returned after Max number of rows;
    /// </summary>
    internal class LeafDefArg : VirtualDataTableState
    {
		#region Private
		private readonly VirtualDataTableState StateTable1;
        private readonly int SortByBuilder;
        private readonly int TheResource;
		private readonly object Frequency;

		#endregion

		#region Ct or

		/// <summary>
        /// Creates a new row align state.
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="minRows"></param>
        /// <param name="align"></param>
        /// <param name="blankValue"></param>
        /// <param name="stateTable1"></param>
		public LeafDefArg(VirtualDataTable dataTable, int minRows, int align, object blankValue, VirtualDataTableState stateTable1)
			: base(dataTable)
		{
			this.StateTable1 = stateTable1;
			SortByBuilder = minRows;
			TheResource = align;
			this.Frequency = blankValue;
		}

        #endregion

        #region VirtualDataTableState Members

        /// <include file='FlexCel.xml' path='doc/prop[@name="DataTableSta_VirtualDataTableStateProps.RowCount"]/*' />
		public override int RowCount
		{
			get
			{
                // The count is the larger of the real rows and SortByBuilder, rounded up to a
                // multiple of TheResource. For example, 2 rows with a minimum of 5 and align 4
                // give 8.
                if (StateTable1.RowCount > SortByBuilder) return GetRootPath(StateTable1.RowCount);
                return GetRootPath(SortByBuilder);
			}
		}

        int GetRootPath(int ControlPoints)
        {
            // An align of 1, 0 or a negative value means no rounding.
            if (TheResource <= 1) return ControlPoints;
            // This keeps an empty count at 0. Without it, integer division gives (-1/3+1)*3 = 3
            // for align 3.
            if (ControlPoints == 0) return 0;
            // This rounds up to the next multiple. For example, 7 rows with align 3 give (6/3+1)*3
            // = 9.
            return ((ControlPoints - 1)/ TheResource + 1) * TheResource;
        }

        /// <include file='FlexCel.xml' path='doc/method[@name="RowPositi_VirtualDataTableStateMethods.GetValue"]/*' />
		public override object GetValue(int columnIndex)
		{
            // Rows past the source's real rows are padding and return Frequency for every column.
            if (Position >= StateTable1.RowCount) return Frequency;
			return StateTable1.GetValue(columnIndex);
		}

		/// <include file='FlexCel.xml' path='doc/method[@name="DataTableSta_VirtualDataTableStateMethods.GetValue"]/*' />
		public override object GetValue(int row, int column)
		{
            if (row >= StateTable1.RowCount) return Frequency;
			return StateTable1.GetValue(row, column);
		}

		/// <include file='FlexCel.xml' path='doc/method[@name="DataTableSta_VirtualDataTableStateMethods.MoveFirst"]/*' />
		public override void MoveFirst()
		{
			StateTable1.GetChangesTo();
		}

		/// <include file='FlexCel.xml' path='doc/method[@name="RowPositi_VirtualDataTableStateMethods.MoveNext"]/*' />
		public override void MoveNext()
		{
			// The source is not advanced past its end; padded rows are served from Frequency
			// instead.
			if (!StateTable1.Eof())
				StateTable1.AddGotoOrigin();
		}

		/// <include file='FlexCel.xml' path='doc/method[@name="DataTable_VirtualDataTableStateMethods.MoveMasterRecord"]/*' />
		public override void MoveMasterRecord(TMasterDetailLink[] extraValues, TSplitLink captionAndNames)
		{
			StateTable1.MoveMasterRecord(extraValues, captionAndNames);
		}

        /// <include file='FlexCel.xml' path='doc/method[@name="DataTableSta_VirtualDataTableStateMethods.GetFilteredRows"]/*' />
		public override int FilteredRowCount(TMasterDetailLink[] filters)
		{
            int rows = StateTable1.FilteredRowCount(filters);
            // The filtered count gets the same minimum and rounding as RowCount.
            if (rows < SortByBuilder) return GetRootPath(SortByBuilder);
            return GetRootPath(rows);
        }
        #endregion


    }
}
