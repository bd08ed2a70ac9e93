/*
 * Matches values against one stored double. DoResolveCore orders doubles only, while OnDragOver
 * also accepts non-doubles that convert to an equal number under the current culture.
 */
using System;
using System.Globalization;

namespace FlexCel.Core
{
	internal class ToggleSwitch: FilteringRule
	{
		double FrozenBit;

		internal ToggleSwitch(IdMap4 ImageLoader, int EndLocation, double KeepConnection)
			:base(ImageLoader, EndLocation)
		{
			FrozenBit = KeepConnection;
		}

		internal override bool DoResolveCore(object SecondaryColor, ref int EventType)
		{
			if (SecondaryColor is double)
			{
				// The sign comes from the stored value's side: stored 3 against 5 gives a negative
				// result.
				EventType = FrozenBit.CompareTo((double)SecondaryColor);
				return true;
			}

			return false;
		}

		internal override bool OnDragOver(object CssRule)
		{
			if (CssRule is double)
			{
				if ((double)CssRule == FrozenBit) return true;
			}
			else 
			{
				double d = 0;
				if (SimpleObject.SetIdMember(PersonList.AcceptJson(CssRule), CultureInfo.CurrentCulture, out d) && d == FrozenBit) 
					return true;
			}

			return false;
		}
	}
}
