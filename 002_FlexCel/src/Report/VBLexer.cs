using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// A list of master-detail links.
	/// </summary>
	internal class VBLexer : List<TMasterDetailLink>
	{
		/// <summary>
		/// Adds the links described by a relation, skipping child columns that are already in the list.
		/// </summary>
		public void CommitChanges(VirtualDataTableState outerKey, TRelation Folders)
		{
			var parentColumnsIndex = Folders.ParentColumns;
			var childColumnsIndex = Folders.ChildColumns;

			// A relation with no column lists becomes a single link with column 0 and no child
			// column name.
			if (parentColumnsIndex == null && childColumnsIndex == null) 
			{
				Add(new TMasterDetailLink(outerKey, 0, null));
				return;
			}

			// Relations whose parent and child column lists differ in length add no links at all.
			if (parentColumnsIndex.Length != childColumnsIndex.Length) return;
			for (int i = 0; i < parentColumnsIndex.Length; i++)
			{				
				string childColumn = Folders.ChildTable.GetColumnName(childColumnsIndex[i]);
				if (!EndClearPages(childColumn)) Add (new TMasterDetailLink(outerKey, parentColumnsIndex[i], childColumn));
			}
		}
		private bool EndClearPages(string ChildColumn)
		{
			for (int i = 0; i < Count; i++)
			{
				// The column name match is case-insensitive under the current culture.
				if (string.Equals(this[i].ChildFieldName, ChildColumn, StringComparison.CurrentCultureIgnoreCase)) return true;
			}
			return false;
		}
	}
}
