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
			ThemeVersion = Version2007;
		}

		/// <summary>Version number of the standard theme of Excel 2007 and 2010, as files store it (THEME record, defaultThemeVersion).</summary>
		internal const int Version2007 = 124226;

		/// <summary>Name of the theme.</summary>
		public string Name { get; set; } = "Office Theme";

		/// <summary>
		/// The elements a theme may have after its theme elements (objectDefaults, extraClrSchemeLst, custClrLst,
		/// extLst) as the XML read, one element each, written back unchanged after them; null for none.
		/// </summary>
		internal string[] ExtraXml;

		/// <summary>Parts of the theme.</summary>
		public TThemeElements Elements { get; set; }

		/// <summary>Version number of the standard theme this is, as files store it (dwThemeVersion of the xls THEME record,
		/// defaultThemeVersion of an xlsx workbook); 0 for a theme that is no standard one.</summary>
		public int ThemeVersion { get; set; }

		/// <summary>True when this is the standard theme of Excel 2007 and 2010.</summary>
		public bool IsStandard2007
		{
			get { return ThemeVersion == Version2007; }
		}

		/// <summary>
		/// The version number of the standard theme of a file format, as Excel stores it: 124226 for Excel 2007 and 2010,
		/// 153222 for 2013, 164011 for 2016 to 2021 and 202300 for 2023. The empty workbook templates carry the same numbers.
		/// </summary>
		public static int GetThemeVersion(TExcelFileFormat fileFormat)
		{
			if (fileFormat <= TExcelFileFormat.v2010) return Version2007;
			if (fileFormat == TExcelFileFormat.v2013) return 153222;
			if (fileFormat < TExcelFileFormat.v2023) return 164011;
			return 202300;
		}

		/// <summary>
		/// The oldest file format whose standard theme has this version number: the format of the Excel that
		/// wrote the file (Excel 2007 for a theme with no newer number).
		/// </summary>
		public TExcelFileFormat FileFormat()
		{
			if (ThemeVersion >= GetThemeVersion(TExcelFileFormat.v2023)) return TExcelFileFormat.v2023;
			if (ThemeVersion >= GetThemeVersion(TExcelFileFormat.v2016)) return TExcelFileFormat.v2016;
			if (ThemeVersion >= GetThemeVersion(TExcelFileFormat.v2013)) return TExcelFileFormat.v2013;
			return TExcelFileFormat.v2007;
		}

		/// <summary>
		/// Returns a copy of the theme.
		/// </summary>
		public TTheme Clone()
		{
			TTheme result = (TTheme)MemberwiseClone();
			result.Elements = Elements == null ? null : Elements.Clone();
			return result;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}
	}
}
