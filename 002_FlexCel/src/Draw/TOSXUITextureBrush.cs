using System;
using FlexCel.Core; using FlexCel.Draw;
#if MONOMAC
using MonoMac.CoreGraphics;
using MonoMac.Foundation;
using MonoMac.CoreImage;
using MonoMac.ObjCRuntime;
#else
using CoreGraphics;
using Foundation;
using CoreImage;
using ObjCRuntime;
#endif
using System.Drawing;

namespace FlexCel.Draw 
{
	/// <summary>
	/// Describes a brush that paints an image.
	/// </summary>
	public class TOSXUITextureBrush: TUITextureBrush
	{
		private CGPattern FBrush;
		bool NeedsDispose;
		private TUIImage FImage; 
		private TUIRectangle FRect;
		private double[] TransformMatrix;

		internal TOSXUITextureBrush(TUIImage img, double[] atm, double [] ctm)
		{
			NeedsDispose = true;
			FImage = ((TOSXUIImage)img).Clone();
            TUIRectangle r = new TUIRectangle(0, 0, img.WidthInPoints, img.HeightInPoints);
            FRect = r;

			CGAffineTransform TxTransform = CGAffineTransform.Multiply(GetTransf(atm, -1), GetTransf(ctm, 1));
			FBrush = new CGPattern(r, TxTransform, (float)r.Width, (float)r.Height, CGPatternTiling.ConstantSpacing, true, delegate(CGContext ctx)
			{
				using (CGImage iimg = ((TOSXUIImage)Image).CreateCGImage())
				{
					ctx.DrawImage(FRect, iimg);
				}
			});
			TransformMatrix = atm;
		}

	    private CGAffineTransform GetTransf(double[] ctm, double yScale)
        {
            return new CGAffineTransform((nfloat)ctm[0], (nfloat)ctm[1], (nfloat)ctm[2], (nfloat)(ctm[3] * yScale), (nfloat)ctm[4], (nfloat)ctm[5]);
        }

        /// <summary>
        /// The <see cref="TUIImage"/> used by this brush.
        /// </summary>
        public override TUIImage Image
        {
            get { return FImage; }
        }

        public override double[] TransformElements
        {
            get { return TransformMatrix;}
        }

        /// <summary>
        /// Gets or sets the handle used by this object when drawing a path.
        /// </summary>
        public object Handle
        {
            get { return FBrush; }
        }


        internal void DrawPath(CGContext Canvas, CGPathDrawingMode dmode)
        {
            Canvas.SaveState();
            using (CGColorSpace rootCSpace = CGColorSpace.CreatePattern(null))
            {
                Canvas.SetFillColorSpace(rootCSpace);
            }

            Canvas.SetFillPattern(FBrush, new nfloat[] { 1F });
            Canvas.DrawPath(dmode);
            Canvas.RestoreState();
        }

		protected override void Dispose(bool disposing) 
		{
			if (disposing)
			{
				if (FImage != null) FImage.Dispose();
				if (FBrush != null && NeedsDispose) FBrush.Dispose();
			}
		}
    }
}
