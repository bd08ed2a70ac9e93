/*
 * Indexes rectangular cell ranges in a quadtree, so lookups by cell or by area only visit nearby
 * items. Each item gives its first column, first row, last column and last row as TcpType,
 * InlineBrTarget, Servers and CommonWeb. A node starts as a leaf array of up to ten items, and its
 * bounds grow to cover them. When the leaf fills, its bounds snap to an aligned power-of-two
 * square and the items move into four quadrant children, while ranges that straddle a midpoint
 * stay in Values. VerifyNotRegex can return a new parent, so callers must keep its result as the
 * root.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A tree that splits the sheet in quadrants to find quickly the items that cover a cell.
	/// </summary>
	internal class TaskCollection<T>
		where T: CommitInfo
	{
        /// <summary>
        /// Leaf capacity: adding the tenth item to a leaf makes it split.
        /// </summary>
        private const int MaxItemsInArray = 10;

		#region Bounds
		private int FirstCol;
		private	int FirstRow;
		private int LastCol;
		private int LastRow;  
		#endregion

		//Items that don't fit in a child node.
		private List<T> Values;

		//Items stored while the node has no children.
		private T[] ValueArray;
		private int ValueCount; //only valid when ValueArray is not null.

		private TaskCollection<T> TopLeft, BottomLeft, TopRight, BottomRight;

		/// <summary>
		/// Creates a new intance of the class.
		/// </summary>
		/// <param name="item">Item to store.</param>
		public TaskCollection(T item)
		{
			ValueArray = new T[MaxItemsInArray];
			ValueArray[0] = item;
			ValueCount = 1;
            FirstCol = item.TcpType;
            FirstRow = item.InlineBrTarget;
            LastCol = item.Servers;
            LastRow = item.CommonWeb;
		}

		/// <summary>
		/// Creates a new intance of the class.
		/// </summary>
		/// <param name="item">Item to store.</param>
        public TaskCollection(T item, int aFirstCol, int aFirstRow, int aLastCol, int aLastRow)
		{
			ValueArray = new T[MaxItemsInArray];
			ValueArray[0] = item;
			ValueCount = 1;
            FirstCol = aFirstCol;
            FirstRow = aFirstRow;
            LastCol = aLastCol;
            LastRow = aLastRow;
		}
 
		/// <summary>
		/// Constructor to construct a new node by combining two nodes at same level, since there was no room in the first one.
		/// </summary>
		/// <param name="newItem">Newest item that triggered the split.</param>
		/// <param name="oldNode">Existing node with no more room to hold items.</param>
        public TaskCollection(T newItem, TaskCollection<T> oldNode)
		{
            FirstCol = newItem.TcpType;
            FirstRow = newItem.InlineBrTarget;
            LastCol = newItem.Servers;
            LastRow = newItem.CommonWeb;

			// The new node covers the new item and the whole old node, and is then snapped to an
			// aligned square. The old node goes into whichever quadrant wholly holds it, and the
			// new item stays in Values.
			ExpandBounds(oldNode);

			SetValue2();

			Values = new List<T>();
			Values.Add(newItem);
		
			int N, N1;
			GetMidPoints(out N, out N1);
			if (oldNode.LastRow <= N1) 
			{
				if (oldNode.LastCol <= N) { TopLeft = oldNode; return; }
				if (oldNode.FirstCol > N) { TopRight = oldNode; return; }
			}
			else if (oldNode.FirstRow > N1)
			{
				if (oldNode.LastCol <= N) { BottomLeft = oldNode; return; }
				if (oldNode.FirstCol > N) { BottomRight = oldNode; return; }
			}
			// Reached only when the old node fits no single quadrant of the combined bounds.
			MonoSymbolFile.TryDequeue(XlsErr.ErrInternal);
		}

		/// <summary>
		/// Adds an item and returns the node to use as root from then on. That is this node when it
		/// is still a leaf or the item lies inside its bounds; otherwise it is a new parent that
		/// also covers the item.
		/// </summary>
		internal TaskCollection<T> VerifyNotRegex(T item)
		{
			if (ValueArray != null)
			{
				ValueArray[ValueCount] = item;
				ValueCount++;

                if (item.TcpType < FirstCol) FirstCol = item.TcpType;
                if (item.InlineBrTarget < FirstRow) FirstRow = item.InlineBrTarget;
                if (item.Servers > LastCol) LastCol = item.Servers;
                if (item.CommonWeb > LastRow) LastRow = item.CommonWeb;

				// The leaf still has room; its bounds were already widened to include the item.
				if (ValueCount < MaxItemsInArray) return this;

				//its full, we must create node.

				SetValue2();

				// Snapping must come first, because the quadrant midpoints are taken from the
				// snapped bounds.
				DistributeValues();

				// A null ValueArray is what later calls read as an internal node with children and
				// Values.
				ValueCount = 0;
				ValueArray = null;
				return this;
			}

			//Does it fit in this node?
            if (item.TcpType >= FirstCol && item.Servers <= LastCol && item.InlineBrTarget >= FirstRow && item.CommonWeb <= LastRow)
			{

                int N, N1;
                GetMidPoints(out N, out N1);
				AddToChild(N, N1, item);

				return this;
			}
			//create a new node with both.
			return new TaskCollection<T>(item, this);
		}

		private void DistributeValues()
		{

			int N, N1;
			GetMidPoints(out N, out N1);
			for (int i = 0; i < ValueCount; i++)
			{
				T link = ValueArray[i];
				AddToChild(N, N1, link);
			}
		}

		private void AddToChild(int midCol, int midRow, T item)
		{


			// A node only one column wide or one row tall can't be split, so its items go to
			// Values.
			if (LastCol > FirstCol && LastRow > FirstRow)
			{
				// An item goes to a quadrant only if it lies wholly on one side of both midpoints;
				// with midRow 11, rows 9 to 12 straddle it and stay in Values.
				if (item.CommonWeb <= midRow)
				{
    				if (item.Servers <= midCol)
    				{
    					AddToNode(ref TopLeft, item, FirstCol, FirstRow, midCol, midRow);
    					return;
    				}
    				if (item.TcpType > midCol)
    				{
    					AddToNode(ref TopRight, item, midCol + 1, FirstRow, LastCol, midRow);
    					return;
    				}
				}
				else if (item.InlineBrTarget > midRow)
				{
    				if (item.Servers <= midCol)
    				{
    					AddToNode(ref BottomLeft, item, FirstCol, midRow + 1, midCol, LastRow);
    					return;
    				}
    				if (item.TcpType > midCol)
    				{
    					AddToNode(ref BottomRight, item, midCol + 1, midRow + 1, LastCol, LastRow);
    					return;
    				}
				}
			}
			if (Values == null) Values = new List<T>();
			Values.Add(item);
		}

        private void AddToNode(ref TaskCollection<T> node, T item, int aFirstCol, int aFirstRow, int aLastCol, int aLastRow)
		{
			if (node == null) 
			{
				node = new TaskCollection<T>(item, aFirstCol, aFirstRow, aLastCol, aLastRow);
				return;
			}

			// An existing child that can't hold the item is wrapped in a new parent covering both,
			// which takes its slot.
			if (FitsIn(node, item.TcpType, item.InlineBrTarget, item.Servers, item.CommonWeb)) 
			{
				node.VerifyNotRegex(item);
				return;
			}

			node = new TaskCollection<T>(item, node);
		}

        private bool FitsIn(TaskCollection<T> node, int aFirstCol, int aFirstRow, int aLastCol, int aLastRow)
		{
			return aFirstCol >= node.FirstCol && aLastCol <= node.LastCol && aFirstRow >= node.FirstRow && aLastRow <= node.LastRow;			
		}
 
		private void ExpandBounds(TaskCollection<T> node)
		{
			if (FirstCol > node.FirstCol) FirstCol = node.FirstCol;
            if (FirstRow > node.FirstRow) FirstRow = node.FirstRow;
            if (LastCol < node.LastCol) LastCol = node.LastCol;
            if (LastRow < node.LastRow) LastRow = node.LastRow;
		}

		public void SetValue2()
		{ 
			// For columns 3 to 5 and rows 10 to 12, Size is 3, rounded up to 4. That gives rows 8
			// to 11 and columns 0 to 3, which miss column 5, so Size doubles to 8, giving rows 8
			// to 15 and columns 0 to 7. The result is a square aligned to a multiple of Size that
			// covers the old bounds.
			int Size = Math.Max(LastRow - FirstRow, LastCol - FirstCol) + 1;

			Size = NextPowerOf2(Size);

			int RowEnd = ((FirstRow / Size) * Size) +  Size - 1;
			int ColEnd = ((FirstCol / Size) * Size) +  Size - 1;

			while (ColEnd < LastCol || RowEnd < LastRow)
			{
				Size *= 2;
				RowEnd = FirstRow / Size * Size +  Size - 1;
				ColEnd = FirstCol / Size * Size +  Size - 1;
			}

			LastRow = RowEnd;
			LastCol = ColEnd;

			FirstRow = RowEnd + 1 - Size;
			FirstCol = ColEnd + 1 - Size;
		}

		/// <summary>
		/// Rounds up to a power of two by spreading the top set bit of value-1 into every lower
		/// bit: 5 gives 8, and 4 stays 4.
		/// </summary>
		private static int NextPowerOf2(int value)
		{
		    value--;
		    value |= value >> 1;
		    value |= value >> 2;
		    value |= value >> 4;
		    value |= value >> 8;
		    value |= value >> 16;
		    value++;
			return value;
		}

		/// <summary>
		/// Returns null for a cell outside the tree. Otherwise it gathers every item stored on the
		/// path down toward the cell, which can include items that don't cover it, and narrows
		/// bounds to the quadrant holding the cell at each internal node passed.
		/// </summary>
		internal List<T> TypeForward3(int col, int row, out CommitInfo bounds) 
		{ 	
            if (col < FirstCol || col > LastCol || row < FirstRow || row > LastRow) 
			{ 
				bounds = null;
				return null;
			}

			bounds = new CommitInfo(FirstCol, FirstRow, LastCol, LastRow);

			List<T> ret = new List<T>();

			CollectValues(col, row, bounds, ret);

			return ret;
		}


		private void CollectValues(int col, int row, CommitInfo bounds, List<T> result)
		{		
			if (Values != null) result.AddRange(Values);

			if (ValueArray != null)
			{
				// While the array is in use there are no children; only the first ValueCount slots
				// hold items.
				for (int i = 0; i < ValueCount; i++) result.Add(ValueArray[i]);

				return;
			}
	
            TaskCollection<T> tn = GetChild(col, row, bounds);
			if (tn != null)
				tn.CollectValues(col, row, bounds, result);
		}

        private TaskCollection<T> GetChild(int col, int row, CommitInfo bounds)
		{
			int N, N1;
			GetMidPoints(out N, out N1);

            // Bounds shrinks to the chosen quadrant even when that child is null.
            if (col <= N)
			{
                bounds.Servers = N;
                if (row <= N1)
				{
                    bounds.CommonWeb = N1;
                    return TopLeft;
				}
                bounds.InlineBrTarget = N1 + 1;
                return BottomLeft;
			}

            bounds.TcpType = N + 1;
            if (row <= N1)
			{
                bounds.CommonWeb = N1;
                return TopRight;
			}

            bounds.InlineBrTarget = N1 + 1;
            return BottomRight;
		}

        private void GetMidPoints(out int midCol, out int midRow)
		{
			// The midpoint is the last column or row of the lower half: bounds 8 to 15 give 11,
			// splitting into 8 to 11 and 12 to 15.
			midCol = (LastCol + FirstCol + 1) / 2 - 1;
            midRow = (LastRow + FirstRow + 1) / 2 - 1;
		}


		internal void FindSeatType(int aFirstCol, int aFirstRow, int aLastCol, int aLastRow, bool option, Action<T> action)
		{
			// Skips whole subtrees whose bounds don't overlap the requested range.
			if (aLastCol < FirstCol || aFirstCol > LastCol || aLastRow < FirstRow || aFirstRow > LastRow) return;

			ForEachInRange(aFirstCol, aFirstRow, aLastCol, aLastRow, option, action);
		}


		private void ForEachInRange(int aFirstCol, int aFirstRow, int aLastCol, int aLastRow, bool option, Action<T> action)
		{
			if (Values != null)
				for (int i = 0; i < Values.Count; i++)
				{
					// The item's own RehabService, given the option, decides whether action runs
					// for it.
					if (Values[i].RehabService(aFirstCol, aFirstRow, aLastCol, aLastRow, option)) action(Values[i]);
				}
	
			if (ValueArray != null)
			{
				for (int i = 0; i < ValueArray.Length; i++)
				{
					if (ValueArray[i] == null) break;
					if (ValueArray[i].RehabService(aFirstCol, aFirstRow, aLastCol, aLastRow, option)) action(ValueArray[i]);
				}
				return;
			}

			if (TopLeft != null) TopLeft.FindSeatType(aFirstCol, aFirstRow, aLastCol, aLastRow, option, action);
			if (BottomLeft != null) BottomLeft.FindSeatType(aFirstCol, aFirstRow, aLastCol, aLastRow, option, action);
			if (TopRight != null) TopRight.FindSeatType(aFirstCol, aFirstRow, aLastCol, aLastRow, option, action);
			if (BottomRight != null) BottomRight.FindSeatType(aFirstCol, aFirstRow, aLastCol, aLastRow, option, action);
		}
	}
}
