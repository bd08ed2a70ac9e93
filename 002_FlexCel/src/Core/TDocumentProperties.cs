using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The document properties (title, author, links base...) of a workbook, as <see cref="ExcelFile.DocumentProperties"/> returns them.
	/// The values live in the workbook: this class reads them through it.
	/// </summary>
	public class TDocumentProperties
	{
		private readonly ExcelFile FWorkbook;

		internal TDocumentProperties(ExcelFile aWorkbook)
		{
			FWorkbook = aWorkbook;
		}

		/// <summary>
		/// A standard document property of the workbook (a string, a DateTime or a number), or null when the file doesn't have it.
		/// </summary>
		public object GetStandardProperty(TPropertyId propertyId)
		{
			return FWorkbook.GetProperty(propertyId);
		}
	}
}
