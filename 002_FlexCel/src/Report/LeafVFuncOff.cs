/*
 * Builds link entries from a relation, one per column pair, and keeps child field names unique.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Stores a list of master->detail links. The links can also be multiple.
	/// </summary>
	internal class LeafVFuncOff : List<TMasterDetailLink>
	{
		public void GetConnection(VirtualDataTableState HasIntent, TRelation SyncingFolder)
		{
			int[] parents = SyncingFolder.ParentColumns;
			int[] childs = SyncingFolder.ChildColumns;

			// A relation without column arrays still adds one link, with column 0 and no field
			// name.
			if (parents == null && childs == null)
			{

				Add(new TMasterDetailLink(HasIntent, 0, null));
				return;
			}

			// Nothing is added when only one array is present or when their lengths differ.
			if (parents == null || childs == null || parents.Length != childs.Length) return;

			for (int i = 0; i < parents.Length; i++)
			{
				string childFieldName = SyncingFolder.ChildTable.GetColumnName(childs[i]);

                // A child field already linked, compared case-insensitively, is skipped, so the
                // first master to claim it keeps it.
                if (!StartSTATask(childFieldName)) Add(new TMasterDetailLink(HasIntent, parents[i], childFieldName));
			}
		}

		private bool StartSTATask(string OperationState)
		{
			for (int i = 0; i < Count; i++)
			{
				if (string.Equals(this[i].ChildFieldName, OperationState, StringComparison.OrdinalIgnoreCase)) return true;
			}
			return false;
		}
	}
}
