namespace FlexCel.Core
{
	/// <summary>
	/// An image in a sheet: where it is, its name and how it shows.
	/// </summary>
	public class TImageProperties : TBaseImageProperties
	{
		/// <summary>
		/// Creates properties of an image with no position.
		/// </summary>
		public TImageProperties()
		{
		}

		/// <summary>
		/// Creates properties of an image at anchor.
		/// </summary>
		public TImageProperties(TClientAnchor anchor, string fileName)
			: this(anchor, fileName, null)
		{
		}

		/// <summary>
		/// Creates properties of an image at anchor, with a shape name.
		/// </summary>
		public TImageProperties(TClientAnchor anchor, string fileName, string shapeName)
		{
			Anchor = anchor;
			FileName = fileName;
			ShapeName = shapeName;
		}

		/// <summary>
		/// Creates properties of an image as the sheet's drawing holds it: its place, file and shape names, how it
		/// shows, the settings of its object, title and alternative text, and whether it is a camera picture.
		/// The flag before isCameraObject says that the settings come from the object itself; every picture the
		/// drawing hands out has them, so it changes nothing here.
		/// </summary>
		internal TImageProperties(TClientAnchor anchor, string fileName, string shapeName, TCropArea cropArea, long transparentColor,
			int brightness, int contrast, int gamma, bool locked, bool print, bool published, bool disabled, bool defaultSize,
			bool autoFill, bool autoLine, bool autoPictureSize, string title, string altText, string macro,
			bool preferRelativeSize, bool lockAspectRatio, bool biLevel, bool grayscale, bool fromObject, bool isCameraObject)
			: base(fileName, cropArea, transparentColor, brightness, contrast, gamma, locked, print, published, disabled, defaultSize,
				autoFill, autoLine, autoPictureSize, macro, preferRelativeSize, lockAspectRatio, biLevel, grayscale)
		{
			Anchor = anchor;
			ShapeName = shapeName;
			Title = title;
			AltText = altText;
			IsCameraObject = isCameraObject;
		}

		/// <summary>Where the image is.</summary>
		public TClientAnchor Anchor { get; set; }

		/// <summary>Name of the shape.</summary>
		public string ShapeName { get; set; }

		/// <summary>Alternative text of the image.</summary>
		public string AltText { get; set; }

		/// <summary>Title of the image.</summary>
		public string Title { get; set; }

		/// <summary>True when the image is a live picture of a range (a camera object).</summary>
		public bool IsCameraObject { get; set; }

		/// <summary>The shape that defines the image or object (its flips and shape options), or null.</summary>
		public TShapeProperties LpszClass { get; set; }

		/// <summary>
		/// The picture as a picture fill (its data and the part of it shown), as an xlsx file gives
		/// it; null when the picture data is given apart.
		/// </summary>
		internal TBlipFill AllVersions { get; set; }

		/// <summary>
		/// Sets the part of the picture that shows (<see cref="TBaseImageProperties.CropArea"/>).
		/// </summary>
		internal void TestPush(TCropArea cropArea)
		{
			CropArea = cropArea;
		}

		/// <summary>
		/// A copy whose anchor has rows and columns one less (from 1-based to 0-based), as the
		/// drawing stores it. The other values are the same.
		/// </summary>
		public TImageProperties Dec()
		{
			TImageProperties result = (TImageProperties)MemberwiseClone();
			if (Anchor != null) result.Anchor = Anchor.Dec();
			return result;
		}

		/// <summary>
		/// These properties with the anchor's rows and columns one more (from 0-based to 1-based),
		/// changed in place: the drawing returns them this way to the caller.
		/// </summary>
		public TImageProperties IncNoCopy()
		{
			if (Anchor != null) Anchor = Anchor.Inc();
			return this;
		}
	}
}
