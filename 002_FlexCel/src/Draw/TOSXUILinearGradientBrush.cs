using System;
using FlexCel.Core; using FlexCel.Draw;
#if MONOMAC
using MonoMac.CoreGraphics;
#else
using CoreGraphics;
#endif
using System.Drawing;

namespace FlexCel.Draw 
{
    struct TOSXGradientBlend
    {
        public nfloat[] ColorComponents;
        public nfloat[] ColorLocations;

        public void SetColorComponent(int aPos, TUIColor aColor)
        {
            ColorComponents[aPos] = (nfloat)aColor.Rd();
            ColorComponents[aPos + 1] = (nfloat)aColor.Gd();
            ColorComponents[aPos + 2] = (nfloat)aColor.Bd();
            ColorComponents[aPos + 3] = (nfloat)(aColor.A / 255.0);
        }

        public TUIColor GetUIColor(int aPos)
        {
            return TUIColor.FromArgb((int)Math.Round(ColorComponents[aPos + 3] * 255), (int)Math.Round(ColorComponents[aPos] * 255), (int)Math.Round(ColorComponents[aPos + 1] * 255), (int)Math.Round(ColorComponents[aPos + 2] * 255));
        }

        public void Set2Colors(TUIColor Color1, TUIColor Color2)
        {
            ColorLocations = new nfloat[2] { 0, 1 };
            ColorComponents = new nfloat[8];
            SetColorComponent(0, Color1);
            SetColorComponent(4, Color2);
        }

        public TUIColorBlend CreateInterpolationColors(bool Invert)
        {
            TUIColorBlend ret = new TUIColorBlend(ColorLocations.Length);

            for (int i = 0; i < ret.Count; i++)
            {
                int pos = Invert ? ret.Count - 1 - i : i;
                ret[i] = new TUIGradientStop(GetPosition((double)ColorLocations[pos], Invert), GetUIColor(pos * 4));
            }

            return ret;
        }

        public void SetInterpolationColors(TUIColorBlend value, bool Invert)
        {
            ColorLocations = new nfloat[value.Count];
            ColorComponents = new nfloat[value.Count * 4];

            for (int i = 0; i < value.Count; i++)
            {
                int pos = Invert ? value.Count - 1 - i : i;
                SetColorComponent(i * 4, value[pos].Color);
                ColorLocations[i] = GetPosition((double)value[pos].Position, Invert);
            }
        }

        private static nfloat GetPosition(double position, bool Invert)
        {
            return Invert ? (nfloat)(1.0 - position) : (nfloat)position;
        }
    }

	/// <summary>
	/// Encapsulates a Brush with a linear gradient.
	/// </summary>
	public class TOSXUILinearGradientBrush: TUILinearGradientBrush
    {
		private CGGradient FBrush;
        TOSXGradientBlend FBlend;
		private readonly double FRotation;
		private readonly TUIRectangle FRect;
		private TUIColorBlend FInterpolationColors;		
		bool NeedsDispose;
        readonly bool FIsAngleScalable;

		internal TOSXUILinearGradientBrush(TUIRectangle CellRect, TUIColor Color1, TUIColor Color2, double aRotation, bool aIsAngleScalable)
		{
			NeedsDispose = true;			
			FRect = CellRect;
            FBlend.Set2Colors(Color1, Color2);
			FRotation = aRotation;
            FIsAngleScalable = aIsAngleScalable;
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
		/// Gets a <see cref="TUIRectangle"/> that represents the boundaries of the gradient.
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
			get
			{
				return TUILinearGradientBrush.CalculateTransformElements(FRect, FRotation, FIsAngleScalable);
			}
		}

        /// <summary>
        /// Gets or sets an <see cref="TUIColorBlend"/> that defines a multicolor linear gradient.
        /// </summary>
        /// <returns>The <see cref="TUIColorBlend"/> that defines a multicolor linear gradient.
        /// </returns>
        public override TUIColorBlend InterpolationColors
        {
            get
            {
                if (FInterpolationColors == null)
                {
                    FInterpolationColors = FBlend.CreateInterpolationColors(false);
                }
                return FInterpolationColors;
            }
            set {
                FInterpolationColors = value;
                ReleaseGradient();
                FBlend.SetInterpolationColors(value, false);
            }
        }


		/// <summary>
		/// Inverts the gradient blend.
		/// </summary>
		public override void InvertBlend()
		{
			ReleaseGradient();
			FBlend.SetInterpolationColors(InterpolationColors, true);
			FInterpolationColors = null;
		}

		internal void DrawPath(CGContext Canvas, CGPathDrawingMode dMode)
		{
			if (dMode == CGPathDrawingMode.EOFillStroke || dMode == CGPathDrawingMode.EOFill)
			{
				using (CGPath p = Canvas.CopyPath())
				{
					Canvas.SaveState();
					Canvas.Clip();
					TUIRectangle flipRect = CalcRotatedCoords(TransformElements, Rectangle);
					CGPoint from = new CGPoint(flipRect.Left, flipRect.Bottom);
					CGPoint to = new CGPoint(flipRect.Right, flipRect.Top);
					Canvas.DrawLinearGradient((CGGradient)Handle, to, from, CGGradientDrawingOptions.DrawsAfterEndLocation | CGGradientDrawingOptions.DrawsBeforeStartLocation);
					Canvas.RestoreState();
					Canvas.AddPath(p);
				}
			}
			if (dMode == CGPathDrawingMode.EOFillStroke || dMode == CGPathDrawingMode.Stroke)
			{
				Canvas.DrawPath(CGPathDrawingMode.Stroke);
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
    }
}
