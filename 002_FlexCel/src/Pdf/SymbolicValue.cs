/*
 * Defines a record of five unsigned values that sorts by its second value, a list of such records,
 * and two dictionary types.
 */
using System;
using System.Collections.Generic;


namespace FlexCel.Pdf
{
	#region Private Classes
	internal class SymbolicValue: IComparable
	{
		internal uint IpJson;
		internal uint Ambience;
		internal uint FStatement;
		internal uint TimeZoneLabel;
		internal uint UiDispatcher;

		internal SymbolicValue(uint ADateTime, uint AsBsonMinKey, uint ByStreams, uint Occupied, uint GrandParent)
		{
			IpJson = ADateTime;
			Ambience = AsBsonMinKey;
			FStatement = ByStreams;
			TimeZoneLabel = Occupied;
			UiDispatcher = GrandParent;
		}

		/// <summary>
		/// Sorts by the char
		/// </summary>
		public int CompareTo(object DefaultTag)
		{
			SymbolicValue fobj = DefaultTag as SymbolicValue;
			// A null or non-SymbolicValue argument makes this instance sort first. Records with
			// equal Ambience compare as 0, so sorting gives no fixed order among them.
			if (fobj == null) return -1;
			return Ambience.CompareTo(fobj.Ambience);
		}
	}

	internal sealed class Matcher: List<SymbolicValue>
	{
	}

	internal sealed class OverridesFor: Dictionary<int, int>
	{
		/// <summary>
		/// NewState is passed to the base dictionary as its initial capacity.
		/// </summary>
		internal OverridesFor(int NewState): base(NewState)
		{
		}
	}

	internal sealed class AspNetResponse : Dictionary<uint, int>
	{
	}
	#endregion
}
