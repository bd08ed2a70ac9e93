/*
 * Stores stroke settings (color, width, dash, caps, join, miter limit and arrows) as plain mutable
 * values. Nothing here creates Skia objects, and none of the setters validate input. A new pen
 * starts solid with flat caps, miter joins and a miter limit of -1. Both arrows keep their enum
 * defaults.
 */
using FlexCel.Core;
using SkiaSharp;

namespace FlexCel.Draw;

#nullable disable
public class TSkiaUIPen : TUIPen 
{
	#region Variables
	private TUIColor color;
	private double width;
	private TUIDashStyle dashStyle;
	private TLineCap lineCap;
	private TLineJoin lineJoin;
	private double miterLimit;
	private TLineArrow headArrow;
	private TLineArrow tailArrow;
	#endregion

	/// <summary>
	/// Width is stored exactly as given; nothing converts units or rejects zero or negative values.
	/// </summary>
	internal TSkiaUIPen(TUIColor color, double width)
	{
		this.color = color;
		this.width = width;
		dashStyle = TUIDashStyle.Solid;
		lineCap = TLineCap.Flat;
		lineJoin = TLineJoin.Miter;
		miterLimit = -1;
	}

	public override TUIColor Color
	{
		get
		{
			return this.color;
		}
		set
		{
			this.color = value;
		}
	}

	public override double Width
	{
		get
		{
			return this.width;
		}
		set
		{
			this.width = value;
		}
	}

	public override TUIDashStyle DashStyle
	{
		get
		{
			return this.dashStyle;
		}
		set
		{
			this.dashStyle = value;
		}
	}
	
	public override TLineCap LineCap
	{
		get
		{
			return lineCap;
		}
		set
		{
			lineCap = value;
		}
	}

	public override TLineJoin LineJoin
	{
		get
		{
			return lineJoin;
		}
		set
		{
			lineJoin = value;
		}
	}

	public override double MiterLimit
	{
		get
		{
			return miterLimit;
		}
		set
		{
			miterLimit = value;
		}
	}

	public override TLineArrow HeadArrow
	{
		get
		{
			return this.headArrow;
		}
		set
		{
			this.headArrow = value;
		}
	}

	public override TLineArrow TailArrow
	{
		get
		{
			return this.tailArrow;
		}
		set
		{
			this.tailArrow = value;
		}
	}

}
