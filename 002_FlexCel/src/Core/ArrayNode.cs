/*
 * Compares objects for hash-based lookups: strings match by ordinal rules ignoring case, so "Abc"
 * equals "ABC", a string never equals a non-string, and other values use object.Equals.
 */
using System;
namespace FlexCel.Core
{
	using System.Collections.Generic;

	[Alias("Object", "TFormulaValue")]
	internal class ArrayNode : IEqualityComparer<object>
	{
		public bool Equals(object x, object y)
		{
			if (x is string a)
			{
				if (y is not string b)
				{
					return false;
				}

				return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
			}

			return object.Equals(x, y);
		}

		public int GetHashCode(object value)
		{
			if (value is string a)
			{
				// The hash must ignore case as well, or strings that compare equal would land in
				// different buckets.
				return StringComparer.OrdinalIgnoreCase.GetHashCode(a);
			}

			return value.GetHashCode();
		}
	}
}
