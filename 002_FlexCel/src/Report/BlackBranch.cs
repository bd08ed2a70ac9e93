/*
 * Groups a string, an Authority and a TOneCellValue in one struct.
 */
using FlexCel.Core;


namespace FlexCel.Report
{
	internal struct BlackBranch
	{
		public string IsReadMode;
		public Authority Synchronized;
		public TOneCellValue EndCol;
	}
}
