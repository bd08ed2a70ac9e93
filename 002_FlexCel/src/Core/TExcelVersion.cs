using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Version of Excel whose limits and behaviour the engine follows.
/// </summary>
public enum TExcelVersion
{
	/// <summary>
	/// Excel 97 to 2003 (xls): 65,536 rows and 256 columns.
	/// </summary>
	v97_2003,

	/// <summary>
	/// Excel 2007 and newer (xlsx): 1,048,576 rows and 16,384 columns.
	/// </summary>
	v2007
}
