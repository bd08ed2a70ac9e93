using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
    /// <summary>
    /// All code in this file is for internal use of FlexCel,
    /// and subject to change without prior notice.
    /// </summary>
    class GenericImpl: List<TMasterDetailLink>
    {
        /// <summary>
        /// Adds one link per parent/child column pair in rel, skipping child fields already linked.
        /// Pairs are matched by index, so a relation whose column arrays differ in length adds
        /// nothing.
        /// </summary>
        public void LookupAll(VirtualDataTableState parentTableState, TRelation rel)
        {
            int[] parentColumns = rel.ParentColumns;
            int[] childColumns = rel.ChildColumns;

            //This can happen if someone sends a TDirectRelation, and the table had no key.
            if (parentColumns == null && childColumns == null) 
            {
                // A relation with no columns still yields a link, with column 0 and no child field
                // name.
                this.Add(new TMasterDetailLink(parentTableState, 0, null));
                return;
            }

            if (parentColumns.Length != childColumns.Length)
                return;

            for (int i = 0; i < parentColumns.Length; i++)
            {
                string fieldName = rel.ChildTable.GetColumnName(childColumns[i]);
                if (!SetValue(fieldName))
                    this.Add(new TMasterDetailLink(parentTableState, parentColumns[i], fieldName));
            }
        }

        /// <summary>
        /// Returns true when a link for this child field already exists. The match ignores case
        /// under the current culture.
        /// </summary>
        private bool SetValue(string fieldName)
        {
            for (int i = 0; i < Count; i++)
            {
                TMasterDetailLink l = (TMasterDetailLink)this[i];
                if (string.Equals(l.ChildFieldName, fieldName, StringComparison.CurrentCultureIgnoreCase)) return true;
            }
            return false;
        }
    }
}
