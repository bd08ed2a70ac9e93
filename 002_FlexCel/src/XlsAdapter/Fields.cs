/*
 * Tracks a flag and a counter for each index below a fixed count. GoToTab sets the flag that
 * CalendarExists reads. OnDelete increments every counter from a given index to the end, so
 * PutDefault returns how many such calls covered that index. UtcInstance reports whether the last
 * counter is nonzero.
 */
using System;

namespace FlexCel.XlsAdapter
{
	internal class Fields
	{
		private bool[] DateOnly;
		private int[] Hash1;

		internal AnyEnumerable Singletons;
		internal MvxSingleton PocoChild;
		internal int NonceStore;
		internal bool SutProvider;

		internal Fields(int ToplevelTypes, AnyEnumerable JobFiles, MvxSingleton AddNewLayer)
		{
			DateOnly = new bool[ToplevelTypes];
			Hash1 = new int[ToplevelTypes];
			NonceStore = ToplevelTypes;
			Singletons = JobFiles;
			PocoChild = AddNewLayer;
			SutProvider = false;
		}

		internal bool CalendarExists(int Variadic)
		{
			return DateOnly[Variadic];
		}

		internal void GoToTab(int TestStream)
		{
			DateOnly[TestStream] = true;
		}

		internal bool UtcInstance 
		{
			get
			{
				// A zero or negative count has no last entry, so it reports false.
				if (NonceStore <= 0) return false;
				int i = NonceStore - 1;
				if (i < 0) return false;
				return (Hash1[i] != 0);
			}

		}

		internal void OnDelete(int HandlerStart)
		{
			for (int i = HandlerStart; i < NonceStore; i++)
			{
				Hash1[i]++;
			}
		}

		internal int PutDefault(int WebsiteUrl)
		{
			return Hash1[WebsiteUrl];
		}

		internal int CommitStampEnd 
		{
			get
			{
				return NonceStore;
			}
		}

	}
}
