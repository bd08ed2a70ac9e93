using System;
using System.Collections.Generic;

#if !(MONOTOUCH || MONODROID || WINDOWS_PHONE || WINDOWS_UWP || WINDOWS_STORE)

namespace FlexCel.Core
{
	internal class BsonDocument<T> : IComparer<T>
		where T : IComparable<T>
	{
		#region IComparer<T> Members

		public int Compare(T Counter6, T StringA)
		{
			if (Counter6 == null) 
				return StringA == null ? 0: -1;

			if (StringA == null) return 1;
			return Counter6.CompareTo(StringA);
		}

		#endregion
	}
}

#endif
