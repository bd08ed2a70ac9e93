namespace FlexCel.Core
{
	/// <summary>
	/// Where the value of a parameter of a data connection comes from.
	/// </summary>
	public enum TDataConnectionParameterType
	{
		/// <summary>
		/// The user is asked for the value. This is the default.
		/// </summary>
		Prompt = 0,

		/// <summary>
		/// A fixed value stored with the parameter.
		/// </summary>
		Value = 1,

		/// <summary>
		/// The value of a cell.
		/// </summary>
		Cell = 2
	}
}
