using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Limits of Excel and other constants of the engine. The row and column limits follow <see cref="ExcelVersion"/>.
/// </summary>
public static class FlxConsts
{
	#region Version
	private static TExcelVersion FExcelVersion = TExcelVersion.v2007;
	private static bool FKeepXlsFullRanges;

	/// <summary>
	/// Version of Excel whose limits the engine follows. With v97_2003 a sheet has 65,536 rows and 256 columns.
	/// </summary>
	public static TExcelVersion ExcelVersion { get { return FExcelVersion; } set { FExcelVersion = value; } }

	/// <summary>
	/// When false (the default), a range of an xls file that ends at row 65,536 or column 256 (the last ones of
	/// xls) is read as ending at the last row or column of <see cref="ExcelVersion"/>. When true it keeps its
	/// xls end.
	/// </summary>
	public static bool KeepXlsFullRanges { get { return FKeepXlsFullRanges; } set { FKeepXlsFullRanges = value; } }
	#endregion

	#region Sheet size
	/// <summary>
	/// Last row of a sheet, 0-based (65,535 in xls, 1,048,575 in newer versions).
	/// </summary>
	public static int Max_Rows => FExcelVersion == TExcelVersion.v97_2003 ? Max_Rows97_2003 : Max_Rows2007;

	/// <summary>
	/// Last column of a sheet, 0-based (255 in xls, 16,383 in newer versions).
	/// </summary>
	public static int Max_Columns => FExcelVersion == TExcelVersion.v97_2003 ? Max_Columns97_2003 : Max_Columns2007;

	/// <summary>
	/// Number of rows of a sheet.
	/// </summary>
	public static int MaxRowCount => Max_Rows + 1;

	/// <summary>
	/// Number of columns of a sheet.
	/// </summary>
	public static int MaxColCount => Max_Columns + 1;

	/// <summary>
	/// Last row of an xls sheet, 0-based.
	/// </summary>
	public const int Max_Rows97_2003 = 65535;

	/// <summary>
	/// Last column of an xls sheet, 0-based.
	/// </summary>
	public const int Max_Columns97_2003 = 255;

	/// <summary>
	/// Last row of an xlsx sheet, 0-based.
	/// </summary>
	public const int Max_Rows2007 = 1048575;

	/// <summary>
	/// Last column of an xlsx sheet, 0-based.
	/// </summary>
	public const int Max_Columns2007 = 16383;
	#endregion

	#region Other limits
	/// <summary>
	/// Longest string constant inside a formula.
	/// </summary>
	public const int Max_FormulaStringConstant = 255;

	/// <summary>
	/// Longest string constant inside an array of a formula.
	/// </summary>
	public const int Max_FormulaStringConstantInArray = 255;

	/// <summary>
	/// Longest formula text.
	/// </summary>
	public const int Max_FormulaLen = 8192;

	/// <summary>
	/// Longest formula text in xls.
	/// </summary>
	public const int Max_FormulaLen97_2003 = 1024;

	/// <summary>
	/// Smallest font size in points.
	/// </summary>
	public const int Min_FontSize = 1;

	/// <summary>
	/// Largest font size in points.
	/// </summary>
	public const int Max_FontSize = 409;

	/// <summary>
	/// Highest row, in row units (1/20 of a point).
	/// </summary>
	public const int MaxRowHeight = 8192;

	/// <summary>
	/// Row units (1/20 of a point) per point.
	/// </summary>
	public const int RowMult = 20;

	/// <summary>
	/// Longest title of a data validation input box.
	/// </summary>
	public const int Max_DvInputTitleLen = 32;

	/// <summary>
	/// Longest text of a data validation input box.
	/// </summary>
	public const int Max_DvInputTextLen = 255;

	/// <summary>
	/// Longest title of a data validation error box.
	/// </summary>
	public const int Max_DvErrorTitleLen = 32;

	/// <summary>
	/// Longest text of a data validation error box.
	/// </summary>
	public const int Max_DvErrorTextLen = 225;

	/// <summary>
	/// Most series in a chart.
	/// </summary>
	public const int Max_ChartSeries = 255;

	/// <summary>
	/// Longest author name of a comment.
	/// </summary>
	public const int Max_CommentAuthor = 54;

	/// <summary>
	/// Resolution, in dots per inch, of the images the engine creates.
	/// </summary>
	public const int DpiForImages = 96;
	#endregion

	#region Other names of ExcelVersion
	/// <summary>Same as <see cref="ExcelVersion"/>.</summary>
	public static TExcelVersion Ambdata => FExcelVersion;
	/// <summary>Same as <see cref="ExcelVersion"/>.</summary>
	public static TExcelVersion Clustered => FExcelVersion;
	/// <summary>Same as <see cref="ExcelVersion"/>.</summary>
	public static TExcelVersion CodeWrite => FExcelVersion;
	/// <summary>Same as <see cref="ExcelVersion"/>.</summary>
	public static TExcelVersion Country => FExcelVersion;
	/// <summary>Same as <see cref="ExcelVersion"/>.</summary>
	public static TExcelVersion Definition => FExcelVersion;
	/// <summary>Same as <see cref="ExcelVersion"/>.</summary>
	public static TExcelVersion Hidden => FExcelVersion;
	/// <summary>Same as <see cref="ExcelVersion"/>.</summary>
	public static TExcelVersion Indices => FExcelVersion;
	/// <summary>Same as <see cref="ExcelVersion"/>.</summary>
	public static TExcelVersion Payment => FExcelVersion;
	/// <summary>Same as <see cref="ExcelVersion"/>.</summary>
	public static TExcelVersion RoleIndexMask => FExcelVersion;
	/// <summary>Same as <see cref="ExcelVersion"/>.</summary>
	public static TExcelVersion StatePrep => FExcelVersion;
	/// <summary>Same as <see cref="ExcelVersion"/>.</summary>
	public static TExcelVersion TabControl1 => FExcelVersion;
	#endregion

	#region Other names of KeepXlsFullRanges
	/// <summary>Same as <see cref="KeepXlsFullRanges"/>.</summary>
	public static bool AllRequired => FKeepXlsFullRanges;
	/// <summary>Same as <see cref="KeepXlsFullRanges"/>.</summary>
	public static bool BeginLine => FKeepXlsFullRanges;
	/// <summary>Same as <see cref="KeepXlsFullRanges"/>.</summary>
	public static bool ColumnSecret => FKeepXlsFullRanges;
	/// <summary>Same as <see cref="KeepXlsFullRanges"/>.</summary>
	public static bool OriginalStream => FKeepXlsFullRanges;
	/// <summary>Same as <see cref="KeepXlsFullRanges"/>.</summary>
	public static bool PInvokeMethod => FKeepXlsFullRanges;
	/// <summary>Same as <see cref="KeepXlsFullRanges"/>.</summary>
	public static bool TargetRole => FKeepXlsFullRanges;
	/// <summary>Same as <see cref="KeepXlsFullRanges"/>.</summary>
	public static bool VirtualSize => FKeepXlsFullRanges;
	/// <summary>Same as <see cref="KeepXlsFullRanges"/>.</summary>
	public static bool FireMethod => FKeepXlsFullRanges;
	#endregion

	#region Other names of DpiForImages
	/// <summary>Same as <see cref="DpiForImages"/>.</summary>
	public const int BodyBlock = DpiForImages;
	/// <summary>Same as <see cref="DpiForImages"/>.</summary>
	public const int Children = DpiForImages;
	/// <summary>Same as <see cref="DpiForImages"/>.</summary>
	public const int CommentType = DpiForImages;
	/// <summary>Same as <see cref="DpiForImages"/>.</summary>
	public const int DiagObject = DpiForImages;
	/// <summary>Same as <see cref="DpiForImages"/>.</summary>
	public const int Extensions = DpiForImages;
	/// <summary>Same as <see cref="DpiForImages"/>.</summary>
	public const int FNaked = DpiForImages;
	/// <summary>Same as <see cref="DpiForImages"/>.</summary>
	public const int FinallyBlock = DpiForImages;
	/// <summary>Same as <see cref="DpiForImages"/>.</summary>
	public const int LastMouseXY = DpiForImages;
	/// <summary>Same as <see cref="DpiForImages"/>.</summary>
	public const int MODIFIER = DpiForImages;
	/// <summary>Same as <see cref="DpiForImages"/>.</summary>
	public const int SelectionMode = DpiForImages;
	/// <summary>Same as <see cref="DpiForImages"/>.</summary>
	public const int Stopping = DpiForImages;
	/// <summary>Same as <see cref="DpiForImages"/>.</summary>
	public const int VariableA = DpiForImages;
	/// <summary>Same as <see cref="DpiForImages"/>.</summary>
	public const int Normals = DpiForImages;
	#endregion
}
