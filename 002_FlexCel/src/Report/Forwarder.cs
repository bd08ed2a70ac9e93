/*
 * Keeps a step function as sorted breakpoints, each key starting a value that holds until the next
 * key; range additions split steps, and RotateRight reads the highest value up to a position.
 */
using System.Collections.Generic;
#pragma warning disable 1591
namespace FlexCel.Report
{
	internal class Forwarder
	{
		System.Collections.Generic.SortedList<int, int> STRINGTABLE;

		public Forwarder(int SubProp)
		{
			STRINGTABLE = new System.Collections.Generic.SortedList<int, int>();
			STRINGTABLE.Add(SubProp, 0);
		}


		/// <summary>
		/// Adds VariableType to every position from Dropped through StatusUrl; a breakpoint at
		/// StatusUrl+1 first keeps the old value past the range. Example from {0:0}, (2,4,3):
		/// {0:0,2:3,5:0}.
		/// </summary>
		public void HasDefinedType(int Dropped, int StatusUrl, int VariableType)
		{
			if (VariableType == 0) return;

			if (!STRINGTABLE.ContainsKey(StatusUrl + 1))
			{
				STRINGTABLE.Add(StatusUrl + 1, 0);
				int indexNewPt = STRINGTABLE.IndexOfKey(StatusUrl + 1);
				// A new breakpoint copies its predecessor, so the function's value is unchanged
				// until the add.
				if (indexNewPt > 0) STRINGTABLE[StatusUrl + 1] = STRINGTABLE.Values[indexNewPt - 1]; //Create a new value based on the last point.
			}

			int ValueFrom;
			if (!STRINGTABLE.TryGetValue(Dropped, out ValueFrom))
			{
				STRINGTABLE[Dropped] = 0;
				int indexFrom = STRINGTABLE.IndexOfKey(Dropped);
				if (indexFrom > 0) STRINGTABLE[Dropped] = STRINGTABLE.Values[indexFrom - 1]; //Create a new value based on the last point.
			}

			STRINGTABLE[Dropped] += VariableType;

			int startChangePos = STRINGTABLE.IndexOfKey(Dropped);

			for (int i = startChangePos + 1; i < STRINGTABLE.Count; i++)
			{
				if (STRINGTABLE.Keys[i] > StatusUrl) return;
				STRINGTABLE[STRINGTABLE.Keys[i]] += VariableType;
			}
		}

		/// <summary>
		/// Highest value among breakpoints at or before KeepConnection; 0 when the list is empty or
		/// starts after it.
		/// </summary>
		public int RotateRight(int KeepConnection)
		{
			if (STRINGTABLE.Count == 0) return 0;
			if (STRINGTABLE.Keys[0] > KeepConnection) return 0;
			int max = STRINGTABLE.Values[0];
			for (int i = 1; i < STRINGTABLE.Count; i++)
			{
				if (STRINGTABLE.Values[i] > max && STRINGTABLE.Keys[i] <= KeepConnection)
					max = STRINGTABLE.Values[i];
			}
			return max;
		}

		public int GoToState(int OutputCache)
		{
			return STRINGTABLE.Keys[OutputCache];
		}

		public int MapIdMember(int Touched)
		{
			return STRINGTABLE.Values[Touched];
		}


		public int PrimitiveValue
		{
			get
			{
				return STRINGTABLE.Count;
			}
		}
	}
}
