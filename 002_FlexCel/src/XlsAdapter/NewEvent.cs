/*
 * Bundles an array of xlsx attributes with three strings in one struct.
 */
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.Render;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	internal struct NewEvent
	{
		internal TXlsxAttribute[] ObjectList;
		internal string HighAscii, Postpend, CanWrite;
	}
}
