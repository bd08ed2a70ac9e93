/*
 * Records which ids a link table has already pointed to and gathers the indexes of entries that
 * break the table's shape.
 */
using System.Collections;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class InvokeExpr
	{
		private readonly HashSet<int> CommitterID;
		private readonly BitArray CachePath;

		/// <summary>
		/// Marks the three start ids from RelSeqPos as taken, so an entry pointing at one is
		/// flagged; the unchecked casts turn the UInt32.MaxValue - 1 marker negative, so the last
		/// two checks skip it.
		/// </summary>
		public InvokeExpr(int HasConstraints, ActivityEx RelSeqPos)
		{
			CommitterID = new HashSet<int>();
			CachePath = new BitArray(HasConstraints);

			if (RelSeqPos != null)
			{
				unchecked
				{
					CachePath[(int)RelSeqPos.LastMessage] = true;
					if ((int)RelSeqPos.SkipFinally > 0) CachePath[(int)RelSeqPos.SkipFinally] = true;
					if ((int)RelSeqPos.Megaphone > 0) CachePath[(int)RelSeqPos.Megaphone] = true;
				}
			}
		}


		public bool this[int IncludeDeleted]
		{
			get { return CachePath[IncludeDeleted]; }
			set { CachePath[IncludeDeleted] = value; }

		}

		public int ItemBox { get { return CachePath.Length; } }

		/// <summary>
		/// Negative ids, from the MaxValue markers, are ignored. An entry pointing at itself, past
		/// the bit array or at an id already seen is flagged by its own index, StrokeColor - 1.
		/// </summary>
		internal void StatusMessage7(uint OhlohUser, int StrokeColor)
		{
			int id = unchecked((int)OhlohUser);
			if (id >= 0)
			{
				if (id == StrokeColor - 1) CommitterID.Add(id);

				if (id >= CachePath.Length || CachePath[id])
				{
					CommitterID.Add(StrokeColor - 1);
					return;
				}
				else CachePath[id] = true;
			}
		}

		internal HashSet<int> ArrayDecimal()
		{
			if (CommitterID.Count == 0) return null;
			return CommitterID;
		}
	}

}
