/*
 * Indexes cell ranges in a quad tree so the ranges near a cell, or overlapping an area, are found
 * without scanning them all. A node starts as a leaf holding up to ten objects in values, widening
 * its bounds to fit them. When full, its bounds are squared to an aligned power-of-two block and
 * each object moves to the quadrant that wholly holds it, while objects straddling a midpoint stay
 * in list. Adding a range outside an inner node returns a new, larger parent, so callers must keep
 * the returned root.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A quad tree that stores cell ranges, so they can be found by position.
	/// </summary>
	internal class BsonConstants<T>
		where T : ProcessOutput
	{
		/// <summary>
		/// Leaf capacity: the tenth object added to a leaf fills values and triggers the split.
		/// </summary>
		private const int ArraySize = 10;

		/// <summary>
		/// Inclusive node bounds; minRow and minCol follow the objects' OldGossip and HasNull,
		/// maxRow and maxCol their CreatedMocks and ConfigItems.
		/// </summary>
		private int minRow;
		private int minCol;

		private int maxRow;
		private int maxCol;

		/// <summary>
		/// Objects that cross a midpoint of this node, or that were given to the parent
		/// constructor; null until first needed.
		/// </summary>
		private List<T> list;
		/// <summary>
		/// Leaf storage, filled from index 0 without gaps; set to null once the node splits, which
		/// is how the other methods tell a leaf from an inner node.
		/// </summary>
		private T[] values;
		private int valueCount;

		/// <summary>
		/// Quadrant children, created lazily; each covers the rows and columns on its side of the
		/// GetMiddle split.
		/// </summary>
		private BsonConstants<T> topLeft;
		private BsonConstants<T> topRight;
		private BsonConstants<T> bottomLeft;
		private BsonConstants<T> bottomRight;

		/// <summary>
		/// Makes a leaf whose bounds are exactly the object's range.
		/// </summary>
		public BsonConstants(T rowObject)
		{
			values = new T[ArraySize];
			values[0] = rowObject;
			valueCount = 1;
			minRow = rowObject.OldGossip;
			minCol = rowObject.HasNull;
			maxRow = rowObject.CreatedMocks;
			maxCol = rowObject.ConfigItems;
		}

		/// <summary>
		/// Makes a leaf with given bounds, used by InsertInNode so a new child covers its whole
		/// quadrant rather than just the object.
		/// </summary>
		public BsonConstants(T rowObject, int aMinRow, int aMinCol, int aMaxRow, int aMaxCol)
		{
			values = new T[ArraySize];
			values[0] = rowObject;
			valueCount = 1;
			minRow = aMinRow;
			minCol = aMinCol;
			maxRow = aMaxRow;
			maxCol = aMaxCol;
		}

		/// <summary>
		/// Makes an inner parent above Node. The bounds become the union of the object and Node,
		/// squared by ListQueues, and Node must then lie wholly in one quadrant or an internal
		/// error is thrown. The new object is kept in list, and values stays null so the node
		/// counts as already split.
		/// </summary>
		public BsonConstants(T rowObject, BsonConstants<T> Node)
		{
			minRow = rowObject.OldGossip;
			minCol = rowObject.HasNull;
			maxRow = rowObject.CreatedMocks;
			maxCol = rowObject.ConfigItems;
			ExtendBounds(Node);
			ListQueues();

			list = new List<T>();
			list.Add(rowObject);

			int midRow, midCol;
			GetMiddle(out midRow, out midCol);
			if (Node.maxCol <= midCol)
			{
				if (Node.maxRow <= midRow)
				{
					topLeft = Node;
					return;
				}
				if (Node.minRow > midRow)
				{
					bottomLeft = Node;
					return;
				}
			}
			else if (Node.minCol > midCol)
			{
				if (Node.maxRow <= midRow)
				{
					topRight = Node;
					return;
				}
				if (Node.minRow > midRow)
				{
					bottomRight = Node;
					return;
				}
			}

			XlsMessages.ThrowException(XlsErr.ErrInternal);
		}

		/// <summary>
		/// Adds an object to the tree. Returns the new root, which might be a different node if the object is outside this one.
		/// </summary>
		internal BsonConstants<T> GetPoint(T rowObject)
		{
			// Leaf: store the object and widen the bounds to include it.
			if (values != null)
			{
				values[valueCount] = rowObject;
				valueCount++;

				if (rowObject.OldGossip < minRow) minRow = rowObject.OldGossip;
				if (rowObject.HasNull < minCol) minCol = rowObject.HasNull;

				if (rowObject.CreatedMocks > maxRow) maxRow = rowObject.CreatedMocks;
				if (rowObject.ConfigItems > maxCol) maxCol = rowObject.ConfigItems;

				if (valueCount < ArraySize) return this;

				// Align the bounds before moving values down, so GetMiddle splits on power-of-two
				// boundaries; nulling values afterwards marks the node as inner.
				ListQueues();
				InsertValues();
				valueCount = 0;
				values = null;
				return this;
			}

			// An inner node that fully contains the object routes it down; otherwise this node is
			// wrapped in a new parent that becomes the root.
			if (rowObject.OldGossip >= minRow && rowObject.CreatedMocks <= maxRow && rowObject.HasNull >= minCol && rowObject.ConfigItems <= maxCol)
			{
				int midRow, midCol;
				GetMiddle(out midRow, out midCol);
				InsertInChild(midRow, midCol, rowObject);
				return this;
			}

			return new BsonConstants<T>(rowObject, this);
		}

		private void InsertValues()
		{
			int midRow, midCol;
			GetMiddle(out midRow, out midCol);
			for (int i = 0; i < valueCount; i++)
			{
				T newT = values[i];
				InsertInChild(midRow, midCol, newT);
			}
		}

		private void InsertInChild(int midRow, int midCol, T rowObject)
		{
			// A node only one row or one column tall can't be divided, so everything goes to list.
			// A range moves down only when it lies wholly on one side of both midpoints: with
			// bounds 0..7 and midpoints 3, rows 2..5 straddle and stay here.
			if (maxRow > minRow && maxCol > minCol)
			{
				if (rowObject.ConfigItems <= midCol)
				{
					if (rowObject.CreatedMocks <= midRow)
					{
						InsertInNode(ref topLeft, rowObject, minRow, minCol, midRow, midCol);
						return;
					}
					if (rowObject.OldGossip > midRow)
					{
						InsertInNode(ref bottomLeft, rowObject, midRow + 1, minCol, maxRow, midCol);
						return;
					}
				}
				else if (rowObject.HasNull > midCol)
				{
					if (rowObject.CreatedMocks <= midRow)
					{
						InsertInNode(ref topRight, rowObject, minRow, midCol + 1, midRow, maxCol);
						return;
					}
					if (rowObject.OldGossip > midRow)
					{
						InsertInNode(ref bottomRight, rowObject, midRow + 1, midCol + 1, maxRow, maxCol);
						return;
					}
				}
			}

			//Objects that don't fit in a single quarter stay at this node.
			if (list == null) list = new List<T>();
			list.Add(rowObject);
		}

		/// <summary>
		/// Creates the child on first use. If the child exists but can't hold the object, it is
		/// replaced by a parent of both. The GetPoint result can be dropped because a containing
		/// node returns itself.
		/// </summary>
		private void InsertInNode(ref BsonConstants<T> Node, T rowObject, int aMinRow, int aMinCol, int aMaxRow, int aMaxCol)
		{
			if (Node == null)
			{
				Node = new BsonConstants<T>(rowObject, aMinRow, aMinCol, aMaxRow, aMaxCol);
				return;
			}

			if (Contains(Node, rowObject.OldGossip, rowObject.HasNull, rowObject.CreatedMocks, rowObject.ConfigItems))
			{
				Node.GetPoint(rowObject);
				return;
			}

			Node = new BsonConstants<T>(rowObject, Node);
		}

		private bool Contains(BsonConstants<T> Node, int TopRow, int LeftCol, int BottomRow, int RightCol)
		{
			return TopRow >= Node.minRow && BottomRow <= Node.maxRow && LeftCol >= Node.minCol && RightCol <= Node.maxCol;
		}

		private void ExtendBounds(BsonConstants<T> Node)
		{
			if (minRow > Node.minRow) minRow = Node.minRow;
			if (minCol > Node.minCol) minCol = Node.minCol;
			if (maxRow < Node.maxRow) maxRow = Node.maxRow;
			if (maxCol < Node.maxCol) maxCol = Node.maxCol;
		}

		/// <summary>
		/// Aligns the bounds of this node to a square whose side is a power of 2.
		/// </summary>
		public void ListQueues()
		{
			// Example: rows 3..5 and columns 0..1 give size 3, rounded up to 4. The block for rows
			// 0..3 misses row 5, so the size doubles to 8 and the bounds become rows 0..7 by
			// columns 0..7. Blocks start at multiples of size, so halving always gives smaller
			// aligned blocks.
			int size = Math.Max(maxCol - minCol, maxRow - minRow) + 1;
			size = NextPowerOf2(size);
			int lastCol = minCol / size * size + size - 1;
			int lastRow = minRow / size * size + size - 1;
			while (lastRow < maxRow || lastCol < maxCol)
			{
				size *= 2;
				lastCol = minCol / size * size + size - 1;
				lastRow = minRow / size * size + size - 1;
			}

			maxCol = lastCol;
			maxRow = lastRow;
			minCol = maxCol + 1 - size;
			minRow = maxRow + 1 - size;
		}

		/// <summary>
		/// Rounds up to a power of two by spreading the highest set bit of value-1 into all lower
		/// bits: 3 becomes 2, then 3, then 4, while 4 stays 4.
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
		/// Returns the objects that might contain the cell, and in cellRange the area where the result is valid.
		/// </summary>
		internal List<T> InterpretToken(int row, int col, out ProcessOutput cellRange)
		{
			// For a cell outside the root both the list and cellRange are null.
			if (row < minRow || row > maxRow || col < minCol || col > maxCol)
			{
				cellRange = null;
				return null;
			}

			// cellRange starts as the root bounds and is narrowed at each level, so it ends as the
			// area where the same list would be returned.
			cellRange = new ProcessOutput(minRow, minCol, maxRow, maxCol);
			List<T> Result = new List<T>();
			CollectItems(row, col, cellRange, Result);
			return Result;
		}

		/// <summary>
		/// Gathers list at every node on the path down, plus the values of the leaf where the path
		/// ends.
		/// </summary>
		private void CollectItems(int row, int col, ProcessOutput cellRange, List<T> Result)
		{
			if (list != null)
			{
				Result.AddRange(list);
			}

			if (values != null)
			{
				for (int i = 0; i < valueCount; i++) Result.Add(values[i]);
				return;
			}

			BsonConstants<T> child = FindChild(row, col, cellRange);
			if (child != null)
			{
				child.CollectItems(row, col, cellRange, Result);
			}
		}

		/// <summary>
		/// Narrows cellRange to the chosen quadrant even when that child is null, because no object
		/// lower down covers any cell of that quadrant.
		/// </summary>
		private BsonConstants<T> FindChild(int row, int col, ProcessOutput cellRange)
		{
			int midRow, midCol;
			GetMiddle(out midRow, out midCol);
			if (row <= midRow)
			{
				cellRange.CreatedMocks = midRow;
				if (col <= midCol)
				{
					cellRange.ConfigItems = midCol;
					return topLeft;
				}
				cellRange.HasNull = midCol + 1;
				return topRight;
			}

			cellRange.OldGossip = midRow + 1;
			if (col <= midCol)
			{
				cellRange.ConfigItems = midCol;
				return bottomLeft;
			}
			cellRange.HasNull = midCol + 1;
			return bottomRight;
		}

		private void GetMiddle(out int midRow, out int midCol)
		{
			// Gives the last row and column of the upper and left halves: for 0..7, (7+0+1)/2-1 =
			// 3, so the halves are 0..3 and 4..7.
			midRow = (maxRow + minRow + 1) / 2 - 1;
			midCol = (maxCol + minCol + 1) / 2 - 1;
		}

		/// <summary>
		/// Calls action for every object in the range for which Upsert returns true.
		/// </summary>
		internal void TranslateSkip(int row1, int col1, int row2, int col2, bool option, Action<T> action)
		{
			// Prunes nodes whose bounds don't overlap the range; each child repeats this check
			// when it is recursed into.
			if (row2 < minRow || row1 > maxRow || col2 < minCol || col1 > maxCol)
			{
				return;
			}

			ForEachInNode(row1, col1, row2, col2, option, action);
		}

		private void ForEachInNode(int row1, int col1, int row2, int col2, bool option, Action<T> action)
		{
			if (list != null)
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i].Upsert(row1, col1, row2, col2, option))
					{
						action(list[i]);
					}
				}
			}

			if (values != null)
			{
				for (int i = 0; i < values.Length; i++)
				{
					// Stops at the first empty slot, which relies on values being filled without
					// gaps.
					if (values[i] == null) return;
					if (values[i].Upsert(row1, col1, row2, col2, option))
					{
						action(values[i]);
					}
				}
				return;
			}

			if (topLeft != null) topLeft.TranslateSkip(row1, col1, row2, col2, option, action);
			if (topRight != null) topRight.TranslateSkip(row1, col1, row2, col2, option, action);
			if (bottomLeft != null) bottomLeft.TranslateSkip(row1, col1, row2, col2, option, action);
			if (bottomRight != null) bottomRight.TranslateSkip(row1, col1, row2, col2, option, action);
		}
	}
}
