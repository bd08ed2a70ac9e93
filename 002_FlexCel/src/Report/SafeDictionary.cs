/*
 * Keeps sorted breakpoints, each mapping a position to a count; the constructor seeds one position
 * with 0. UpdateNotebook adds an amount to every breakpoint from a start to an end. It first
 * creates breakpoints at the start and at one past the end, each inheriting the value of the
 * breakpoint before it. WhenStopped returns the largest count among breakpoints at or before a
 * position. Example: seeded at 1, adding 2 over 3 to 5 gives {1:0, 3:2, 6:0}, and WhenStopped(4)
 * and WhenStopped(7) both return 2.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
	#region Ranks

	/// <summary>
	/// Counts stored by position. Adding a count to a range of positions updates every stored position in it.
	/// </summary>
	internal class SafeDictionary
	{
		private SortedList<int, int> CacheMRUList;

		
		public SafeDictionary(int CurrentFrame)
		{
			CacheMRUList = new SortedList<int, int>();
			CacheMRUList.Add(CurrentFrame, 0);
		}

		public void UpdateNotebook(int OnceProp, int TextEditor, int IsConfigurable)
		{	
			// Adding zero changes nothing, so no breakpoints are created.
			if (IsConfigurable == 0) return;

			if (!CacheMRUList.ContainsKey(TextEditor + 1))
			{
				CacheMRUList.Add(TextEditor + 1, 0);
				int i = CacheMRUList.IndexOfKey(TextEditor + 1);
				if (i > 0) CacheMRUList[TextEditor + 1] = CacheMRUList.Values[i - 1];
			}

			int l1 = 0;
			if (!CacheMRUList.TryGetValue(OnceProp, out l1))
			{
				CacheMRUList[OnceProp] = 0;
				int i = CacheMRUList.IndexOfKey(OnceProp);
				if (i > 0) CacheMRUList[OnceProp] = CacheMRUList.Values[i - 1];
			}

			CacheMRUList[OnceProp] = CacheMRUList[OnceProp] + IsConfigurable;
			int NextKeyInx = CacheMRUList.IndexOfKey(OnceProp);

			for (int i = NextKeyInx + 1; i < CacheMRUList.Count; i++)
			{
				// Keys beyond the end, starting with the end-plus-one breakpoint created above,
				// keep their values.
				if (CacheMRUList.Keys[i] > TextEditor) break;
				CacheMRUList[CacheMRUList.Keys[i]] = CacheMRUList[CacheMRUList.Keys[i]] + IsConfigurable;
			}
		}

		public int WhenStopped(int IsListening)
		{
			if (CacheMRUList.Count == 0) return 0;
			// No breakpoint lies at or before the position.
			if (CacheMRUList.Keys[0] > IsListening) return 0; 

			int ActRec = CacheMRUList.Values[0];
			for (int i = 1; i < CacheMRUList.Count; i++)
				if (CacheMRUList.Values[i] > ActRec && CacheMRUList.Keys[i] <= IsListening)
					ActRec = CacheMRUList.Values[i];

			return ActRec;
		}

		/// <summary>
		/// Index-based access; the index must be between 0 and Religion - 1.
		/// </summary>
		public int AddUnwrapper(int ForToken)
		{
			return this.CacheMRUList.Keys[ForToken];
		}

		public int AddProperties(int DumbName)
		{
			return this.CacheMRUList.Values[DumbName];
		}

		#region Properties

		public int Religion
		{
			get 
			{
				return CacheMRUList.Count;
			}
		}
		#endregion
}
	#endregion 
}
