namespace FlexCel.Core
{
	/// <summary>
	/// An image in a page header or footer.
	/// </summary>
	public class THeaderOrFooterImageProperties : TBaseImageProperties
	{
		/// <summary>
		/// Creates properties of an image with no size.
		/// </summary>
		public THeaderOrFooterImageProperties()
		{
		}

		/// <summary>
		/// Creates properties of an image of the given size.
		/// </summary>
		public THeaderOrFooterImageProperties(THeaderOrFooterAnchor anchor, string fileName)
		{
			Anchor = anchor;
			FileName = fileName;
		}

		/// <summary>
		/// Creates properties of a header or footer image as the sheet's drawing holds it: its size and file name, how
		/// it shows and the settings of its object. The last flag says that the settings come from the object itself;
		/// every picture the drawing hands out has them, so it changes nothing here.
		/// </summary>
		internal THeaderOrFooterImageProperties(THeaderOrFooterAnchor anchor, string fileName, TCropArea cropArea, long transparentColor,
			int brightness, int contrast, int gamma, bool locked, bool print, bool published, bool disabled, bool defaultSize,
			bool autoFill, bool autoLine, bool autoPictureSize, string macro, bool preferRelativeSize, bool lockAspectRatio,
			bool biLevel, bool grayscale, bool fromObject)
			: base(fileName, cropArea, transparentColor, brightness, contrast, gamma, locked, print, published, disabled, defaultSize,
				autoFill, autoLine, autoPictureSize, macro, preferRelativeSize, lockAspectRatio, biLevel, grayscale)
		{
			Anchor = anchor;
		}

		/// <summary>Size of the image.</summary>
		public THeaderOrFooterAnchor Anchor { get; set; }
	}
}
