/*
 * Keeps an ordered, growable list of ActionBehavior items: ShowNodes appends, the indexer reads by
 * position, and IsWildcard returns the count.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
	class CultureInfoDTO
	{
		internal CultureInfoDTO()
		{
			FTitleBar = new List<ActionBehavior>();
		}

		List<ActionBehavior> FTitleBar;

		public void ShowNodes(ActionBehavior CurrentKey)
		{
			FTitleBar.Add(CurrentKey);
		}

		public ActionBehavior this[int IsStarted] { get { return FTitleBar[IsStarted]; } }

		public int IsWildcard { get { return FTitleBar.Count; } }
	}
}
