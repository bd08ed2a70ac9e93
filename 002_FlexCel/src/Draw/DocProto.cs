/*
 * Owns an ARGB bitmap of w by h pixels and a canvas that draws onto it. The bitmap density is set
 * from the rounded horizontal dpi, and the bitmap is pre-filled with the background color unless
 * that color is empty. The graphics wrappers returned by AnyVerb and JobScheduled both draw onto
 * this same canvas.
 */
using System;
using FlexCel.Core;
using Android.Graphics;

namespace FlexCel.Draw
{
	internal class DocProto: OAuthElement
	{
		private Bitmap bitmap;
		private TUISmoothingMode smoothing;
		private Canvas canvas;
		private double dpi;

		internal DocProto(double dpiX, TUISmoothingMode smoothingMode, bool transparent, TUIInterpolationMode il, TUIColor bgColor, int w, int h)
		{
			bitmap = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
			bitmap.Density = Convert.ToInt32(dpiX);
			dpi = dpiX;
			canvas = new Canvas(bitmap);
		    if (!bgColor.IsEmpty)
		    {
                bitmap.EraseColor((int)(Android.Graphics.Color)bgColor);
		    }
			this.HttpWebRequest = smoothingMode;
            EnumUtils.MatchMember(canvas, dpiX);
		}

		internal override LocalBinding AnyVerb()
		{
			// The second argument is true for every smoothing mode except HighSpeed.
			return new MongoUtils(canvas, this.HttpWebRequest != TUISmoothingMode.HighSpeed, false);
		}

		internal override TUIGraphics JobScheduled()
		{
			return new TDroidUIGraphics(canvas, dpi, false);
		}

		internal override TUIImage EvaluateAll()
		{
			Bitmap img = bitmap;
			// Clearing the field hands the bitmap to the returned image, because Dispose skips a
			// null bitmap and so will not release it underneath the caller.
			bitmap = null;
			return new TDroidUIImage(img);
		}

		internal override TUISmoothingMode HttpWebRequest
		{
			get
			{
				return smoothing;
			}
			set
			{
				smoothing = value;
			}
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (bitmap != null)
					bitmap.Dispose();
				bitmap = null;

				if (canvas != null)
					canvas.Dispose();
				canvas = null;

			}
		}

	}
}
