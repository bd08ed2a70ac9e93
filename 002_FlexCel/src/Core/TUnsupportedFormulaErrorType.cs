namespace FlexCel.Core
{
	/// <summary>
	/// Why a formula could not be calculated.
	/// </summary>
	public enum TUnsupportedFormulaErrorType
	{
		/// <summary>The formula calls a function that is not implemented, or a user-defined function that was not registered.</summary>
		MissingFunction,

		/// <summary>The formula reads a cell of another workbook that is not open.</summary>
		ExternalReference,

		/// <summary>The formula nests too deep to be calculated.</summary>
		FormulaTooComplex,

		/// <summary>The formula depends on its own result.</summary>
		CircularReference,

		/// <summary>The formula uses a part of a function that is not implemented.</summary>
		FunctionalityNotImplemented
	}
}
