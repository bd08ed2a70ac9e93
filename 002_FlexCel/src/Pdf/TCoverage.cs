namespace FlexCel.Pdf
{
	/// <summary>
	/// Maps a code to an integer.
	/// </summary>
	internal abstract class TCoverage
	{
        /// <summary>
        /// A negative result means the code is not mapped.
        /// </summary>
        public abstract int GetCoverageIndex(ushort SystemFlags);
	}
}
