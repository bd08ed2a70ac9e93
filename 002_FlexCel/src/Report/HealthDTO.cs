/*
 * Collects items and applies a row and column update once to each one. Replace7 touches only the
 * items added since its previous call, with Processed marking where the last pass ended.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class HealthDTO : IEnumerable<MD5Wrapper>
	{
		private List<MD5Wrapper> Items;
		private int Processed;

		internal HealthDTO()
		{
			Items = new List<MD5Wrapper>();
			Processed = 0;
		}

		internal void IsCacheFile(MD5Wrapper item)
		{
			// Stores the value returned by SendGet, not the item passed in.
			Items.Add(item.SendGet());
		}

		internal void Replace7(int row, int col)
		{
			int count = Items.Count;
			for (int i = Processed; i < count; i++)
			{
				Items[i].UpgradeModes(row, col);
			}
			Processed = count;
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return Items.GetEnumerator();
		}
		#region IEnumerable<MD5Wrapper> Members

		IEnumerator<MD5Wrapper> IEnumerable<MD5Wrapper>.GetEnumerator()
		{
			return Items.GetEnumerator();
		}
		#endregion
	}
}
