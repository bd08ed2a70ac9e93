namespace FlexCel.XlsAdapter;

/// <summary>
/// Four independent flags, fixed at construction.
/// </summary>
internal readonly struct ContextStrings
{
	public readonly bool VimBufferRaw;
	public readonly bool LPTStr;
	public readonly bool StateMouseOver;
	public readonly bool SpokenName;

	public ContextStrings(bool containerEdit, bool testGuess, bool filterSelectBlank, bool commandErrorStream)
	{
		VimBufferRaw = containerEdit;
		LPTStr = testGuess;
		StateMouseOver = filterSelectBlank;
		SpokenName = commandErrorStream;
	}

	// The edges of a table style element (top, left, bottom, right, in constructor order), under the names
	// the table's cell format (TTable.ApplyStyleElement) reads them by.
	/// <summary>The cell is on the top edge (VimBufferRaw).</summary>
	internal bool yedc2661f2c984970892a4c3ad5402157 => VimBufferRaw;
	/// <summary>The cell is on the left edge (LPTStr).</summary>
	internal bool jc39ea105af184b3ba7ff2316aa43b533 => LPTStr;
	/// <summary>The cell is on the bottom edge (StateMouseOver).</summary>
	internal bool j48de0b2ad35b4296bf475e30d8659a5d => StateMouseOver;
	/// <summary>The cell is on the right edge (SpokenName).</summary>
	internal bool w4221196e372c4b6db3b07e694a8d8d03 => SpokenName;
}
