/*
 * Holds the root of a quadtree of ranges. Inserts replace the root with what TryGetService
 * returns, because an item outside it yields a larger parent. With no root, point queries return
 * null and range queries call nothing.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter;

internal class VisualStates<T> where T : IteratorStorey
{
	private Article<T> root;

	#region Public Methods
	public void ArrayULong(T item)
	{
		if (this.root == null)
		{
			this.root = new Article<T>(item);
		}
		else
		{
			this.root = this.root.TryGetService(item);
		}
	}

	public List<T> ApplyNavigator(int row, int col, out IteratorStorey bounds)
	{
		if (this.root == null)
		{
			bounds = null;
			return null;
		}

		return this.root.ModifyStack(row, col, out bounds);
	}
	#endregion

	internal void SetScriptSite()
	{
		this.root = null;
	}

	internal void AddConstraints(int row1, int col1, int row2, int col2, bool flag, Action<T> action)
	{
		if (this.root != null)
		{
			this.root.Containing(row1, col1, row2, col2, flag, action);
		}
	}
}
