/*
 * Tracks row offsets as a sorted map from row to cumulative delta, seeded with one zero entry.
 */
namespace FlexCel.Report
{
	using System.Collections.Generic;

	internal class AttributeBlock
	{
		private readonly SortedList<int, int> deltaList;

		public AttributeBlock(int initialPos)
		{
			deltaList = new SortedList<int, int>();
			deltaList.Add(initialPos, 0);
		}
		
		/// <summary>
		/// Adds n to the entries from top through deletedRows. Both end keys are created first from
		/// the preceding value, so deletedRows+1 keeps the old offset and the rise stops there.
		/// Example: seeded at 5, (10, 20, 3) gives {5:0, 10:3, 21:0}.
		/// </summary>
		public void OnRowDeleting(int top, int deletedRows, int n)
		{
			if (n == 0) return;

			if (!deltaList.ContainsKey(deletedRows + 1))
			{
				deltaList.Add(deletedRows + 1, 0);
				int i = deltaList.IndexOfKey(deletedRows + 1);
				if (i > 0) deltaList[deletedRows + 1] = deltaList.Values[i-1];
			}
			
			int d = 0;
			if (!deltaList.TryGetValue(top, out d))
			{
				deltaList[top] = 0;
				int i = deltaList.IndexOfKey(top);
				if (i > 0) deltaList[top] = deltaList.Values[i-1];
			}
				
			deltaList[top] += n;

			for (int i = deltaList.IndexOfKey(top) + 1; i < deltaList.Count; i++)
			{
				if (deltaList.Keys[i] > deletedRows) break;
				deltaList[deltaList.Keys[i]] += n;
			}
		}

		/// <summary>
		/// Takes the largest value among keys at most row, or 0 if every key exceeds row; with the
		/// map above, rows 15 and 25 both give 3.
		/// </summary>
		public int AddAADGroup(int row)
		{
			if (deltaList.Count == 0) return 0;
			if (deltaList.Keys[0] > row) return 0;
			int maxLessThan = deltaList.Values[0];
							
			for (int i = 1; i < deltaList.Count; i++)
			{
				if (deltaList.Values[i] > maxLessThan && deltaList.Keys[i] <= row) maxLessThan = deltaList.Values[i];
			}

			return maxLessThan;
		}
	
		public int CheckVersion(int i)
		{
			return deltaList.Keys[i];
		}

		public int Facility(int i)
		{
			return deltaList.Values[i];
		}

		public int FromAssetPath { get { return deltaList.Count; } }
	}
}
