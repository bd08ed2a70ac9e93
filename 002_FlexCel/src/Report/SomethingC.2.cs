/*
 * A list of master-detail links. LoadLayouts turns one relation into one link per column pair and
 * skips any child field that is already linked.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class SomethingC : List<TMasterDetailLink>
	{
		public SomethingC()
		{
		}

		public void LoadLayouts(VirtualDataTableState masterState, TRelation relation)
		{
			int[] masterColumns = relation.ParentColumns;
			int[] detailColumns = relation.ChildColumns;

			// A relation with no columns on either side becomes a single link with column 0 and no
			// child field.
			if (masterColumns == null && detailColumns == null)
			{
				Add(new TMasterDetailLink(masterState, 0, null));
				return;
			}


			// Mismatched column counts add no links at all.
			if (masterColumns.Length != detailColumns.Length) return; //If the columns count is diferent, they can not be master-detail.
			for (int j = 0; j < masterColumns.Length; j++)
			{
				string childField = relation.ChildTable.GetColumnName(detailColumns[j]);
				// The first relation to link a child field keeps it; later ones skip that field,
				// compared case-insensitively in the current culture.
				if (ContainsChildField(childField)) continue; //There is already a relationship active using this column.

				Add(new TMasterDetailLink(masterState, masterColumns[j], childField));
			}
		}

		private bool ContainsChildField(string fieldName)
		{
			for (int j = 0; j < Count; j++)
			{
				TMasterDetailLink cur = this[j];
				if (string.Equals(cur.ChildFieldName, fieldName, StringComparison.CurrentCultureIgnoreCase)) return true; 
			}

			return false;
		}
	}
}
