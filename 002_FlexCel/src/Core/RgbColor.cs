namespace FlexCel.Core
{
	/// <summary>
	/// A comment read from the comments part of a sheet, kept by the id of its shape in
	/// <see cref="ChainsawTarget.LastLineEnd"/> until the legacy drawing that shows it is read: its cell, text and author.
	/// </summary>
	internal class RgbColor
	{
		internal readonly TCellAddress Cell;
		internal readonly TRichString Text;
		internal readonly string Author;

		internal RgbColor(TCellAddress cell, TRichString text, string author)
		{
			Cell = cell;
			Text = text;
			Author = author;
		}
	}
}
