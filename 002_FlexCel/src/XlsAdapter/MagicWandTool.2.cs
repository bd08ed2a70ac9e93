/*
 * Keeps a list of T blocks, each covering the inclusive positions InvalidBlockId to StringTable
 * within 0 to WarningLevel, ordered by InvalidBlockId. FindModelType uses RetrieveJob's binary
 * search to find the block that holds a position. RemoveHead adds a block, trimming or dropping
 * the blocks it overlaps and merging with neighbours that IsLowSurrogate accepts. EndDocument cuts
 * a range out of one block, and the range operations build on it: BoolToInt deletes positions and
 * shifts later blocks left, FindTypeNode opens room and shifts them right, and ItemStar1 clears a
 * range. ProviderTest walks a range piece by piece through a callback. Blocks are copied through
 * OnCollapsing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region OffSetTool
	internal class MagicWandTool<T> where T : TableUtilities, new()
	{
		/// <summary>
		/// Blocks sorted by InvalidBlockId; the editing methods keep their ranges from overlapping.
		/// </summary>
		List<T> IndexDir;
		/// <summary>
		/// Highest valid position. FindModelType rejects positions above it, and RemoveHead clamps
		/// block ends to it.
		/// </summary>
		int WarningLevel;
		
		public MagicWandTool(int SelectedNodes)
		{
			WarningLevel = SelectedNodes;

			IndexDir = new List<T>();

		}

		/// <summary>
		/// Binary search on block starts. It returns the index on an exact match, otherwise -(lo +
		/// 1), which equals ~lo. With starts [0,10,20] and key 15, lo ends at 2 and the result is
		/// -3, and ~(-3) gives back 2.
		/// </summary>
		private int RetrieveJob(int HandlerName)
		{
			int lo = 0;
			int hi = IndexDir.Count - 1;
			while (lo <= hi)
			{
				int I = (lo + hi) / 2;
				int cmp = IndexDir[I].InvalidBlockId;
				if (cmp < HandlerName) lo = I + 1;
				else if (cmp > HandlerName) hi = I - 1;
				else return I;
			}
			return -(lo +1);
		}

		#region Methods
		/// <summary>
		/// Returns the block containing the position, or null. When nothing contains it, ShowSpaces
		/// holds the last block starting before the position, or -1. For blocks 0-4 and 10-14 and
		/// position 7, RetrieveJob returns -2, ~(-2) - 1 = 0, and block 0 ends at 4, so the result
		/// is null with ShowSpaces = 0.
		/// </summary>
		internal T FindModelType(int ReservedSeats, out int ShowSpaces)
		{
			ShowSpaces = 0;
			if (ReservedSeats < 0 || ReservedSeats > WarningLevel) return null;
			ShowSpaces = RetrieveJob(ReservedSeats);
			if (ShowSpaces >= 0) return IndexDir[ShowSpaces];
			ShowSpaces = ~ShowSpaces - 1;
			if (ShowSpaces >= 0 && ShowSpaces < IndexDir.Count && IndexDir[ShowSpaces].InvalidBlockId <= ReservedSeats && IndexDir[ShowSpaces].StringTable >= ReservedSeats) return IndexDir[ShowSpaces];			
			return null;
		}

		/// <summary>
		/// Adds a block after clamping it to 0..WarningLevel, then reconciles it with its
		/// neighbours.
		/// </summary>
		internal void RemoveHead(T SelectColumns)
		{
			if (SelectColumns.InvalidBlockId < 0) SelectColumns.InvalidBlockId = 0;
			if (SelectColumns.StringTable > WarningLevel) SelectColumns.StringTable = WarningLevel;

			int index;
			T SelectedBlock = FindModelType(SelectColumns.InvalidBlockId, out index);

			// A block ending just before the new start that IsLowSurrogate accepts is chosen, so
			// touching equal blocks merge instead of sitting side by side.
			if (index >= 0 && IndexDir[index].StringTable == SelectColumns.InvalidBlockId - 1
				&& IndexDir[index].IsLowSurrogate(SelectColumns)) SelectedBlock = IndexDir[index];
			// Checks the block before as well; index moves back to it when it is chosen.
			if (index >= 1 && IndexDir[index - 1].StringTable == SelectColumns.InvalidBlockId - 1
				&& IndexDir[index - 1].IsLowSurrogate(SelectColumns)) SelectedBlock = IndexDir[--index];

			
			// When merging, the existing block is extended and then stands in for SelectColumns,
			// so the loop below trims later blocks against the merged range.
			if (SelectColumns.IsLowSurrogate(SelectedBlock))
			{
				SelectedBlock.StringTable = Math.Max(SelectedBlock.StringTable, SelectColumns.StringTable);
				SelectColumns = SelectedBlock;
			}
			else
			{
				// Otherwise the overlapped part of the containing block is cut out first.
				// EndDocument may split or remove it and moves index, and the new block goes right
				// after index.
				if (SelectedBlock != null) EndDocument(SelectedBlock, ref index, SelectColumns.InvalidBlockId, SelectColumns.StringTable);

				IndexDir.Insert(++index, SelectColumns);

			}

            // Later blocks inside the new range are dropped. The loop stops at the first block
            // starting beyond end + 1. A touching or overlapping block that matches is absorbed.
            // Any other block is trimmed to start at end + 1, so block 8-20 after a new 5-12
            // becomes 13-20, or is removed if nothing is left.
            for(int i = index + 1; i < IndexDir.Count;) //range deletion
            {
                if (IndexDir[i].StringTable <= SelectColumns.StringTable) { IndexDir.RemoveAt(i); continue; } //deleted
                if (IndexDir[i].InvalidBlockId > SelectColumns.StringTable + 1) break; //no more ranges to delete.
                if (IndexDir[i].IsLowSurrogate(SelectColumns))
                {
                    SelectColumns.StringTable = IndexDir[i].StringTable;
                    IndexDir.RemoveAt(i);
                    break;
                }
                IndexDir[i].InvalidBlockId = SelectColumns.StringTable + 1;
                if (IndexDir[i].StringTable >= IndexDir[i].InvalidBlockId) break; //is a valid interval
                IndexDir.RemoveAt(i);
                break;
            }
		}

		internal T GetMemberType(int FinallyToken)
		{
            int index;
            return FindModelType(FinallyToken, out index);
		}

        /// <summary>
        /// Direct access by list index, with no range check.
        /// </summary>
        internal T GetSafeModel(int ImageName)
		{
			return IndexDir[ImageName];
		}

		internal void AddMessageImpl()
		{
			IndexDir.Clear();
		}

		/// <summary>
		/// Deletes DateTimeUtc positions starting at ExceptionText. It cuts them from the
		/// containing block, drops blocks ending inside the range and shifts later blocks left.
		/// Deleting 2 positions at 10 (end 11) turns a block 15-20 into 13-18.
		/// </summary>
		internal void BoolToInt(int ExceptionText, int DateTimeUtc)
		{
			int end = ExceptionText + DateTimeUtc - 1;
			int index;
			T StartBlock = FindModelType(ExceptionText, out index);
			if (StartBlock != null) EndDocument(StartBlock, ref index, ExceptionText, end);

			int toDelete = 0;
			for (int i = index + 1; i < IndexDir.Count; i++)
			{
				if (IndexDir[i].StringTable <= end) toDelete ++;
				else
				{
					// Starts above WarningLevel are not shifted, and ends of WarningLevel - 1 or
					// more keep their value, so a block reaching the limit still reaches it.
					if (IndexDir[i].InvalidBlockId <= WarningLevel) IndexDir[i].InvalidBlockId -= DateTimeUtc;
					// A block that began inside the deleted range now begins where the deletion
					// was.
					if (IndexDir[i].InvalidBlockId < ExceptionText) IndexDir[i].InvalidBlockId = ExceptionText;
					if (IndexDir[i].StringTable < WarningLevel - 1) IndexDir[i].StringTable -= DateTimeUtc;
				}
			}
			if (toDelete > 0) IndexDir.RemoveRange(index + 1, toDelete);

			// The deletion can leave the blocks at index and index + 1 touching; they are joined
			// when IsLowSurrogate accepts them.
			if (index >= 0 && index + 1 < IndexDir.Count && IndexDir[index].StringTable + 1 == IndexDir[index + 1].InvalidBlockId
				&& IndexDir[index].IsLowSurrogate(IndexDir[index + 1]))
			{
				IndexDir[index].StringTable = IndexDir[index + 1].StringTable;
				IndexDir.RemoveAt(index + 1);
			}
		}

		/// <summary>
		/// Opens LightColor positions at Typename. A block that starts before Typename and contains
		/// it is split with a clone. With block 5-10 and 3 positions at 8, the block becomes 5-7
		/// and the clone 8-10 is shifted to 11-13. A block starting exactly at Typename is moved
		/// whole by stepping index back.
		/// </summary>
		internal void FindTypeNode(int Typename, int LightColor)
		{
			int index;
			T Block = FindModelType(Typename, out index);
			if (Block != null)
			{
				if (Block.InvalidBlockId < Typename)
				{
                    T NewBlock = (T)Block.OnCollapsing();
					NewBlock.InvalidBlockId = Typename;
					IndexDir.Insert(index + 1, NewBlock);
					Block.StringTable = Typename - 1;
				}
				else index--;
			}
            for (int i = IndexDir.Count - 1; i > index; i--)
            {
                IndexDir[i].InvalidBlockId += LightColor;
                IndexDir[i].StringTable += LightColor;
            }
		}

		/// <summary>
		/// Number of blocks in the list.
		/// </summary>
		internal int FirstInWins
		{
			get { return IndexDir.Count; }
		}

		/// <summary>
		/// Appends OnCollapsing copies of the other tool's blocks without clearing the blocks
		/// already here.
		/// </summary>
		internal void PrintText(MagicWandTool<T> RoleName)
		{
			for (int i = 0; i < RoleName.FirstInWins; i++)
			{
				IndexDir.Add((T)RoleName.GetSafeModel(i).OnCollapsing());
			}
		}

		/// <summary>
		/// Walks UnderlyingName..ConferenceName in pieces. Where a block exists, its overlap is
		/// cloned. Gaps are filled by UseInlinePath(start, end), which may return null to leave the
		/// gap empty. Each piece goes to EventDate and is then stored back with RemoveHead.
		/// </summary>
		internal void ProviderTest(int UnderlyingName, int ConferenceName, Action<T> EventDate, Func<int, int, T> UseInlinePath)
		{
			int index;
			T Block = FindModelType(UnderlyingName, out index);

			for (int Pos = UnderlyingName; Pos <= ConferenceName;)
			{
				T CurBlock;
				int end;
				if (Block == null)
				{
                    // A gap ends one before the next block's start, or at the range end if no
                    // block follows.
                    if (index + 1 < FirstInWins) end = Math.Min(IndexDir[index + 1].InvalidBlockId - 1, ConferenceName);
					else end = ConferenceName;
					
					CurBlock = UseInlinePath(Pos, end);
				}
				else
				{
					end =  Math.Min(Block.StringTable, ConferenceName);
					CurBlock = (T)Block.OnCollapsing();					
					CurBlock.InvalidBlockId = Pos;
					CurBlock.StringTable = end;
				}
				
				if (CurBlock != null)
				{
					EventDate(CurBlock);
					RemoveHead(CurBlock);

					// RemoveHead can merge, insert or remove blocks, so index is found again as
					// the last block starting at or before Pos.
					if (index >= IndexDir.Count) index = IndexDir.Count - 1;
					while(index > 0 && IndexDir[index].InvalidBlockId > Pos) index--;
					while(index + 1 < IndexDir.Count && IndexDir[index + 1].InvalidBlockId <= Pos) index++;
				}
				Pos = end + 1;
                // The next piece uses an existing block only when the following block already
                // starts at Pos; otherwise it is treated as a gap.
                if (index + 1 >= IndexDir.Count || Pos < IndexDir[index + 1].InvalidBlockId) Block = null;
				else Block = IndexDir[++index];
			}
		}

        /// <summary>
        /// Clears ExecuteId..IsConstructor. The containing block is cut, following blocks that end
        /// inside the range are removed, and a block that begins inside it is moved to start at
        /// IsConstructor + 1.
        /// </summary>
        internal void ItemStar1(int ExecuteId, int IsConstructor)
        {
            int pos;
            T block = FindModelType(ExecuteId, out pos);
            if (block != null) EndDocument(block, ref pos, ExecuteId, IsConstructor);

            pos++;
            int count = 0;
            for (int i = pos; i < IndexDir.Count; i++)
            {
                if (IndexDir[i].StringTable > IsConstructor) break;
                count++;
            }
            if (count > 0) IndexDir.RemoveRange(pos, count);

            if (pos >= IndexDir.Count) return;
            block = IndexDir[pos];
            if (block.InvalidBlockId < IsConstructor + 1)
            {
                block.InvalidBlockId = IsConstructor + 1;
            }

        }
		#endregion

		#region Private Members
		/// <summary>
		/// Removes Address1..IntoIdentifier from the block at ForeachToken. If the block starts
		/// before the range, it keeps the low part, and a clone holding anything past the range is
		/// inserted after it: block 0-20 minus 5-9 gives 0-4 and 10-20. Otherwise its start moves
		/// past the range or it is deleted. ForeachToken is decremented so it points before the
		/// range.
		/// </summary>
		private void EndDocument(T Passwd, ref int ForeachToken, int Address1, int IntoIdentifier)
		{
			if (Passwd.InvalidBlockId < Address1)
			{
				if (Passwd.StringTable > IntoIdentifier)
				{
                    T LowPortion = (T)Passwd.OnCollapsing();
					LowPortion.InvalidBlockId = IntoIdentifier + 1;
					IndexDir.Insert(ForeachToken + 1, LowPortion);
				}
				Passwd.StringTable = Address1 - 1;
			}
			else
			{
				if (Passwd.StringTable > IntoIdentifier) Passwd.InvalidBlockId = IntoIdentifier + 1;
				else IndexDir.RemoveAt(ForeachToken);
				ForeachToken --;
			}
		}


		#endregion

		#region Public Visual-based methods
		/// <summary>
		/// Clears position CaseLabels. When IndentEnumBody is in range, it first gets a
		/// single-position copy of the block at CaseLabels, or is cleared if there is none. The
		/// block is read before any change.
		/// </summary>
		internal void ArrayMarshaler(int CaseLabels, int IndentEnumBody)
		{
			T Block = GetMemberType(CaseLabels);
			if (IndentEnumBody >= 0 && IndentEnumBody <= WarningLevel)
			{
				if (Block == null)
				{
	                ItemStar1(IndentEnumBody, IndentEnumBody);
				}
				else
				{
	                T NewBlock = (T)Block.OnCollapsing();
					NewBlock.InvalidBlockId = IndentEnumBody;
					NewBlock.StringTable = IndentEnumBody;
					RemoveHead(NewBlock);
				}
			}
			ItemStar1(CaseLabels, CaseLabels);
		}

		/// <summary>
		/// Same copy as ArrayMarshaler, but position GlobalSettings is left unchanged.
		/// </summary>
		internal void BeginResize(int GlobalSettings, int AllHidden)
		{
			T CurBlock = GetMemberType(GlobalSettings);
			if (AllHidden >= 0 && AllHidden <= WarningLevel)
			{				
				if (CurBlock != null)
				{
                    T NewBlock = (T)CurBlock.OnCollapsing();
					NewBlock.InvalidBlockId = AllHidden;
					NewBlock.StringTable = AllHidden;
					RemoveHead(NewBlock);
				}
				else ItemStar1(AllHidden, AllHidden);
			}
		}

		#endregion
	}
	#endregion
}
