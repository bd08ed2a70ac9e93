using System;

namespace FlexCel.Core
{
	/// <summary>
	/// How the value of a shape option is read.
	/// </summary>
	public enum TShapeOptionType
	{
		/// <summary>
		/// A 32 bit unsigned number.
		/// </summary>
		UnsignedInt = 0,

		/// <summary>
		/// A 32 bit signed number.
		/// </summary>
		SignedInt = 1,

		/// <summary>
		/// A 16.16 fixed point number.
		/// </summary>
		FixedPoint = 2,

		/// <summary>
		/// A zero-terminated UTF-16 string.
		/// </summary>
		String = 3,

		/// <summary>
		/// Other data, such as arrays.
		/// </summary>
		Binary = 4
	}
}
