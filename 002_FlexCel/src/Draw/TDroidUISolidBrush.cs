/*
 * Holds a single fill colour and applies it to an Android Paint when DroidGraphics fills shapes or
 * text.
 */
using FlexCel.Core;
using Android.Graphics;
using SkiaSharp;

namespace FlexCel.Draw
{
	public class TDroidUISolidBrush : TUISolidBrush
	{
		#region Private variables
		readonly TUIColor FColor;
		#endregion

		#region Constructors
		internal TDroidUISolidBrush(TUIColor aColor)
		{
			FColor = aColor;
		}
		#endregion

		public override TUIColor Color { get { return FColor; } }

		/// <summary>
		/// Sets only the colour; any shader must be cleared by the caller.
		/// </summary>
		internal override void SetPaint(Android.Graphics.Paint pnt)
		{
			pnt.Color = (Android.Graphics.Color)FColor;
		}

		internal override void SetPaint(SKPaint pnt)
		{
		}
	}
}
