using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Excel version that xls files are written for.
	/// </summary>
	public enum TXlsBiffVersion
	{
		/// <summary>
		/// Excel 2003: Excel 2007 and newer features are left out.
		/// </summary>
		Excel2003 = 0,

		/// <summary>
		/// Excel 2007 and newer: their extra records are written.
		/// </summary>
		Excel2007 = 1
	}
}
