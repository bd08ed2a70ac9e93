using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Icon of a data validation error.
	/// </summary>
	public enum TDataValidationIcon
	{
		/// <summary>
		/// Stop: the value is refused.
		/// </summary>
		Stop = 0,

		/// <summary>
		/// Warning: the user can keep the value.
		/// </summary>
		Warning = 1,

		/// <summary>
		/// Information: the value is kept.
		/// </summary>
		Information = 2
	}
}
