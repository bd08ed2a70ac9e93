using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Color changes applied to an image when it is drawn or copied, such as transparency or
	/// recoloring. The static methods create the attributes of this build's graphics (GDI+) when
	/// they get null.
	/// </summary>
	public abstract class TUIImageAttributes: IDisposable
	{
		#region Color changes
		/// <summary>
		/// Makes the image drawn with imgAtt Opacity times as opaque (0 invisible, 1 unchanged).
		/// Replaces any color change imgAtt had.
		/// </summary>
		public static void MakeTransparent(ref TUIImageAttributes imgAtt, double Opacity)
		{
			if (imgAtt == null) imgAtt = new FlexCel.Draw.TGdipUIImageAttributes();
			((FlexCel.Draw.TGdipUIImageAttributes)imgAtt).SetColorMatrix(new float[][]
			{
				new float[] {1, 0, 0, 0, 0},
				new float[] {0, 1, 0, 0, 0},
				new float[] {0, 0, 1, 0, 0},
				new float[] {0, 0, 0, (float)Opacity, 0},
				new float[] {0, 0, 0, 0, 1}
			});
		}

		/// <summary>
		/// Maps each channel of the image linearly so that 0 gives bgColor and 255 gives fgColor: a
		/// black and white image is drawn in those two colors. Replaces any color change imgAtt had.
		/// </summary>
		public static void ColorImage(ref TUIImageAttributes imgAtt, TUIColor bgColor, TUIColor fgColor)
		{
			if (imgAtt == null) imgAtt = new FlexCel.Draw.TGdipUIImageAttributes();
			float bgR = bgColor.R / 255f, bgG = bgColor.G / 255f, bgB = bgColor.B / 255f, bgA = bgColor.A / 255f;
			((FlexCel.Draw.TGdipUIImageAttributes)imgAtt).SetColorMatrix(new float[][]
			{
				new float[] {fgColor.R / 255f - bgR, 0, 0, 0, 0},
				new float[] {0, fgColor.G / 255f - bgG, 0, 0, 0},
				new float[] {0, 0, fgColor.B / 255f - bgB, 0, 0},
				new float[] {0, 0, 0, fgColor.A / 255f - bgA, 0},
				new float[] {bgR, bgG, bgB, bgA, 1}
			});
		}
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Frees the native attributes.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Derived attributes free their native objects here.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}
		#endregion
	}
}
