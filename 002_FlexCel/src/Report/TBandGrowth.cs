/*
 * Keeps offsets sorted by position, each key marking where its value starts to apply. EchoValue
 * adds an amount over a range of positions, ToChar reads the offset at a position, and
 * PrintMessage, KeywordCompare and Count expose the raw entries by index.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class TBandGrowth
	{
		private readonly SortedList<int, int> Adapters = new SortedList<int, int>();
		public TBandGrowth(int start)
		{
			this.Adapters.Add(start, 0);
		}

		public void EchoValue(int start, int end, int losses)
		{
			if (losses == 0) return;

			// Added before the increase so the step after the range keeps the old offset: from
			// {0:0}, EchoValue(5,9,3) gives {0:0,5:3,10:0}.
			if (!this.Adapters.ContainsKey(end + 1))
			{
				this.Adapters.Add(end + 1, 0);
				int value2Index = Adapters.IndexOfKey(end + 1);
				if (value2Index > 0) Adapters[end + 1] = Adapters.Values[value2Index - 1];
			}

            int last;
            if (!this.Adapters.TryGetValue(start, out last))
            {
                Adapters[start] = 0;
                int currentIndex = this.Adapters.IndexOfKey(start);
                if (currentIndex > 0) Adapters[start] = this.Adapters.Values[currentIndex - 1];
            }

			Adapters[start] += losses;

			for (int i = Adapters.IndexOfKey(start) + 1; i < this.Adapters.Count; i++)
			{
				if (Adapters.Keys[i] > end) break;
				Adapters[Adapters.Keys[i]] += losses;
			}

		}

		public int ToChar(int n)
		{
			if (this.Adapters.Count == 0) return 0;
			if (this.Adapters.Keys[0] > n) return 0;
			int result = Adapters.Values[0];
			for (int i = 1; i< this.Adapters.Count; i++)
			{
				// Takes the largest value among keys at or before n, so in that example ToChar(12)
				// is 3, not 0.
				if (this.Adapters.Values[i] > result && this.Adapters.Keys[i] <= n) result = this.Adapters.Values[i];
			}
			return result;
		}

		public int PrintMessage(int index)
		{
			return this.Adapters.Keys[index];
		}

		public int KeywordCompare(int index)
		{
			return this.Adapters.Values[index];
		}

		public int Count
		{
			get
			{
				return this.Adapters.Count;
			}
		}

	}
}
