using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A brush that fills with a gradient along a line through a rectangle.
	/// </summary>
	public abstract class TUILinearGradientBrush: TUIBrush
	{
		#region Create
		/// <summary>
		/// Creates a linear gradient brush of this build's graphics, going from aColor1 to aColor2
		/// across aRect, turned aAngle degrees clockwise. When aIsAngleScalable is true, the angle is
		/// stretched with the rectangle, so a 45 degree gradient runs along its diagonal.
		/// </summary>
		public static TUILinearGradientBrush Create(TUIRectangle aRect, TUIColor aColor1, TUIColor aColor2, double aAngle, bool aIsAngleScalable)
		{
			return new FlexCel.Draw.TGdipUILinearGradientBrush(aRect, aColor1, aColor2, aAngle, aIsAngleScalable);
		}
		#endregion

		#region Abstract members
		/// <summary>
		/// The rectangle the gradient spans.
		/// </summary>
		public abstract TUIRectangle Rectangle { get; }

		/// <summary>
		/// The transform of the gradient as [m11, m12, m21, m22, dx, dy].
		/// </summary>
		public abstract double[] TransformElements { get; }

		/// <summary>
		/// The colors of the gradient and their positions, from 0 at the start to 1 at the end.
		/// </summary>
		public abstract TUIColorBlend InterpolationColors { get; set; }

		/// <summary>
		/// Reverses the gradient: the end color goes to the start.
		/// </summary>
		public abstract void InvertBlend();
		#endregion

		#region Methods
		/// <summary>
		/// Makes the gradient go from the start color at both ends to the end color at focus (0 to
		/// 1), falling off along a bell curve.
		/// </summary>
		public void SetSigmaBellShape(double focus)
		{
			TUIColorBlend cb = InterpolationColors;
			if (cb == null || cb.Count == 0) return;
			InterpolationColors = TUIColorBlend.SigmaBell(cb[0].Color, cb[cb.Count - 1].Color, focus);
		}

		/// <summary>
		/// Returns the transform [m11, m12, m21, m22, dx, dy] that turns a horizontal gradient across
		/// aRect by aAngle degrees around the center of aRect. When aIsAngleScalable is true, the
		/// angle is measured in the space of the rectangle, so it stretches with its proportions.
		/// </summary>
		public static double[] CalculateTransformElements(TUIRectangle aRect, double aAngle, bool aIsAngleScalable)
		{
			double Alpha = aAngle * Math.PI / 180;
			double Cos = Math.Cos(Alpha);
			double Sin = Math.Sin(Alpha);
			double cx = aRect.Left + aRect.Width / 2;
			double cy = aRect.Top + aRect.Height / 2;

			double m11, m12, m21, m22;
			if (aIsAngleScalable && aRect.Width != 0 && aRect.Height != 0)
			{
				// Rotation done in a unit square: scale to the square, rotate, scale back.
				double sx = aRect.Width;
				double sy = aRect.Height;
				m11 = Cos;
				m12 = Sin * sy / sx;
				m21 = -Sin * sx / sy;
				m22 = Cos;
			}
			else
			{
				m11 = Cos;
				m12 = Sin;
				m21 = -Sin;
				m22 = Cos;
			}

			// Keeps the center fixed: p' = M (p - c) + c.
			double dx = cx - (m11 * cx + m21 * cy);
			double dy = cy - (m12 * cx + m22 * cy);
			return new double[] { m11, m12, m21, m22, dx, dy };
		}
		#endregion
	}
}
