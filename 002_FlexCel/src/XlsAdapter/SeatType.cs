/*
 * Maps each cell of a registered range, except the range's top-left cell, to one shared
 * ProcSymIa64 value, so a lookup by row and column returns that value. Cells that were never
 * registered return null, and ResolveSetter drops every entry.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class SeatType
	{
		#region Privates
		private readonly Dictionary<LogWriter, ProcSymIa64> InsertUtil;
		#endregion

		#region Animation
		public SeatType()
		{
			InsertUtil = new System.Collections.Generic.Dictionary<LogWriter, ProcSymIa64>();
		}

		public void SetIdGenerator(TXlsCellRange KnownKeys, ProcSymIa64 AllRules)
		{
			for (int i = KnownKeys.Top; i <= KnownKeys.Bottom; i++)
				for (int j = KnownKeys.Left; j <= KnownKeys.Right; j++)
				{
					// The anchor cell is skipped. For rows 2-3 and columns 2-3, only (2,3), (3,2)
					// and (3,3) are added.
					if (i == KnownKeys.Top && j == KnownKeys.Left) continue;
					// Dictionary.Add throws if an equal key is already present, so registering
					// overlapping ranges fails here.
					InsertUtil.Add(new LogWriter(i, j), AllRules);
				}
		}

		public ProcSymIa64 ReplyWith(int IsSynchronized, int SubJoinQuery)
		{
			ProcSymIa64 Cmd;
			if (!InsertUtil.TryGetValue(new LogWriter(IsSynchronized, SubJoinQuery), out Cmd)) return null;
			return Cmd;
		}
		#endregion

        #region ICacheCleaner Members

        internal void ResolveSetter()
        {
            InsertUtil.Clear();
        }

        #endregion
    }
}
