/*
 * HookProc keeps two strings and two string arrays and exposes them through read-only properties.
 * AccessDialect is a list of HookProc entries that can be cleared, appended to, indexed, counted
 * and enumerated.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
#region ThreadHook
	internal class HookProc
	{
		private string Features;
		private string GroupNames;
		private string[] ClipType;
		private string[] DefaultValue;
		
		/// <summary>
		/// The arrays are stored as given, not copied, so later changes by the caller show through
		/// AcceptTypes and LastExtent.
		/// </summary>
		public HookProc(string ViewType, string MaxValueCount, string[] Bindings, string[] IsDouble)
		{
			this.Features = ViewType;
			this.GroupNames = MaxValueCount;
			this.ClipType = Bindings;
			this.DefaultValue = IsDouble;
		}

		public string [] AcceptTypes
		{
			get
			{
				return this.ClipType;
			}
		}

		public string [] LastExtent
		{
			get
			{
				return this.DefaultValue;
			}
		}

		public string TakeCount
		{
			get
			{
				return Features;
			}
		}

		public string PapePolicies
		{
			get
			{
				return GroupNames;
			}
		}
     
	}

	/// <summary>
	/// A sealed wrapper that exposes only clear, add, index, count and enumeration over a private
	/// list.
	/// </summary>
	internal sealed class AccessDialect: IEnumerable<HookProc>
	{
		private List<HookProc> LastPaletteDir;

		public AccessDialect()
		{
			LastPaletteDir = new List<HookProc>();
		}

		public void MatchStloc()
		{
			LastPaletteDir.Clear();
		}

		public void GetEpoch(HookProc Authority)
		{
			LastPaletteDir.Add(Authority);
		}
		
		/// <summary>
		/// Indexing follows List rules, so a value outside 0 to IsLast-1 throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public HookProc this[int RecoveryResult]
		{
			get
			{
				return LastPaletteDir[RecoveryResult];
			}
		}
		
		public int IsLast
		{
			get
			{
				return LastPaletteDir.Count;
			}
		}

		#region IEnumerable<HookProc> Members

		/// <summary>
		/// Both enumerators come from the list, so calling GetEpoch or MatchStloc during a foreach
		/// makes the enumeration throw InvalidOperationException.
		/// </summary>
		IEnumerator<HookProc> IEnumerable<HookProc>.GetEnumerator()
		{
			return LastPaletteDir.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return LastPaletteDir.GetEnumerator();
		}

		#endregion
	}

	#endregion
}
