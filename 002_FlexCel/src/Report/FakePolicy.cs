/*
 * List of master-detail links built one relation at a time. AddSibling turns a relation into one
 * link per column pair, identified by the child column name.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class FakePolicy : List<TMasterDetailLink>
    {
        public void AddSibling(VirtualDataTableState IsGuid, TRelation MarginSize)
        {
            int[] ParentColumns = MarginSize.ParentColumns;
            int[] ChildColumns = MarginSize.ChildColumns;

            // A relation with neither column list adds one link with parent column 0 and no child
            // name. One list alone, or lists of different lengths, adds nothing.
            if (ParentColumns == null && ChildColumns == null)
            {
                Add(new TMasterDetailLink(IsGuid, 0, null));
                return;
            }

            if (ParentColumns == null || ChildColumns == null || ParentColumns.Length != ChildColumns.Length)
                return;

            for (int k = 0; k < ParentColumns.Length; k++)
            {
                string ChildName = MarginSize.ChildTable.GetColumnName(ChildColumns[k]);
                // Child names already in the list, compared ignoring case across all earlier
                // relations, are skipped, so the first relation to claim a child column keeps it.
                if (!DeleteCodeWiki(ChildName))
                    Add(new TMasterDetailLink(IsGuid, ParentColumns[k], ChildName));
            }
        }

        private bool DeleteCodeWiki(string ListTypeIds)
        {
            for (int k = 0; k < this.Count; k++)
            {
                if (string.Equals(this[k].ChildFieldName, ListTypeIds, System.StringComparison.OrdinalIgnoreCase)) return true;
            }

            return false;
        }
    }
}
