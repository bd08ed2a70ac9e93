namespace FlexCel.Pdf
{
	/// <summary>
	/// Stores a range of codes and the first id it maps to.
	/// </summary>
	internal struct TCoverageRange
	{
        /// <summary>
        /// First code of the range; EndGlyph is the last and StartCoverageIndex is the id for the first
        /// code.
        /// </summary>
        public ushort StartGlyph;
        public ushort EndGlyph;
        public ushort StartCoverageIndex;

        public TCoverageRange(ushort CommandMode, ushort IndexFilePath, ushort ToFormat)
        {
            StartGlyph = CommandMode;
            EndGlyph = IndexFilePath;
            StartCoverageIndex = ToFormat;
        }
	}
}
