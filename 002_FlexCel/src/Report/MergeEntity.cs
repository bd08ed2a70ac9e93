/*
 * Concatenates the rows of several child tables into one table state. Each child gets its own
 * state, created with the same control name and master-detail links. RowCount is the sum of the
 * children's counts; it is cached and recomputed only at construction and after MoveMasterRecord.
 * Each combined column in cols is mapped through the child's GetColumn, and a negative result
 * means that child lacks the column, so the value reads as null. Sequential reads use currentState
 * and childCols, which MoveFirst and MoveNext keep current; random reads locate the child by
 * subtracting earlier row counts.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal struct RedVal
    {
        public VirtualDataTableState AddValue;
        public int Acquire;

        public RedVal(VirtualDataTableState val, int index)
        {
            this.AddValue = val;
            this.Acquire = index;
        }
    }

    /// <summary>
    /// Used to concatenate multiple datatables. 
    /// </summary>
    internal class TreeFlattener : VirtualDataTableState
    {
        private readonly List<VirtualDataTableState> states;
        private readonly CopyDataStruct[] cols;		
        
        //rowCount is cached somewhere for slaves. If it changes, we will not be updating the slaves, 
        //so better use a backing var or we might get in an infinite loop.
        private int myRowCount;
        //current col is cached 
        private int currentState;
        /// <summary>
        /// Column map for states[currentState]: entry i is the child column for cols[i], or
        /// negative when that child lacks it. GetCols rebuilds it.
        /// </summary>
        private int[] childCols;
        
        public TreeFlattener(VirtualDataTable t, CopyDataStruct[] cols, List<VirtualDataTable> childTables, string controlName, TMasterDetailLink[] masterDetailProperties, TSplitLink joinedTableName): base(t)
        {
            states = new List<VirtualDataTableState>(childTables.Count);
            this.cols = cols;

            for (int i = 0; i < childTables.Count; i++)
            {
                states.Add(childTables[i].CreateState(controlName, masterDetailProperties, joinedTableName));
            }
            SetRowCount();
        }


        #region State overrides
        public override int RowCount	{get {return myRowCount;}}
       
        public override object GetValue(int colIndex)
        {
            // Uses the cached currentState and childCols, so MoveFirst must have run before values
            // are read this way.
            VirtualDataTableState st = states[currentState];
            if (st == null) return null;
            if (st.Eof()) return null;

            if (childCols[colIndex] < 0) return null;
            return st.GetValue(childCols[colIndex]);
        }

        public override object GetValue(int rowIndex, int colIndex)
        {
            int skipped;
            int[] childColIndex;
            VirtualDataTableState st = FindState(rowIndex, out skipped, out childColIndex);

            if (st == null) return null;
            if (st.Eof()) return null;

            if (childColIndex[colIndex] < 0) return null;
            // Removes the rows of earlier children so the child receives an index in its own
            // numbering.
            return st.GetValue(rowIndex - skipped, childColIndex[colIndex]);
        }

        /// <summary>
        /// Walks the children in order and subtracts each row count until rowIndex falls inside
        /// one. Example: with counts 3, 0 and 4, rowIndex 5 skips 3 and then 0, lands in the third
        /// child with skipped 3, and reads its local row 2. Past the total, st stays null and the
        /// map comes from the null branch of MapChildColumns.
        /// </summary>
        private VirtualDataTableState FindState(int rowIndex, out int skipped, out int[] childColIndex)
        {
            VirtualDataTableState st = null;
            skipped = 0;
            for (int i = 0; i < states.Count; i++)
            {
                int RowCount = states[i].RowCount;
                if (rowIndex - skipped < RowCount)
                {
                    st = states[i];
                    break;
                }
                else
                {
                    skipped += RowCount;
                }
            }

            childColIndex = MapChildColumns(st);
            return st;
        }

        public override void MoveFirst()
        {
            currentState = 0;
            // Skips leading children that have no rows, but stops at the last child even if it is
            // empty, so currentState always indexes a real state. This needs at least one child,
            // because states[0] is read unconditionally.
            states[0].Accept();
            while (states[currentState].RowCount == 0 && currentState < states.Count - 1)
            {
                currentState++;
                states[currentState].Accept();
            }
            GetCols();
        }

        public override void MoveNext()
        {
            // While the current child has rows left, only that child advances. Otherwise the loop
            // moves on, remapping columns and calling Accept on each child it visits, until it
            // reaches one with rows. If none remain, it stays on the last child.
            if (states[currentState].Position < states[currentState].RowCount - 1)
            {
                states[currentState].StartListening();
                return;
            }

            while (currentState < states.Count - 1)
            {
                currentState++;
                GetCols();
                states[currentState].Accept();
                if (states[currentState].RowCount > 0) break;
            }
        }
        
        private void GetCols()
        {
            childCols = MapChildColumns(states[currentState]);
        }

        private int[] MapChildColumns(VirtualDataTableState otherState)
        {
            // Reached when FindState was asked for a row beyond every child.
            if (otherState == null) return Tracer.PhaseOne<int>();

            int[] res = new int[cols.Length];

            for (int i = 0; i < res.Length; i++)
            {
                res[i] = otherState.TableData.GetColumn(cols[i].BufferFactory);
            }
            return res;
        }
		
		/// <summary>
		/// Moves every child to the new master record, then recomputes the cached total, because
		/// the children's row counts can change.
		/// </summary>
		public override void MoveMasterRecord(TMasterDetailLink[] records, TSplitLink connectedTable)
		{
			for (int i = 0; i < states.Count; i++)
			{
				states[i].MoveMasterRecord(records, connectedTable);
			}
			SetRowCount();
		}

        private void SetRowCount()
        {
            myRowCount = 0;
            for (int i = 0; i < states.Count; i++)
            {
                myRowCount += states[i].RowCount;
            }
        }
        
        /// <summary>
        /// The parameter named states hides the field, which is why the loop uses this.states; the
        /// result is the sum of the children's filtered counts.
        /// </summary>
        public override int  FilteredRowCount(TMasterDetailLink[] states)
        {
            int res = 0;
            for (int i = 0; i < this.states.Count; i++)
            {
                res += this.states[i].FilteredRowCount(states);
            }
            return res;
        }

        #endregion

		/// <summary>
		/// Disposes of this instance and child resources.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				// The child states were created by this instance in its constructor, so it
				// disposes them here.
				for (int i = 0; i < states.Count; i++)
				{
                    if (states[i] != null) states[i].Dispose();
				}
			}
		}
    }


}
