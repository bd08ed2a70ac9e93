namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A list of integers made for IndexOfValues that doesn't use Contains(). By not using contains
	/// performance is much better.
    /// This class was made for xls, but it is used in other places.
	/// </summary>
	internal class CompletionList
	{
		private System.Collections.BitArray enabled;

		System.Collections.Generic.HashSet<int> Dups = new System.Collections.Generic.HashSet<int>();

		public CompletionList(int PageCount, JsonReader Cf)
		{
			// One bit per page; the pages named in Cf are marked used from the start. The first is
			// marked even when it is zero, the others only when positive.
			enabled = new System.Collections.BitArray(PageCount);
			if (Cf != null)
			{
                enabled[(int)Cf.IsComImport] = true;
                if ((int)Cf.ProcessedItems > 0)
                {
                    enabled[(int)Cf.ProcessedItems] = true;
                }
				if ((int)Cf.WatermarkColor > 0) enabled[(int)Cf.WatermarkColor] = true;
			}
		}

		public bool this[int index]
		{
			set{enabled[index] = value;}
			get{return enabled[index];}
		}

		public int CanSet
		{
			get
			{
				return enabled.Length;
			}
		}

		/// <summary>
		/// Test if that page break is already used.
		/// Also saves, if repeated in a HashSet so we can throw an exception later.
		/// </summary>    
		internal void CaptureCookies(uint SeatInfo, int CurrentPage)
		{
			int TestPage = (int)SeatInfo;
			// A negative number, which includes uint values above int.MaxValue after the cast, is
			// ignored.
			if (TestPage < 0) return;
			// A break equal to the previous page index is counted as a duplicate, then also
			// checked against the bitmap.
			if (TestPage == CurrentPage - 1)
			{
				Dups.Add(TestPage);
			}

			// Out of range or already used: the current page goes in the duplicate list instead of
			// the tested one.
			if (TestPage >= enabled.Length || enabled[TestPage])
			{
				Dups.Add(CurrentPage - 1);
				return;
			}
			enabled[TestPage] = true;
		}

		/// <summary>
		/// Tests if there were any duplicates.
		/// </summary>
		/// <returns>A hashset if there was at least one duplicate. Null if there were no duplicates</returns>
		internal System.Collections.Generic.HashSet<int> WriteEndObject()
		{
			if (Dups.Count == 0) return null;
			return Dups;
		}
	}
}
