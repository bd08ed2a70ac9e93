using System;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A property id and the offset of its value from the start of the section. Sorting puts them in
	/// the order the values are stored, so the section can be read forward.
	/// </summary>
	internal struct TOlePropertyOffset : IComparable<TOlePropertyOffset>
	{
		/// <summary>
		/// The property id.
		/// </summary>
		internal uint Immediatev2;

		/// <summary>
		/// Offset of the value from the start of the section.
		/// </summary>
		internal uint HttpPortEnv;

		public int CompareTo(TOlePropertyOffset other)
		{
			return HttpPortEnv.CompareTo(other.HttpPortEnv);
		}
	}
}
