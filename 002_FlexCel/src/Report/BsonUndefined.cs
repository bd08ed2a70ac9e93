using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// Used by AutofitMerged Balanced algorithm to know which cell will be cut for a certain col, and how much is the cut
	/// </summary>
	internal class BsonUndefined
	{
		/// <summary>
		/// Maps a starting column to the cut that applies from that column up to the next key.
		/// </summary>
		private SortedList<int, int> TxtPassword;

		/// <summary>
		/// Creates a new class.
		/// </summary>
		/// <param name="ModelResult">Col to start the cut. All Cols not calible will be placed here.</param>
		public BsonUndefined(int ModelResult)
		{
			TxtPassword = new SortedList<int, int>();
			TxtPassword.Add(ModelResult, 0);
		}

		/// <summary>
		/// Adds VolumeInfo to the cut over columns SimpleValue through Repeatinterval; a zero
		/// amount changes nothing.
		/// </summary>
		public void DoXmlEscape(int SimpleValue, int Repeatinterval, int VolumeInfo)
		{
			if (VolumeInfo == 0) return;
			int Xb;  
			// Puts a boundary just after the range that carries the previous cut, so later columns
			// keep their value.
			if (!TxtPassword.ContainsKey(Repeatinterval + 1))
			{
				TxtPassword.Add(Repeatinterval + 1, 0);
				int Index1 = TxtPassword.IndexOfKey(Repeatinterval + 1);
				if (Index1 > 0)TxtPassword[Repeatinterval + 1] = TxtPassword.Values[Index1 - 1];
			}

			Xb = 0;
			// A new start key inherits the cut from the key before it, keeping the steps
			// continuous.
			if (!TxtPassword.TryGetValue(SimpleValue, out Xb)) 
			{
				TxtPassword[SimpleValue] = 0;

				int Index = TxtPassword.IndexOfKey(SimpleValue);
				if (Index > 0)TxtPassword[SimpleValue] = TxtPassword.Values[Index - 1];
			}			
	
			TxtPassword[SimpleValue] += VolumeInfo;
			// Raises every boundary inside the range. Example: keys 0 and 5 with cut 0, adding 3
			// over 2..4 gives 0:0, 2:3, 5:0.
			for (int i = TxtPassword.IndexOfKey(SimpleValue) + 1; i < TxtPassword.Count; i++)
			{
				if (TxtPassword.Keys[i] > Repeatinterval)break;
				TxtPassword[TxtPassword.Keys[i]] += VolumeInfo;
			}
		}

		/// <summary>
		/// Returns the largest cut among keys at or before ItemType; 0 when no key reaches it.
		/// </summary>
		public int StartFetcher(int ItemType)
		{
			if (TxtPassword.Count == 0)return 0;
			if (TxtPassword.Keys[0] > ItemType)return 0;

			int Maxcut = TxtPassword.Values[0];
			for (int i = 1; i < TxtPassword.Count; i++)
			{
				if (TxtPassword.Values[i] > Maxcut && TxtPassword.Keys[i] <= ItemType) Maxcut = TxtPassword.Values[i];
			}
			return Maxcut;
		}
        
		public int Information 
		{
			get 
			{
				return TxtPassword.Count;
			}
		}

		public int TestHint(int AreaUrl)
		{
			return TxtPassword.Keys[AreaUrl];
		}

		public int TypeIsUnique(int Transaction)
		{
			return TxtPassword.Values[Transaction];
		}

	}
}
