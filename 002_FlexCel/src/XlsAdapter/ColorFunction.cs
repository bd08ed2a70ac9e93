/*
 * Keeps the parsed GameObject entries twice: in a list, and in a dictionary keyed by TheGuid1 for
 * lookup. EnumMethods registers entries, CreateContext finds them and GetSummary prunes the list.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region ArgumentMetadataObjectList
	internal class ColorFunction: JTokenType<TwilioCallList, GameObject>
	{
		readonly Dictionary<long, GameObject> NoAction;
		internal ColorFunction()
		{
			NoAction = new Dictionary<long, GameObject>();
		}

		internal void EnumMethods(NodeData IsEndElement, bool Coffeescript)
		
		{
			GameObject co = GameObject.AsBytes(IsEndElement);
			if (Coffeescript) co.TypeArgument = true;
			else co.ClassSym = true;
			SeatInfoId.Add(co);

			// A repeated TheGuid1 replaces the dictionary entry, while the list keeps both
			// objects.
			NoAction[co.TheGuid1] = co;
		}

		internal void GetSummary()
		{
			// Walks backwards so RemoveAt never shifts an index still to be visited. Kept entries
			// lose PreviousCount, so on a later call only TypeArgument keeps them.
			for (int i = SeatInfoId.Count - 1; i >= 0; i--)
			{
				GameObject co = SeatInfoId[i];
				if (co.PreviousCount || co.TypeArgument) co.PreviousCount = false;
				else SeatInfoId.RemoveAt(i);

			}
		}

		internal GameObject CreateContext(long LifetimeEvent)
		
		{
			GameObject co;
			if (!NoAction.TryGetValue(LifetimeEvent, out co)) return null;
			return co;
		}

		internal int MatcherNames
		{
			get { return SeatInfoId.Count; }
		}
	}
	#endregion
}
