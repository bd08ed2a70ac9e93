/*
 * A singleton LinearDiamond whose ResolveView wraps the reader and workbook in a CollectionInfo.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Radial: LinearDiamond
	{
		internal static readonly LinearDiamond Rectangular = new Radial();

		internal override Interface ResolveView(TXlsxValueAxis reader, ExcelFile xls)
		{
			return new CollectionInfo(reader, xls, null, null);
		}
	}
}
