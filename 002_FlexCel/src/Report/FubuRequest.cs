/*
 * Builds the list of master-detail links for a detail table, one link per parent/child column
 * pair. A child column name already in the list, compared case-insensitively with the current
 * culture, is skipped, so the first relation to claim a column wins.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class FubuRequest : System.Collections.Generic.List<TMasterDetailLink>
    {

        public void GetTableLength(VirtualDataTableState SemicolonToken, TRelation Branch)
        {
            int[] ParentCol = Branch.ParentColumns;
            int[] ChildCol = Branch.ChildColumns;

            // A relation with neither parent nor child columns adds one link with column 0 and no
            // child field name.
            if (ParentCol == null && ChildCol == null) { Add(new TMasterDetailLink(SemicolonToken, 0, null)); return; }

            // Column arrays of different length add nothing.
            if (ParentCol.Length != ChildCol.Length) return;
            for (int k = 0; k < ParentCol.Length; k++)
            {
                string ColName = Branch.ChildTable.GetColumnName(ChildCol[k]);
                if (!ClearImpl(ColName))
                {
                    Add(new TMasterDetailLink(SemicolonToken, (int)ParentCol[k], ColName));
                }
            }
        }

        private bool ClearImpl(string MaxMessageSize)
        {
            for (int j = 0; j < this.Count; j++)
            {
                if (string.Equals(this[j].ChildFieldName, MaxMessageSize, StringComparison.CurrentCultureIgnoreCase)) return true;
            }
            return false;
        }
    }
}
