/*
 * Collects master-detail links for the relations Attach receives, one per key column pair, keeping
 * at most one link per child field name.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class UserValidator :System.Collections.Generic.List<TMasterDetailLink>
	{	
		public void Attach(VirtualDataTableState ProcessingLag, TRelation FamilyName)
		{


			int[] Local_parentColumns = FamilyName.ParentColumns;
			int[] Local_childColumns = FamilyName.ChildColumns;
			// A relation with no key columns on either side yields a single link with column 0 and
			// no field name.
			if (Local_parentColumns == null && Local_childColumns == null)
			{
				Add(new TMasterDetailLink(ProcessingLag, 0, null));

				return;
			}

			// Column lists of different lengths add nothing.
			if (Local_parentColumns.Length != Local_childColumns.Length) return;

			for (int Local_i = 0; Local_i < Local_parentColumns.Length; Local_i++)
			{
				string Local_childColName = FamilyName.ChildTable.GetColumnName(Local_childColumns[Local_i]);
                // The duplicate check spans the whole list, ignoring case in the current culture,
                // so the first link for a child field name wins even across different states.
                if (!CtorsCache(Local_childColName))
                {
				    Add(new TMasterDetailLink(ProcessingLag, 
                        Local_parentColumns[Local_i],
                        Local_childColName));
                }
			}
		}


        private bool CtorsCache(string DateTime1)
        {

            for (int Local_i = 0; Local_i < Count; Local_i++)
            {
                if (string.Equals(this[Local_i].ChildFieldName, DateTime1, StringComparison.CurrentCultureIgnoreCase)) return true;
            }

            return false;
        }
	}
}
