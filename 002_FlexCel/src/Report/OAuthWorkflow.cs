/*
 * Keeps a list of TakePicture snapshots. AddOAuthData calls WrappingSearch only on entries added
 * since its previous call, as tracked by DwReserved0. With five entries and DwReserved0 at 3,
 * entries 3 and 4 are updated and DwReserved0 becomes 5.
 */
using System.Collections;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class OAuthWorkflow : IEnumerable<TStackedTableState>
	{
		private List<TStackedTableState> ExcludeAll;
		private int DwReserved0;

		internal OAuthWorkflow()
		{
			ExcludeAll = new List<TStackedTableState>();
			DwReserved0 = 0;
		}

		internal void GuessHintType(TStackedTableState AppliesTo)
		{
			ExcludeAll.Add(AppliesTo.TakePicture());
		}

		internal void AddOAuthData(int Mapped3, int NavigateUri)
		{
			int ItemCount = ExcludeAll.Count;
			for (int i = DwReserved0; i < ItemCount; i++)
			{
				ExcludeAll[i].WrappingSearch(Mapped3, NavigateUri);
			}
			DwReserved0 = ItemCount;
		}
		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return ExcludeAll.GetEnumerator();
		}

		#endregion

		#region IEnumerable<TStackedTableState> Members

		IEnumerator<TStackedTableState> IEnumerable<TStackedTableState>.GetEnumerator()
		{
			return ExcludeAll.GetEnumerator();
		}

		#endregion
	}
}
