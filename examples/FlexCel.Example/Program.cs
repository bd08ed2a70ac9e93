using System;
using System.IO;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Example
{
	/// <summary>
	/// Formats a few values with cell number formats and writes them on a one-page PDF.
	/// Usage: FlexCel.Example.exe [output.pdf]
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string path = args.Length > 0 ? args[0] : "example.pdf";
			object[][] cells =
			{
				new object[] { 1234.5, "#,##0.00" },
				new object[] { -0.125, "0.0%;(0.0%)" },
				new object[] { new DateTime(2026, 12, 13), "yyyy-mm-dd" },
				new object[] { "text", "0.00;-0.00;0;\"[\"@\"]\"" },
			};

			PdfWriter pdf = new PdfWriter();
			using (FileStream fs = new FileStream(path, FileMode.Create))
			{
				pdf.BeginDoc(fs);
				pdf.NewPage();
				using (TUIBrush brush = TUISolidBrush.Create(TUIColor.FromArgb(0, 0, 0)))
				using (TUIFont font = TUIFont.Create("Arial", 12))
				{
					for (int i = 0; i < cells.Length; i++)
					{
						string text = TFlxNumberFormat.FormatValue(cells[i][0], (string)cells[i][1], null);
						Console.WriteLine(cells[i][1] + " -> " + text);
						pdf.DrawString(text, font, brush, 72, 72 + 18 * i);
					}
				}
				pdf.EndDoc();
			}
			Console.WriteLine("Wrote " + path);
			return 0;
		}
	}
}
