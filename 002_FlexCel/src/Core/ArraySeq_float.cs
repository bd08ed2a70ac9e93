using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// Represents a collection of RangeGroups but without the tree like structure.
    /// It is faster to build up than a ImbededList, specially in the case were you are adding in order and not deleting anything from the middle.
    /// You should only use this collection when you add things in advance, but we need a better structure first to ensure it is really faster.
    /// </summary>
    internal class ArraySeq_float<T> where T : LookupGroup, new()
    {
        /// <summary>
        /// Each item spans SeqNoComparer to FileNames, both inclusive. The list is kept sorted by
        /// SeqNoComparer, and no two items share a row. The binary search and the merges below
        /// depend on both rules.
        /// </summary>
        private List<T> fInternalList;
        /// <summary>
        /// Highest valid row, inclusive. Prefers rejects rows above it, and TheLastRoute clamps new
        /// ranges to it.
        /// </summary>
        private int fMaxRow;
        public ArraySeq_float(int CompensationId)
        {
            fMaxRow = CompensationId;
            fInternalList = new List<T>();
        }



		#region Private Methods
		/// <summary>
		/// Finds the position where FirstRow should be in empty cases. If FirstRow exists, the result is the index of the range where it is found.
		/// </summary>
        /// <param name="ReplaceWith">Row to find.</param>
		private int MoveViewRight(int ReplaceWith)
		{
			int min = 0;
			int max = fInternalList.Count - 1;

			while (min <= max)
			{
				int m = (min + max) / 2;
				int fr = fInternalList[m].SeqNoComparer;
				
				if (fr < ReplaceWith)
				{
					min = m+1;
				}
				else if (fr > ReplaceWith)
				{
					max = m-1;
				}
				else
				{
					return m;
				}
				
			}
			// When the row is not found, this returns the complement of the insertion index. For
			// min 2 it returns -3, and ~(-3) gives back 2.
			return -(min+1);
		}

        #endregion


		#region Public Methods
		/// <summary>
		/// Returns the rangegroup that contains row RangeValidator.
		/// </summary>
        /// <param name="RangeValidator">Row in the range to find.</param>
        /// <param name="ResponseText">Returns the index of the range containing RangeValidator, or the value that will be negated and decreased 1 if the range is not found.</param>
        /// <returns>The range containing RangeValidator or the bounds of the ranges where RangeValidator could be inserted if it is not found.</returns>
		internal T Prefers(int RangeValidator, out int ResponseText)
		{
			ResponseText = 0;
			// Rows outside 0..fMaxRow return null with ResponseText 0.
			if (RangeValidator < 0 || RangeValidator > fMaxRow) return null;

			ResponseText = MoveViewRight(RangeValidator);

			if (ResponseText >= 0) return fInternalList[ResponseText];
			// Since ranges do not overlap, only the range just before the insertion point can
			// contain the row. For starts 0, 10 and 20 and row 15, the insertion point is 2, so
			// index 1 is tested. On a miss, ResponseText stays at that index, or -1, so a new
			// range belongs at ResponseText + 1.
			ResponseText = ~ResponseText; //first item greater than index;
			ResponseText--;
			if (ResponseText >= 0)
			{
				if (ResponseText < fInternalList.Count)
				{
					if (fInternalList[ResponseText].SeqNoComparer <= RangeValidator && fInternalList[ResponseText].FileNames >= RangeValidator) return fInternalList[ResponseText];
				}
			}
			return null;
		}

		/// <summary>
		/// Joins expirationtime to a rangegroup, or creates a new one.
		/// </summary>
        /// <param name="ExpirationTime">Item to insert.</param>
		internal void TheLastRoute(T ExpirationTime)
		{
			
			// Clamp the new range into 0..fMaxRow before searching.
			if (ExpirationTime.SeqNoComparer < 0) ExpirationTime.SeqNoComparer = 0;
            if (ExpirationTime.FileNames > fMaxRow) ExpirationTime.FileNames = fMaxRow;

			int FoundRange;
            T prev = Prefers(ExpirationTime.SeqNoComparer, out FoundRange);
			
			//Merge with previous group
			if (FoundRange >= 0 && fInternalList[FoundRange].FileNames == ExpirationTime.SeqNoComparer - 1)
			{
				// The range found ends just before the new one. It is joined only when Unregister
				// returns true, and then it becomes prev.
				T CurrentItem = fInternalList[FoundRange];
                if (CurrentItem.Unregister(ExpirationTime))
                    prev = fInternalList[FoundRange];
			}

			// When the found range starts exactly at the new start, the range before it may end
			// just before. That one is joined instead, and FoundRange steps back to it.
			if (FoundRange >= 1 && fInternalList[FoundRange - 1].FileNames == ExpirationTime.SeqNoComparer - 1)
			{
				T CurrentItem = fInternalList[FoundRange - 1];
                if (CurrentItem.Unregister(ExpirationTime))
				{
					FoundRange--;
                    prev = fInternalList[FoundRange];
				}
			}
			// When the two can join, prev is widened and used from here on, so the forward pass
			// works on the joined range.
			if (ExpirationTime.Unregister(prev))
			{
				prev.FileNames = Math.Max(prev.FileNames, ExpirationTime.FileNames);
				ExpirationTime = prev;
			}
			else
			{
				// Otherwise the new rows are cut out of prev. If they sat in prev's middle,
				// BuildFancy inserts prev's tail at FoundRange + 1, and the insert below lands in
				// front of that tail, which keeps the order.
				if (prev != null) BuildFancy(prev, ref FoundRange, ExpirationTime.SeqNoComparer, ExpirationTime.FileNames);
				FoundRange++;
				fInternalList.Insert(FoundRange, ExpirationTime);
			}

			//Check for merges forward.
			int i = FoundRange + 1;
			// Forward pass: ranges the new one fully covers are dropped. The first range that
			// reaches past it is joined or trimmed, and nothing after that can overlap.
			while (i < fInternalList.Count)
			{
				if (fInternalList[i].FileNames <= ExpirationTime.FileNames)
				{ 
					fInternalList.RemoveAt(i);
				}
				else
				{
                    if (fInternalList[i].SeqNoComparer > ExpirationTime.FileNames + 1) break; //There is no merge.

					T CurrentItem = fInternalList[i];
                    if (CurrentItem.Unregister(ExpirationTime))
                    {
                        ExpirationTime.FileNames = fInternalList[i].FileNames;
                        fInternalList.RemoveAt(i);
                        // The joined range already ended past the new end, so no later range can
                        // overlap.
                        return;
                    }

					// Not joined, so the neighbour is trimmed to start right after the new range.
					fInternalList[i].SeqNoComparer = ExpirationTime.FileNames + 1;
					if (fInternalList[i].FileNames < fInternalList[i].SeqNoComparer)
					{
						fInternalList.RemoveAt(i); //Remove if it is left not valid.
						return;
					}
					break;
				}
			}
			
		}

		/// <summary>
		/// Returns the rangegroup that contains row MissingElement or the bounds of the range where missingelement could be inserted if not found.
		/// </summary>
		/// <param name="MissingElement">Row to find.</param>
		/// <returns></returns>
		internal T TestSave(int MissingElement)
		{
			int dummy;
			return Prefers(MissingElement, out dummy);
		}

		/// <summary>
		/// Returns the rangegroup at idx.
		/// </summary>
        /// <param name="HttpServer">Index of the element to return.</param>
		internal T ReadNewLines(int HttpServer)
		{
			return fInternalList[HttpServer];
		}

		/// <summary>
		/// Clear the list.
		/// </summary>
		internal void ScanForFavIcon()
		{
			fInternalList.Clear();
		}


		/// <summary>
		/// Inserts a list of empty elements.
		/// </summary>
        /// <param name="WarningAssert">First element in the range that must be empty.</param>
        /// <param name="DefaultKey">Number of elements to insert.</param>
        internal void IsIgnoredType(int WarningAssert, int DefaultKey)
		{
            // Last deleted row: deleting 3 rows from row 5 removes rows 5 to 7.
            int nextFirstRow = WarningAssert + DefaultKey - 1;

			int FoundRange;
			T prev = Prefers(WarningAssert, out FoundRange);
			
			if (prev != null) BuildFancy(prev, ref FoundRange, WarningAssert, nextFirstRow);

			int toRemove = 0;
			for (int i = FoundRange + 1; i < fInternalList.Count; i++)
			{
				// Ranges wholly inside the deleted rows are removed after the loop. Because the
				// list is sorted, they are the ones right after FoundRange.
				if (fInternalList[i].FileNames <= nextFirstRow) toRemove++;
				else
				{
					// Later ranges move up by DefaultKey. Ends at fMaxRow - 1 or beyond are not
					// moved.
					if (fInternalList[i].SeqNoComparer <= fMaxRow) fInternalList[i].SeqNoComparer -= DefaultKey;
					if (fInternalList[i].SeqNoComparer < WarningAssert) fInternalList[i].SeqNoComparer = WarningAssert; //we could not remove the whole rowgroup, so shorten it
					if (fInternalList[i].FileNames < fMaxRow - 1) fInternalList[i].FileNames -= DefaultKey;
				}
			}

			if (toRemove > 0)
			{
				fInternalList.RemoveRange(FoundRange + 1, toRemove);
			}

			//Merge forward
            if (FoundRange >= 0 && FoundRange + 1 < fInternalList.Count && (fInternalList[FoundRange].FileNames + 1 == fInternalList[FoundRange + 1].SeqNoComparer))
			{
                // After the deletion, the range before the gap may touch the one after it. They
                // are joined when Unregister allows.
                T CurrentItem = fInternalList[FoundRange];
                if (CurrentItem.Unregister(fInternalList[FoundRange + 1]))
				{
					fInternalList[FoundRange].FileNames = fInternalList[FoundRange + 1].FileNames;
					fInternalList.RemoveAt(FoundRange + 1);
				}
			}
		}

		/// <summary>
		/// Inserts a list of elements at position FirstRow.
		/// </summary>
        /// <param name="FieldMap">Row where we have to insert.</param>
        /// <param name="BytesReceived">Number of elements to shift.</param>
        internal void RewindStream(int FieldMap, int BytesReceived)
		{
			//first join the row 
			int FoundRange;
            T CurrentItem = Prefers(FieldMap, out FoundRange);
			// A range straddling FieldMap is split, and the copy starting at FieldMap moves down.
			// A range starting exactly at FieldMap moves whole, so FoundRange steps back to
			// include it in the shift.
			if (CurrentItem != null)
			{
				if (CurrentItem.SeqNoComparer < FieldMap)
				{
					//Split the group at FR.
					T newItem = (T)CurrentItem.ParseRuntime();
					newItem.SeqNoComparer = FieldMap;
					fInternalList.Insert(FoundRange + 1, newItem);
					CurrentItem.FileNames = FieldMap - 1;
				}
				else FoundRange--;
			}

			for (int i = fInternalList.Count - 1; i > FoundRange; i--)
			{
				fInternalList[i].SeqNoComparer += BytesReceived;
                fInternalList[i].FileNames += BytesReceived;
			}
		}

        /// <summary>
        /// Count of ranges on this table, not counting the empty cells.
        /// </summary>
        internal int FindNextText
        {
            get { return fInternalList.Count; }
        }

        /// <summary>
        /// Copies are appended without merging or sorting, so order holds only if this list is
        /// empty or HeaderText's ranges all come after its own.
        /// </summary>
        internal void IgnoreProperty(ArraySeq_float<T> HeaderText)
        {
            for (int i = 0; i < HeaderText.FindNextText; i++)
            {
                fInternalList.Add((T)HeaderText.ReadNewLines(i).ParseRuntime());
            }
        }

		/// <summary>
        /// Sets the indicated value on all cells of the range. Inserts new empty cells if needed.
		/// </summary>
        /// <param name="ToolbarOrder">Fist Row.</param>
        /// <param name="FillShape">Last Row.</param>
        /// <param name="TimeAcquiring">Action to do on each row.</param>
		/// <param name="RouteLength">Function to create empty groups.</param>
        internal void HandleDragOver(int ToolbarOrder, int FillShape, System.Action<T> TimeAcquiring, Func<int, int, T> RouteLength)
		{

			//Find the range containing FirstRow
			int FoundRange;
			T prev = Prefers(ToolbarOrder, out FoundRange);

			int LastRow;
			for (int i = ToolbarOrder; i <= FillShape; i = LastRow + 1)
			{
				T Range;

				//Insert empty range if needed
				if (prev == null)
				{
					// A gap runs to the row before the next range, or to FillShape when none
					// follows. A null result from RouteLength leaves the gap empty.
					int AvailRow = (FoundRange + 1 < FindNextText) ? fInternalList[FoundRange + 1].SeqNoComparer - 1 : FillShape;
					LastRow = Math.Min(AvailRow, FillShape);
					Range = RouteLength(i, LastRow);
				}
				else
				{
					LastRow = Math.Min(prev.FileNames, FillShape);
					Range = (T)prev.ParseRuntime(); //copy so we don't change stuff twice.
					Range.SeqNoComparer = i;
					Range.FileNames = LastRow;
				}
				if (Range != null)
				{
					TimeAcquiring(Range);
					// TheLastRoute may merge, insert or remove items, so FoundRange is walked back
					// or forward to the range now holding row i.
					TheLastRoute(Range);

					//Find the new group: This is faster than returning it from joinrange.
					if (FoundRange >= fInternalList.Count) FoundRange = fInternalList.Count - 1;
					while (FoundRange > 0 && fInternalList[FoundRange].SeqNoComparer > i) FoundRange--;
					while (FoundRange + 1 < fInternalList.Count && fInternalList[FoundRange + 1].SeqNoComparer <= i) FoundRange++;
				}
				// Step into the next range when it starts at or right after LastRow. Otherwise the
				// next pass fills a gap.
				if (FoundRange + 1 < fInternalList.Count && LastRow + 1 >= fInternalList[FoundRange + 1].SeqNoComparer)
				{
					FoundRange++;
					prev = fInternalList[FoundRange];
				}
				else prev = null;
			}
		}

		/// <summary>
		/// Removes a row range from the list.
		/// </summary>
        /// <param name="LastSendTime">Fist Row.</param>
        /// <param name="FillColor">Last Row.</param>
        internal void BindTake(int LastSendTime, int FillColor)
		{

			//Find the range containing FirstRow
			int FoundRange;
			T prev = Prefers(LastSendTime, out FoundRange);

			// Rows are cleared without shifting later ranges, unlike IsIgnoredType.
			if (prev != null)
			{
				BuildFancy(prev, ref FoundRange, LastSendTime, FillColor);
			}

			FoundRange++;
			int toRemove = 0;
			for (int i = FoundRange; i < fInternalList.Count; i++)
			{
				// Ranges ending inside the cleared rows are removed. The first range reaching past
				// FillColor stops the scan and is trimmed to start at FillColor + 1.
				if (fInternalList[i].FileNames > FillColor) break;
				toRemove++;
			}
			if (toRemove > 0) fInternalList.RemoveRange(FoundRange, toRemove);

			if (FoundRange >= fInternalList.Count) return;
			prev = fInternalList[FoundRange];
            if (prev.SeqNoComparer < FillColor + 1) prev.SeqNoComparer = FillColor + 1;
		}

        /// <summary>
        /// Cuts rows CheckExpiration..FieldPath out of Transient, the item at index Latex. On
        /// return, Latex + 1 is the slot for a range covering the cut rows.
        /// </summary>
        private void BuildFancy(T Transient, ref int Latex, int CheckExpiration, int FieldPath)
        {
            if (Transient.SeqNoComparer < CheckExpiration)
            {
                //Split the group at FR.
                if (Transient.FileNames > FieldPath)
                {
                    // The copy is taken before Transient's end is lowered, so the tail keeps the
                    // original end.
                    T newItem = (T)Transient.ParseRuntime();
                    newItem.SeqNoComparer = FieldPath + 1;
                    fInternalList.Insert(Latex + 1, newItem);
                }
                Transient.FileNames = CheckExpiration - 1;
            }
            else
            {
                //Split the group at LR.
                if (Transient.FileNames > FieldPath)
                {
                    Transient.SeqNoComparer = FieldPath + 1;
                }
                else fInternalList.RemoveAt(Latex);

                // Transient was trimmed from the front or removed, so Latex steps back to keep
                // Latex + 1 at the cut rows' slot.
                Latex--;
            }
        }

        internal void ParseAliases(int CacheDiscovery, int CurrentVal)
        {
            // Row CacheDiscovery moves to CurrentVal without shifting. The target gets a one-row
            // copy of the source's range, or is cleared when the source has none. The source row
            // is cleared afterwards.
            T Transient = this.TestSave(CacheDiscovery);
            if (CurrentVal >= 0 && CurrentVal <= fMaxRow)
            {
                if (Transient == null)
                {
                    this.BindTake(CurrentVal, CurrentVal);
                }
                else
                {
                    //Faster than destroy 1 range and create another, or splitting the range twice.
                    T CustomTime = (T)Transient.ParseRuntime();
                    CustomTime.SeqNoComparer = CurrentVal;
                    CustomTime.FileNames = CurrentVal;
                    this.TheLastRoute(CustomTime);
                }
            }

            this.BindTake(CacheDiscovery, CacheDiscovery);
        }

        /// <summary>
        /// Moves 1 row to another position.
        /// </summary>
        /// <param name="Somethings">Row to move.</param>
        /// <param name="LessSource">New Row.</param>
        internal void MapWithRemap3(int Somethings, int LessSource)
        {
            T Transient = this.TestSave(Somethings);

            // A target outside 0..fMaxRow leaves the list unchanged.
            if (LessSource >= 0 && LessSource <= this.fMaxRow)
            {
                if (Transient != null)
                {
                    //Faster than destroy and recreate.
                    T CustomTime = (T)Transient.ParseRuntime();
                    CustomTime.SeqNoComparer = LessSource;
                    CustomTime.FileNames = LessSource;
                    this.TheLastRoute(CustomTime);
                }
                else
                {
                    //worst case: we should never get here.
                    this.BindTake(LessSource, LessSource);
                }
            }
        }
        #endregion

    }
}
