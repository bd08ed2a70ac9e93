/*
 * Keeps a step function over integer positions in a sorted list: each key starts a run whose value
 * holds until the next key. Chained adds an amount over an inclusive range by splitting runs at
 * both ends and adding to each run inside. SetUpdated reads the largest value among runs starting
 * at or before a position.
 */
#pragma warning disable 1591

using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class BlackBranchVal
	{
		private SortedList<int, int> UIntLogTable;

		public BlackBranchVal(int TargetResult)
		{
			this.UIntLogTable = new SortedList<int, int>();
			this.UIntLogTable.Add(TargetResult, 0);
		}

		/// <summary>
		/// Adds Humidity to every position from ServerTimeout through LessSource. Example: starting
		/// from {0:0}, Chained(2,5,3) gives {0:0, 2:3, 6:0}, and then Chained(4,7,2) gives {0:0,
		/// 2:3, 4:5, 6:2, 8:0}.
		/// </summary>
		public void Chained(int ServerTimeout, int LessSource, int Humidity)
		{
			if (Humidity == 0) return;

			//Create boundaries
			if (!this.UIntLogTable.ContainsKey(LessSource + 1))
			{
				this.UIntLogTable.Add(LessSource + 1, 0); //Adding is done before finding value, since the list may have been reallocated.

				// A new key copies the run just before it, so splitting changes no position's
				// value. The key at LessSource+1 keeps positions past the range at their old value
				// once the loop below stops there.
				int OvenLocation = this.UIntLogTable.IndexOfKey(LessSource + 1);
				if (OvenLocation > 0) this.UIntLogTable[LessSource + 1] = this.UIntLogTable.Values[OvenLocation - 1];
			}

			int CdirLoad;
			bool ReductionP = this.UIntLogTable.TryGetValue(ServerTimeout, out CdirLoad);
			if (!ReductionP)
			{
				this.UIntLogTable[ServerTimeout] = 0; //Adding is done before finding value, since the list may have been reallocated.

				int LocF = this.UIntLogTable.IndexOfKey(ServerTimeout);
				if (LocF > 0) this.UIntLogTable[ServerTimeout] = this.UIntLogTable.Values[LocF - 1];
			}

			//Set Value
            uint uIndex;
			int Loc;
			this.UIntLogTable[ServerTimeout] += Humidity;
			Loc = this.UIntLogTable.IndexOfKey(ServerTimeout);

			for (uIndex = ((uint)(Loc + 1)); uIndex < this.UIntLogTable.Count; uIndex++)
			{
				if (this.UIntLogTable.Keys[(int)uIndex] > LessSource) return;
				this.UIntLogTable[this.UIntLogTable.Keys[(int)uIndex]] += Humidity;
			}
		}

		/// <summary>
		/// Returns the largest value among runs starting at or before DirectDelegate, not the value
		/// at that position. With {0:0, 2:3, 6:0}, SetUpdated(7) is 3. It returns 0 when the list
		/// is empty or every key lies after DirectDelegate.
		/// </summary>
		public int SetUpdated(int DirectDelegate)
		{
			if (this.UIntLogTable.Count == 0) return 0;
			if (this.UIntLogTable.Keys[0] > DirectDelegate) return 0;

			int RetVal = this.UIntLogTable.Values[0];
			for (int i = 1; i < this.UIntLogTable.Count; i++)
			{
				if (this.UIntLogTable.Values[i] > RetVal && this.UIntLogTable.Keys[i] <= DirectDelegate) RetVal = this.UIntLogTable.Values[i];
			}

			return RetVal;
		}

        public int ProcessingLag
		{get {return this.UIntLogTable.Count;}}

		public int NotifyExited(int Requires)
		{return this.UIntLogTable.Keys[Requires];}

		public int MyTestCleanup(int BookName)
		{return this.UIntLogTable.Values[BookName];}
	}
}

#pragma warning restore 1591
