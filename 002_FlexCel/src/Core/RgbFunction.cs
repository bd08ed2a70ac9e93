/*
 * A serializable list of CaptureGui items that compares by contents: it needs the same count and
 * equal items at each position.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Core
{
    [Serializable]
	internal class RgbFunction : List<CaptureGui>
	{
		public override bool Equals(object Trigger)
		{
			RgbFunction t = Trigger as RgbFunction;
			if (t == null) return false;

			if (t.Count != Count) return false;
			for (int i = 0; i < Count; i++)
			{
				if (!object.Equals(this[i], t[i])) return false;
			}

			return true;
		}

		/// <summary>
		/// The hash is built from the items, so value-equal lists hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int Result = Count;
				for (int i = 0; i < Count; i++)
				{
					// Null items add 0, so [null] hashes to 1*31+0 = 31.
					Result = Result * 31 + (this[i] == null ? 0 : this[i].GetHashCode());
				}
				return Result;
			}
		}
	}
}
