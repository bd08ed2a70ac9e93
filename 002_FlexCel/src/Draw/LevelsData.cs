#if MONOTOUCH || ANDROID
using FlexCel.Core;
using FlexCel.Render;
#else
using System.Drawing;
using System.Drawing.Imaging;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Draw;
#endif


namespace FlexCel.Draw
{
	/// <summary>
	/// An Graphics class that paints to a bitmap
	/// </summary>
	internal class LevelsData: PingController
	{
		#region Private
		private Bitmap FlexCelBitmap = null;
		private Graphics FlexCelGraphics = null;

		internal LevelsData(double Scale, TUISmoothingMode SmoothingMode, bool EnableAntiAliasing, TUIInterpolationMode InterpolationMode, TUIColor BackColor, int Width, int Height)
		{
            FlexCelBitmap = GdipBitmapConstructor.CreateBitmap(Width, Height, PixelFormat.Format32bppArgb, Scale, Scale);
			FlexCelGraphics = Graphics.FromImage(FlexCelBitmap);
			if (!BackColor.IsEmpty)
			{
				using (TUIBrush bkBrush = TUISolidBrush.Create(BackColor))
				{
					FlexCelGraphics.FillRectangle(((IGdipUIBrush)bkBrush).Handle, 0, 0, Width + 1, Height + 1);
				}
			}

			FlexCelGraphics.SmoothingMode = (System.Drawing.Drawing2D.SmoothingMode)SmoothingMode;
			FlexCelGraphics.InterpolationMode = (System.Drawing.Drawing2D.InterpolationMode)InterpolationMode;
			if (EnableAntiAliasing) FlexCelGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			FlexCelGraphics.PageUnit = GraphicsUnit.Point;
		}
		#endregion

		#region Public
		internal override StringMatcher AcquireContext()
		{
			return new StateMachine(FlexCelGraphics);
		}

		internal override TUIGraphics EventsOfType()
		{
			return new TGdipUIGraphics(FlexCelGraphics, false);
		}

		internal override TUIImage GetBits()
		{
            TUIImage ret = new TGdipUIImage((Image)FlexCelBitmap, true);
			FlexCelBitmap = null;
			return ret;
        }

        internal override TUISmoothingMode HttpMethod
        {
            get
            {
                return (TUISmoothingMode)FlexCelGraphics.SmoothingMode;
            }
            set
            {
                FlexCelGraphics.SmoothingMode = (System.Drawing.Drawing2D.SmoothingMode)value;
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (FlexCelGraphics != null) FlexCelGraphics.Dispose();
                FlexCelGraphics = null;

                if (FlexCelBitmap != null) FlexCelBitmap.Dispose();
                FlexCelBitmap = null;
            }
            base.Dispose(disposing);
        }
        #endregion
	}
}
