namespace FlexCel.Core
{
	/// <summary>
	/// Kind of multi-page TIFF image that an image export writes.
	/// </summary>
	public enum ImageExportType
	{
		/// <summary>
		/// A TIFF image in colour, with the compression that the graphics library chooses.
		/// </summary>
		Tiff,

		/// <summary>
		/// A black and white TIFF image with CCITT group 3 compression, as used by fax.
		/// </summary>
		Fax,

		/// <summary>
		/// A black and white TIFF image with CCITT group 4 compression, as used by fax.
		/// </summary>
		Fax4
	}
}
