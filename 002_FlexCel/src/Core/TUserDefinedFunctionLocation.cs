namespace FlexCel.Core
{
	/// <summary>
	/// Where a user-defined function lives: in the workbook itself (a macro module of the file) or
	/// outside it, in an add-in.
	/// </summary>
	public enum TUserDefinedFunctionLocation
	{
		/// <summary>
		/// The function is defined inside the workbook, and formulas call it by a name of the file.
		/// </summary>
		Internal,

		/// <summary>
		/// The function is defined in an add-in outside the workbook.
		/// </summary>
		External
	}
}
