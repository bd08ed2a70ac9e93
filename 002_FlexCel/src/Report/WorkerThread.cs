/*
 * Collects master-detail links for a data table, turning each relation into one link per column
 * pair.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace FlexCel.Report
{
    /// <summary>
    /// Generic list of TMasterDetailLink.
    /// </summary>
    internal class WorkerThread: List<TMasterDetailLink>
    {
        public void AddUrl(VirtualDataTableState ATable, TRelation ARelation)
        {
            int[] ParentColumns = ARelation.ParentColumns;
            int[] ChildColumns = ARelation.ChildColumns;

            //detail
            if (ParentColumns == null && ChildColumns == null)
            {
                // A relation with no column lists becomes a single link with column 0 and no child
                // field name.
                this.Add(new TMasterDetailLink(ATable, 0, null));
                return;
            }

            // Relations whose column lists differ in length add nothing.
            if (ParentColumns.Length != ChildColumns.Length) return;

            for (int i = 0; i < ParentColumns.Length; i++)
            {
                string ChildFieldName = ARelation.ChildTable.GetColumnName(ChildColumns[i]);
                // A child field name that is already linked, compared case-insensitively in the
                // current culture, is skipped, so the first relation added for that field wins.
                if (!SetAttributes(ChildFieldName))
                    this.Add(new TMasterDetailLink(ATable, ParentColumns[i], ChildFieldName));
            }
        }

        private bool SetAttributes(string aChildFieldName)
        {
            for (int i = 0; i < this.Count; i++)
            {
                TMasterDetailLink Link = this[i];
                if (string.Equals(Link.ChildFieldName, aChildFieldName, StringComparison.CurrentCultureIgnoreCase)) return true;
            }
            return false;
        }
    }
}

#pragma warning restore 1591
