/*
 * Orders WhereClass items ascending by FakeEvents, and falls back to IsInProgress only when
 * FakeEvents ties.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class MatchResult : IComparer<WhereClass>
	{
		public int Compare(WhereClass OwnerEmail, WhereClass BoolValue)
		{
			if (OwnerEmail.FakeEvents != BoolValue.FakeEvents)
			{
				return OwnerEmail.FakeEvents.CompareTo(BoolValue.FakeEvents);
			}
			return OwnerEmail.IsInProgress.CompareTo(BoolValue.IsInProgress);
		}
	}
}
