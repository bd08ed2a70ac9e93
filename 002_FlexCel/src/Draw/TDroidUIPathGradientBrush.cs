using System;
using FlexCel.Core;
using Android.Graphics;

#nullable disable
#pragma warning disable CS3001
namespace FlexCel.Draw
{
	/// <summary>
	/// Summary description for TDroidUIPathGradientBrush.
	/// </summary>
	public class TDroidUIPathGradientBrush : TUIPathGradientBrush
	{
		private RadialGradient FBrush;
		private TUIRectangle FRect;
		private TDroidGradientBlend FBlend;
		private readonly bool NeedsDispose;
		private TUIColor FSurroundColor;
		private TUIColor FCenterColor;
		private TPointF FCenterPoint;
		private TUIColorBlend FInterpolationColors;
		private readonly bool FIsRectangular;

		#region Constructors
    


		/// <summary>
		/// No colours are set in the constructor; until CenterColor or SurroundColor is assigned,
		/// FBlend arrays are null and CreateGradient would fail on their Length.
		/// </summary>
		internal TDroidUIPathGradientBrush(bool aIsRectangular, TUIRectangle aRect, TPointF aCenterPoint)
		{
			NeedsDispose = true;
			FRect = aRect;
			FIsRectangular = aIsRectangular;
			FCenterPoint = aCenterPoint;
		}

		private void ReleaseGradient()
		{
			if (FBrush != null)
			{
				FBrush.Dispose();
				FBrush = null;
			}
		}

		private void CreateGradient()
		{
			if (FBrush != null) return;
			if (FBlend.Colors.Length == 0 || FBlend.ColorLocations.Length == 0) return;

			// The radius reaches the farthest corner of the rectangle from the centre point. For a
			// 10x10 rectangle centred on (5,5) with centre (5,5), dx = dy = 5 and the radius is
			// about 7.07.
			TPointF MidPoint = new TPointF(FRect.X + FRect.Width / 2, FRect.Y + FRect.Height / 2);
			double dx = FRect.Width / 2 + Math.Abs(MidPoint.X - CenterPoint.X);
			double dy = FRect.Height / 2 + Math.Abs(MidPoint.Y - CenterPoint.Y);
			FBrush = new RadialGradient((float)FCenterPoint.X, (float)FCenterPoint.Y, (float)Math.Sqrt(Math.Pow(dx, 2) + Math.Pow(dy, 2)), FBlend.Colors, FBlend.ColorLocations, Shader.TileMode.Repeat);
		}
		#endregion

		#region PublicProperties

		/// <summary>
		/// Returns the rectangle that defines this gradient's boundary.
		/// </summary>
		public override TUIRectangle Rectangle
		{
			get {return FRect;}
		}


		/// <summary>
		/// Gets a bool that indicates if the object is composed by one or multiple rectangles.
		/// </summary>
		public override bool IsRectangular
		{
			get {return FIsRectangular;}
		}

		/// <summary>
		/// Transformation Matrix (array of 6 doubles composed of mij).
		/// Matrix multiplication is used to set up the brush transform.
		/// Given a point (x, y) in the coordinate system, and a transform matrix M, the transformed point (x', y') is :
		/// <code>
		/// x' = m11 * x + m12 * y + m13
		/// y' = m21 * x + m22 * y + m23
		/// </code>
		/// </summary>
		/// <remarks>For win32 applications, the value of M is determined from the current transform by calling Graphics.Transform. Any subsequent call to Graphics.Transform does not affect the transform property of the PathGradientBrush object.
		/// If you transform the texture by using the transformElements object parameter, the transformation is applied after the transform in the Graphics object.</remarks>
		public override double[] TransformElements
		{
			get {return new double[]{1, 0, 0, 1, 0, 0};} //Transformation is not supported in Android.
		}

		/// <summary>
		/// Multicolor gradient pattern.
		/// </summary>
		/// <remarks>
		/// Colors can be set from near (0) to far (1) or from far (0) to near (1)
		/// </remarks>
		public override TUIColorBlend InterpolationColors
		{
			// The stored blend runs from the surround colour to the centre colour, while Android's
			// radial gradient runs from the centre outwards, so reads and writes invert it.
			get
			{
				if (FInterpolationColors == null) 
					FInterpolationColors = FBlend.CreateInterpolationColors(true);
				
				return FInterpolationColors;
			}
			set
			{
				FInterpolationColors = value;
				ReleaseGradient();
				FBlend.SetInterpolationColors(value, true);
			}
		}

		/// <summary>
		/// Exchanges the CenterColor and SurroundColor.
		/// </summary>
		public override void InvertBlend()
		{
			ReleaseGradient();
			// Writing the blend without inversion reverses the stored order, so the centre and
			// surround colours swap.
			FBlend.SetInterpolationColors(InterpolationColors, false);

			if (FInterpolationColors != null && FInterpolationColors.Count > 0) 
			{
				// The centre and surround colours are taken from the ends of the blend read before
				// the swap.
				FCenterColor = FInterpolationColors[0].Color;
				FSurroundColor = FInterpolationColors[FInterpolationColors.Count - 1].Color;
			}

			FInterpolationColors = null;
		}

		/// <summary>
		/// Returns The point that corresponds to the center of any inscribing paths represented by this PathGradientBrush object.
		/// </summary>
		public override TPointF CenterPoint
		{
			get {return FCenterPoint;}
		}

		/// <summary>
		/// Color at the center point of the PathGradientBrush object.
		/// </summary>
		public override TUIColor CenterColor
		{
			get {return FCenterColor;}
			set
			{
				FCenterColor = value;
				ReleaseGradient();
				// Replaces any multi-stop blend with a plain two-colour gradient from centre to
				// surround.
				FBlend.Set2Colors(FCenterColor, SurroundColor);
				FInterpolationColors = null;
			}
		}

		/// <summary>
		/// Color at the surrounding border of the PathGradientBrush object.
		/// </summary>
		public override TUIColor SurroundColor
		{
			get {return FSurroundColor;}
			set
			{
				FSurroundColor = value;
				ReleaseGradient();
				FBlend.Set2Colors(FCenterColor, SurroundColor);
				FInterpolationColors = null;
			}
		}
		#endregion
		#region Privates	
 
		internal override void SetPaint(Paint pnt)
		{
			CreateGradient();
			pnt.SetShader(FBrush);
		}
	
		internal override void SetPaint(SkiaSharp.SKPaint pnt)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (FBrush != null && NeedsDispose) FBrush.Dispose();
			}
		}
		#endregion
	}
}
