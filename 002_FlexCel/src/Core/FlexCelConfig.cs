using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Settings that apply to every workbook and export of the process. Change them before the work that uses
	/// them starts.
	/// </summary>
	public static class FlexCelConfig
	{
		#region Variables
		private static System.IO.Compression.CompressionLevel FPdfPngCompressionLevel = System.IO.Compression.CompressionLevel.Optimal;
		private static int FMaxLambdaRecursion = 1024;
		private static double FDpiForReadingImages = 0;
		private static int FMaxFontsToCache = 100;
		private static bool FForcePdfFontsFromDisk = false;
		private static bool FLocalizedTEXTFunction = false;
		#endregion

		#region Properties
		/// <summary>
		/// Compression used for the deflated streams of PDF files and PNG images. <see cref="System.IO.Compression.CompressionLevel.Optimal"/>
		/// by default; <see cref="System.IO.Compression.CompressionLevel.Fastest"/> makes bigger files faster.
		/// </summary>
		public static System.IO.Compression.CompressionLevel PdfPngCompressionLevel
		{
			get { return FPdfPngCompressionLevel; }
			set { FPdfPngCompressionLevel = value; }
		}

		/// <summary>
		/// Deepest nesting of LAMBDA calls that the recalculation evaluates. A formula that recurses deeper
		/// gives #NUM!. 1024 by default.
		/// </summary>
		public static int MaxLambdaRecursion
		{
			get { return FMaxLambdaRecursion; }
			set { FMaxLambdaRecursion = value; }
		}

		/// <summary>
		/// Resolution, in dots per inch, at which images read from a file are sized. 0 (the default) uses the
		/// resolution stored in each image.
		/// </summary>
		public static double DpiForReadingImages
		{
			get { return FDpiForReadingImages; }
			set { FDpiForReadingImages = value; }
		}

		/// <summary>
		/// Number of font files that PDF exports keep in memory. When more are read, the cache is emptied.
		/// 100 by default.
		/// </summary>
		public static int MaxFontsToCache
		{
			get { return FMaxFontsToCache; }
			set { FMaxFontsToCache = value; }
		}

		/// <summary>
		/// When true, PDF exports read the fonts to embed from the font folder even where the graphics can give
		/// the font data. False by default.
		/// </summary>
		public static bool ForcePdfFontsFromDisk
		{
			get { return FForcePdfFontsFromDisk; }
			set { FForcePdfFontsFromDisk = value; }
		}

		/// <summary>
		/// When true, the format given to the TEXT worksheet function uses the symbols of the current culture
		/// (decimal and thousands separators, date parts); when false (the default), those of the invariant
		/// culture, as in an English Excel.
		/// </summary>
		public static bool LocalizedTEXTFunction
		{
			get { return FLocalizedTEXTFunction; }
			set { FLocalizedTEXTFunction = value; }
		}
		#endregion
	}
}
