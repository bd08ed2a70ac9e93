using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A gradient whose colors change along a straight line. This class is immutable.
	/// </summary>
	public class TDrawingLinearGradient : TDrawingGradientDef
	{
		/// <summary>
		/// Creates a linear gradient.
		/// </summary>
		/// <param name="aAngle">Direction of the gradient in degrees, clockwise from left to right.</param>
		/// <param name="aScaled">Whether the angle is scaled with the shape, when the shape is not square.</param>
		public TDrawingLinearGradient(double aAngle, bool aScaled)
		{
			Angle = aAngle;
			Scaled = aScaled;
		}

		/// <summary>Direction of the gradient in degrees, clockwise from left to right.</summary>
		public double Angle { get; }

		/// <summary>Whether the angle is scaled with the shape, when the shape is not square.</summary>
		public bool Scaled { get; }

		/// <summary>Two linear gradients are equal when their angle and scaling are.</summary>
		public override bool Equals(object obj)
		{
			TDrawingLinearGradient o = obj as TDrawingLinearGradient;
			return o != null && Angle == o.Angle && Scaled == o.Scaled;
		}

		/// <summary>Hash code of the gradient.</summary>
		public override int GetHashCode()
		{
			return HashCode.Combine(Angle, Scaled);
		}
	}
}
