/*
 * Maps single cells to a shared StatusForDto. Registering a range records every cell except the
 * top-left one, and a lookup by row and column returns the stored value, or null when the cell is
 * not registered.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	class LookupGroup{
		private readonly Dictionary<VBTokenNode, StatusForDto> RefOutMask;
		
		public LookupGroup()
		{
			RefOutMask = new Dictionary<VBTokenNode, StatusForDto>();
		}

		public void SaveNewValue(TXlsCellRange ToAbsolute, StatusForDto MessageId)
		{
			for (int i = ToAbsolute.Top; i <= ToAbsolute.Bottom; i++)
				for (int j = ToAbsolute.Left; j <= ToAbsolute.Right; j++)
				{
					// The top-left cell is skipped; Dictionary.Add throws if any other cell is
					// already registered, for example by an overlapping range.
					if (i == ToAbsolute.Top && j == ToAbsolute.Left) continue;
					RefOutMask.Add(new VBTokenNode(i,j), MessageId);
				}
		}


		public StatusForDto AddBaseType(int Firstname, int ImportPaths)
		{
			StatusForDto Result;
			if (!RefOutMask.TryGetValue(new VBTokenNode(Firstname, ImportPaths), out Result)) return null;
			return Result;
		}

		internal void Process1()
		{
			RefOutMask.Clear();
		}
	}
}
