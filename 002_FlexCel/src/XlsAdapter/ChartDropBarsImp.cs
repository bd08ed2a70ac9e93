/*
 * Keeps tables in two structures: an ordered list (Service1) and a name index sorted ordinally
 * ignoring case (ErrorDialog). Cell lookups walk the list and take the first table whose
 * GetElement matches; name lookups use the index. Each removal from the list goes through
 * RemoveInvoker or Generics, which also drop the display name from the index. Renames change the
 * list entry first, then ErrorDialog.Rename settles on a unique name. Copying, inserting and
 * moving cells either append new tables, each then linked to its source through
 * o02bc3668739146f6a2473dd7610f86b8, or shift and remove existing ones.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using FlexCel.Core;
using FlexCel.Render;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	#region Service1
	/// <summary>
	/// List order decides which table wins when several cover a cell, and which match the name
	/// searches return.
	/// </summary>
	internal class Service1
	{
		/// <summary>
		/// Appends at the end, so the table just added is what Last returns until the next append.
		/// </summary>
		internal void CanAccess(TTable invoker)
		{
			invokers.Add(invoker);
		}
		public int Count {get {return invokers.Count;}}
		/// <summary>Number of tables (<see cref="Count"/>), under the name the xlsx reader and writer use.</summary>
		internal int v7f59a32aae4446cd9b1ba96dfa25bac2 {get {return Count;}}
		public TTable this[int index] {get {return invokers[index];}}
		/// <summary>
		/// Each copy comes from mfb146edec7c84440a7047e7804885204 with zero offsets and then gets
		/// its source table through o02bc3668739146f6a2473dd7610f86b8 with a range of (0, 0, -1,
		/// -1); all copies exist before the second pass starts.
		/// </summary>
		internal void TestYearChange(Service1 drops, TCopyContext workflo)
		{

			for (int i = 0; i < Count; i++)
			{
				drops.CanAccess(invokers[i].mfb146edec7c84440a7047e7804885204(workflo, 0, 0));
				drops.Last.o02bc3668739146f6a2473dd7610f86b8(workflo, 0, 0, new FlexCel.Core.TXlsCellRange(0, 0, -1, -1), invokers[i]);
			}
			// Indexes drops from zero up to this list's Count, so it reaches exactly the new
			// copies when drops started empty.
			for (int i = 0; i < Count; i++)
			{
				drops[i].u68b12fc6e9a84bd6a135a7f7b7116cc1(workflo);
			}
		}
		/// <summary>
		/// On an empty list the index becomes -1 and List throws ArgumentOutOfRangeException.
		/// </summary>
		public TTable Last{get{return invokers[invokers.Count - 1];}}
		/// <summary>
		/// Returns an empty string rather than null when no table covers the cell.
		/// </summary>
		internal string GetFooterBytes(int rowIndex, int colIndex)
		{
			TTable invoker = EndGetMessages(rowIndex, colIndex);

			if (invoker == null)
				return "";
			
			return invoker.TableName;
		}
		/// <summary>
		/// Linear search in list order; overlapping tables resolve to the earliest added, and null
		/// means none covers the cell.
		/// </summary>
		internal TTable EndGetMessages(int cellRow, int cellCol)
		{
			for (int i = 0; i < Count; i++)
			{
				if (invokers[i].GetElement(cellRow, cellCol))
					return invokers[i];
			}

			return null;
		}

		/// <summary>
		/// Names leave the index before the list is cleared, so none stays reserved for a table
		/// that is gone.
		/// </summary>
		public void Generics(ErrorDialog all)
		{
			for (int i = 0; i < Count; i++)
				all.Remove(invokers[i].TableDisplayName);
            
            invokers.Clear();
		}

		/// <summary>
		/// Compares with case-sensitive string equality and returns the first match's display name;
		/// an unmatched name comes back unchanged.
		/// </summary>
		public string AmIHealthyFork(string fixedName)
		{
			for (int i = 0; i < invokers.Count; i++)
				if (invokers[i].icbfe2571185943f28da0635ce4d24f15 == fixedName)
					return invokers[i].TableDisplayName;
			return fixedName;
		}

		/// <summary>
		/// Like AmIHealthyFork, but a table only matches when range also contains the cell at its
		/// FirstRow and FirstCol; with no such table, tableName is returned as given.
		/// </summary>
		internal string ThunkName(string tableName, FlexCel.Core.TXlsCellRange range)
		{
			for (int i = 0; i < invokers.Count; i++)
			{
				if (invokers[i].icbfe2571185943f28da0635ce4d24f15 == tableName 
					&& range.Contains(invokers[i].FirstRow, invokers[i].FirstCol )) //tablename and column match and range contains this cell.
					return invokers[i].TableDisplayName;
			}
			return tableName;
		}

		/// <summary>
		/// Walks backwards so RemoveAt does not shift tables not yet visited. Each table adjusts
		/// itself and sets update when it must go, and then its name also leaves the index held by
		/// workflow.Conditional.XmlnsNamespace.
		/// </summary>
		public void CreateRevert(FlexCel.Core.TXlsCellRange range, int newRowCount, int newColCount, TCopyContext workflow)
		{
			for (int i = invokers.Count - 1; i >= 0; i--)
			{
				bool update;
				invokers[i].s827a85937a2b4cc1ad9f8671f70e620c (range, newRowCount, newColCount, workflow, out update);
				if (update)
					RemoveInvoker(i, workflow.Conditional.XmlnsNamespace);
			}
		}

        /// <summary>
        /// Name first, entry second, keeping the index and the list in step; CreateRevert,
        /// RegisterSender and Move all remove through here.
        /// </summary>
        private void RemoveInvoker(int index, ErrorDialog all)
        {
            all.Remove(invokers[index].TableDisplayName);
            invokers.RemoveAt(index);
        }

        /// <summary>
        /// Matches the display name case-sensitively, unlike RenameInvoker, and removes only the
        /// first match; with none, ErrTableNotFound goes to FlxMessages.ThrowException.
        /// </summary>
        internal void RegisterSender(string newName, ErrorDialog all)
		{
			for (int i = 0; i < Count; i++)
				if (invokers[i].TableDisplayName == newName)
				{
					RemoveInvoker(i, all);
					return;
				}

            FlxMessages.ThrowException(FlxErr.ErrTableNotFound, newName);
		}

		/// <summary>
		/// TTable.k92289364ffa94fd3b47518ec445a6be9 runs only when the names differ by more than
		/// case, so Sales to SALES skips it. dialog.Rename may replace newName with a unique
		/// variant, which reaches the caller through ref.
		/// </summary>
		internal void MaskGamma(string captionName, ref string newName, ErrorDialog dialog, Func<string, bool> captionIsValid)
		{
			if (!string.Equals(captionName, newName, StringComparison.OrdinalIgnoreCase))
				TTable.k92289364ffa94fd3b47518ec445a6be9(newName);

            RenameInvoker(captionName, newName);
            dialog.Rename(captionName, ref newName, captionIsValid);
		}

        /// <summary>
        /// Matches ignoring case, changes only the first match, and copies TableName into
        /// TableDisplayName so both agree.
        /// </summary>
        private void RenameInvoker(string captionName, string captionValue)
        {
            for (int i = 0; i < Count; i++)
            {	
                if( string.Equals(invokers[i].TableDisplayName, captionName, StringComparison.OrdinalIgnoreCase))
                {
                    invokers[i].TableName = captionValue;
                    invokers[i].TableDisplayName = invokers[i].TableName;
                    return;
                }
            }
            FlxMessages.ThrowException(FlxErr.ErrTableNotFound, captionName);
        }

		/// <summary>
		/// Only tables that s7106d1845b8544c995601b8fe74bc4ce accepts for targetRange are copied,
		/// one copy per data row and one per data column. Copies are appended after the starting
		/// index, so the loop never visits them.
		/// </summary>
		public void WindowClosed(FlexCel.Core.TXlsCellRange targetRange, int dataStartRow, int dataStartCol, int dataRowCount, int dataColCount, FlexCel.Core.TRangeCopyMode mode, FlexCel.Core.TFlxInsertMode rowShift, TCopyContext workflow)
		{
			//starting by the end, so the ones that need to insert rows are last.
			for ( int i = invokers.Count - 1 ; i>=0 ; i--)
			{
				//InsertCells
				if (mode != FlexCel.Core.TRangeCopyMode.None && invokers[i].s7106d1845b8544c995601b8fe74bc4ce(targetRange))
				{
					for (int k = 0; k<dataRowCount; k++)
					{
						// Row offset is targetRange.RowCount * k - targetRange.Top + dataStartRow:
						// with Top 2, RowCount 3 and dataStartRow 10, k = 0 and 1 give 8 and 11;
						// columns follow the same pattern with ColCount and Left.
						CanAccess(invokers[i].mfb146edec7c84440a7047e7804885204(workflow, targetRange.RowCount * k - targetRange.Top + dataStartRow, 0));
						Last.o02bc3668739146f6a2473dd7610f86b8(workflow, targetRange.RowCount * k - targetRange.Top + dataStartRow, 0, targetRange, invokers[i]);
					}
					for (int k = 0; k < dataColCount; k++)
					{
						CanAccess(invokers[i].mfb146edec7c84440a7047e7804885204(workflow, 0, targetRange.ColCount * k - targetRange.Left + dataStartCol));
						Last.o02bc3668739146f6a2473dd7610f86b8(workflow, 0, targetRange.ColCount * k - targetRange.Left + dataStartCol, targetRange, invokers[i]);
					}
				}
				// NoneDown and NoneRight shift nothing; any other mode hands the inserted range
				// from targetRange.InsertText to y621c8330336e46d28a2bbf35a47fe434 with the data
				// counts.
				if (rowShift != FlexCel.Core.TFlxInsertMode.NoneDown && rowShift != FlexCel.Core.TFlxInsertMode.NoneRight)
					invokers[i].y621c8330336e46d28a2bbf35a47fe434(targetRange.InsertText(dataStartRow, dataStartCol, rowShift), dataRowCount, dataColCount, workflow);
			}
		}

		/// <summary>
		/// The cells of range moved so that its top left cell lands on (destRow, destCol): the tables that lie wholly
		/// inside it move with them, and those wholly inside the cells they land on go, as the moved cells replace them.
		/// </summary>
		internal void Move(FlexCel.Core.TXlsCellRange range, int destRow, int destCol, TCopyContext workflow)
		{
			// The loop runs backwards because RemoveInvoker can drop entries during it.
			FlexCel.Core.TXlsCellRange dest = range.Offset(destRow, destCol);
			for (int i = invokers.Count - 1; i >= 0; i--)
			{
				// A table inside range shifts by destRow - range.Top rows and destCol - range.Left
				// columns, so moving a range from row 5 to row 12 shifts it 7 rows. Only tables
				// that did not move are tested against dest.
				if (invokers[i].s7106d1845b8544c995601b8fe74bc4ce(range)) invokers[i].Offset(destRow - range.Top, destCol - range.Left);
				else if (invokers[i].s7106d1845b8544c995601b8fe74bc4ce(dest)) RemoveInvoker(i, workflow.Conditional.XmlnsNamespace);
			}
		}

		public void GetHeader(TNameUsageMap history)
		{
			int count = invokers.Count;

			for (int i = 0; i < count; i++)
				invokers[i].i499d2c34f04c4b84a95c6bd70e35d894(history);
		}

		/// <summary>
		/// Null means no table covers the cell and inFmt is left to the caller; otherwise the first
		/// covering table's k1dee4f41b45440a895f8c931795cf43c supplies the result.
		/// </summary>
		internal FlexCel.Core.TFlxFormat TryWriteLock(FlexCel.Core.ExcelFile xls, FlexCel.Core.TFlxFormat inFmt, int row, int col, TWorkbookGlobals cellOrder)
		{
			TTable invoker = EndGetMessages(row, col);

			if (invoker == null)
				return null;

			return invoker.k1dee4f41b45440a895f8c931795cf43c(xls, row, col, inFmt, cellOrder);
		}

        /// <summary>
        /// Forwards the pair to every table with no early exit.
        /// </summary>
        public void BindToName(string suggestion, string name)
        {
            for (int i = 0; i < invokers.Count; i++)
                invokers[i].k932a1ef6029c423ba934ab89b8d75d8f(suggestion, name);
        }

        #region Private variables
        private readonly List<TTable> invokers = new List<TTable>();
        #endregion
	}
	#endregion

	#region ErrorDialog

	/// <summary>
	/// Besides the index, keeps a counter that never decreases: AssertInstance increments it, and
	/// NameConflict and OneInZeroOut only raise it.
	/// </summary>
	internal class ErrorDialog
	{
        #region Private Variables
        /// <summary>
        /// Starts at zero, so with nothing raising it first, AssertInstance returns 1.
        /// </summary>
        int instanceCount;
        #endregion

        /// <summary>Returns an alternative name if the given name already exists.</summary>
        /// <param name="name">Original name.</param>
        /// <returns>A new name that does not exist.</returns>
        /// <param name="testName">An optional delegate that will return true if a name is already in use.</param>
        private string GetUniqueName(string name, Func<string, bool> testName)
        {
            // A name is taken when it is a key of the index or testName returns true for it. A
            // name taken only per testName gets the first free suffix from SkipUsedNames and is
            // checked against the index again. Example: with only the key Table, asking for Table
            // splits into Table and 1 and returns Table2; asking for Sales when SALES is a key
            // returns Sales2, keeping the caller's case.
            string newName = name;
            int index;
            while (true)
            {
                index = invokersByName.IndexOfKey(newName);
                if (index >= 0) break;
                if (testName == null || !testName(newName)) return newName;
                newName = name + (SkipUsedNames(testName, name, 0) + 1).ToString(CultureInfo.InvariantCulture);
            }

            //if  the original name does not end with a number, or ends with 1, then the first suffix will be 1 (ej name1 for name or name1 for name1). In other cases, it will be one more than the one suffix existing, ej name2 for name1, or name10 for name 1 and name9
            string originalName;
            long maskIndex;
            // Scans every key with the same base and keeps the largest suffix, as names of another
            // base can sort between them. Example: Table and Table3 exist, so Table gives 3 and
            // the result is Table4.
            SplitNameAndIndex(newName, out originalName, out maskIndex);
            for (int j = index + 1; j < invokersByName.Count; j++)
                UpdateMaxIndex(j, originalName, ref maskIndex);
            for (int j = index - 1; j >= 0; j--)
                UpdateMaxIndex(j, originalName, ref maskIndex);

            // After the index maximum is found, suffixes that testName reports as taken are
            // stepped over as well.
            maskIndex = SkipUsedNames(testName, originalName, maskIndex);
            return originalName + (maskIndex + 1).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the smallest value from i0 up whose next suffix isn't reported taken; with
        /// Table1 and Table2 taken and i0 of 0 it returns 2, so the caller appends 3. A null
        /// delegate returns i0 unchanged.
        /// </summary>
        private static long SkipUsedNames(Func<string, bool> isValidCaption, string originalString, long i0)
        {
            while (isValidCaption != null && isValidCaption(originalString + (i0 + 1).ToString(CultureInfo.InvariantCulture))) i0++;
            return i0;
        }

        /// <summary>
        /// Raises currentValue to this key's suffix only when the base matches; the bool result
        /// just reports that match.
        /// </summary>
        private bool UpdateMaxIndex(int keyIndex, string originalName, ref long currentValue)
        {
            string newOriginalName;
            long newIndex;
            SplitNameAndIndex(invokersByName.Keys[keyIndex], out newOriginalName, out newIndex);
            // The base is compared ordinally, ignoring case, as the keys themselves do.
            if (!string.Equals(newOriginalName, originalName, StringComparison.OrdinalIgnoreCase)) return false;
            if (newIndex > currentValue) currentValue = newIndex;
            return true;
        }

        /// <summary>
        /// Table12 gives Table and 12, Table gives Table and 1, 42 gives an empty base and 42, and
        /// null or empty gives an empty base and 0.
        /// </summary>
        private static void SplitNameAndIndex(string s, out string baseName, out long maskIndex)
        {
            baseName = "";
            maskIndex = 0;
            if (string.IsNullOrEmpty(s)) return;

            int i = s.Length - 1;
            while (i >= 0 && char.IsDigit(s, i)) i--;

            baseName = s.Substring(0, i + 1);
            if (i + 1 >= s.Length) { maskIndex = 1; return; }
            maskIndex = Convert.ToInt64(s.Substring(i + 1));
        }

        public int AssertInstance()
        {
            instanceCount++;
            return instanceCount;
        }

        /// <summary>
        /// Only raises the counter, so the next AssertInstance returns more than nameId.
        /// </summary>
        public void NameConflict(int nameId)
        {
            if (nameId > instanceCount)
                instanceCount = nameId;
        }

        /// <summary>
        /// The display name is made unique before Add, TableName is set to match, and the table's
        /// d067438d507ee47f8815b0e84fd2dc06f can raise the counter.
        /// </summary>
        public void OneInZeroOut(TTable error, Func<string, bool> captionIsValid)
        {
            error.TableDisplayName = GetUniqueName(error.TableDisplayName, captionIsValid);
            error.TableName = error.TableDisplayName;
            invokersByName.Add(error.TableDisplayName, error);
            if (error.d067438d507ee47f8815b0e84fd2dc06f > instanceCount)
                instanceCount = error.d067438d507ee47f8815b0e84fd2dc06f;
        }

        /// <summary>
        /// Matches ignoring case; a missing key leaves the list as it is.
        /// </summary>
        public void Remove(string captionName)
        {
            invokersByName.Remove(captionName);
        }

        /// <summary>
        /// Position in sorted key order, or -1 when absent.
        /// </summary>
        public int CryptHashData(string nameToReserve)
        {
            return invokersByName.IndexOfKey(nameToReserve);
        }

        public bool CreateILAst(string feature)
        {
            return invokersByName.ContainsKey(feature);
        }

        public bool GetReturnTo(string captionName, out TTable generic)
        {
            return invokersByName.TryGetValue(captionName, out generic);
        }

        /// <summary>
        /// Gives the InlineMethod Guid of the named table, passing ErrTableNotFound to
        /// FlxMessages.ThrowException for an unknown name.
        /// </summary>
        public Guid BitCount(string captionName)
        {
            TTable invoker;
            if (!invokersByName.TryGetValue(captionName, out invoker))
				FlxMessages.ThrowException(FlxErr.ErrTableNotFound, captionName);
            
			return invoker.InlineMethod;
        }

        /// <summary>
        /// The old key goes before GetUniqueName so the table cannot clash with its own name:
        /// renaming Sales to sales yields sales, not sales2, unless captionIsValid reports sales
        /// taken.
        /// </summary>
        internal void Rename(string captionName, ref string newName, Func<string, bool> captionIsValid)
        {
            TTable p;
            if (!invokersByName.TryGetValue(captionName, out p))
                FlxMessages.ThrowException(FlxErr.ErrTableNotFound, captionName);

            invokersByName.Remove(captionName);
            newName = GetUniqueName(newName, captionIsValid);

            p.TableName = newName;
            p.TableDisplayName = p.TableName;
            invokersByName.Add(p.TableName, p);
        }

        #region Properties
        public int Count
        {
            get { return invokersByName.Count;}
        }
        
        #endregion

        #region Private variables
        /// <summary>
        /// OrdinalIgnoreCase makes keys differing only in case collide and fixes the order that
        /// IndexOfKey and Keys use.
        /// </summary>
        private readonly SortedList<string, TTable> invokersByName = new SortedList<string, TTable>(StringComparer.OrdinalIgnoreCase);
		#endregion
	}
	#endregion

}
