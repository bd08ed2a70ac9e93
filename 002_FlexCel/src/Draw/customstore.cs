/*
 * Provides Android drawing support: a gradient kept as parallel Android color ints and positions,
 * a helper that creates blank ARGB bitmaps, and a renderer that draws into its own bitmap through
 * a Canvas. The renderer creates its bitmap and canvas together in the constructor. The drawing
 * objects returned by Containing and OnSourceEvent share that canvas. SerializeList hands the
 * finished bitmap to the caller, after which Dispose no longer frees it.
 */
#region uses
using System;
using FlexCel.Core;

using Android.Graphics;
#endregion

namespace FlexCel.Draw
{
	/// <summary>
	/// Colors[i] is the packed Android color for the stop at Positions[i], so both arrays must have
	/// the same length.
	/// </summary>
	internal struct CorSymAddrKind
	{
		public int[] Colors;
		public float[] Positions;

		/// <summary>
		/// Replaces any existing stops with a two-stop blend: start at 0 and end at 1.
		/// </summary>
		public void EmptyToNull(TUIColor start, TUIColor end)
		{
			Positions = new float[2];
			Positions[0] = 0;
			Positions[1] = 1;

			Colors = new int[2];
			Colors[0] = (int)(Android.Graphics.Color)start;
			Colors[1] = (int)(Android.Graphics.Color)end;
		}

		/// <summary>
		/// Sizes the blend by Positions and unpacks each int back into a color, so Colors must be
		/// at least as long as Positions.
		/// </summary>
		public TUIColorBlend FindNode()
		{
			TUIColorBlend ret = new TUIColorBlend(Positions.Length);
			for (int i = 0; i < ret.Count; i++)
			{
				ret[i] = new TUIGradientStop(Positions[i], (TUIColor) new Android.Graphics.Color (Colors[i]));
			}
			return ret;
		}

		/// <summary>
		/// Does the reverse of FindNode: both arrays are reallocated to the blend's count, so any
		/// earlier stops are dropped.
		/// </summary>
		public void GetDbCommand(TUIColorBlend value)
		{
			Positions = new float[value.Count];
			Colors = new int[value.Count];
			for (int i = 0; i < value.Count; i++)
			{
				Colors[i] = (int)(Android.Graphics.Color)value[i].Color;
				Positions[i] = (float)value[i].Position;
			}
		}

	}

	internal static class CustomStore
	{
		public static TUIImage IsAutoInc(int xpixels, int ypixels, ImageColorDepth bitCount, double inResolution, double outResolution)
		{
			// Non-positive sizes become 1 so the bitmap can still be created; for example, 0 x 50
			// gives 1 x 50.
			if (xpixels <= 0) xpixels = 1;
			if (ypixels <= 0) ypixels = 1;

			return new TDroidUIImage(Bitmap.CreateBitmap(xpixels, ypixels,  Bitmap.Config.Argb8888));
		}
	}

	internal class LongParser : AssemblyToken
	{
		private Bitmap bmp;
		private TUISmoothingMode aaMode;
		private Canvas g;
		private double InResolution;

		internal LongParser(double resolution, TUISmoothingMode aaMode, bool scaleStrokeWidth, TUIInterpolationMode interpolationMode, TUIColor backColor, int width, int height)
		{
			this.bmp = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
			// Convert.ToInt32 rounds to the nearest integer with ties to even, so 96.5 dpi gives a
			// density of 96.
			this.bmp.Density = Convert.ToInt32(resolution);
			this.InResolution = resolution;
			this.g = new Canvas(bmp);
			if (!backColor.IsEmpty)
				this.bmp.EraseColor((int)(Android.Graphics.Color)backColor);
			this.FixedToken = aaMode;
			LogRecordType.MoveCaretTo(this.g, resolution);

		}

		internal override SC_ACTION_TYPE Containing()
		{
			// Antialiasing is requested for every smoothing mode except HighSpeed.
			return new VenuesResponse(this.g, this.FixedToken != TUISmoothingMode.HighSpeed, false);
		}

		internal override TUIGraphics OnSourceEvent()
		{
			return new TDroidUIGraphics(this.g, InResolution, false);
		}

		internal override TUIImage SerializeList()
		{
			// Ownership passes to the returned image. The field is cleared so that Dispose will
			// not free the bitmap the caller now holds.
			Bitmap ret = this.bmp;
			this.bmp = null;
			return new TDroidUIImage(ret);
		}

		internal override TUISmoothingMode FixedToken
		{
			get { return this.aaMode; }
			set
			{
				this.aaMode = value;
			}
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.bmp != null) ((Java.Lang.Object)this.bmp).Dispose();
				this.bmp = null;
				if (this.g != null) ((Java.Lang.Object)this.g).Dispose();
				this.g = null;
			}
		}
	}

}
