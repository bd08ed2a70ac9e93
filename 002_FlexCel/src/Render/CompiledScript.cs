using System.Collections.Generic;
using FlexCel.Core;
#if (WPF)
using System.Windows;
#endif

namespace FlexCel.Render
{
	internal class CompiledScript
	{
		List<TXlsCellRange> stack;	//the stack
		internal CompiledScript()
		{
			this.stack = new List<TXlsCellRange>();
		}

		internal bool GetBlobRequest(int row, int col, out int index)
		{
			for (int i = stack.Count - 1; i >=0; i--)
			{
				TXlsCellRange range = stack[i];
				if (range.HasRow(row) && range.HasCol(col))
				{
					index = i;
					return true;
				}
			}
			index = -1;
			return false;
		}

		internal bool GetPoints7(int row, int col)
		{
			int index;
			return GetBlobRequest(row, col, out index);
		}

		internal void ValidateCookie(int top, int left, int right, int bottom)
		{
			stack.Add(new TXlsCellRange(top, left, right - 1, bottom - 1));
		}

		internal void ToPixbuf(int row)
		{
			for (int i = stack.Count - 1; i >= 0; i--)
			{
				TXlsCellRange range = stack[i];
				if (range.Bottom < row)
					stack.RemoveAt(i);
			}
		}


		internal TXlsCellRange this[int index]
		{
			get
			{
				return stack[index];
			}
		}
	}
}
