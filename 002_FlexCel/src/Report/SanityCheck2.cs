/*
 * Collects copies of ConfigGraph commands and lets callers enumerate them. UpdateCache shifts only
 * the commands added since its previous call, so it applies ReadEntry to each stored command at
 * most once.
 */
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 1591

namespace FlexCel.Report
{
	internal class SanityCheck2 : IEnumerable<ConfigGraph>, IEnumerable
    {
        readonly List<ConfigGraph> list;
		int deletedRows;

        #region Ctor
        internal SanityCheck2()
        {
            this.list = new List<ConfigGraph>();
            this.deletedRows = 0;
		}
		#endregion

        #region Methods
		internal void ApplyWithAlpha(ConfigGraph logContent)
		{
			// The stored copy is shallow, so later ReadEntry calls change the copy and not the
			// caller's command.
			this.list.Add(logContent.Replace3());
		}


		internal void UpdateCache(int deltaNorthing, int deltaPartitions)
		{
			int listCount = this.list.Count;
			for (int ctr = this.deletedRows; ctr < listCount; ctr = checked(ctr + 1))
			{
				this.list[ctr].ReadEntry(deltaNorthing, deltaPartitions);
			}

			// With 5 commands and a previous mark of 3, only items 3 and 4 are updated and the
			// mark becomes 5.
			this.deletedRows = listCount;
		}
        #endregion

		#region IEnumerable<ConfigGraph> Members

		System.Collections.Generic.IEnumerator<ConfigGraph> System.Collections.Generic.IEnumerable<ConfigGraph>.GetEnumerator()
		{
			return this.list.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return this.list.GetEnumerator();
		}
		#endregion

    }
}
