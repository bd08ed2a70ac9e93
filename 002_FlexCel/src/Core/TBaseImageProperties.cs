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

		/// <summary>
		/// Creates properties of an image with the settings of its object: lock, print, publish, disabled and default size
		/// flags, the automatic fill, line and picture size flags and the macro it runs.
		/// </summary>
		internal TBaseImageProperties(string fileName, TCropArea cropArea, long transparentColor, int brightness, int contrast, int gamma,
			bool locked, bool print, bool published, bool disabled, bool defaultSize, bool autoFill, bool autoLine, bool autoPictureSize,
			string macro, bool preferRelativeSize, bool lockAspectRatio, bool biLevel, bool grayscale)
			: this(fileName, cropArea, transparentColor, brightness, contrast, gamma, lockAspectRatio, preferRelativeSize, biLevel, grayscale)
		{
			Lock = locked;
			Print = print;
			Published = published;
			Disabled = disabled;
			DefaultSize = defaultSize;
			StackSize = autoFill;
			EvenOdd = autoLine;
			DeferLayout = autoPictureSize;
			Macro = macro;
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

		#region Object
		// The settings an image shares with the other objects of a sheet (its object record in an xls
		// file, its object properties in an xlsx file).

		/// <summary>The object prints.</summary>
		public bool Print { get; set; }

		/// <summary>The object can't be changed when the sheet is protected.</summary>
		public bool Lock { get; set; }

		/// <summary>The control is disabled.</summary>
		public bool Disabled { get; set; }

		/// <summary>The control has its default size.</summary>
		public bool DefaultSize { get; set; }

		/// <summary>Macro run when the object is clicked.</summary>
		public string Macro { get; set; }

		/// <summary>The object is published with the workbook.</summary>
		internal bool Published { get; set; }

		/// <summary>The application chooses the fill of the object.</summary>
		internal bool StackSize { get; set; }

		/// <summary>The application chooses the line of the object.</summary>
		internal bool EvenOdd { get; set; }

		/// <summary>The application chooses the size of the picture of the object.</summary>
		internal bool DeferLayout { get; set; }
		#endregion
	}
}
