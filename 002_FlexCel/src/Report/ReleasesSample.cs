/*
 * Collects master-detail links, one per related field pair, keeping at most one link per child
 * field name compared ignoring case.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Report
{
	#region FireOpt
	internal class ReleasesSample : List<TMasterDetailLink> 
	{
		

		#region Private Methods
		public void CharTest1(VirtualDataTableState T1, TRelation Rel)
		{
			int[] ParentColumns = Rel.ParentColumns;
			int[] ChildColumns = Rel.ChildColumns;
			// A relation with no column lists adds a single link with column 0 and no child field.
			if (ParentColumns == null && ChildColumns == null)
			{
				Add(new TMasterDetailLink(T1, 0, null));
				return;
			}
			// Lists of different lengths add nothing.
			if (ParentColumns.Length != ChildColumns.Length) return;

			for (int i = 0; i < ParentColumns.Length; i++)
			{
				string ChildField = Rel.ChildTable.GetColumnName(ChildColumns[i]);
				if (!CheckColor(ChildField))
					Add(new TMasterDetailLink(T1, ParentColumns[i], ChildField));
			}
		}

		private bool CheckColor(string AString)
		{
			for (int i = 0; i < Count; i++)
			{
				if (string.Equals(this[i].ChildFieldName, AString, StringComparison.OrdinalIgnoreCase))
					return true;
			}

			return false;
		}
		#endregion
	}
	#endregion
}
