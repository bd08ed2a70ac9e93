/*
 * Maps start positions to cumulative offsets in a sorted list. The constructor seeds one key with
 * offset 0.
 */
using System.Collections.Generic;
using System.Collections;

namespace FlexCel.Report
{
	/// <summary>
	/// Stores the offset required to adapt the formula given the insertions an removals of cells.
	/// </summary>
	internal class FieldDirection
	{
		private SortedList<int, int> Numbers;

		public FieldDirection(int DateCreated)
		{
			Numbers = new SortedList<int, int>();
			Numbers.Add(DateCreated, 0);
		}
		
		/// <summary>
		/// Ensures keys exist at BtnFn + 1 and at KeyProperty, each copying the preceding key's
		/// offset, then adds Count to every key from KeyProperty through BtnFn. Example: starting
		/// from {0:0}, AddToBounds(5, 9, 2) gives {0:0, 5:2, 10:0}. A Count of 0 changes nothing,
		/// not even the keys.
		/// </summary>
		public void AddToBounds(int KeyProperty, int BtnFn, int Count)
		{
			if (Count == 0) return;
			int j;

			if (!Numbers.ContainsKey(BtnFn + 1))
			{
				Numbers.Add(BtnFn + 1, 0);
				j = Numbers.IndexOfKey(BtnFn + 1);
				if (j > 0)
					Numbers[BtnFn + 1] = Numbers.Values[j - 1];
			}

			int RunsNbr = 0;
			bool h = Numbers.TryGetValue(KeyProperty, out RunsNbr);
			int i;

			if (!h)
			{
				Numbers[KeyProperty] = 0;
				i = Numbers.IndexOfKey(KeyProperty);
				if (i > 0)
					Numbers[KeyProperty] = Numbers.Values[i - 1];
			}


			Numbers[KeyProperty] = Numbers[KeyProperty] + Count;
			i = Numbers.IndexOfKey(KeyProperty);
			for (j = i + 1; j < Numbers.Count; j++)
			{
				if (Numbers.Keys[j] > BtnFn)
					return;

				Numbers[Numbers.Keys[j]] = Numbers[Numbers.Keys[j]] + Count;
			}
		}

		/// <summary>
		/// Returns the largest offset among keys not above PrimaryKey, or 0 if the first key is
		/// above it. With {0:0, 5:2, 10:0}, position 3 gives 0, 7 gives 2 and 12 also gives 2.
		/// </summary>
		public int BindModel(int PrimaryKey)
		{
			if (Numbers.Count == 0) return 0;
			if (Numbers.Keys[0] > PrimaryKey)
				return 0;
			int Res = Numbers.Values[0];
			for (int i = 1; i < Numbers.Count; i++)
			{
				if (Numbers.Values[i] > Res
					&& Numbers.Keys[i] <= PrimaryKey)
					Res = Numbers.Values[i];
			}
            return Res;
		}

		public int UpdateQuery(int SetupState)
		{
			return Numbers.Keys[SetupState];
		}

		public int UIntPrecision(int Fulltrack)
		{
			return Numbers.Values[Fulltrack];
		}

		public int IndexLocals
		{
			get
			{
				return Numbers.Count;
			}
		}
	}
}
