using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The theme of a workbook: its fonts and the version of Excel it comes from.
	/// </summary>
	public class TTheme : ICloneable
	{
		/// <summary>
		/// Creates the standard theme of Excel 2007.
		/// </summary>
		public TTheme()
		{
			Elements = new TThemeElements();
			ThemeVersion = TExcelFileFormat.v2007;
		}

		/// <summary>Parts of the theme.</summary>
		public TThemeElements Elements { get; set; }

		/// <summary>Version of Excel whose standard theme this is.</summary>
		public TExcelFileFormat ThemeVersion { get; set; }

		/// <summary>True when this is the standard theme of Excel 2007 and 2010.</summary>
		public bool IsStandard2007
		{
			get { return ThemeVersion == TExcelFileFormat.v2007; }
		}

		/// <summary>
		/// The version of the standard theme of a file format: Excel 2007 and 2010 share one, 2013 to 2021 another,
		/// and 2023 has its own.
		/// </summary>
		public static TExcelFileFormat GetThemeVersion(TExcelFileFormat fileFormat)
		{
			if (fileFormat <= TExcelFileFormat.v2010) return TExcelFileFormat.v2007;
			if (fileFormat < TExcelFileFormat.v2023) return TExcelFileFormat.v2013;
			return TExcelFileFormat.v2023;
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
