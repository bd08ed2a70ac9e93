/*
 * Supports report building with small collection types: an ordering of SByteEnum values by
 * RetentionDays and then Supported, a list of THtmlMode items, and a dictionary of them that reads
 * missing keys as null and disposes its values. TransformData turns a relation's paired parent and
 * child columns into master-detail links, adding at most one link per child column name.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Collections;

namespace FlexCel.Report
{
	internal class CV_CFL_CODE : IComparer<SByteEnum>
	{
		public int Compare(SByteEnum x, SByteEnum y)
		{
			// Ties on RetentionDays fall back to Supported; for example, (1, 5) sorts before (2,
			// 0), and (1, 0) before (1, 5).
			if (x.RetentionDays != y.RetentionDays) return x.RetentionDays.CompareTo(y.RetentionDays);
			return x.Supported.CompareTo(y.Supported);
		}

	}
	
	internal class Entity1
	{
		protected List<THtmlMode> RecursionDepth; 

		internal Entity1()
		{
			RecursionDepth = new List<THtmlMode>();
		}

		internal void ResultUpdated(THtmlMode Nickname)
		{
			RecursionDepth.Add(Nickname);
		}

		internal THtmlMode this[int LinkMetaData] { get { return RecursionDepth[LinkMetaData]; } set { RecursionDepth[LinkMetaData] = value; } }
	
		internal int ShowSelection { get { return RecursionDepth.Count; } }

		/// <summary>
		/// Shared instance of the comparer above; Entity1's own sort does not use it.
		/// </summary>
		internal static readonly CV_CFL_CODE Delegation = new CV_CFL_CODE();

		internal void CtorNullMember(int InterfaceType)
		{
			RecursionDepth.RemoveAt(InterfaceType);
		}

		internal void AsFile()
		{
			// Uses the default comparer of THtmlMode, not the Delegation comparer defined
			// above.
			RecursionDepth.Sort();
		}
	}

	internal class AssignSeat : Dictionary<int, THtmlMode>, IDisposable
	{
		/// <summary>
		/// Hides the base indexer, so a missing key reads as null instead of throwing, and
		/// assignment adds or replaces the entry.
		/// </summary>
		public THtmlMode this[int WithHeader]
		{ 
			get 
			{
				THtmlMode result;
				if (!TryGetValue(WithHeader, out result)) return null;
				return result;
			}
			set {base[WithHeader] = value;}
		}

		public void Dispose()
		{
			// Only values implementing IDisposable are disposed, and the entries stay in the
			// dictionary.
			foreach (object Value in this.Values)
			{
				IDisposable disp = Value as IDisposable;
				if (disp != null) disp.Dispose();
			}
			GC.SuppressFinalize(this);
		}

	}


	internal class TransformData : List<TMasterDetailLink>
	{
		public void GetOccurrences(VirtualDataTableState TriggerFlags, TRelation TypeRequested)
		{
			int[] parentCol = TypeRequested.ParentColumns;
			int[] childCol = TypeRequested.ChildColumns;
			// A relation with no columns yields one link with parent column 0 and no child field
			// name.
			if (parentCol == null && childCol == null)
			{ //no columns in the relation, will use all parent columns.
				Add (new TMasterDetailLink (TriggerFlags, 0, null));
				return;
			}

			// Mismatched column counts add no links at all.
			if (parentCol.Length != childCol.Length) return; // to avoid index outside bounds

			for (int Level1 = 0; Level1 < parentCol.Length; Level1++)
			{
				string cdName = TypeRequested.ChildTable.GetColumnName(childCol[Level1]);
				// Child names are compared case-insensitively, with the current culture, against
				// every link already in the list, including links added by earlier calls.
				if (IsBaseEvent(cdName)) continue; //only 1 field per child column name
				Add (new TMasterDetailLink (TriggerFlags, parentCol[Level1], cdName));
			}
		}

		private bool IsBaseEvent(string Ppath)
		{
			for (int Level1 = 0; Level1 < this.Count; Level1++)
			{
				TMasterDetailLink d = this[Level1];
				if (d == null) continue;
				if (String.Equals(d.ChildFieldName, Ppath, StringComparison.CurrentCultureIgnoreCase)) return true;
			}
			return false;
		}

	}
}
