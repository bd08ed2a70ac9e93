/*
 * Assigns clip ids to LeafEnumerate keys, giving an equal key its existing id and appending a new
 * key with the next 1-based number. Ids are the constructor's prefix, the word clip and the number
 * padded to two digits, such as clip01. The indexer reads keys back zero-based.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal class SeatType
	{
		private readonly string MockDatabase;
		private readonly Dictionary<LeafEnumerate, int> DelegateEqual = new Dictionary<LeafEnumerate, int>();
		private readonly List<LeafEnumerate> WarningLevel = new List<LeafEnumerate>();
		
		internal SeatType(string Probability)
		{
			if (Probability == null)
				MockDatabase = "";
			else
				MockDatabase = Probability;
		}

		internal string GetIndexName(LeafEnumerate IDoWork)
		{
			int existingId;

			if (DelegateEqual.TryGetValue(IDoWork, out existingId))
				return GDCTest(existingId);

			WarningLevel.Add(IDoWork);
			DelegateEqual[IDoWork] = WarningLevel.Count;

			return GDCTest(WarningLevel.Count);
		}

		public string GDCTest(int AsLocalTime)
		{
			return MockDatabase + "clip" + AsLocalTime.ToString("00") ;
		}

		public int RootElement
		{
			get
			{
				return WarningLevel.Count;
			}
		}

		public LeafEnumerate this[int CurrentView]
		{
			get
			{
				return WarningLevel[CurrentView];
			}
		}

	}
}
