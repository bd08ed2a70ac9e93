/*
 * A region quadtree over rectangular cell ranges, where each item's first row, first column, last
 * row and last column come from GetEventPrompt, DbResult, RealmLabel and LockedValue. A node
 * starts as a leaf holding up to ten items. When the leaf is full, its bounds are snapped to an
 * aligned power-of-two square and its items move to four quadrant children. Items that straddle a
 * split stay in the node's overlapping list. Inserting an item outside an inner node creates a
 * larger parent, so callers must keep the node TryGetService returns.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter;

internal class Article<T> where T : IteratorStorey
{
	/// <summary>
	/// The insert that fills the tenth slot triggers the split, so the array never overflows.
	/// </summary>
	private const int MaxLeafItems = 10;
	private int firstRow;
	private int firstCol;
	private int lastRow;
	private int lastCol;
	/// <summary>
	/// Items kept at this node because they cross a split line, or because the node is one row or
	/// one column wide and so is never split.
	/// </summary>
	private List<T> overlapping;
	/// <summary>
	/// Non-null only while the node is a leaf; null marks an inner node whose items live in the
	/// children and in overlapping.
	/// </summary>
	private T[] leafItems;
	private int leafCount;
	private Article<T> topLeft;
	private Article<T> topRight;
	private Article<T> bottomLeft;
	private Article<T> bottomRight;

	#region Constructors
	public Article(T item)
	{
		this.leafItems = new T[Article<T>.MaxLeafItems];
		this.leafItems[0] = item;
		this.leafCount = 1;

		this.firstRow = item.GetEventPrompt;
		this.firstCol = item.DbResult;
		this.lastRow = item.RealmLabel;
		this.lastCol = item.LockedValue;
	}

	public Article(T item, int aFirstRow, int aFirstCol, int aLastRow, int aLastCol)
	{
		this.leafItems = new T[Article<T>.MaxLeafItems];
		this.leafItems[0] = item;
		this.leafCount = 1;

		this.firstRow = aFirstRow;
		this.firstCol = aFirstCol;
		this.lastRow = aLastRow;
		this.lastCol = aLastCol;
	}

	/// <summary>
	/// Builds a parent over an existing subtree and a new item that lies outside it. The bounds
	/// become their union snapped to an aligned square, the item goes into overlapping, and the
	/// child is placed in the one quadrant that fully holds it.
	/// </summary>
	public Article(T item, Article<T> child)
	{
		this.firstRow = item.GetEventPrompt;
		this.firstCol = item.DbResult;
		this.lastRow = item.RealmLabel;
		this.lastCol = item.LockedValue;

		this.ExpandToInclude(child);
		this.GetSettings4();
		this.overlapping = new List<T>();
		this.overlapping.Add(item);

		int rowSplit, colSplit;
		this.GetSplit(out rowSplit, out colSplit);

		if (child.lastCol <= colSplit)
		{
			if (child.lastRow <= rowSplit)
			{
				this.topLeft = child;
				return;
			}
			else if (child.firstRow > rowSplit)
			{
				this.bottomLeft = child;
				return;
			}
		}
		else if (child.firstCol > colSplit)
		{
			if (child.lastRow <= rowSplit)
			{
				this.topRight = child;
				return;
			}
			else if (child.firstRow > rowSplit)
			{
				this.bottomRight = child;
				return;
			}
		}

		//This should not happen.
		MapReader.JobsPaused(XlsErr.ErrInternal);
	}
	#endregion

	/// <summary>
	/// Inserts an item and returns the node to use from now on. A leaf widens its bounds to cover
	/// the item and splits at ten items. An inner node passes an item it contains down to a child,
	/// and for any other item it returns a new parent.
	/// </summary>
	internal Article<T> TryGetService(T item)
	{
		if (this.leafItems != null)
		{
			this.leafItems[this.leafCount] = item;
			this.leafCount++;
			if (item.GetEventPrompt < this.firstRow)
			{
				this.firstRow = item.GetEventPrompt;
			}

			if (item.DbResult < this.firstCol)
			{
				this.firstCol = item.DbResult;
			}

			if (item.RealmLabel > this.lastRow)
			{
				this.lastRow = item.RealmLabel;
			}

			if (item.LockedValue > this.lastCol)
			{
				this.lastCol = item.LockedValue;
			}

			if (this.leafCount >= Article<T>.MaxLeafItems)
			{
				//Now it is full, we need to transfer it to the kids.
				this.GetSettings4();
				this.DistributeLeafItems();
				this.leafCount = 0;
				this.leafItems = null;
			}

			return this;
		}

		if (item.GetEventPrompt >= this.firstRow && item.RealmLabel <= this.lastRow && item.DbResult >= this.firstCol && item.LockedValue <= this.lastCol)
		{
			int rowSplit, colSplit;
			this.GetSplit(out rowSplit, out colSplit);
			this.AddToChild(rowSplit, colSplit, item);
			return this;
		}

		return new Article<T>(item, this);
	}

	private void DistributeLeafItems()
	{
		int rowSplit, colSplit;
		this.GetSplit(out rowSplit, out colSplit);
		for (int i = 0; i < this.leafCount; i++)
		{
			T item = this.leafItems[i];
			this.AddToChild(rowSplit, colSplit, item);
		}
	}

	/// <summary>
	/// Picks a quadrant only when the item lies wholly on one side of both rowSplit and colSplit;
	/// an item crossing either line, or any item in a node with zero row or column extent, stays in
	/// overlapping.
	/// </summary>
	private void AddToChild(int rowSplit, int colSplit, T item)
	{
		if (this.lastRow > this.firstRow && this.lastCol > this.firstCol) //Don't split a rect into 2 zero area lines.
		{
			if (item.LockedValue <= colSplit)
			{
				if (item.RealmLabel <= rowSplit)
				{
					this.AddToNode(ref this.topLeft, item, this.firstRow, this.firstCol, rowSplit, colSplit);
					return;
				}
				else if (item.GetEventPrompt > rowSplit)
				{
					this.AddToNode(ref this.bottomLeft, item, rowSplit + 1, this.firstCol, this.lastRow, colSplit);
					return;
				}
			}
			else if (item.DbResult > colSplit)
			{
				if (item.RealmLabel <= rowSplit)
				{
					this.AddToNode(ref this.topRight, item, this.firstRow, colSplit + 1, rowSplit, this.lastCol);
					return;
				}
				else if (item.GetEventPrompt > rowSplit)
				{
					this.AddToNode(ref this.bottomRight, item, rowSplit + 1, colSplit + 1, this.lastRow, this.lastCol);
					return;
				}
			}
		}

		if (this.overlapping == null)
		{
			this.overlapping = new List<T>();
		}

		this.overlapping.Add(item);
	}

	/// <summary>
	/// Creates the child with the quadrant's bounds on first use, inserts into it when it already
	/// covers the item, or else replaces it with a wider parent. The result of TryGetService can be
	/// dropped because Fits ensures it returns the same node.
	/// </summary>
	private void AddToNode(ref Article<T> node, T item, int aFirstRow, int aFirstCol, int aLastRow, int aLastCol)
	{
		if (node == null)
		{
			node = new Article<T>(item, aFirstRow, aFirstCol, aLastRow, aLastCol);
		}
		else if (this.Fits(node, item.GetEventPrompt, item.DbResult, item.RealmLabel, item.LockedValue))
		{
			node.TryGetService(item);
		}
		else
		{
			node = new Article<T>(item, node);
		}
	}

	private bool Fits(Article<T> node, int aFirstRow, int aFirstCol, int aLastRow, int aLastCol)
	{
		return aFirstRow >= node.firstRow && aLastRow <= node.lastRow && aFirstCol >= node.firstCol
			&& aLastCol <= node.lastCol;
	}

	private void ExpandToInclude(Article<T> other)
	{
		if (this.firstRow > other.firstRow)
		{
			this.firstRow = other.firstRow;
		}

		if (this.firstCol > other.firstCol)
		{
			this.firstCol = other.firstCol;
		}

		if (this.lastRow < other.lastRow)
		{
			this.lastRow = other.lastRow;
		}

		if (this.lastCol < other.lastCol)
		{
			this.lastCol = other.lastCol;
		}
	}

	/// <summary>
	/// Snaps the bounds to a square whose side is a power of two, aligned to a multiple of that
	/// side, doubling until the old bounds fit. Example: rows 3..5 and cols 10..12 give delta 4,
	/// but cols 8..11 miss col 12, so delta 8 gives rows 0..7 and cols 8..15.
	/// </summary>
	public void GetSettings4()
	{
		int delta = Math.Max(this.lastCol - this.firstCol, this.lastRow - this.firstRow) + 1;
		delta = Article<T>.NextPowerOfTwo(delta);

		//only grow to next level.
		var newLastCol = this.firstCol / delta * delta + delta - 1;
		var newLastRow = this.firstRow / delta * delta + delta - 1;
		while (newLastRow < this.lastRow || newLastCol < this.lastCol)
		{
			delta = delta * 2;
			newLastCol = this.firstCol / delta * delta + delta - 1;
			newLastRow = this.firstRow / delta * delta + delta - 1;
		}

		this.lastCol = newLastCol;
		this.lastRow = newLastRow;
		this.firstCol = this.lastCol + 1 - delta;
		this.firstRow = this.lastRow + 1 - delta;
	}

	/// <summary>
	/// Rounds up to a power of two by spreading the top set bit downward and adding one: 5 becomes
	/// 8, and 4 stays 4.
	/// </summary>
	private static int NextPowerOfTwo(int value)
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
	/// Returns null when the cell is outside this node. Otherwise it returns every item stored
	/// along the path from here to the leaf, or missing child, that covers the cell, with bounds
	/// narrowed to the last quadrant reached.
	/// </summary>
	internal List<T> ModifyStack(int row, int col, out IteratorStorey bounds)
	{
		if (row < this.firstRow || row > this.lastRow || col < this.firstCol || col > this.lastCol)
		{
			bounds = null;
			return null;
		}

		bounds = new IteratorStorey(this.firstRow, this.firstCol, this.lastRow, this.lastCol);
		List<T> Items = new List<T>();
		this.CollectItems(row, col, bounds, Items);
		return Items;
	}

	private void CollectItems(int row, int col, IteratorStorey bounds, List<T> items)
	{
		if (this.overlapping != null)
		{
			items.AddRange(this.overlapping);
		}

		if (this.leafItems != null)
		{
			// Only the filled slots before leafCount are added.
			for (int i = 0; i < this.leafCount; i++)
			{
				items.Add(this.leafItems[i]);
			}
		}
		else
		{
			Article<T> child = this.GetChild(row, col, bounds);

			child?.CollectItems(row, col, bounds, items);
		}
	}

	/// <summary>
	/// Selects the quadrant that holds the cell and narrows the shared bounds to it, even when that
	/// child is null.
	/// </summary>
	private Article<T> GetChild(int row, int col, IteratorStorey bounds)
	{
		int rowSplit, colSplit;
		this.GetSplit(out rowSplit, out colSplit);
		if (row <= rowSplit)
		{
			bounds.RealmLabel = rowSplit;
			if (col <= colSplit)
			{
				bounds.LockedValue = colSplit;
				return this.topLeft;
			}

			bounds.DbResult = colSplit + 1;
			return this.topRight;
		}

		bounds.GetEventPrompt = rowSplit + 1;
		if (col <= colSplit)
		{
			bounds.LockedValue = colSplit;
			return this.bottomLeft;
		}

		bounds.DbResult = colSplit + 1;
		return this.bottomRight;
	}

	/// <summary>
	/// Each split is the last index of the first half: rows 0..7 give rowSplit 3, so the halves are
	/// 0..3 and 4..7.
	/// </summary>
	private void GetSplit(out int rowSplit, out int colSplit)
	{
		rowSplit = (this.lastRow + this.firstRow + 1) / 2 - 1;
		colSplit = (this.lastCol + this.firstCol + 1) / 2 - 1;
	}

	/// <summary>
	/// Skips the whole subtree when the box misses its bounds; otherwise calls action for each item
	/// whose Askpass accepts the box and flag.
	/// </summary>
	internal void Containing(int row1, int col1, int row2, int col2, bool flag, System.Action<T> action)
	{
		//The box doesn't intersect this quad.
		if (row2 < this.firstRow || row1 > this.lastRow || col2 < this.firstCol || col1 > this.lastCol)
		{
			return;
		}

		this.VisitItems(row1, col1, row2, col2, flag, action);
	}

	private void VisitItems(int row1, int col1, int row2, int col2, bool flag, Action<T> action)
	{
		if (this.overlapping != null)
		{
			for (int j = 0; j < this.overlapping.Count; j++)
			{
				if (this.overlapping[j].Askpass(row1, col1, row2, col2, flag))
				{
					action(this.overlapping[j]);
				}
			}
		}

		if (this.leafItems != null)
		{
			for (int j = 0; j < this.leafItems.Length; j++)
			{
				T item = this.leafItems[j];
				// Slots fill in order from zero, so the first null ends the used part.
				if (item == null)
				{
					break;
				}

				if (item.Askpass(row1, col1, row2, col2, flag))
				{
					action(this.leafItems[j]);
				}
			}
		}
		else
		{
			this.topLeft?.Containing(row1, col1, row2, col2, flag, action);
			this.topRight?.Containing(row1, col1, row2, col2, flag, action);
			this.bottomLeft?.Containing(row1, col1, row2, col2, flag, action);
			this.bottomRight?.Containing(row1, col1, row2, col2, flag, action);
		}
	}
}
