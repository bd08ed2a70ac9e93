namespace FlexCel.Render
{
	/// <summary>
	/// Specifies the image format used when exporting images to html.
	/// </summary>
	public enum THtmlImageFormat
	{
        /// <summary>
        /// Png image format.
        /// </summary>
        Png,

		/// <summary>
		/// Gif image format.
		/// </summary>
		Gif,

		/// <summary>
		/// Jpeg image format.
		/// </summary>
		Jpeg,

        /// <summary>
        /// Svg image format.
        /// </summary>
        Svg,
	}
}
