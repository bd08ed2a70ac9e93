namespace FlexCel.Core
{
	public partial class TGradientFill
	{
		#region Flip and gradient definition
		/// <summary>
		/// Creates a gradient fill with the way its tiles flip and how its colors change across the shape.
		/// </summary>
		/// <param name="tileRect">Area the gradient is drawn in, or null for the whole shape.</param>
		/// <param name="rotateWithShape">Whether the gradient turns when the shape turns.</param>
		/// <param name="flip">How the gradient is flipped when it repeats to fill the shape.</param>
		/// <param name="gradientStops">Colors of the gradient, by position.</param>
		/// <param name="gradientDef">Whether the colors change along a line or along a path; null when not set.</param>
		public TGradientFill(TDrawingRelativeRect? tileRect, bool rotateWithShape, TFlipMode flip, TDrawingGradientStop[] gradientStops, TDrawingGradientDef gradientDef)
			: this(tileRect, rotateWithShape, gradientStops)
		{
			Flip = flip;
			GradientDef = gradientDef;
		}

		/// <summary>How the gradient is flipped when it repeats to fill the shape.</summary>
		public TFlipMode Flip { get; set; }

		/// <summary>Whether the colors change along a line (<see cref="TDrawingLinearGradient"/>) or along a path (<see cref="TDrawingPathGradient"/>); null when not set.</summary>
		public TDrawingGradientDef GradientDef { get; set; }
		#endregion
	}
}
