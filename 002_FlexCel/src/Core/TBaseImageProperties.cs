namespace FlexCel.Core
{
	/// <summary>
	/// How an image shows: its file name, the part cut, its transparent color, brightness, contrast, gamma and
	/// color mode.
	/// </summary>
	public class TBaseImageProperties
	{
		/// <summary>No color is transparent.</summary>
		public const long NoTransparentColor = -1;

		/// <summary>
		/// Creates properties of an image shown as it is.
		/// </summary>
		public TBaseImageProperties()
			: this(string.Empty, new TCropArea(), NoTransparentColor, 0, 65536, 0, true, true, false, false)
		{
		}

		/// <summary>
		/// Creates properties of an image.
		/// </summary>
		public TBaseImageProperties(string fileName, TCropArea cropArea, long transparentColor, int brightness, int contrast, int gamma, bool lockAspectRatio, bool preferRelativeSize, bool biLevel, bool grayscale)
		{
			FileName = fileName;
			CropArea = cropArea ?? new TCropArea();
			TransparentColor = transparentColor;
			Brightness = brightness;
			Contrast = contrast;
			Gamma = gamma;
			LockAspectRatio = lockAspectRatio;
			PreferRelativeSize = preferRelativeSize;
			BiLevel = biLevel;
			Grayscale = grayscale;
		}

		/// <summary>Name of the file the image came from.</summary>
		public string FileName { get; set; }

		/// <summary>Part of the image cut.</summary>
		public TCropArea CropArea { get; set; }

		/// <summary>Color (0xRRGGBB) shown transparent, or <see cref="NoTransparentColor"/>.</summary>
		public long TransparentColor { get; set; }

		/// <summary>Brightness, as a 16.16 fraction (0 = unchanged).</summary>
		public int Brightness { get; set; }

		/// <summary>Contrast, as a 16.16 fraction (65536 = unchanged).</summary>
		public int Contrast { get; set; }

		/// <summary>Gamma, as a 16.16 fraction (0 = unchanged).</summary>
		public int Gamma { get; set; }

		/// <summary>The image keeps its aspect ratio when resized.</summary>
		public bool LockAspectRatio { get; set; }

		/// <summary>Sizes are relative to the original size of the image.</summary>
		public bool PreferRelativeSize { get; set; }

		/// <summary>The image shows in black and white.</summary>
		public bool BiLevel { get; set; }

		/// <summary>The image shows in grays.</summary>
		public bool Grayscale { get; set; }
	}
}
