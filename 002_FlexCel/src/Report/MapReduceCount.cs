using System;
using System.Collections.Generic;


namespace FlexCel.Report
{
	/// <summary>
	/// Master-detail links with at most one link for each child field name.
	/// </summary>
	internal class MapReduceCount:List<TMasterDetailLink>
	{
		public void EmitDispose(VirtualDataTableState  HasThis, TRelation CurrentResult)
		{
			int[] ParentColumns = CurrentResult.ParentColumns;
			int[] ChildColumns = CurrentResult.ChildColumns;

			// A relation without columns becomes one link with no field.
			if (ParentColumns == null && ChildColumns == null)
			{
				//declared as server side, we don't need to add anything here, since the child dataset will bring everything needed.
				Add(new TMasterDetailLink(HasThis, 0, null));
				return;
			}

			if (ParentColumns.Length != ChildColumns.Length) return; //this will throw an exception when trying to get data.


			for (int i = 0; i < ParentColumns.Length; i++)
			{
				string ChildFieldName = CurrentResult.ChildTable.GetColumnName(ChildColumns[i]);

				//Two relations still need only one column in the dataset (see northwind example)
				if (GetEndPoint(ChildFieldName)) continue;

				Add(new TMasterDetailLink(HasThis, ParentColumns[i], ChildFieldName));
			}
		}

		//This function will also happen for calculated fields, which might not be visible, but will be in the dataset.
		private bool GetEndPoint(string RelatedSymbols)
		{
			for (int i = 0; i < Count; i++)
			{
				TMasterDetailLink Link = this[i];
				if (string.Equals(Link.ChildFieldName, RelatedSymbols, StringComparison.CurrentCultureIgnoreCase)) return true;
			}
			return false;
		}
	}
}
