using System;
using System.Collections.Generic;
using System.Data;

namespace FlexCel.Report
{
	/// <summary>
	/// Holds the information that defines how two tables are linked.
	/// </summary>
	internal class CookieInfo: List<TMasterDetailLink>
	{
		/// <summary>
		/// Creates a new ChildTable.
		/// </summary>
		public CookieInfo()
		{

		}

		/// <summary>
		/// Adds to this ChildTable the information from a DataRelation
		/// </summary>
		/// <param name="startSharingBased"></param>
		/// <param name="blogDate"></param>
		public void DynamicMap(VirtualDataTableState startSharingBased, TRelation blogDate)
		{

			int[] pc = blogDate.ParentColumns;
			int[] cc = blogDate.ChildColumns;

			// When both column lists are null, one link is added with column 0 and no child field
			// name.
			if (pc == null && cc == null)
			{
				Add(new TMasterDetailLink(startSharingBased, 0, null));
				return;
			}

			// Lists of different lengths give no links; a null on only one side throws here.
			if (pc.Length != cc.Length) return;

			for (int i = 0; i < pc.Length; i++)
			{
				string childName = blogDate.ChildTable.GetColumnName(cc[i]);

				// Names are compared ignoring case in the current culture, so "ID" and "id" count
				// as the same field and only the first is kept.
				if (!DuplicateOkay(childName)) //if the child name repeats, just pick the first one.
					Add(new TMasterDetailLink(startSharingBased, pc[i], childName));
			}
		}

		/// <summary>
		/// Returns true if childName is a duplicate value.
		/// </summary>
		/// <param name="childName"></param>
		private bool DuplicateOkay(string childName)
		{
			// A linear scan over all links, so adding n columns costs O(n²) comparisons.
			for (int i = 0; i < Count; i++)
			{
				TMasterDetailLink md = this[i];
				if (string.Equals(md.ChildFieldName, childName, StringComparison.CurrentCultureIgnoreCase))
					return true;
			}
			return false;
		}
	}
}
