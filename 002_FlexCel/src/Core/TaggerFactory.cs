/*
 * Matches strings ignoring case under the current culture and other objects with object.Equals, so
 * a string never equals a non-string; hashes use the same string comparer, keeping equal strings'
 * hashes equal.
 */
using System;

namespace FlexCel.Core
{
	internal class TaggerFactory:System.Collections.Generic.IEqualityComparer<object>
	{
		#region IEqualityComparer<object> Members

		public TaggerFactory()
			:base()
		{
		}

		public bool Equals(object x, object y)
		{
			string xAsString = x as string;
			if (xAsString != null)
			{
				string yAsString = y as string;
				if (yAsString == null) return false;

				return string.Equals(xAsString, yAsString, StringComparison.CurrentCultureIgnoreCase);
			}

			return object.Equals(x, y);
		}

		public int GetHashCode(object obj)
		{
			string objAsString = obj as string;
			if (objAsString != null) return System.StringComparer.CurrentCultureIgnoreCase.GetHashCode(objAsString);

			return obj.GetHashCode();
		}

		#endregion
	}
}
