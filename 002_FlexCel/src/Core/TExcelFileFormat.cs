using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Excel version of a file: xls (2003 and older) or one of the xlsx versions.
	/// </summary>
	public enum TExcelFileFormat
	{
		/// <summary>
		/// Excel 97 to 2003 (xls).
		/// </summary>
		v2003 = 0,

		/// <summary>
		/// Excel 2007 (xlsx).
		/// </summary>
		v2007 = 1,

		/// <summary>
		/// Excel 2010.
		/// </summary>
		v2010 = 2,

		/// <summary>
		/// Excel 2013.
		/// </summary>
		v2013 = 3,

		/// <summary>
		/// Excel 2016.
		/// </summary>
		v2016 = 4,

		/// <summary>
		/// Excel 2019.
		/// </summary>
		v2019 = 5,

		/// <summary>
		/// Excel 2021.
		/// </summary>
		v2021 = 6,

		/// <summary>
		/// Excel 2023 and newer.
		/// </summary>
		v2023 = 7,

		/// <summary>
		/// The first of the xlsx versions: any version from here on is an xlsx file.
		/// </summary>
		Xlsx = v2007
	}
}
