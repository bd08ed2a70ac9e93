namespace FlexCel.Core
{
	/// <summary>
	/// A brush that fills with a gradient from the border of a rectangle or ellipse to a center
	/// point. In its blend, position 0 is the border and position 1 the center.
	/// </summary>
	public abstract class TUIPathGradientBrush: TUIBrush
	{
		#region Create
		/// <summary>
		/// Creates a path gradient brush of this build's graphics over aRect, a rectangle when
		/// aIsRectangular is true and the ellipse inside it when not, with its center at
		/// aCenterPoint.
		/// </summary>
		public static TUIPathGradientBrush Create(bool aIsRectangular, TUIRectangle aRect, TPointF aCenterPoint)
		{
			return new FlexCel.Draw.TGdipUIPathGradientBrush(aIsRectangular, aRect, aCenterPoint);
		}
		#endregion

		#region Abstract members
		/// <summary>
		/// The rectangle the gradient spans.
		/// </summary>
		public abstract TUIRectangle Rectangle { get; }

		/// <summary>
		/// True when the border is the rectangle, false when it is the ellipse inside it.
		/// </summary>
		public abstract bool IsRectangular { get; }

		/// <summary>
		/// The transform of the gradient as [m11, m12, m21, m22, dx, dy].
		/// </summary>
		public abstract double[] TransformElements { get; }

		/// <summary>
		/// The colors of the gradient, from the border (0) to the center (1).
		/// </summary>
		public abstract TUIColorBlend InterpolationColors { get; set; }

		/// <summary>
		/// Reverses the gradient: the center color goes to the border.
		/// </summary>
		public abstract void InvertBlend();

		/// <summary>
		/// Where the center color is.
		/// </summary>
		public abstract TPointF CenterPoint { get; set; }

		/// <summary>
		/// Color at the center.
		/// </summary>
		public abstract TUIColor CenterColor { get; set; }

		/// <summary>
		/// Color at the border.
		/// </summary>
		public abstract TUIColor SurroundColor { get; set; }
		#endregion

		#region Methods
		/// <summary>
		/// Makes the gradient go from the surround color at the border and at the center to the
		/// center color at focus (0 to 1), falling off along a bell curve.
		/// </summary>
		public void SetSigmaBellShape(double focus)
		{
			InterpolationColors = TUIColorBlend.SigmaBell(SurroundColor, CenterColor, focus);
		}
		#endregion
	}
}
