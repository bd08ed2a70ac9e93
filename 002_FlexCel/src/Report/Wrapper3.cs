/*
 * Collects master-detail links from relations, keeping at most one link for each child field name.
 */
using System;
using System.Collections.Generic;
namespace FlexCel.Report
{
    using FlexCel.Core;
	

	internal class Wrapper3 : List<TMasterDetailLink>
	{
		public void GetEventLog(VirtualDataTableState Important, TRelation RetryCount)
		{
			int[] parentColumns = RetryCount.ParentColumns;
			int[] childColumns = RetryCount.ChildColumns;
			// A relation with no column lists yields a single link with column 0 and no child
			// name.
			if (parentColumns == null && childColumns == null)
			{
				Add(new TMasterDetailLink(Important, 0, null));
				return;
			}
			
			// If the two column lists differ in length, nothing is added.
			if (parentColumns.Length != childColumns.Length) return;
			for (int i = 0; i < parentColumns.Length; i++)
			{
				string childName = RetryCount.ChildTable.GetColumnName(childColumns[i]);
				// Names already present are skipped, compared case-insensitively in the current
				// culture, so the first pair with a given child name wins.
				if (ForEachFormat(childName)) continue;
					
				Add(new TMasterDetailLink(Important, parentColumns[i], childName));
			}
		}

		private bool ForEachFormat(string OriginName)
		{
			for (int i = 0; i < Count; i++)
			{
				TMasterDetailLink l = this[i];

				if (String.Equals(l.ChildFieldName, OriginName, StringComparison.CurrentCultureIgnoreCase))
					return true;
			}

			return false;
		}
	}
}
