using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Where the value of a parameter of a data connection comes from.
	/// </summary>
	public enum TDataConnectionParameterType
	{
		/// <summary>
		/// The user is asked.
		/// </summary>
		Prompt = 0,

		/// <summary>
		/// A fixed value.
		/// </summary>
		Value = 1,

		/// <summary>
		/// A cell of the workbook.
		/// </summary>
		Cell = 2
	}
}
