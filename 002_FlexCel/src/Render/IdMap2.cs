/*
 * Holds a list of cell ranges, answers whether and which range covers a given row and column, and
 * prunes ranges that end before a given row.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	class IdMap2
	{
		List<TXlsCellRange> AddMethod;

		internal IdMap2()
		{
			AddMethod = new List<TXlsCellRange>();
		}

		internal TXlsCellRange this[int Arbiters]
		{
			get
			{
				return AddMethod[Arbiters];
			}
		}

		internal bool GetTypeKind(int IsReadyForSend, int Version2, out int ConsumerKey)
		{
			// Scans newest first, so when ranges overlap the last added one wins; the out value is
			// -1 when none matches.
			for (int i = AddMethod.Count - 1; i >= 0; i--)
			{
				TXlsCellRange si = AddMethod[i];
				if (si.HasRow(IsReadyForSend) && si.HasCol(Version2))
				{
					ConsumerKey = i;
					return true;
				}
			}
			ConsumerKey = -1;
			return false;
		}

		internal bool GetValues(int LocalBinding, int IsWriteable)
		{
			int dummy;
			return GetTypeKind(LocalBinding, IsWriteable, out dummy);
		}

		internal void OnClickDock(int Stateless, int FSNormalize, int ToolLayer, int IsLast)
		{
			// Lowers the last two arguments by one: 3, 2, 5, 4 builds the range from 3, 2, 4, 3.
			AddMethod.Add(new TXlsCellRange(Stateless, FSNormalize, ToolLayer - 1, IsLast - 1));
		}

		internal void DefineProxy(int MessageCount)
		{
			// The backward loop keeps RemoveAt from shifting entries that have not been visited
			// yet.
			for (int i = AddMethod.Count - 1; i >= 0; i--)
			{
				if (AddMethod[i].Bottom < MessageCount)
				{
					AddMethod.RemoveAt(i);
				}
			}
		}
	}
}
