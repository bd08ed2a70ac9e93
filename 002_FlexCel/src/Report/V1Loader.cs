/*
 * Builds master-detail links from relations, one per child column, keyed by child field name
 * compared ignoring case.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class V1Loader:List<TMasterDetailLink>
	{
		public void GetCompilation(VirtualDataTableState masterState, TRelation relation)
		{
            int[] parentColumns = relation.ParentColumns;
            int[] childColumns = relation.ChildColumns;

			// No columns on either side adds one link with column 0 and no field name. Mismatched
			// counts add nothing, and a child field that is already linked keeps its first link.
			if (parentColumns == null && childColumns == null)
			{
			    Add(new TMasterDetailLink(masterState, 0, null)); 
				return;
			}
			
			if (parentColumns.Length != childColumns.Length) return;

			for (int i = 0; i < parentColumns.Length; i++)
			{
                string childField = relation.ChildTable.GetColumnName(childColumns[i]);
				if (!ContainsChildField(childField)) Add(new TMasterDetailLink(masterState, parentColumns[i], childField));
			}
		}

		private bool ContainsChildField(string fieldName)
		{
			for (int i = 0; i < Count; i++)
			{
			    TMasterDetailLink link = this[i];
				if (string.Equals(link.ChildFieldName, fieldName, StringComparison.CurrentCultureIgnoreCase)) return true;
			}
			return false;
		}
	}
}
