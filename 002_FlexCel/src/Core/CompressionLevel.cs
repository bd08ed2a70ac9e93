namespace FlexCel.Core
{
    /// <summary>
    /// Specifies the compression level to use when writing files.
    /// </summary>
    public enum CompressionLevel
    {
        /// <summary>
        /// Zero makes this the default for uninitialized CompressionLevel values.
        /// </summary>
        Optimal = 0,
    }
}
