using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The groups of the option buttons of one drawing: the buttons inside a group box form a group,
	/// and so do the buttons inside no box. Checking a button clears the others of its group, and the
	/// group shares the linked cell of its first button. A button read from a file that starts a group
	/// (ftRboData fFirstBtn) takes its group by position, and the buttons its idRadNext chain names
	/// follow it; any other button goes to the box that contains it, or to the buttons in no box. This
	/// is the grouping the other copy of the drawing keeps in YieldReturn, worked out again from the
	/// drawing's object records each time it is asked, so buttons and boxes added, moved or deleted
	/// count at once.
	/// </summary>
	internal class TOptionButtonGroups
	{
		/// <summary>
		/// The object records (client data) of the drawing, in the order they were made or read.
		/// </summary>
		private readonly List<TClientData> Objects = new List<TClientData>();

		/// <summary>
		/// The records of Objects, to find whether one is listed without searching the list.
		/// </summary>
		private readonly HashSet<TClientData> Listed = new HashSet<TClientData>();

		internal void Add(TClientData item)
		{
			if (item != null && Listed.Add(item)) Objects.Add(item);
		}

		internal void Remove(TClientData item)
		{
			if (Listed.Remove(item)) Objects.Remove(item);
		}

		/// <summary>
		/// The group of the option button of the shape container, ordered as the group's links go (the
		/// first button first). False when the container holds no option button.
		/// </summary>
		internal bool NameForType(TShapeContainer container, out List<TClientData> group, IRowColSize sizes)
		{
			group = null;
			if (container == null) return false;
			TClientData button = container.GetListRoot<TClientData>();
			if (TypeOf(button) != TObjectType.OptionButton) return false;

			Dictionary<TClientData, List<TClientData>> groups = MakeGroups(sizes);
			return groups.TryGetValue(button, out group);
		}

		/// <summary>
		/// Links the group of the option button to a cell: the link is the first button's, which the
		/// group shares. A button in no group gets the link itself.
		/// </summary>
		internal void ListSections(ExcelFile xls, TClientData button, TCellAddress cell, TParsedTokenList formula, bool grouped)
		{
			if (button == null) return;
			List<TClientData> group;
			TClientData target = button;
			if (MakeGroups(xls).TryGetValue(button, out group) && group.Count > 0) target = group[0];

			TObjRecordData data = target.Thisadjust as TObjRecordData;
			if (data != null) data.InitDocument(xls, cell, formula);
		}

		private static TObjectType TypeOf(TClientData item)
		{
			if (item == null) return TObjectType.Undefined;
			TObjRecordData data = item.Thisadjust as TObjRecordData;
			return data == null ? TObjectType.Undefined : data.Ctor;
		}

		/// <summary>
		/// The group of each option button. Slot 0 of the list holds the buttons in no box, slot i the
		/// buttons of the i-th group box.
		/// </summary>
		private Dictionary<TClientData, List<TClientData>> MakeGroups(IRowColSize sizes)
		{
			List<TClientData> boxes = new List<TClientData>();
			List<TClientData> buttons = new List<TClientData>();
			foreach (TClientData item in Objects)
			{
				switch (TypeOf(item))
				{
					case TObjectType.GroupBox: boxes.Add(item); break;
					case TObjectType.OptionButton: buttons.Add(item); break;
				}
			}

			List<List<TClientData>> groups = new List<List<TClientData>>();
			groups.Add(new List<TClientData>()); //buttons in no box.
			List<TClientAnchor> boxAnchors = new List<TClientAnchor>();
			boxAnchors.Add(null);
			foreach (TClientData box in boxes)
			{
				groups.Add(new List<TClientData>());
				boxAnchors.Add(AnchorOf(box, sizes));
			}

			Dictionary<TClientData, List<TClientData>> result = new Dictionary<TClientData, List<TClientData>>();
			List<TClientData> left = new List<TClientData>();
			Dictionary<int, TClientData> linked = new Dictionary<int, TClientData>();

			// Buttons that start a group are placed first, each only in a group that is still empty;
			// the others wait to be reached through the links of their group.
			foreach (TClientData button in buttons)
			{
				TObjRecordData data = (TObjRecordData)button.Thisadjust;
				if (data.AtomDigits())
				{
					if (!Place(button, false, groups, boxAnchors, sizes, result)) left.Add(button);
				}
				else
				{
					int id = data.ObjectId;
					if (id > 0 && !linked.ContainsKey(id)) linked.Add(id, button);
					else left.Add(button);
				}
			}

			// A group that holds only its first button takes the buttons its chain of links names. A
			// link of 0 ends the chain.
			for (int i = 0; i < groups.Count; i++)
			{
				if (groups[i].Count != 1) continue;
				TClientData current = groups[i][0];
				while (true)
				{
					int next = ((TObjRecordData)current.Thisadjust).NextButtonId();
					TClientData nextButton;
					if (next == 0 || !linked.TryGetValue(next, out nextButton)) break;
					linked.Remove(next);
					groups[i].Add(nextButton);
					result[nextButton] = groups[i];
					current = nextButton;
				}
			}

			// Every button left goes by its position.
			foreach (TClientData button in buttons)
			{
				if (result.ContainsKey(button)) continue;
				Place(button, true, groups, boxAnchors, sizes, result);
			}

			return result;
		}

		/// <summary>
		/// Puts the button in the first box that contains it, else with the buttons in no box. When
		/// anyGroup is false only an empty group can take it, and the result says whether one did.
		/// </summary>
		private static bool Place(TClientData button, bool anyGroup, List<List<TClientData>> groups, List<TClientAnchor> boxAnchors, IRowColSize sizes, Dictionary<TClientData, List<TClientData>> result)
		{
			TClientAnchor anchor = AnchorOf(button, sizes);
			if (anchor != null)
			{
				for (int i = 1; i < groups.Count; i++)
				{
					if (!anyGroup && groups[i].Count > 0) continue;
					if (boxAnchors[i] != null && boxAnchors[i].Contains(anchor))
					{
						groups[i].Add(button);
						result[button] = groups[i];
						return true;
					}
				}
			}

			if (anyGroup || groups[0].Count == 0)
			{
				groups[0].Add(button);
				result[button] = groups[0];
				return true;
			}
			return false;
		}

		/// <summary>
		/// Where the object lies on the sheet (through the groups that hold it); null when its shape has
		/// no options record.
		/// </summary>
		private static TClientAnchor AnchorOf(TClientData item, IRowColSize sizes)
		{
			TContainerRecord container = item.Count;
			if (container == null) return null;
			TShapeOptionsRecord shape = container.GetListRoot<TShapeOptionsRecord>();
			if (shape == null) return null;
			return TDrawing.WithHeaders(shape, sizes);
		}
	}
}
