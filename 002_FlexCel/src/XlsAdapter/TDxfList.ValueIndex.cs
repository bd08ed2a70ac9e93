using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal partial class TDxfList
	{
		/// <summary>
		/// The index of the list: the position of each differential format, found by value.
		/// </summary>
		private sealed class DropDownButton : Dictionary<TDxfRecord, int>
		{
			/// <summary>
			/// Drops the entry of an item whose slot at index is being removed from list. When an
			/// equal item stays elsewhere in the list, the entry points at that one instead, at the
			/// position it has once the slot is gone.
			/// </summary>
			internal void IsJsonResponse(TDxfRecord item, TDxfList list, int index)
			{
				Remove(item);
				for (int i = 0; i < list.Count; i++)
				{
					if (i == index) continue;
					if (Equals(list[i], item))
					{
						this[item] = i < index ? i : i - 1;
						return;
					}
				}
			}
		}
	}
}
