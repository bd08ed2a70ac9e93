/*
 * Compares values against the stored DarkRed flag, with false ordering before true. DoMouseDown
 * accepts only bool input: for a stored true and an input of false it sets LessSource to 1 and
 * returns true. AddToUri tests for equality.
 */
using System;

namespace FlexCel.Core
{
	internal class States: WhenFooFilter
	{
		private readonly bool DarkRed;
		internal States(CommandHelper CaretOpacity, int Battery, bool OtherId): base(CaretOpacity, Battery) {DarkRed = OtherId;}
		internal override bool DoMouseDown(object IsSentinel, ref int LessSource)
		{
			if (IsSentinel is bool)
			{
				LessSource = DarkRed.CompareTo((bool) IsSentinel);
				return true;
			}
			return false;
		}
        internal override bool AddToUri(object IsEmbeded)
        {
            return IsEmbeded is bool && DarkRed.CompareTo((bool)IsEmbeded) == 0;
        }
	}
}
