using System;
using System.Drawing;
using FlexCel.Core; using FlexCel.Draw;
#if MONOMAC
using MonoMac.CoreGraphics;
#else
using CoreGraphics;
#endif

namespace FlexCel.Draw 
{
	/// <summary>
	/// Encapsulates a <see cref="FlexCel.Core.TUIBrush"/> object that fills the interior of a path with a color that gradually 
	/// changes.
	/// </summary>
	public class TOSXUIPathGradientBrush: TUIPathGradientBrush
    {
		private CGGradient FBrush;
		private readonly TUIRectangle FRect;
		private TOSXGradientBlend FBlend;
		bool NeedsDispose;
		private TUIColor FSurroundColor;
		private TUIColor FCenterColor;
		private readonly FlexCel.Core.TPointF FCenterPoint;
		private TUIColorBlend FInterpolationColors;
		private readonly bool FIsRectangular;


		internal TOSXUIPathGradientBrush(bool aIsRectangular, TUIRectangle aRect, TPointF aCenterPoint)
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

			if (FBlend.ColorComponents.Length == 0 || FBlend.ColorLocations.Length == 0) return;

            using (CGColorSpace rgb = CGColorSpace.CreateDeviceRGB())
			{
				FBrush = new CGGradient(rgb, FBlend.ColorComponents, FBlend.ColorLocations);
			}
		}

		/// <summary>
		/// Gets a <see cref="TUIRectangle"/> that bounds this brush.
		/// </summary>
		public override TUIRectangle Rectangle
		{
			get {return FRect;}
		}

		/// <summary>
		/// Array of multipliers to apply to this brush before painting.
		/// </summary>
		public override double[] TransformElements
		{
			get { return new double[]{1, 0, 0, 1, 0, 0};}
		}

		/// <summary>
		/// Gets whether the results of gradient brush are clipped rectangular or nonrectangular
		/// shapes.
		/// </summary>
		public override bool IsRectangular
		{
			get {return FIsRectangular;}
		}

        /// <summary>
        /// Gets or sets an <see cref="FlexCel.Core.TUIColorBlend"/> that defines a multicolor linear gradient.
        /// </summary>
        /// <returns>The <see cref="FlexCel.Core.TUIColorBlend"/> that defines a multicolor radial gradient.
        /// </returns>
        public override TUIColorBlend InterpolationColors
        {
            get
            {
                if (FInterpolationColors == null)
                {
                    FInterpolationColors = FBlend.CreateInterpolationColors(true);
                }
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
		/// Inverts the gradient blend.
		/// </summary>
		public override void InvertBlend()
		{
			ReleaseGradient();
			FBlend.SetInterpolationColors(InterpolationColors, false);
			if (FInterpolationColors != null && FInterpolationColors.Count > 0)
			{
				FCenterColor = FInterpolationColors[0].Color;
				FSurroundColor = FInterpolationColors[FInterpolationColors.Count-1].Color;
			}
			FInterpolationColors = null;
		}

		/// <summary>
		/// Gets the center point of this path gradient brush.
		/// </summary>
		public override TPointF CenterPoint
		{
			get {return FCenterPoint;}
		}

		/// <summary>
		/// Gets or sets the <see cref="TUIColor"/> at the center of a path gradient.
		/// </summary>
		public override TUIColor CenterColor
		{
			get {return FCenterColor;}
			set 
			{
				FCenterColor = value;
				ReleaseGradient();
				FBlend.Set2Colors(FCenterColor, SurroundColor);
				FInterpolationColors = null;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="TUIColor"/> that corresponds to the boundary of a path gradient.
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


		/// <summary>
		/// Gets or sets the handle used by this object when drawing a path.
		/// </summary>
		public object Handle
		{
			get 
			{
				CreateGradient();
				return FBrush;
			}
		}


		protected override void Dispose(bool disposing) 
		{
			if (disposing && FBrush != null && NeedsDispose) FBrush.Dispose();
		}
	
	
		internal void DrawPath(CGContext Canvas, CGPathDrawingMode dMode)
		{
			if (dMode == CGPathDrawingMode.EOFillStroke || dMode == CGPathDrawingMode.EOFill)
			{
				using (CGPath p = Canvas.CopyPath())
				{
					Canvas.SaveState();
					Canvas.Clip();
					CGPoint from = CenterPoint;
					TPointF rectCenter = new TPointF(FRect.X + FRect.Width / 2, FRect.Y + FRect.Height / 2);
					double width = FRect.Width / 2 + Math.Abs(rectCenter.X - CenterPoint.X);
					double height = FRect.Height / 2 + Math.Abs(rectCenter.Y - CenterPoint.Y);
					Canvas.DrawRadialGradient((CGGradient)Handle, from, 0, from, (nfloat)Math.Sqrt(Math.Pow(width, 2) + Math.Pow(height, 2)), CGGradientDrawingOptions.DrawsAfterEndLocation | CGGradientDrawingOptions.DrawsBeforeStartLocation);
					Canvas.RestoreState();
					Canvas.AddPath(p);
				}
			}
			if (dMode == CGPathDrawingMode.Stroke || dMode == CGPathDrawingMode.EOFillStroke)
			{
				Canvas.DrawPath(CGPathDrawingMode.Stroke);
			}

		}
    }
}
