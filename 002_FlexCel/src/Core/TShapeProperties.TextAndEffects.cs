namespace FlexCel.Core
{
	public partial class TShapeProperties
	{
		#region Text
		/// <summary>Text of the shape.</summary>
		public TDrawingRichString Text { get; set; }

		/// <summary>
		/// The text as rich text with the fonts of workbook, or null when the shape has no text.
		/// </summary>
		public TRichString TextAsRichString(ExcelFile workbook)
		{
			if (Text == null) return null;
			return Text.ToRichString(workbook, ShapeThemeFont);
		}

		/// <summary>What happens to text that does not fit the width of the shape.</summary>
		public TTextHorzOverflow TextHorizontalOverflow { get; set; }

		/// <summary>What happens to text that does not fit the height of the shape.</summary>
		public TTextVertOverflow TextVerticalOverflow { get; set; }
		#endregion

		#region Index
		/// <summary>
		/// Index of the object in its sheet, kept on the properties by the renderers that collect them, which order and
		/// find the objects by it.
		/// </summary>
		internal int ObjectIndex { get; set; }
		#endregion

		#region Effects
		/// <summary>Effects of the shape, such as its shadow, for shapes that have them given as DrawingML; null when none are set.</summary>
		public TEffectStyle ShapeEffects { get; set; }
		#endregion
	}
}
