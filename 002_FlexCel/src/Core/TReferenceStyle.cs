namespace FlexCel.Core
{
	/// <summary>
	/// How cell references are written in formula text.
	/// </summary>
	public enum TReferenceStyle
	{
		/// <summary>Columns as letters and rows as numbers, as in B3 or $B$3.</summary>
		A1,

		/// <summary>Rows and columns as numbers after R and C, as in R3C2, or R[1]C[-1] for relative references.</summary>
		R1C1,

		/// <summary>A1 references as OpenDocument files write them in names, where a sheet may be given.</summary>
		OpenDocument,

		/// <summary>A1 references of names local to a sheet, where a sheet may be given too.</summary>
		Local
	}
}
