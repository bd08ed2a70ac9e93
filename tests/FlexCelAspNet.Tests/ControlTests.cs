/*
 * Builds a one-sheet workbook with a bold cell and adds it to a partial HTML export state. Each
 * headers control is then rendered over that state through a page writer. The rendered text must
 * begin with a style block, carry the bold rule and equal what the state's SaveRelevantHeaders
 * writes, while an empty state renders nothing.
 */
using System.IO;
using System.Web.UI;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using Xunit;

namespace FlexCel.AspNet.Tests
{
	/// <summary>
	/// Each control, rendered by a page, writes the saved headers of a partial HTML export (the CSS of the sheets
	/// added) and no tag of its own.
	/// </summary>
	public class ControlTests
	{
		private static TPartialExportState ExportBoldCell()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat fmt = xls.GetDefaultFormat;
			fmt.Font.Style = TFlxFontStyles.Bold;
			// AddFormat returns the index of the bold format, which SetCellFormat applies to A1 so
			// the export has a bold rule to emit.
			xls.SetCellFormat(1, 1, xls.AddFormat(fmt));
			xls.SetCellValue(1, 1, "Total");

			TPartialExportState state = new TPartialExportState();
			// PartialExportAdd records the sheet's CSS in state, which each control later renders.
			new FlexCelHtmlExport(xls, true).PartialExportAdd(state, null, null);
			return state;
		}

		private static string Render(Control control)
		{
			using (StringWriter sw = new StringWriter())
			using (HtmlTextWriter writer = new HtmlTextWriter(sw))
			{
				control.RenderControl(writer);
				// Flush pushes anything still buffered in the HtmlTextWriter into sw before its
				// text is read.
				writer.Flush();
				return sw.ToString();
			}
		}

		private static void AssertWritesHeaders(TPartialExportState state, Control control)
		{
			string written = Render(control);
			Assert.StartsWith("<style>", written);
			Assert.Contains("font-weight:bold", written);
			StringWriter expected = new StringWriter();
			state.SaveRelevantHeaders(expected);
			// Matching SaveRelevantHeaders' own output exactly shows the control writes nothing
			// before or after the headers.
			Assert.Equal(expected.ToString(), written);
		}

		[Fact]
		public void HeadersControlWritesTheSavedHeaders()
		{
			TPartialExportState state = ExportBoldCell();
			AssertWritesHeaders(state, new HeadersControl(state));
		}

		[Fact]
		public void PartialExportHeadersControlWritesTheSavedHeaders()
		{
			TPartialExportState state = ExportBoldCell();
			AssertWritesHeaders(state, new PartialExportHeadersControl(state));
		}

		[Fact]
		public void SavedHeadersControlWritesTheSavedHeaders()
		{
			TPartialExportState state = ExportBoldCell();
			AssertWritesHeaders(state, new SavedHeadersControl(state));
		}

		[Fact]
		public void ControlOfAnEmptyExportWritesNothing()
		{
			// A state with nothing added renders as empty text, not as an empty style block.
			Assert.Equal("", Render(new HeadersControl(new TPartialExportState())));
		}
	}
}
