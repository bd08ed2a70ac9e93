namespace FlexCel.Core
{
	public partial class TObjectProperties
	{
		#region Text body
		/// <summary>
		/// The text of the object as the drawing keeps it: the rich text, how it sits in its box (body properties)
		/// and its text language. A field, so that its parts are set in place.
		/// </summary>
		internal TShapeTextBody TextBody;

		partial void CloneText(TObjectProperties result)
		{
			result.TextBody = TextBody.PeekMessage();
		}

		/// <summary>
		/// The text of the object as a cell's rich string, with the fonts of the workbook, or null when it has none.
		/// The theme font of the shape, when it has one, is the font of text that has no font of its own.
		/// </summary>
		internal TRichString CreateIndex(ExcelFile xls)
		{
			if (TextBody.Text == null) return null;
			return TextBody.Text.ToRichString(xls, LpszClass == null ? null : LpszClass.ShapeThemeFont);
		}
		#endregion
	}
}
