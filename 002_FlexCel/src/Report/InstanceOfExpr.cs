/*
 * Collects master-detail links for a relation. A relation without column arrays adds one link with
 * column 0 and no name. Otherwise each parent and child column pair adds a link, unless a link
 * with that child column name already exists, compared case-insensitively in the current culture.
 * Parent and child arrays of different lengths add nothing.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
	internal class InstanceOfExpr : List<TMasterDetailLink>
	{
		public void ReduceBigInt(VirtualDataTableState ADataState, TRelation RelationList)
		{
			int[] ParentColumns = RelationList.ParentColumns;
			int[] ChildColumns = RelationList.ChildColumns;

			if (ParentColumns == null && ChildColumns == null)
			{
				Add(new TMasterDetailLink(ADataState, 0, null));
				return;
			}

			if (ParentColumns.Length != ChildColumns.Length) return; //If the relation is not well formed, we can only ignore it.
			for (int c = 0; c < ParentColumns.Length; c++)
			{
				string ChildColumnName = RelationList.ChildTable.GetColumnName(ChildColumns[c]);
				if (!FindClient(ChildColumnName))
				{
					Add(new TMasterDetailLink(ADataState, ParentColumns[c], ChildColumnName));
				}
			}
		}

		private bool FindClient(string AChildColumnName)
		{
			for (int i = 0; i < Count; i++)
			{
				TMasterDetailLink MDL = this[i];
				if (String.Equals(MDL.ChildFieldName, AChildColumnName, StringComparison.CurrentCultureIgnoreCase)) return true;
			}
			return false;
		}
	}

}
