using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A shadow drawn outside a shape. This class is immutable.
	/// </summary>
	public class TOuterShadowEffect
	{
		/// <summary>
		/// Creates an outer shadow.
		/// </summary>
		/// <param name="aShadowColor">Color of the shadow.</param>
		/// <param name="aBlurRadius">Radius of the blur, in EMUs.</param>
		/// <param name="aDistance">Distance from the shape to the shadow, in EMUs.</param>
		/// <param name="aDirection">Direction in which the shadow moves away from the shape, in degrees.</param>
		/// <param name="aScaleX">Horizontal scale of the shadow (1 is 100%).</param>
		/// <param name="aScaleY">Vertical scale of the shadow (1 is 100%).</param>
		/// <param name="aSkewX">Horizontal skew of the shadow, in degrees.</param>
		/// <param name="aSkewY">Vertical skew of the shadow, in degrees.</param>
		/// <param name="aAlignment">Point of the shape from which the shadow is scaled and skewed.</param>
		/// <param name="aRotateWithShape">Whether the shadow turns when the shape turns.</param>
		public TOuterShadowEffect(TDrawingColor aShadowColor, long aBlurRadius, long aDistance, double aDirection, double aScaleX, double aScaleY, double aSkewX, double aSkewY, TDrawingRectAlign aAlignment, bool aRotateWithShape)
		{
			ShadowColor = aShadowColor;
			BlurRadius = aBlurRadius;
			Distance = aDistance;
			Direction = aDirection;
			ScaleX = aScaleX;
			ScaleY = aScaleY;
			SkewX = aSkewX;
			SkewY = aSkewY;
			Alignment = aAlignment;
			RotateWithShape = aRotateWithShape;
		}

		/// <summary>Color of the shadow.</summary>
		public TDrawingColor ShadowColor { get; }

		/// <summary>Radius of the blur, in EMUs.</summary>
		public long BlurRadius { get; }

		/// <summary>Distance from the shape to the shadow, in EMUs.</summary>
		public long Distance { get; }

		/// <summary>Direction in which the shadow moves away from the shape, in degrees.</summary>
		public double Direction { get; }

		/// <summary>Horizontal scale of the shadow (1 is 100%).</summary>
		public double ScaleX { get; }

		/// <summary>Vertical scale of the shadow (1 is 100%).</summary>
		public double ScaleY { get; }

		/// <summary>Horizontal skew of the shadow, in degrees.</summary>
		public double SkewX { get; }

		/// <summary>Vertical skew of the shadow, in degrees.</summary>
		public double SkewY { get; }

		/// <summary>Point of the shape from which the shadow is scaled and skewed.</summary>
		public TDrawingRectAlign Alignment { get; }

		/// <summary>Whether the shadow turns when the shape turns.</summary>
		public bool RotateWithShape { get; }

		/// <summary>Two shadows are equal when all their properties are.</summary>
		public override bool Equals(object obj)
		{
			TOuterShadowEffect o = obj as TOuterShadowEffect;
			if (o == null) return false;
			return ShadowColor == o.ShadowColor && BlurRadius == o.BlurRadius && Distance == o.Distance && Direction == o.Direction
				&& ScaleX == o.ScaleX && ScaleY == o.ScaleY && SkewX == o.SkewX && SkewY == o.SkewY && Alignment == o.Alignment && RotateWithShape == o.RotateWithShape;
		}

		/// <summary>Hash code of the shadow.</summary>
		public override int GetHashCode()
		{
			return HashCode.Combine(HashCode.Combine(ShadowColor, BlurRadius, Distance, Direction, ScaleX), HashCode.Combine(ScaleY, SkewX, SkewY, Alignment, RotateWithShape));
		}
	}
}
