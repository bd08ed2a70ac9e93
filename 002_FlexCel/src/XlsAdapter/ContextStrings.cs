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
}
