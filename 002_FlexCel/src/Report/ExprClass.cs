/*
 * Builds the column links for one relation between a master and a detail table. Each pair of
 * master and child columns adds a link unless a link with the same detail column name, compared
 * without regard to case, is already present. A relation with no columns adds a single link with
 * column 0 and no detail name.
 */
#region Using directives

using System;
using System.Collections.Generic;

namespace FlexCel.Report
{

	#endregion
	internal class ExprClass:List<TMasterDetailLink>
	{
        public void ValidateChange(VirtualDataTableState LookupIndex, TRelation FireInstanceId)
		{
			
			int[] MasterCols = FireInstanceId.ParentColumns;
			int[] DetailCols = FireInstanceId.ChildColumns;
			if (MasterCols == null && DetailCols == null)
			{
				Add(new TMasterDetailLink(LookupIndex, 0, null));
				return;
			}

			// A relation with only one side given, or with unequal column counts, adds nothing.
			if (MasterCols == null || DetailCols == null || MasterCols.Length != DetailCols.Length) return;

			for (int indCol = 0; indCol < MasterCols.Length; indCol++)
			{
				string DetailColumnName = FireInstanceId.ChildTable.GetColumnName(DetailCols[indCol]);
				if (FindExistingDetail(DetailColumnName)) continue; //Detail col already there.

				Add(new TMasterDetailLink(LookupIndex, MasterCols[indCol], DetailColumnName));
			}
		
		}

		private bool FindExistingDetail(string MatchCase)
		{
			for (int i = 0; i < Count; i++)
			{
				if (string.Equals(this[i].ChildFieldName, MatchCase,StringComparison.OrdinalIgnoreCase)) return true;
			}

			return false;
		}

	}
}
