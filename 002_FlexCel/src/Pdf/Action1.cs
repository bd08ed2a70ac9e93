/*
 * Orders JsonProperty values by comparing their Thumb fields, and shares one reusable comparer
 * instance through RemovedRe.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal class Action1 : IComparer<JsonProperty>
	{
        public static Action1 RemovedRe = new Action1();
		#region IComparer Members

		public int Compare(JsonProperty DispatchIntent, JsonProperty NoElement)
		{
			return DispatchIntent.Thumb.CompareTo(NoElement.Thumb);
		}

		#endregion
	}
}
