/*
 * Presents several data sources side by side as one table: each source's columns follow the
 * previous source's, and row moves are forwarded to every source state. IsEditing maps each
 * overall column to its source state and that source's first overall column, so reads subtract
 * that offset. RowCount is the largest source row count, recomputed when the master record moves;
 * shorter sources give null past their end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace FlexCel.Report
{
    class SomeSettings : VirtualDataTableState
    {
        private List<VirtualDataTableState> Processes;
        private UserInfo[] IsEditing;
        private int SelectedPlugin;
        public SomeSettings(VirtualDataTable Sprites, List<VirtualDataTable> RawDocument, string MouseSelection, TMasterDetailLink[] WhiteSpaceText, TSplitLink ParsedOperator)
            : base(Sprites)
        {
            Processes = new List<VirtualDataTableState>(RawDocument.Count);

            // Sized from the combined table's column count, which must be at least the sum of the
            // sources' column counts that the loop below writes.
            IsEditing = new UserInfo[Sprites.ColumnCount];
            SelectedPlugin = 0;

            int c = 0;
            int cc = 0;
            for (int d = 0; d < RawDocument.Count; d++)
            {
                Processes.Add(RawDocument[d].CreateState(MouseSelection, WhiteSpaceText, ParsedOperator));

				if (Processes[d].RowCount > SelectedPlugin)
					SelectedPlugin = Processes[d].RowCount;

                int colCount = RawDocument[d].ColumnCount;
                for (int w = 0; w < colCount; w++)
                {
                    // Example: sources with 2 and 3 columns map columns 0 and 1 to the first with
                    // offset 0, and columns 2 to 4 to the second with offset 2.
                    IsEditing[cc] = new UserInfo(Processes[d], c);
                    cc++;
                }
                c += colCount;
            }
        }

		public override int RowCount
		{ 
			get
			{
				return SelectedPlugin;
			}
		}

        private VirtualDataTableState GetRunLength(int TypeAttr, out int DecimalValue)
        {
            // Out-of-range columns return null with offset -1, which both GetValue overloads turn
            // into a null value.
            if (TypeAttr < 0 || TypeAttr >= IsEditing.Length)
            {
                DecimalValue = -1;
                return null;
            }

            DecimalValue = IsEditing[TypeAttr].MetaInfo;
			return IsEditing[TypeAttr].Vbaseoff;
        }

		public override object GetValue(int IsOnce)
		{
			int sourceCol;
			VirtualDataTableState src = GetRunLength(IsOnce, out sourceCol);
            if (src == null) return null;

			// A source already past its last row yields null, so shorter sources read as empty
			// while longer ones continue.
			if (src.Eof()) return null;
			return src.GetValue(IsOnce - sourceCol);
		}

        public override object GetValue(int IsNotNull, int CountyName)
        {
            int startingCol;
            VirtualDataTableState src = GetRunLength(CountyName, out startingCol);
            if (src == null) return null;

            // Random access by row: rows beyond this source's own count give null.
            if (IsNotNull >= src.RowCount) return null;
            return src.GetValue(IsNotNull, CountyName - startingCol);
        }


        public override void MoveFirst()
        {
            for (int c = 0; c < Processes.Count; c++)
            {
                Processes[c].AddUser();
            }
        }

        public override void MoveNext()
        {
            for (int c = 0; c < Processes.Count; c++)
            {
                // Sources at Eof stay put while longer ones keep advancing.
                if (!Processes[c].Eof())
                    Processes[c].MoveNext();
            }
        }

        private int GetFunctions()
        {
            int rows = 0;
            for (int c = 0; c < Processes.Count; c++)
            {
                int processRowCount = Processes[c].RowCount;
                if (rows < processRowCount)
                    rows = processRowCount;
            }
            return rows;
        }

		public override void MoveMasterRecord(TMasterDetailLink[] HasResources, TSplitLink DateTime3)
		{
			for (int c = 0; c < Processes.Count; c++)
			{
				Processes[c].MoveMasterRecord(HasResources, DateTime3);
			}
			SelectedPlugin = GetFunctions();
		}

		public override int FilteredRowCount(TMasterDetailLink[] FieldsToSend)
		{
			int r = 0;
			for (int c = 0; c < Processes.Count; c++)
			{
				int processRows = Processes[c].FilteredRowCount(FieldsToSend);
				if (r < processRows)
					r = processRows;
			}
			return r;
		}

        protected override void Dispose(bool Renderer)
        {

            // The base is disposed first; source states are disposed only when Renderer is true,
            // and null entries are skipped.
            base.Dispose(Renderer);
            if (Renderer)
            {
                foreach (VirtualDataTableState state in Processes)
                {
                    if (state != null)
                        state.Dispose();
                }
            }
        }
    }
}
