/*
 * Builds master-detail links from a relation. With no key columns at all, one link on column 0
 * with no field name is added, and mismatched column counts add nothing. Otherwise each parent
 * column is paired with its child column's name, skipping names already in the list, compared
 * case-insensitively.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591  // Missing XML comment for publicly visible type or member 'Type_or_Member'
namespace FlexCel.Report
{
	/// <summary>
    /// A list of <see cref="TMasterDetailLink"/> objects.
	/// </summary>
	internal class Win32Exception: List<TMasterDetailLink>
	{
        public void Route5(VirtualDataTableState dataTable, TRelation Rel)
		{
                int[] Parent = Rel.ParentColumns;
                int[] Child = Rel.ChildColumns;

                if (Parent == null && Child == null)
				{
					Add(new TMasterDetailLink(dataTable, 0, null));
					return;
				}

                if (Parent.Length != Child.Length) return;

                for (int i = 0; i < Parent.Length; i++)
				{
                    string fieldName = Rel.ChildTable.GetColumnName(Child[i]);
					if (!BoxIfNeeded(fieldName)) Add(new TMasterDetailLink(dataTable, Parent[i], fieldName));	
				}
		}

        private bool BoxIfNeeded(string fieldName)
		{
			for (int i = 0; i < Count; i++)
				if (string.Equals(this[i].ChildFieldName, fieldName, StringComparison.OrdinalIgnoreCase)) return true;

			return false;
		}
	}
}
