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

		/// <summary>Size of the image.</summary>
		public THeaderOrFooterAnchor Anchor { get; set; }
	}
}
