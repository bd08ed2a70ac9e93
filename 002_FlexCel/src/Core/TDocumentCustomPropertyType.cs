using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Type of a custom document property.
	/// </summary>
	public enum TDocumentCustomPropertyType
	{
		/// <summary>
		/// Not known.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Text.
		/// </summary>
		String = 1,

		/// <summary>
		/// Integer.
		/// </summary>
		Long = 2,

		/// <summary>
		/// Floating point number.
		/// </summary>
		Double = 3,

		/// <summary>
		/// Boolean.
		/// </summary>
		Boolean = 4,

		/// <summary>
		/// Date and time.
		/// </summary>
		DateTime = 5,

		/// <summary>
		/// Binary data.
		/// </summary>
		Blob = 6
	}
}
