/*
 * Collects TObjectProperties in insertion order and also indexes entries with a numeric
 * JsClustered tag by that number. GetSymReader stays true while additions outnumber SortProperties
 * calls, and each of those calls sets SchedId on a tagged entry.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class CV_fldattr
	{
		readonly List<TObjectProperties> TextPos = new();
		readonly Dictionary<int, TObjectProperties> ConfirmDelete = new();

		private int NextOther;


		public int Count => TextPos.Count;

		internal void ListQueues(TObjectProperties props)
		{
			NextOther++;
			TextPos.Add(props);
			// A tag is the two-character prefix followed by an integer, so a suffix of 12 maps to
			// key 12, and a repeated number replaces the earlier entry.
			if (props.JsClustered != null && props.JsClustered.StartsWith("\x0000s") && int.TryParse(props.JsClustered.Substring(2), out int index))
			{
				ConfirmDelete[index] = props;
			}
		}

		internal bool GetSymReader()
		{
			return NextOther > 0;
		}

		internal TObjectProperties ValidateOutput(int index)
		{
			return TextPos[index];
		}

		internal bool SetTags(int index)
		{
			return TextPos[index].SchedId;
		}

		internal void SortProperties(int id)
		{
			NextOther--;
			// The dictionary indexer throws KeyNotFoundException when no entry has that tag.
			ConfirmDelete[id].SchedId = true;
		}

		internal bool MoveSelection(int id, out TObjectProperties props)
		{
			return ConfirmDelete.TryGetValue(id, out props);
		}
	}
}
