namespace FlexCel.Core
{
	/// <summary>
	/// A gradient fill of a drawing: its colors by position and whether it turns with the shape.
	/// </summary>
	public partial class TGradientFill : TFillStyle
	{
		/// <summary>
		/// Creates a gradient fill.
		/// </summary>
		public TGradientFill(TDrawingRelativeRect? tileRect, bool rotateWithShape, TDrawingGradientStop[] gradientStops)
		{
			TileRect = tileRect;
			RotateWithShape = rotateWithShape;
			GradientStops = gradientStops;
		}

		/// <summary>Area the gradient is drawn in, or null for the whole shape.</summary>
		public TDrawingRelativeRect? TileRect { get; set; }

		/// <summary>The gradient turns when the shape turns.</summary>
		public bool RotateWithShape { get; set; }

		/// <summary>Colors of the gradient, by position.</summary>
		public TDrawingGradientStop[] GradientStops { get; set; }

		/// <inheritdoc />
		public override TFillStyleType FillStyleType
		{
			get { return TFillStyleType.Gradient; }
		}

		/// <inheritdoc />
		public override object Clone()
		{
			TGradientFill result = (TGradientFill)MemberwiseClone();
			if (GradientStops != null) result.GradientStops = (TDrawingGradientStop[])GradientStops.Clone();
			return result;
		}
	}
}
