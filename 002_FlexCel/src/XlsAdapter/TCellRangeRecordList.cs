/*
 * Keeps an ordered list of rectangular cell-range records and updates it as cells are moved,
 * shifted, copied or cleared; it also reads the list from a record stream and writes it back in
 * pages. Records come in from a stream (MakeVisible), from a range array (AddOnce) or from another
 * list. They go out as a TXlsCellRange array or as paged records, with MaxLoc records per page.
 * Editing splits records at area edges and appends the pieces at the end, and the loops that split
 * or remove run from the last index down so that neither disturbs the indexes still to visit. The
 * constructor flags choose three things: whether added records merge with neighbours
 * (StartTagExpr), whether changed records get the LoadFullName removal check (AllEscaped false),
 * and whether ValidateState holds its new records back until its end (CurrentTabPage).
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <comment>This class will keep a list of blobs. It can automatically merge contiguous blobs.</comment>
	internal class TCellRangeRecordList
	{
		/// <summary>
		/// Page size for ChangePassword, CreateFolding, CreateUrl and StatusMessage5, which all
		/// read it as records per page; it must be positive, since CreateFolding divides by it.
		/// </summary>
		internal int MaxLoc;
		/// <summary>
		/// Passed to Split1 when reading and to TestPullTwice when writing, so both directions use
		/// the same setting.
		/// </summary>
		internal bool Nobody;
		/// <summary>
		/// When true, TriggerPaused merges a new record into an adjacent one of the same width or
		/// height instead of appending it.
		/// </summary>
		internal bool StartTagExpr;
		/// <summary>
		/// When true, ValidateState collects its new records and adds them only after both its row
		/// and column passes.
		/// </summary>
		internal bool CurrentTabPage;
		/// <summary>
		/// Records in insertion order; split pieces go to the end, and callers rely on that when
		/// they read index Count - 1 right after a split.
		/// </summary>
		protected List<TCellRangeRecord> FRanges;
		/// <summary>
		/// When false, each changed or newly split record goes through LoadFullName, which may
		/// remove it.
		/// </summary>
		internal bool AllEscaped = true;
	
		internal int Count
		{
			get {return FRanges.Count;}
		}

		/// <summary>The number of ranges (<see cref="Count"/>), under the name the conditional formats read it by.</summary>
		internal int kc9f4894f572547899aca8c5eee9c92be
		{
			get { return Count; }
		}

		internal TCellRangeRecord this[int index]
		{
			get 
			{
				return FRanges[index];
			}
			set 
			{
				FRanges[index] = value;
			}
		}

		/// <summary>
		/// Empties the list; the settings fields keep their values.
		/// </summary>
		internal virtual void WithinCircle()
		{
			FRanges.Clear();
		}

		internal TCellRangeRecordList(int maxLoc, bool allEscaped, bool nobody, bool startTagExpr, bool currentTabPage)
		{
			MaxLoc = maxLoc;
			FRanges = new List<TCellRangeRecord>();
			AllEscaped = allEscaped;
			Nobody = nobody;
			StartTagExpr = startTagExpr;
			CurrentTabPage = currentTabPage;
		}

		/// <summary>
		/// Appends without the merge check of TriggerPaused, so the split helpers can count on the
		/// new piece being at Count - 1.
		/// </summary>
		internal void ClearExpired(TCellRangeRecord blob)
		{
			FRanges.Add(blob);
		}

		internal void TriggerPaused(TCellRangeRecord newBlob)
		{
			if (StartTagExpr)
			{
				//Merge and insert in the same time
				for (int i = Count - 1; i >= 0; i--)
				{
					TCellRangeRecord b = FRanges[i];

					// Same columns: the two merge if their rows overlap or touch. Example:
					// existing rows 1-3 and new rows 4-6 give 3 + 1 >= 4 and 1 <= 7, so the
					// existing record becomes rows 1-6 and nothing is appended.
					if (b.FirstCol == newBlob.FirstCol && b.LastCol == newBlob.LastCol)
					{
						if (b.LastRow + 1 >= newBlob.FirstRow && b.FirstRow <= newBlob.LastRow + 1)
						{
							b.FirstRow = Math.Min(b.FirstRow, newBlob.FirstRow);
							b.LastRow = Math.Max(b.LastRow, newBlob.LastRow);
							
							// Only the first match found from the end is widened, and the widened
							// record is not tested again against the others.
							return;
						}
					}
					else if (b.FirstRow == newBlob.FirstRow && b.LastRow == newBlob.LastRow)
					{
						// Same rows: the same overlap-or-touch test, applied to columns.
						if (b.LastCol + 1 >= newBlob.FirstCol && b.FirstCol <= newBlob.LastCol + 1)
						{
							b.FirstCol = Math.Min(b.FirstCol, newBlob.FirstCol);
							b.LastCol = Math.Max(b.LastCol, newBlob.LastCol);
							
							return;
						}
					}
				}

			}

			// No neighbour was found, or merging is off, so the record is appended.
			FRanges.Add(newBlob);
		}

		/// <summary>
		/// Inserts at index without merging; entries from index onward move up by one.
		/// </summary>
		internal void SlashName(int index, TCellRangeRecord blob)
		{
			FRanges.Insert(index, blob);
		}

		
		/// <summary>
		/// Removes the entry at index; later entries move down by one, which is why the loops that
		/// remove run backwards.
		/// </summary>
		internal void CreateTagSpans(int index)
		{
			FRanges.RemoveAt(index);	
		}




		/// <summary>
		/// Converts each record with EmitScanField(flag), in list order; an empty list gives an
		/// empty array.
		/// </summary>
		internal TXlsCellRange[] TraceWindow(bool flag)
		{
			TXlsCellRange[] region = new TXlsCellRange[FRanges.Count];

			for (int i = 0; i < region.Length; i++)
			{
				region[i] = FRanges[i].EmitScanField(flag);
			}

			return region;
		}




		/// <summary>
		/// Reads a 16-bit count and then that many fixed-size records, starting at startOffset.
		/// TContinuedRecordData.ReadAll takes stream and offset by reference, so each read
		/// continues where the last one ended. Each record is parsed by Split1 and appended without
		/// merging.
		/// </summary>
		internal void MakeVisible(TXlsRecord dataStream, int startOffset)
		{
			int offset = startOffset;
			TXlsRecord stream = dataStream;
			byte[] blobCount = new byte[2];			

			// read in count back in
			TContinuedRecordData.ReadAll(ref stream, ref offset, blobCount);
      
			byte[] blobData = new byte[TCellRangeRecord.RecordSize];

			// read in blobs
			for (int i = 0; i < BitConverter.ToUInt16(blobCount, 0); ++i)
			{
				// The count bytes are read with the machine's byte order; a count of 0 reads no
				// records.
				TCellRangeRecord blob = new TCellRangeRecord();

				TContinuedRecordData.ReadAll(ref stream, ref offset, blobData);
				blob.Split1(blobData, Nobody);
		
				ClearExpired(blob);
			}
		}

		/// <summary>Number of elements in Page "page"</summary>
		internal int ChangePassword(int page, int totalCount)
		{
			// Example with MaxLoc 10 and totalCount 25: pages 0 and 1 give 10 each; page 2 has 30
			// > 25 and gives 25 - 20 = 5. An empty list gives 0 for page 0.
			int pageSize = MaxLoc;
			int count = 0;
			if ((page + 1) * pageSize > totalCount) 
				count = totalCount - page * pageSize;
			else 
				count = pageSize;

			return count;
		}

		/// <summary>Number of pages needed</summary>
		internal int CreateFolding(int totalCount)
		{
			// Rounds up: 25 records at 10 per page give (24 / 10) + 1 = 3, and 20 records give 2.
			// Zero records still give one page, so an empty list is written as one page with a
			// zero count.
			int pageSize = MaxLoc;
			
			if (totalCount > 0) 			
				return ((totalCount - 1) / pageSize) + 1;
			else 
				return 1;
		}

		/// <summary>
		/// Writes one page: its record count as a ushort through ExpandNodes, then records from
		/// page * MaxLoc onward, each as RecordSize bytes from TestPullTwice. Call it once for each
		/// page from 0 to CreateFolding(Count) - 1.
		/// </summary>
		internal void CreateUrl(IXlsStreamWriter writer, TSaveData context, int page)
		{
			int pageSize = MaxLoc;

			ushort count = (ushort)ChangePassword(page, FRanges.Count);
			writer.ExpandNodes(count);

			for (int i = page * pageSize; i < page * pageSize + count; i++)
			{
				writer.CreatePush(this[i].TestPullTwice(Nobody), TCellRangeRecord.RecordSize);
			}
		}


		/// <summary>
		/// Returns the index of the next record after lastIndex that lies wholly inside range, or
		/// -1 if there is none; pass -1 to start at the beginning. The test is the same one TestDoc
		/// uses.
		/// </summary>
		private int EnsureStarted(TXlsCellRange range, int lastIndex)
		{
			for (int i = lastIndex + 1; i < Count; i++)
			{
				if (range.Top <= this[i].FirstRow && range.Bottom >= this[i].LastRow &&
					range.Left <= this[i].FirstCol && range.Right >= this[i].LastCol) return i;
			}

			return -1;
		}

		/// <summary>
		/// Paged writer like CreateUrl, but only for records wholly inside range. totalCount is the
		/// number of such records, as TestDoc returns it, and sets the page's count. It must not
		/// exceed the number of matches, because each written index comes from EnsureStarted.
		/// </summary>
		internal void StatusMessage5(IXlsStreamWriter writer, TSaveData context, int page, int totalCount, TXlsCellRange range)
		{
			int pageSize = MaxLoc;

			ushort count = (ushort)ChangePassword(page, totalCount);
			writer.ExpandNodes(count);

			int j = EnsureStarted(range, -1);
			for (int k = 0; k < page * pageSize; k++) j = EnsureStarted(range, j);
			// j first skips the matches of earlier pages, so page "page" writes the count matches
			// at offset page * pageSize.
			for (int i = page * pageSize; i < page * pageSize + count; i++)
			{
				writer.CreatePush(this[j].TestPullTwice(Nobody), TCellRangeRecord.RecordSize);
				j = EnsureStarted(range, j);
			}
		}

		/// <summary>Returns offset of row.</summary>
		internal long SeatRow(int totalCount, int headerSize)
		{
			//These values are hardcoded since the size of the blobs never changes nor the format of the header.
			return ((6 + headerSize) * CreateFolding(totalCount) + TCellRangeRecord.RecordSize * totalCount);
		}

		/// <summary>
		/// Size of one page as CreateUrl or StatusMessage5 writes it: 2 bytes of count, then
		/// headerSize, then RecordSize per record on that page. SeatRow adds 6 instead of 2 per
		/// page, so its total is 4 bytes per page larger than the sum of these sizes.
		/// </summary>
		internal int GetElementType(int page, int totalCount, int headerSize)
		{
			int localCount = ChangePassword(page, totalCount);
			return 2 +  headerSize + localCount * TCellRangeRecord.RecordSize;
		}

		/// <summary>Test the list against the given range. Returns the count of all blobs that are inside the given area</summary>
		/// <param name="virtualRange">Column indexes should be normalized.</param>
		internal int TestDoc(TXlsCellRange virtualRange)
		{
			// Only records whose rows and columns both lie inside virtualRange are counted;
			// records that merely overlap it are not. The result is the totalCount that
			// StatusMessage5 expects.
			int found = 0;
			for (int i = 0; i < Count; i++)
			{
				if (virtualRange.Top <= this[i].FirstRow && 
					virtualRange.Bottom >= this[i].LastRow && 
					virtualRange.Left <= this[i].FirstCol && 
					virtualRange.Right >= this[i].LastCol) 
					found++;
			}

			return found;
		}

		/// <summary>Copies the contents of another TCellRangeRecordList to this.</summary>
		/// <param name="source">List to copy from</param>
		internal void TestGreyscale(TCellRangeRecordList source)
		{
			// A null source adds nothing.
			if (source == null) return;

			//To avoid self-recursion.
			if (source.FRanges == this.FRanges) XlsMessages.ThrowException(XlsErr.ErrInternal);


			List<TCellRangeRecord> thisList = this.FRanges;
			// If both lists were the same object, the loop below would add to the list it reads
			// and source.Count would grow with every step. Capacity is raised once for all the
			// additions, and they go straight to FRanges without merging.
			thisList.Capacity += source.Count;

			for (int i = 0; i < source.Count; i++)
			{
				// The TestFindAll result is added, not the source record itself.
				TCellRangeRecord blob = (TCellRangeRecord)source[i].TestFindAll();

				FRanges.Add(blob);
			}
		}

		/// <summary>
		/// Moves row edges at or below area.Top by count * area.RowCount, clamped to Max_Rows, so a
		/// record that starts above area.Top keeps its top and only stretches or shrinks. Returns
		/// false when LastRow ends below FirstRow, and the caller then removes the record.
		/// </summary>
		private static bool ReadAllTags(TCellRangeRecord blob, TXlsCellRange area, int count)
		{
			if (blob.FirstRow >= area.Top) 
				blob.FirstRow = FlexCel.Core.ByteArrayConverter.AddClamped(blob.FirstRow, 
					count * area.RowCount, FlxConsts.Max_Rows, area.Top);
						
			if (blob.LastRow >= area.Top) 
				blob.LastRow = FlexCel.Core.ByteArrayConverter.AddClamped(blob.LastRow, 
					count * area.RowCount, FlxConsts.Max_Rows, blob.FirstRow - 1);

			return blob.LastRow >= blob.FirstRow;
		}

		/// <summary>
		/// Splits blob after column col: blob keeps FirstCol..col, and the TestFindAll result is
		/// set to col + 1..LastCol and appended at Count - 1. Example: columns 2-9 split at 5 leave
		/// 2-5 in place and 6-9 at the end.
		/// </summary>
		private void GetTaskID(TCellRangeRecord blob, int col)
		{
			//Creates right part of the selection.
			TCellRangeRecord newBlob = (TCellRangeRecord)blob.TestFindAll();
			newBlob.FirstCol = col + 1;
			blob.LastCol = col;
			ClearExpired(newBlob);
		}

		/// <summary>
		/// Splits blob before column col: the appended TestFindAll result takes FirstCol..col - 1
		/// and blob keeps col..LastCol.
		/// </summary>
		private void GetFileInfo(TCellRangeRecord blob, int col)
		{
			//Creates left part of selection.
			TCellRangeRecord newBlob = (TCellRangeRecord)blob.TestFindAll();
			newBlob.LastCol = col - 1;
			blob.FirstCol = col;
			ClearExpired(newBlob);
		}

		/// <summary>
		/// Column form of ReadAllTags: moves edges at or right of area.Left by count *
		/// area.ColCount and returns false when the record has no columns left.
		/// </summary>
		private static bool ByteAndUShort(TCellRangeRecord blob, TXlsCellRange area, int count)
		{
			if (blob.FirstCol >= area.Left) 
				blob.FirstCol = FlexCel.Core.ByteArrayConverter.AddClamped(blob.FirstCol, 
					count * area.ColCount, FlxConsts.Max_Columns, area.Left);

			if (blob.LastCol >= area.Left) 
				blob.LastCol = FlexCel.Core.ByteArrayConverter.AddClamped(blob.LastCol, 
					count * area.ColCount, FlxConsts.Max_Columns, blob.FirstCol - 1);

			return blob.LastCol >= blob.FirstCol;
		}

		/// <summary>
		/// Row form of GetTaskID: blob keeps FirstRow..row and the appended piece takes row +
		/// 1..LastRow.
		/// </summary>
		private void GetBlobImpl(TCellRangeRecord blob, int row)
		{
			//Creates bottom part of the selection.
			TCellRangeRecord newBlob = (TCellRangeRecord)blob.TestFindAll();
			newBlob.FirstRow = row + 1;
			blob.LastRow = row;
			
			ClearExpired(newBlob);
		}

		/// <summary>
		/// Row form of GetFileInfo: the appended piece takes FirstRow..row - 1 and blob keeps
		/// row..LastRow.
		/// </summary>
		private void AlterUrl(TCellRangeRecord blob, int row)
		{
			//Creates top part of selection.
			TCellRangeRecord newBlob = (TCellRangeRecord)blob.TestFindAll();
			newBlob.LastRow = row - 1;
			blob.FirstRow = row;
			
			ClearExpired(newBlob);
		}

		/// <summary>
		/// Removes the entry at index when its j89d722d6e429480ebe590bf5afbd0099 flag is set; it is
		/// called only when AllEscaped is false.
		/// </summary>
		private void LoadFullName(int index)
		{
			if (this[index].j89d722d6e429480ebe590bf5afbd0099) CreateTagSpans(index);
		}
		
	
		/// <summary>
		/// Sets AzureOptions on the record and clips it to area, appending the parts outside as
		/// separate records. Columns are cut first, so the bottom and top pieces span only the
		/// columns already kept. Example: rows 1-10, columns 1-10 against area rows 3-5, columns
		/// 4-6 leave rows 3-5, columns 4-6 at index. They append columns 7-10 rows 1-10, rows 6-10
		/// columns 1-6, columns 1-3 rows 1-5, and rows 1-2 columns 4-6.
		/// </summary>
		private void IsBaseClass(int index, TXlsCellRange area)
		{
			this[index].AzureOptions = true;

			if (this[index].LastCol > area.Right) 
			{
				GetTaskID(this[index], area.Right);
				// Count - 1 is the piece just appended, which always sits after index, so removing
				// it leaves index valid.
				if (!AllEscaped) LoadFullName(Count - 1);
			}
			if (this[index].LastRow > area.Bottom) 
			{
				GetBlobImpl(this[index], area.Bottom);
				if (!AllEscaped) LoadFullName(Count - 1);
			}
			if (this[index].FirstCol < area.Left) 
			{
				GetFileInfo(this[index], area.Left);
				if (!AllEscaped) LoadFullName(Count - 1);
			}
			if (this[index].FirstRow < area.Top) 
			{
				AlterUrl(this[index], area.Top);
				if (!AllEscaped) LoadFullName(Count - 1);
			}
		}

		/// <summary>
		/// With moving true, clears AzureOptions on every record it visits, clips each record that
		/// overlaps area, and shifts the inside part so area's top-left lands on newRow, newCol.
		/// With moving false, skips records that carry AzureOptions; other overlapping records are
		/// clipped and their inside part removed. Pieces that IsBaseClass appends lie past the
		/// starting index and are not visited.
		/// </summary>
		private void TryGetByFirst(TXlsCellRange area, int newRow, int newCol, bool moving)
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				if (moving) this[i].AzureOptions = false;
				else if (this[i].AzureOptions) continue;
	
				if (this[i].LastRow >= area.Top && this[i].FirstRow <= area.Bottom && 
					this[i].LastCol >= area.Left && this[i].FirstCol <= area.Right)
				{
					IsBaseClass(i, area);

					if (moving)
					{
						//Move the blobs that were moved or inserted.
						this[i].FirstRow += newRow - area.Top;
						// Example: area top 5 and newRow 20 add 15 to both row edges.
						this[i].LastRow += newRow - area.Top;
						this[i].FirstCol += newCol - area.Left;
						this[i].LastCol += newCol - area.Left;
					}
					else
					{
						// Only the part inside area is removed; the pieces outside it stay.
						CreateTagSpans(i);
						continue;
					}

					if (!AllEscaped) LoadFullName(i);
				}
			}
		}

		/// <summary>
		/// Does nothing unless options.LoginButton equals options.GotoRemoval. The first pass moves
		/// the records in area to newRow, newCol and marks what it clips. The second pass over
		/// area.Offset(newRow, newCol) skips those marked records and removes the inside parts of
		/// the others there.
		/// </summary>
		internal void JRawValue(TXlsCellRange area, int newRow, int newCol, TCopyContext options)
		{
			if (options.LoginButton != options.GotoRemoval) return;
			TryGetByFirst(area, newRow, newCol, true);
			TryGetByFirst(area.Offset(newRow, newCol), 0, 0, false);
		}

		/// <summary>
		/// Moves records by rowCount * area.RowCount rows, then by colCount * area.ColCount
		/// columns, around area. In the row step only the part of a record inside area's columns
		/// moves: a record crossing those edges is split with GetTaskID, and the outside parts
		/// stay. Records ending above area.Top, or lying wholly beside area's columns, are left
		/// alone. The column step does the same with rows and columns swapped.
		/// </summary>
		internal void TestTwoInt32s(TXlsCellRange area, int rowCount, int colCount, TCopyContext options)
		{
			for (int i = Count - 1; i >= 0; --i)
			{
				if (rowCount != 0)
				{
					if (this[i].LastRow < area.Top) continue;
					if (area.HasCol(this[i].FirstCol) && area.HasCol(this[i].LastCol))
					{
						if (!ReadAllTags(this[i], area, rowCount)) CreateTagSpans(i);
						else if (!AllEscaped) LoadFullName(i);
					}
					else if (area.HasCol(this[i].FirstCol))
					{
						// Starts inside area and ends to its right: the right part is split off
						// unchanged and the part at i moves.
						GetTaskID(this[i], area.Right);
						if (!AllEscaped) LoadFullName(Count - 1);
						if (!ReadAllTags(this[i], area, rowCount)) CreateTagSpans(i);
						else if (!AllEscaped) LoadFullName(i);
					}
					else if (area.HasCol(this[i].LastCol))
					{
						// Starts left of area and ends inside it: the left part stays at i and the
						// appended piece inside area moves. Example: area columns 5-8 and a record
						// at columns 3-6 leave 3-4 at i and move 5-6.
						GetTaskID(this[i], area.Left - 1);
						if (!AllEscaped) LoadFullName(i);
						if (!ReadAllTags(this[Count - 1], area, rowCount)) CreateTagSpans(Count - 1);
						else if (!AllEscaped) LoadFullName(Count - 1);
					}
					else if (this[i].FirstCol < area.Left && this[i].LastCol > area.Right)
					{
						// Crosses both edges: the right part is split off first, then the left cut
						// keeps the columns before area at i and appends the middle, which is the
						// part that moves.
						GetTaskID(this[i], area.Right);
						if (!AllEscaped) LoadFullName(Count - 1);
						GetTaskID(this[i], area.Left - 1);
						if (!AllEscaped) LoadFullName(i);
						if (!ReadAllTags(this[Count - 1], area, rowCount)) CreateTagSpans(Count - 1);
						else if (!AllEscaped) LoadFullName(Count - 1);
					}
				}
				// i < Count keeps this[i] inside the list after the row step may have removed an
				// entry.
				if (colCount != 0 && i < Count)
				{
					if (this[i].LastCol >= area.Left)
					{
						if (area.HasRow(this[i].FirstRow) && area.HasRow(this[i].LastRow))
						{
							if (!ByteAndUShort(this[i], area, colCount)) CreateTagSpans(i);
							else if (!AllEscaped) LoadFullName(i);
						}
						else if (area.HasRow(this[i].FirstRow))
						{
							GetBlobImpl(this[i], area.Bottom);
							if (!AllEscaped) LoadFullName(Count - 1);
							if (!ByteAndUShort(this[i], area, colCount)) CreateTagSpans(i);
							else if (!AllEscaped) LoadFullName(i);
						}
						else if (area.HasRow(this[i].LastRow))
						{
							GetBlobImpl(this[i], area.Top - 1);
							if (!AllEscaped) LoadFullName(i);
							if (!ByteAndUShort(this[Count - 1], area, colCount)) CreateTagSpans(Count - 1);
							else if (!AllEscaped) LoadFullName(Count - 1);
						}
						else if (this[i].FirstRow < area.Top && this[i].LastRow > area.Bottom)
						{
							GetBlobImpl(this[i], area.Bottom);
							if (!AllEscaped) LoadFullName(Count - 1);
							GetBlobImpl(this[i], area.Top - 1);
							if (!AllEscaped) LoadFullName(i);
							if (!ByteAndUShort(this[Count - 1], area, colCount)) CreateTagSpans(Count - 1);
							else if (!AllEscaped) LoadFullName(Count - 1);
						}
					}
				}
			}
		}

		/// <summary>Returns true if any of the fragments is compacted.</summary>
		internal bool CreateFactory(TXlsCellRange area)
		{
			// Each record that overlaps area is clipped by IsBaseClass and its inside part
			// removed, so only the pieces outside area remain, and a record wholly inside is
			// dropped. Pieces appended during the loop lie outside area and past the starting
			// index, so they are not visited.
			bool returnValue = false;
			
			for (int i = Count-1; i >= 0; i--)
			{	
				//If blob is inside, remove.
				if (this[i].LastRow >= area.Top && this[i].FirstRow <= area.Bottom && 
					this[i].LastCol >= area.Left && this[i].FirstCol <= area.Right)
				{
					IsBaseClass(i, area);
					CreateTagSpans(i);
					returnValue = true;
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Takes blob.TestFindAll() and moves all four of its edges, then adds it through
		/// TriggerPaused. The column offset is numFirstCol - area.Left + area.ColCount * colShift.
		/// Example: area columns 2-4, numFirstCol 10 and colShift 1 give 11, so column 2 goes to
		/// 13. AdvancePosition gets Max_Columns or Max_Rows together with the matching error code.
		/// </summary>
		private void TestIncLong(TCellRangeRecord blob, TXlsCellRange area, int numFirstRow, int numFirstCol, int rowShift, int colShift)
		{
			TCellRangeRecord newBlob = (TCellRangeRecord)blob.TestFindAll();
			TContinuedRecordData.AdvancePosition(ref newBlob.FirstCol, numFirstCol-area.Left + area.ColCount*colShift, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
			TContinuedRecordData.AdvancePosition(ref newBlob.LastCol, numFirstCol-area.Left + area.ColCount*colShift, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
			TContinuedRecordData.AdvancePosition(ref newBlob.FirstRow, numFirstRow-area.Top + area.RowCount*rowShift, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
			TContinuedRecordData.AdvancePosition(ref newBlob.LastRow, numFirstRow-area.Top + area.RowCount*rowShift, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);

			TriggerPaused(newBlob);
		}

		/// <summary>
		/// Builds new records covering blob's share of area inside the block at numFirstRow,
		/// numFirstCol, which is nrows times area's height or ncols times its width. Columns in the
		/// row case are blob's columns mapped into the destination and clamped to area's width. The
		/// records go into newBlobs when it is given, otherwise through TriggerPaused.
		/// leftChange/rightChange widen to the smallest first and largest last column, and
		/// bottomChange/topChange to the smallest first and largest last row.
		/// </summary>
		private void CacheInMemory(List<TCellRangeRecord> newBlobs, TCellRangeRecord blob, TXlsCellRange area, int numFirstRow, int numFirstCol, int nrows, int ncols, ref int bottomChange, ref int topChange, ref int leftChange, ref int rightChange)
		{
			//Create new blobs
			if (nrows > 0)
			{
				int nr = area.RowCount * nrows;

				//Will it fit in 1 blob?
				if (blob.FirstRow <= area.Top && 
					blob.LastRow >= area.Bottom)
				{
					// A blob spanning area's full height covers every repeat, so one record for
					// all nr rows is enough.
					TCellRangeRecord newBlob = new TCellRangeRecord();
					newBlob.AzureOptions = blob.AzureOptions;
					newBlob.FirstRow = numFirstRow;
					newBlob.LastRow = numFirstRow + nr - 1;
					newBlob.FirstCol = Math.Max(numFirstCol + blob.FirstCol - area.Left, numFirstCol);
					newBlob.LastCol = Math.Min(numFirstCol + blob.LastCol - area.Left, numFirstCol + area.ColCount - 1);
					
					if (newBlobs == null) TriggerPaused(newBlob);
					else newBlobs.Add(newBlob);

					if (newBlob.FirstCol < leftChange) leftChange = newBlob.FirstCol;
					if (newBlob.LastCol > rightChange) rightChange = newBlob.LastCol;
					if (newBlob.FirstRow < bottomChange) bottomChange = newBlob.FirstRow;
					if (newBlob.LastRow > topChange) topChange = newBlob.LastRow;
				}
				else
				{
					// Otherwise there is one record per repeat, trimmed by how far blob falls
					// short of area. Example: area rows 10-12 columns 1-5, blob rows 11-20 columns
					// 3-8, numFirstRow 30, numFirstCol 1 and nrows 2 give rows 31-32 and 34-35,
					// both at columns 3-5.
					for (int i = 0; i < nrows; i++)
					{
						TCellRangeRecord newBlob = new TCellRangeRecord();
						newBlob.AzureOptions = blob.AzureOptions;

						newBlob.FirstRow = numFirstRow +area.RowCount*i;
						if (blob.FirstRow > area.Top) newBlob.FirstRow += blob.FirstRow - area.Top;
						
						newBlob.LastRow = numFirstRow + area.RowCount*(i+1) - 1;
						if (blob.LastRow < area.Bottom) newBlob.LastRow -= (area.Bottom - blob.LastRow);

						newBlob.FirstCol = Math.Max(numFirstCol + blob.FirstCol - area.Left, numFirstCol);
						newBlob.LastCol = Math.Min(numFirstCol + blob.LastCol - area.Left, numFirstCol + area.ColCount - 1);

						if (newBlobs == null) TriggerPaused(newBlob);
						else newBlobs.Add(newBlob);

						if (newBlob.FirstCol < leftChange) leftChange = newBlob.FirstCol;
						if (newBlob.LastCol > rightChange) rightChange = newBlob.LastCol;
						if (newBlob.FirstRow < bottomChange) bottomChange = newBlob.FirstRow;
						if (newBlob.LastRow > topChange) topChange = newBlob.LastRow;
					}
				}
			}

			if (ncols > 0)
			{
				// Column form of the same choice: full width gives one record for all nc columns,
				// otherwise one per repeat.
				int nc = area.ColCount * ncols;
	
				//Will it fit in 1 blob?
				if (blob.FirstCol <= area.Left && 
					blob.LastCol >= area.Right)
				{
					TCellRangeRecord newBlob = new TCellRangeRecord();
					newBlob.AzureOptions = blob.AzureOptions;
					newBlob.FirstCol = numFirstCol;
					newBlob.LastCol = numFirstCol + nc - 1;
					newBlob.FirstRow = Math.Max(numFirstRow + blob.FirstRow - area.Top, numFirstRow);
					newBlob.LastRow = Math.Min(numFirstRow + blob.LastRow - area.Top, numFirstRow + area.RowCount - 1);

					if (newBlobs == null) TriggerPaused(newBlob);
					else newBlobs.Add(newBlob);

					if (newBlob.FirstCol < leftChange) leftChange = newBlob.FirstCol;
					if (newBlob.LastCol > rightChange) rightChange = newBlob.LastCol;
					if (newBlob.FirstRow < bottomChange) bottomChange = newBlob.FirstRow;
					if (newBlob.LastRow > topChange) topChange = newBlob.LastRow;
				}
				else
				{
					for (int i = 0; i < ncols; i++)
					{
						TCellRangeRecord newBlob = new TCellRangeRecord();
						newBlob.AzureOptions = blob.AzureOptions;

						newBlob.FirstCol = numFirstCol + area.ColCount*i;
						if (blob.FirstCol > area.Left) newBlob.FirstCol += blob.FirstCol - area.Left;
						
						newBlob.LastCol = numFirstCol + area.ColCount * (i+1) - 1;
						if (blob.LastCol < area.Right) newBlob.LastCol -= (area.Right - blob.LastCol);

						newBlob.FirstRow = Math.Max(numFirstRow + blob.FirstRow - area.Top, numFirstRow);
						newBlob.LastRow = Math.Min(numFirstRow + blob.LastRow - area.Top, numFirstRow + area.RowCount - 1);

						if (newBlobs == null) TriggerPaused(newBlob);
						else newBlobs.Add(newBlob);

						if (newBlob.FirstCol < leftChange) leftChange = newBlob.FirstCol;
						if (newBlob.LastCol > rightChange) rightChange = newBlob.LastCol;
						if (newBlob.FirstRow < bottomChange) bottomChange = newBlob.FirstRow;
						if (newBlob.LastRow > topChange) topChange = newBlob.LastRow;
					}
				}
			}
		}

		/// <summary>
		/// For each record wholly inside area, adds nrows new records shifted by rows and ncols
		/// shifted by columns, through TestIncLong. newTop..newRight is area after the insertion:
		/// edges at or past the insertion point move by nr or nc, and records are tested at that
		/// moved place.
		/// </summary>
		internal void MatchDelegate(TXlsCellRange area, int numFirstRow, int numFirstCol, int nrows, int ncols)
		{
			int nr = area.RowCount * nrows;
			int nc = area.ColCount * ncols;
			
			int newTop = area.Top;
			int newBottom = area.Bottom;
			if (area.Top >= numFirstRow) newTop = newTop + nr;
			if (area.Bottom>= numFirstRow) newBottom = newBottom + nr;
			int newLeft = area.Left;
			int newRight = area.Right;
			if (area.Left >= numFirstCol) newLeft = newLeft + nc;
			if (area.Right >= numFirstCol) newRight = newRight + nc;
			
			for (int i = 0; i < Count; i++) 
			{
				//If blob is inside, move and update.
				TCellRangeRecord blob = this[i];

				if (blob.FirstRow >= newTop && blob.LastRow <= newBottom && blob.FirstCol >= newLeft && blob.LastCol <= newRight)
				{
					for (int j = 0; j < nrows; j++)
					{
						//Test Inserts a number from 1-n if move>0, or a number from 0-(1-n) if move<0 sto we can call test up to 2 times without having to delete stuff stored in the other loop.
						int sh = j;
						// When the source itself moved, the shift counts back from -1 to undo that
						// move. Example: area rows 10-11, numFirstRow 5 and nrows 2 put the record
						// at 14; shifts -1 and -2 give offsets 5 - 10 - 2 = -7 and -9, so the new
						// records land at 7 and 5. A source above the insertion uses shifts 0 and
						// 1 instead.
						if (area.Top >= numFirstRow) sh = 0 - (j + 1);
						TestIncLong(blob, area, numFirstRow, numFirstCol, sh, 0);
					}
					for (int j = 0; j < ncols; j++)
					{
						//Test Inserts a number from 1-n if move>0, or a number from 0-(1-n) if move<0 sto we can call test up to 2 times without having to delete stuff stored in the other loop.
						int sh = j;
						if (area.Left >= numFirstCol) sh = 0 - (j + 1);
						TestIncLong(blob, area, numFirstRow, numFirstCol, 0, sh);
					}
				}
			}
		}

		/// <summary>
		/// Fills inserted rows or columns with new records taken from the records crossing the
		/// source area; where a record meets the inserted block, it is stretched over the block
		/// instead. GetCommit and RemoveFragment give the source area's bounds after the insertion.
		/// tot is fixed, so each pass visits only the records that existed before it.
		/// </summary>
		internal void ValidateState(TXlsCellRange area, int numFirstRow, int numFirstCol, int nrows, int ncols, ref int bottomChange, ref int topChange, ref int leftChange, ref int rightChange)
		{
			// With CurrentTabPage true, the new records are held here and added at the end, so the
			// column pass does not meet the row pass's records. With it false, they go through
			// TriggerPaused at once and may widen a record the loop has yet to visit.
			List<TCellRangeRecord> addBlobs = CurrentTabPage? new List<TCellRangeRecord>() : null;

			if (nrows > 0)
			{
				int xMove;
				int rowsExtended;
				int otherRows;
				GetCommit(area, numFirstRow, nrows, out xMove, out rowsExtended, out otherRows);

				for (int i = 0, tot = Count; i < tot; i++)
				{
					TCellRangeRecord blob = this[i];
					if (blob.FirstRow <= otherRows && blob.LastRow >= rowsExtended && blob.FirstCol <= area.Right && blob.LastCol >= area.Left)
					{
						if (area.Top >= numFirstRow)
						{
							if (blob.FirstRow >= numFirstRow + xMove || area.Left != numFirstCol) //Don't remove, or expand down if we are inserting/removing on the left. (whole rows with width==MaxCol are allowed to move and expand).
							{
								// Example: area rows 10-11, numFirstRow 5 and nrows 1 give xMove 2
								// and source rows 12-13. A record at rows 7-13, with area.Left
								// equal to numFirstCol, starts at 5 + 2 and reaches 13, so its
								// FirstRow becomes 5 and no new record is made.
								if (blob.FirstRow == numFirstRow + xMove && blob.LastRow >= otherRows && area.Left == numFirstCol) 
								{
									blob.FirstRow -= xMove;
									if (blob.FirstRow < bottomChange) bottomChange = blob.FirstRow;
								}
								else 
								{
									CacheInMemory(addBlobs, blob, new TXlsCellRange(rowsExtended, area.Left, otherRows, area.Right), numFirstRow, numFirstCol, nrows, ncols, ref bottomChange, ref topChange, ref leftChange, ref rightChange);
								}
							}
						}
						else
						{
							if (blob.LastRow <= numFirstRow - 1 || area.Left != numFirstCol) //Don't remove, or expand down if we are inserting/removing on the left. (whole rows with width==MaxCol are allowed to move and expand).
							{
								// Source above the insertion: a record that ends just before
								// numFirstRow and covers the source from rowsExtended is stretched
								// down by xMove.
								if (blob.LastRow == numFirstRow - 1 && blob.FirstRow <= rowsExtended && area.Left == numFirstCol) 
								{
									blob.LastRow += xMove;
									if (blob.LastRow > topChange) topChange = blob.LastRow;
								}
								else 
								{
									CacheInMemory(addBlobs, blob, new TXlsCellRange(rowsExtended, area.Left, otherRows, area.Right), numFirstRow, numFirstCol, nrows, ncols, ref bottomChange, ref topChange, ref leftChange, ref rightChange);
								}
							}
						}
					}
				}
			}

			if (ncols > 0)
			{
				int yMove;
				int colsExtended;
				int otherCols;
				RemoveFragment(area, numFirstCol, ncols, out yMove, out colsExtended, out otherCols);

				for (int i = 0, tot = Count; i < tot; i++)
				{
					TCellRangeRecord blob = this[i];
					if (blob.FirstCol <= otherCols && blob.LastCol >= colsExtended && blob.FirstRow <= area.Bottom && blob.LastRow >= area.Top)
					{
						// Column pass: the same rules with rows and columns swapped.
						if (area.Left >= numFirstCol)
						{
							if (blob.FirstCol >= numFirstCol + yMove || area.Top != numFirstRow) //Don't remove, or expand down if we are inserting/removing on the left. (whole rows with width==MaxCol are allowed to move and expand).
							{
								if (blob.FirstCol == numFirstCol + yMove && blob.LastCol >= otherCols && area.Top == numFirstRow) 
								{
									blob.FirstCol -= yMove;
									if (blob.FirstCol < leftChange) leftChange = blob.FirstCol;
								}
								else
								{
									CacheInMemory(addBlobs, blob, new TXlsCellRange(area.Top, colsExtended, area.Bottom, otherCols), numFirstRow, numFirstCol, nrows, ncols, ref bottomChange, ref topChange, ref leftChange, ref rightChange);
								}
							}
						}
						else
						{
							if (blob.LastCol <= numFirstCol - 1 || area.Top != numFirstRow) //Don't remove, or expand down if we are inserting/removing on the left. (whole rows with width==MaxCol are allowed to move and expand).
							{
								if (blob.LastCol == numFirstCol - 1 && blob.FirstCol <= colsExtended && area.Top == numFirstRow) 
								{
									blob.LastCol += yMove;
									if (blob.LastCol > rightChange) rightChange = blob.LastCol;
								}
								else
								{
									CacheInMemory(addBlobs, blob, new TXlsCellRange(area.Top, colsExtended, area.Bottom, otherCols), numFirstRow, numFirstCol, nrows, ncols, ref bottomChange, ref topChange, ref leftChange, ref rightChange);
								}
							}
						}
					}
				}
			}

			if (addBlobs != null)
			{
				foreach (TCellRangeRecord newBlob in addBlobs) TriggerPaused(newBlob);
			}
		}

		/// <summary>
		/// Works like ValidateState, but every crossing record is handed to CacheInMemory and none
		/// is stretched. Afterwards the list holds only the new records, added directly without
		/// TriggerPaused; the change bounds are still updated.
		/// </summary>
		internal void IsXmlType(TXlsCellRange area, int numFirstRow, int numFirstCol, int nrows, int ncols, ref int bottomChange, ref int topChange, ref int leftChange, ref int rightChange)
		{
			List<TCellRangeRecord> addBlobs = new List<TCellRangeRecord>();

			if (nrows > 0)
			{
				int xMove;
				int rowsExtended;
				int otherRows;
				GetCommit(area, numFirstRow, nrows, out xMove, out rowsExtended, out otherRows);

				for (int i = 0, tot = Count; i < tot; i++)
				{
					TCellRangeRecord blob = this[i];
					if (blob.FirstRow <= otherRows && blob.LastRow >= rowsExtended && blob.FirstCol <= area.Right && blob.LastCol >= area.Left)
					{
						CacheInMemory(addBlobs, blob, new TXlsCellRange(rowsExtended, area.Left, otherRows, area.Right), numFirstRow, numFirstCol, nrows, ncols, ref bottomChange, ref topChange, ref leftChange, ref rightChange);
					}
				}
			}

			if (ncols > 0)
			{
				int yMove;
				int colsExtended;
				int otherCols;
				RemoveFragment(area, numFirstCol, ncols, out yMove, out colsExtended, out otherCols);

				for (int i = 0, tot = Count; i < tot; i++)
				{
					TCellRangeRecord blob = this[i];
					if (blob.FirstCol <= otherCols && blob.LastCol >= colsExtended && blob.FirstRow <= area.Bottom && blob.LastRow >= area.Top)
					{
						CacheInMemory(addBlobs, blob, new TXlsCellRange(area.Top, colsExtended, area.Bottom, otherCols), numFirstRow, numFirstCol, nrows, ncols, ref bottomChange, ref topChange, ref leftChange, ref rightChange);
					}
				}
			}

			//Only the copied blobs are kept.
			FRanges.Clear();
			for (int i = 0; i < addBlobs.Count; i++)
			{
				FRanges.Add(addBlobs[i]);
			}
		}

		/// <summary>
		/// Column twin of GetCommit: yMove is ncols times area's width, and colsExtended..otherCols
		/// are area's columns after the insertion at numFirstCol.
		/// </summary>
		private static void RemoveFragment(TXlsCellRange area, int numFirstCol, int ncols, out int yMove, out int colsExtended, out int otherCols)
		{
			yMove = area.ColCount * ncols;
			colsExtended = area.Left;
			otherCols = area.Right;
			if (area.Left >= numFirstCol)
			{
				colsExtended = colsExtended + yMove;
			}
			if (area.Right >= numFirstCol)
			{
				otherCols = otherCols + yMove;
			}
		}

		/// <summary>
		/// Gives the size of the row insertion and area's rows after it: each edge at or below
		/// numFirstRow moves down by xMove. Example: area rows 3-8, numFirstRow 5 and nrows 2 give
		/// xMove 12, rowsExtended 3 and otherRows 20, so an area that straddles the insertion point
		/// only grows.
		/// </summary>
		private static void GetCommit(TXlsCellRange area, int numFirstRow, int nrows, out int xMove, out int rowsExtended, out int otherRows)
		{
			xMove = area.RowCount * nrows;
			rowsExtended = area.Top;
			otherRows = area.Bottom;
			if (area.Top >= numFirstRow)
			{
				rowsExtended = rowsExtended + xMove;
			}
			if (area.Bottom >= numFirstRow)
			{
				otherRows = otherRows + xMove;
			}
		}


		/// <summary>
		/// Returns null for an empty list. Otherwise it starts from the first record's top-left
		/// corner and takes a later record's FirstRow and FirstCol together whenever that record
		/// has a smaller first column or a smaller first row. The result is always one record's
		/// corner, with GetterRole holding the row and Scrollable the column.
		/// </summary>
		internal FlexCel.Core.TCellRef GetMock()
		{
			FlexCel.Core.TCellRef dims = null;
			foreach (TCellRangeRecord b in FRanges)
			{
				if (dims == null || b.FirstCol < dims.Scrollable || b.FirstRow < dims.GetterRole) 
				{
					if (dims == null) dims = new FlexCel.Core.TCellRef((ExcelFile)null, -1, b.FirstRow, b.FirstCol); //will eventually get expanded
					else
					{
						dims.Scrollable = b.FirstCol;
						dims.GetterRole = b.FirstRow;
					}
				}
			}
			return dims;
		}

		/// <summary>
		/// Appends one record per range from TCellRangeRecord.BindParameter(range, option), in
		/// array order and without merging; null ranges give an empty list with the given settings.
		/// </summary>
		internal static TCellRangeRecordList AddOnce(int maxLoc, bool allEscaped, bool nobody, bool startTagExpr, bool currentTabPage, TXlsCellRange[] ranges, bool option)
		{
			TCellRangeRecordList newList = new TCellRangeRecordList(maxLoc, allEscaped, nobody, startTagExpr, currentTabPage);
			if (ranges != null)
			{
				for (int i = 0; i < ranges.Length; i++)
				{
					newList.ClearExpired(TCellRangeRecord.BindParameter(ranges[i], option));
				}
			}

			return newList;
		}
	}
}
