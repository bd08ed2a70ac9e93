using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The theme of a workbook: its fonts and the version of Excel it comes from.
	/// </summary>
	public class TTheme : ICloneable
	{
		/// <summary>
		/// The theme version (defaultThemeVersion) of the standard theme of Excel 2007 and 2010.
		/// </summary>
		private const int ThemeVersion2007 = 124226;
		/// <summary>The theme version of the standard theme of Excel 2013.</summary>
		private const int ThemeVersion2013 = 153222;
		/// <summary>The theme version Excel 2016 to 2021 write.</summary>
		private const int ThemeVersion2016 = 164011;
		/// <summary>The theme version of the standard theme of Excel 2023.</summary>
		private const int ThemeVersion2023 = 202300;

		/// <summary>
		/// Creates the standard theme of Excel 2007.
		/// </summary>
		public TTheme()
		{
			Elements = new TThemeElements();
			ThemeVersion = ThemeVersion2007;
		}

		/// <summary>Parts of the theme.</summary>
		public TThemeElements Elements { get; set; }

		/// <summary>
		/// The theme version of the file (its defaultThemeVersion): the version of Excel whose standard
		/// theme this is. 0 when the file gives none.
		/// </summary>
		public int ThemeVersion { get; set; }

		/// <summary>True when this is the standard theme of Excel 2007 and 2010 (or a file that gives no
		/// newer theme version).</summary>
		public bool IsStandard2007
		{
			get { return ThemeVersion <= ThemeVersion2007; }
		}

		/// <summary>
		/// The theme version of the standard theme of a file format: Excel 2007 and 2010 share one, 2013 has
		/// its own, 2016 to 2021 share another, and 2023 has its own.
		/// </summary>
		public static int GetThemeVersion(TExcelFileFormat fileFormat)
		{
			if (fileFormat <= TExcelFileFormat.v2010) return ThemeVersion2007;
			if (fileFormat == TExcelFileFormat.v2013) return ThemeVersion2013;
			if (fileFormat < TExcelFileFormat.v2023) return ThemeVersion2016;
			return ThemeVersion2023;
		}

		/// <summary>
		/// The oldest file format whose standard theme has this theme version: the format of the Excel that
		/// wrote the file.
		/// </summary>
		public TExcelFileFormat FileFormat()
		{
			if (ThemeVersion >= ThemeVersion2023) return TExcelFileFormat.v2023;
			if (ThemeVersion >= ThemeVersion2016) return TExcelFileFormat.v2016;
			if (ThemeVersion >= ThemeVersion2013) return TExcelFileFormat.v2013;
			return TExcelFileFormat.v2007;
		}

		/// <summary>
		/// Returns a copy of the theme.
		/// </summary>
		public TTheme Clone()
		{
			TTheme result = (TTheme)MemberwiseClone();
			TThemeFontScheme fs = Elements == null ? null : Elements.FontScheme;
			result.Elements = new TThemeElements();
			if (fs != null)
			{
				result.Elements.FontScheme = new TThemeFontScheme { Name = fs.Name, MajorFont = fs.MajorFont, MinorFont = fs.MinorFont };
			}
			return result;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}
	}
}
