namespace FlexCel.Report;

/// <summary>
/// Specifies how a band with zero detail rows will be handled.
/// </summary>
public enum TDeleteEmptyBands
{

	/// <summary>
	/// Deletes the row and moves other elements up. If a row has some elements and some others are empty, the full row will be moved up. Value tags like Sum or Average will be moved up too.
	/// </summary>
	MoveRangeUp,

	/// <summary>
	/// Clears the content of the band (doesn't touch the picture or the row formatting), and moves Value tags like Sum or Average up.
	/// </summary>
	ClearDataOnly,

	/// <summary>
	/// Clears both, data and format of the band.
	/// </summary>
	ClearDataAndFormats
}
