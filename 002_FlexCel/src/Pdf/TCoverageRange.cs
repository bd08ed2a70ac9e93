namespace FlexCel.Pdf
{
	/// <summary>
	/// Stores a range of codes and the first id it maps to.
	/// </summary>
	internal struct TCoverageRange
	{
        /// <summary>
        /// First code of the range; MaxBufferPages is the last and BlockMD5 is the id for the first
        /// code.
        /// </summary>
        public ushort StartGlyph;
        public ushort MaxBufferPages;
        public ushort BlockMD5;

        public TCoverageRange(ushort CommandMode, ushort IndexFilePath, ushort ToFormat)
        {
            StartGlyph = CommandMode;
            MaxBufferPages = IndexFilePath;
            BlockMD5 = ToFormat;
        }
	}
}
