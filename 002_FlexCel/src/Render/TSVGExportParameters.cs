using System.IO;

namespace FlexCel.Render
{
	/// <summary>
	/// Where <see cref="FlexCelSVGExport.SaveAsImage"/> writes one page: the caller sets <see cref="FileStream"/>.
	/// </summary>
	public class TSVGExportParameters
	{
		internal TSVGExportParameters(int pageNumber, int totalPages)
		{
			PageNumber = pageNumber;
			TotalPages = totalPages;
		}

		/// <summary>
		/// The page being written, from 1.
		/// </summary>
		public int PageNumber { get; }

		/// <summary>
		/// Number of pages of the sheet.
		/// </summary>
		public int TotalPages { get; }

		/// <summary>
		/// Stream the SVG of the page is written to. It is left open. A page whose stream is left null is not written.
		/// </summary>
		public Stream FileStream { get; set; }
	}
}
