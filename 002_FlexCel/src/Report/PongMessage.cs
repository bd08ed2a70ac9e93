/*
 * Row state that lays several tables side by side: the columns of every source follow one another,
 * and the row count is that of the longest source. Each source gets its own state, created with
 * the same arguments, and all of them move in step. A source that has run out of rows gives null
 * for its columns. A column map built in the constructor sends each combined column to its source
 * state and start offset.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class PongMessage: VirtualDataTableState
	{
		private List<VirtualDataTableState> CorModule;
		private BsonClassMap[] Predecessors;
		private int Indented;
		
		public PongMessage(VirtualDataTable CanThrow, List<VirtualDataTable> Whether, string Version, TMasterDetailLink[] SortCastToInt64,
					   TSplitLink PeakCheck):
			base(CanThrow)
		{
			CorModule = new  List<VirtualDataTableState>(Whether.Count);
			// Sized by the combined table's column count, which must equal the sum of the sources'
			// column counts for the map to fill without going out of range.
			Predecessors = new BsonClassMap[CanThrow.ColumnCount];
			
			this.Indented = 0;
			int ColIndex = 0;
			int FieldIndex = 0;
			for (int i = 0; i < Whether.Count; i++)
			{
				CorModule.Add(Whether[i].CreateState(Version, SortCastToInt64, PeakCheck));
				if (CorModule[i].RowCount > this.Indented) this.Indented = CorModule[i].RowCount;
				int ColumnCount = Whether [i].ColumnCount;
				for (int j = 0; j < ColumnCount; j++)
				{
					// Each entry stores the source state and the combined index of that source's
					// first column. With sources of 2 and 3 columns, columns 0-1 get offset 0 and
					// columns 2-4 get offset 2.
					Predecessors[FieldIndex] = new BsonClassMap(CorModule[i], ColIndex );
					FieldIndex++;
				}
				
				ColIndex += ColumnCount ;
			}
		}
		
		public override int RowCount
		{
			get
			{
				return this.Indented;
			}
		}

        private VirtualDataTableState IsClass(int CSharp, out int Not)
        {
            // Out-of-range columns give a null state and offset -1 instead of throwing.
            if (CSharp < 0 || CSharp >= Predecessors.Length) 
            {
                Not = -1; 
                return null;
            }
            Not = Predecessors[CSharp].UnknownBang;
            return Predecessors[CSharp].NewIdentity;
        }

		public override object GetValue(int index)
		{
            int Not;
            VirtualDataTableState table = IsClass(index, out Not);
            if (table == null) return null;
            if (table.Eof()) return null;
            
            // Subtracting the offset turns the combined column into the source's own column: with
            // the example above, column 3 becomes column 1 of the second source.
            return table.GetValue(index - Not);
        }

        public override object GetValue(int index, int Nested)
        {
            int Not;
            VirtualDataTableState table = IsClass(Nested, out Not);
            if (table == null) return null;
            // Rows past the end of this source read as null.
            if (index >= table.RowCount) return null;

            return table.GetValue(index, Nested - Not);
        }

        public override void MoveFirst()
		{
			for (int i = 0; i <CorModule.Count; i++)
			{
				CorModule[i].GetEnvVarName();
			}
		}

		/// <summary>
		/// Sources already at their end stay there while longer ones keep advancing.
		/// </summary>
		public override void MoveNext()
		{
			for (int i = 0; i < CorModule .Count; i++)
			{
				if (!CorModule[i].Eof()) 
				{
					CorModule[i].JTokenWriter();
				}
			}
		}

		private int MatchesRequest()
		{
			int Result = 0;
			for (int i = 0; i < CorModule.Count; i++)
			{
				int AtRow = CorModule[i].RowCount;
				if (Result < AtRow) Result = AtRow;
			}
			return Result;
		}

        public override void MoveMasterRecord(TMasterDetailLink[] MasterLink, TSplitLink Group)
        {
            for (int i = 0; i < CorModule.Count; i++) CorModule[i].MoveMasterRecord(MasterLink, Group);

            // The new master record can change each source's rows, so the longest count is taken
            // again.
            Indented = MatchesRequest();
        }

        /// <summary>
        /// Like RowCount, the filtered count is the largest among the sources, not their sum.
        /// </summary>
        public override int FilteredRowCount(TMasterDetailLink[] Link)
        {
            int Result = 0;
            for (int i = 0; i < CorModule.Count; i++)
            {
                int AtRow = CorModule[i].FilteredRowCount(Link);
                if (Result < AtRow) Result = AtRow;
            }
            return Result;
        }

		/// <summary>
		/// The source states were created by this object, so they are disposed with it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				foreach(VirtualDataTableState vt in CorModule)
				{
					if (vt != null) vt.Dispose();
				}
			}
		}
	}
}
