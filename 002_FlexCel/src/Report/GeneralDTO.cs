/*
 * Bundles a string, an UrlStatus value and one cell value into one struct.
 */
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.Render;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	internal struct GeneralDTO{
		public string Underlying;
		public UrlStatus CommandBus;
		public TOneCellValue StartWord;
    }
}
