/*
 * Row state that stacks several tables one after another: the row count is the sum of the sources'
 * counts, and iteration runs through each source in turn, skipping empty ones. Output columns are
 * named in an XshdSpan array and looked up by name in each source, so a name a source lacks reads
 * as null. WasIdle holds the source being walked, and TcpPortJson caches its column map, which is
 * rebuilt each time WasIdle changes.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// Pairs the column name used for the lookup with a second string.
	/// </summary>
	internal struct XshdSpan
	{
		public string SawMinusI;
		public string IsRolledBack;

		public XshdSpan(string aName, string aRelation)
		{
			IsRolledBack = aRelation;
			SawMinusI = aName; 
		}
	}

	internal class PingController: VirtualDataTableState
	{
		private List<VirtualDataTableState> MaxFileAge;
		private XshdSpan[] ServerLock;
		private int EolMarker;
		private int WasIdle;
		private int[] TcpPortJson;
		
		public PingController(VirtualDataTable CanThrow, XshdSpan[] TaggedValue, List<VirtualDataTable> Whether, string Version, TMasterDetailLink[] SortCastToInt64,
					   TSplitLink PeakCheck):
			base(CanThrow)
		{
			MaxFileAge = new List<VirtualDataTableState>(Whether.Count);
			ServerLock = TaggedValue;
			for (int i = 0; i < Whether.Count; i++)
			{
				MaxFileAge.Add(Whether[i].CreateState(Version, SortCastToInt64, PeakCheck));
			}
			// Total rows are counted once all states exist; MoveMasterRecord recounts them.
			CachedValue();
		}
		
		public override int RowCount
		{
			get
			{
				return this.EolMarker;
			}
		}

		/// <summary>
		/// index is an output column; it is mapped through the current source's column map, and a
		/// column missing from that source gives null.
		/// </summary>
		public override object GetValue(int index)
		{
            VirtualDataTableState table = MaxFileAge[WasIdle];
            if (table == null) return null;
            if (table.Eof()) return null;
            if (TcpPortJson[index] < 0) return null;

            return table.GetValue(TcpPortJson[index]);
        }

        public override object GetValue(int index, int Member1)
        {
            int Not;
            int[] DebugMessages;
            // Here index is a row across all sources and Member1 an output column. The owning
            // source and its column map are found for this call alone, so the cursor and
            // TcpPortJson stay untouched.
            VirtualDataTableState table = VoidElements(index, out Not, out DebugMessages);
            if (table == null) return null;
            if (table.Eof()) return null;
            if (DebugMessages[Member1] < 0) return null;

            return table.GetValue(index - Not, DebugMessages[Member1]);
        }

        /// <summary>
        /// Walks the sources, subtracting their row counts. With sources of 3 and 5 rows, row 4
        /// falls in the second with Not = 3, so its local row is 1. A row past the end gives a null
        /// state and an empty map.
        /// </summary>
        private VirtualDataTableState VoidElements(int index, out int Not, out int[] DebugMessages)
        {
            VirtualDataTableState retValue = null;
            Not = 0;
            for (int i = 0; i <MaxFileAge.Count; i++)
            {
                int AtRow = MaxFileAge[i].RowCount;
                if (index - Not < AtRow) 
                {
                    retValue = MaxFileAge[i];
                    break;
                }
                Not = Not + AtRow;
            }
            DebugMessages = CloseHttp(retValue);

            return retValue;
        }

        public override void MoveFirst()
		{
            WasIdle = 0;
			// Needs at least one source. Leading empty sources are skipped, but the walk stops at
			// the last source even if it is empty.
			MaxFileAge[0].GetEnvVarName();
			while (MaxFileAge[WasIdle].RowCount == 0 && WasIdle < MaxFileAge.Count - 1)
			{
				WasIdle++;
				MaxFileAge[WasIdle].GetEnvVarName();
			}
			AboutToDrawTable();
		}

		public override void MoveNext()
		{
			// Stays in the current source unless it is already on its last row.
			if (MaxFileAge[WasIdle].Position < MaxFileAge[WasIdle].RowCount -1)
			{
				MaxFileAge[WasIdle].JTokenWriter();
				return;
			}
			// Otherwise moves on, rebuilding the column map and rewinding each source, until one
			// with rows is found. On the last source the cursor does not move.
			while (WasIdle < MaxFileAge.Count - 1)
			{
				WasIdle++;
				AboutToDrawTable();
				MaxFileAge[WasIdle].GetEnvVarName();
				if (MaxFileAge[WasIdle].RowCount > 0) break;
			}
		}

		private void AboutToDrawTable()
		{
			this.TcpPortJson = CloseHttp(MaxFileAge[WasIdle]);
		}

		/// <summary>
		/// Maps each output column to the source's column index by name, with -1 where the source
		/// has no such column. A null source gives an empty array.
		/// </summary>
		private int[] CloseHttp(VirtualDataTableState GetValueDB)
        {
            if (GetValueDB == null) return new int[0];

			int[] Result = new int[this.ServerLock.Length];
			for (int i = 0; i < Result.Length; i++)
			{
				Result[i] = GetValueDB.TableData.GetColumn(this.ServerLock[i].SawMinusI);
			}
			
			return Result;
		}


		public override void MoveMasterRecord(TMasterDetailLink[] MasterLink, TSplitLink Group)
		{
			for (int i = 0; i < MaxFileAge.Count; i++) MaxFileAge[i].MoveMasterRecord(MasterLink, Group);
			CachedValue();
		}
		
		private void CachedValue()
		{
			// Recomputed from scratch, so a changed master record cannot leave a stale sum.
			EolMarker = 0;
			for (int i = 0; i < MaxFileAge.Count; i++) EolMarker += MaxFileAge[i].RowCount;
		}

		/// <summary>
		/// Like RowCount, the filtered count is the sum over the sources.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] Link)
		{
			int Result = 0;
			for (int i = 0; i < MaxFileAge.Count; i++)
			{
				Result += MaxFileAge[i].FilteredRowCount(Link);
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
				foreach(VirtualDataTableState vt in MaxFileAge)
				{
					if (vt != null) vt.Dispose();
				}
			}
		}
	}
}
