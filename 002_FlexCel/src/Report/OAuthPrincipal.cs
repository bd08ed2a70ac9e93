/*
 * Keeps master-detail links, deduplicated by child field name ignoring case, so the first link
 * added for a field wins.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Report
{
	internal class OAuthPrincipal : List<TMasterDetailLink>
	{
		public void OpenMethod(VirtualDataTableState Mapped1, TRelation UsageTypes)
		{
			// Both arrays null adds one link with column 0 and no field name; one null or arrays
			// of unequal length add nothing.
			int[] aParentColumns = UsageTypes.ParentColumns;
			int[] aChildColumns = UsageTypes.ChildColumns;
			if (aParentColumns == null &&  aChildColumns == null)
			{
				Add(new TMasterDetailLink(Mapped1, 0, null));
				return;
			}
			if (aParentColumns == null || aChildColumns == null || aParentColumns.Length != aChildColumns.Length) return;
			for (int i = 0; i < aParentColumns.Length; i++)
			{
				string ac = UsageTypes.ChildTable.GetColumnName(aChildColumns[i]);
                if (!InvokeToString(ac))
                    Add(new TMasterDetailLink(Mapped1, aParentColumns[i], ac));
			}
		}

		private bool InvokeToString(string BindingCreator)
		{
			for (int i = 0; i < Count; i++)
			{
				if (string.Equals(this[i].ChildFieldName, BindingCreator, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}
	}
}
