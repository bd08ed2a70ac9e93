using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Arguments of <see cref="IHtmlFontEvent.DoHtmlFont"/>: a font of the workbook and the font family that the HTML will name for it.
	/// </summary>
	public class HtmlFontEventArgs : EventArgs
	{
		private readonly ExcelFile FWorkbook;
		private readonly TFlxFont FCellFont;
		private string FFontFamily;

		/// <summary>
		/// Creates the arguments.
		/// </summary>
		/// <param name="aWorkbook">Workbook that is exported.</param>
		/// <param name="aCellFont">Font of the cell, header or footer.</param>
		/// <param name="aFontFamily">Font family that will be written.</param>
		public HtmlFontEventArgs(ExcelFile aWorkbook, TFlxFont aCellFont, string aFontFamily)
		{
			FWorkbook = aWorkbook;
			FCellFont = aCellFont;
			FFontFamily = aFontFamily;
		}

		/// <summary>
		/// Workbook that is exported.
		/// </summary>
		public ExcelFile Workbook { get { return FWorkbook; } }

		/// <summary>
		/// Font of the cell, header or footer.
		/// </summary>
		public TFlxFont CellFont { get { return FCellFont; } }

		/// <summary>
		/// Font family written in the HTML, as in "Arial,sans-serif". Set it to write another one.
		/// </summary>
		public string FontFamily { get { return FFontFamily; } set { FFontFamily = value; } }
	}
}
