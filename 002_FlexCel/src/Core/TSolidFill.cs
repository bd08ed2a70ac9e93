namespace FlexCel.Core
{
	/// <summary>
	/// A fill of one color.
	/// </summary>
	public class TSolidFill : TFillStyle
	{
		/// <summary>
		/// Creates a fill of the given color.
		/// </summary>
		public TSolidFill(TDrawingColor color)
		{
			Color = color;
		}

		/// <summary>The color of the fill.</summary>
		public TDrawingColor Color { get; set; }

		/// <inheritdoc />
		public override TFillStyleType FillStyleType
		{
			get { return TFillStyleType.Solid; }
		}
	}
}
