/*
 * Holds a fixed fill color and copies it into an SKPaint when drawing.
 */
using FlexCel.Core;
using SkiaSharp;

namespace FlexCel.Draw;

#nullable disable
public class TSkiaUISolidBrush : TUISolidBrush 
{ 
	#region Variables
	private readonly TUIColor fillColor;
	#endregion
	internal TSkiaUISolidBrush(TUIColor fillColor)
  {
		this.fillColor = fillColor;
	}

	public override TUIColor Color
	{
		get
		{
            return this.fillColor;
        }
	}

	internal override void SetPaint(SKPaint paint)
	{
		// Only the paint color changes; relies on the implicit TUIColor to SKColor conversion.
		paint.Color = this.fillColor;
	}
}
