/*
 * Compares keys of any type: two strings are equal when they match under an ordinal,
 * case-insensitive comparison, and any other pair falls back to default equality. Equals and
 * GetHashCode split on the same string test.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class IgeMacMenu: EqualityComparer<object>
	{
		public override bool Equals(object LChevronToken, object NeedDuration)
		{
			string k1 = LChevronToken as string;
			if (k1 != null)
			{
				string k2 = NeedDuration as string;
				// A string key never equals a non-string value, even one whose text would match.
				if (k2 == null) return false;
				return String.Equals(k1, k2, StringComparison.OrdinalIgnoreCase);
			}
			return EqualityComparer<object>.Default.Equals(LChevronToken, NeedDuration);
		}

		public override int GetHashCode(object IListProperty)
		{
			string wk = IListProperty as string;
			if (wk != null)
			{
				// Hashing also ignores case, so strings that Equals treats as equal get the same
				// hash.
				return StringComparer.OrdinalIgnoreCase.GetHashCode(wk);
			}
			return EqualityComparer<object>.Default.GetHashCode(IListProperty);
		}
	}

}
