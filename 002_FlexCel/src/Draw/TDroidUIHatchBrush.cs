/*
 * Builds a repeating hatch pattern for filling shapes on an Android canvas. The constructor draws
 * one tile of the pattern into a bitmap from the hatch definition, with foreground marks over a
 * background fill. It then wraps that tile in a shader that repeats in both directions, and
 * SetPaint attaches that shader to a Paint. Dispose releases both the shader and the tile bitmap.
 */
using System;
using FlexCel.Core;
using Android.Graphics;

#nullable disable
#pragma warning disable CS3001
namespace FlexCel.Draw
{
	/// <summary>
	/// Summary description for TDroidUIHatchBrush.
	/// </summary>
	public class TDroidUIHatchBrush : TUIHatchBrush
	{


		private BitmapShader FBrush;
		private Bitmap FImage;
		private readonly TUIHatchStyle HStyle;
		private readonly TUIColor FColor;
		private readonly TUIColor BColor;
		private readonly bool NeedsDispose;

		#region Constructors
 


		internal TDroidUIHatchBrush(TUIHatchStyle aHatchStyle, TUIColor aColorFg, TUIColor aColorBg)
		{
			NeedsDispose = true;
			FColor = aColorFg;
			BColor = aColorBg;
			HStyle = aHatchStyle;

			// FImage keeps the tile that the shader repeats, and only Dispose releases it.
			FImage = GetBitmap(aHatchStyle, aColorFg, aColorBg);
			FBrush = new BitmapShader(FImage, Shader.TileMode.Repeat, Shader.TileMode.Repeat);
		}

		private static Bitmap GetBitmap(TUIHatchStyle Hs, TUIColor aColorFg, TUIColor aColorBg)
		{
			TUIHatchDef hd = TUIHatchFactory.GetHatch(Hs);
			double s = 1;
            // s is a fixed scale of 1, so the tile is MatrixSize pixels square: a MatrixSize of 8
            // gives an 8x8 bitmap.
            double n = hd.MatrixSize * s;
			
			Bitmap bmp = Bitmap.CreateBitmap((int)n, (int)n, Bitmap.Config.Argb8888, false);
			try
			{
				// The whole tile is filled with the background first, so only the commands below
				// put foreground pixels on it.
				bmp.EraseColor((int)(Android.Graphics.Color)aColorBg);

				using (Canvas c = new Canvas(bmp))				
				{					
					using (Paint pen = new Paint(PaintFlags.FilterBitmap))
					{
						pen.SetStyle(Paint.Style.Stroke);
						pen.Color = (Android.Graphics.Color)aColorFg;
							
						using (Paint brush = new Paint(PaintFlags.FilterBitmap))
						{
							brush.SetStyle(Paint.Style.Fill);
							brush.Color = (Android.Graphics.Color)aColorFg;

							for (int i = 0; i < hd.Command.Length; i++)
							{
								TUIHatchCommand cmd = hd.Command[i];
								// Any action other than Rectangle or Line matches no case and
								// draws nothing.
								switch (cmd.Action)
								{
									case TUIHatchAction.Rectangle:
										// Y values are flipped as MatrixSize minus the coordinate,
										// so with MatrixSize 8 a Top of 2 lands on canvas row 6.
										c.DrawRect((float)(cmd.Rect.Left * s), (float)((hd.MatrixSize - cmd.Rect.Top) * s),
											(float)(cmd.Rect.Right * s), (float)((hd.MatrixSize - cmd.Rect.Bottom) * s), brush);
										break;

									case TUIHatchAction.Line:
										// The stroke width is set again for each command because
										// line commands can have different widths.
										pen.StrokeWidth = (float)(cmd.LineWidth * s);
										c.DrawLine((float)(cmd.Rect.Left * s), (float)((hd.MatrixSize - cmd.Rect.Top) * s),
											(float)(cmd.Rect.Width * s), (float)((hd.MatrixSize - cmd.Rect.Height) * s), pen);
										break;

								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
				// The bitmap is released before rethrowing, so a tile that fails to build does not
				// keep its native memory.
				bmp.Dispose();
				throw;
			}

			return bmp;
		}
		#endregion

		#region overrides

		/// <summary>
		/// Color alpha used for hash lines.
		/// </summary>
		public override TUIColor ForegroundColor
		{
			get {return FColor;}
		}


		/// <summary>
		/// Color alpha used for background.
		/// </summary>
		public override TUIColor BackgroundColor
		{
			get{return BColor;}
		}

		/// <summary>
		/// Hatch style.
		/// </summary>
		public override TUIHatchStyle HatchStyle
		{
			get{return HStyle;}
		}

		#endregion

		#region Privates	 
		
		internal override void SetPaint(Paint pnt)
		{
			pnt.SetShader(FBrush);
		}

        internal override void SetPaint(SkiaSharp.SKPaint pnt)
        {
        }

		/// <summary>
		/// Both fields are set to null, so a second Dispose does nothing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (FBrush != null && NeedsDispose) FBrush.Dispose();
				FBrush = null;

				if (FImage != null) FImage.Dispose();
				FImage = null;

			}
		}
		#endregion
	}
}
