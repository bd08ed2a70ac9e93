using System;
using System.IO;
using System.Web.UI;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;

namespace FlexCel.AspNet.Example
{
	/// <summary>
	/// Makes a workbook with a few formatted values, exports its sheet as a whole HTML page and as a partial export,
	/// then renders each control of FlexCel.AspNet into an HtmlTextWriter, as a host page does in its head, and prints
	/// what each one writes, followed by the body of the partial export.
	/// Usage: FlexCelAspNet.Example.exe [output.htm]
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string path = args.Length > 0 ? args[0] : "example.htm";

			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "Item");
			xls.SetCellValue(1, 2, "Price");
			xls.SetCellValue(2, 1, "Apples");
			xls.SetCellValue(2, 2, 1234.5);
			TFlxFormat fmt = xls.GetDefaultFormat;
			fmt.Font.Style = TFlxFontStyles.Bold;
			xls.SetCellFormat(1, 1, 1, 2, xls.AddFormat(fmt));
			fmt = xls.GetDefaultFormat;
			fmt.Format = "#,##0.00";
			xls.SetCellFormat(2, 2, xls.AddFormat(fmt));

			FlexCelHtmlExport html = new FlexCelHtmlExport(xls, true);
			html.Export(path, null, null);
			Console.WriteLine("Wrote " + path);

			TPartialExportState state = new TPartialExportState();
			html.PartialExportAdd(state, null, null);

			Control[] controls = { new HeadersControl(state), new PartialExportHeadersControl(state), new SavedHeadersControl(state) };
			foreach (Control control in controls)
			{
				using (StringWriter sw = new StringWriter())
				using (HtmlTextWriter writer = new HtmlTextWriter(sw))
				{
					control.RenderControl(writer);
					writer.Flush();
					Console.WriteLine(control.GetType().Name + " writes:");
					Console.WriteLine(sw.ToString());
				}
			}

			using (StringWriter body = new StringWriter())
			{
				state.SaveBody(body, 0, null);
				Console.WriteLine("Body of the page:");
				Console.WriteLine(body.ToString());
			}
			return 0;
		}
	}
}
