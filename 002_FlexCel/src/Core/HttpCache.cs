/*
 * Boolean criterion: only bool cells can be ordered or found equal; any other cell type reports no
 * ordering and no match.
 */
using System.Diagnostics.CodeAnalysis;
using System;

namespace FlexCel.Core
{
	class HttpCache : SubModule2
	{
		private readonly bool boolValue;
		internal HttpCache(BooleanAuto relation, int column, bool value)
			: base(relation, column)
		{
			this.boolValue = value;
		}

		internal override bool GetOptionParts(object c1, ref int result)
		{
			if (c1 is bool)
			{
				// bool.CompareTo puts false before true, so criterion false against cell true
				// gives a negative result.
				result = boolValue.CompareTo((bool)c1);
				return true;
			}
			return false;
		}

		internal override bool Subscribed(object c1)
		{
			if (c1 is bool)
			{
				return boolValue.CompareTo((bool)c1) == 0;
			}
			return false;
		}
	}
}
