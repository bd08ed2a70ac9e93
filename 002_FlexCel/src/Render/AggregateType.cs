/*
 * Returns one rectangle, sized at construction, for every range queried; link adjustment changes
 * nothing.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
class AggregateType : HoganCompiler
{	TUIRectangle cache;
	
	/// <summary>
	/// Only width and height scale: 10x4 at scale 2 gives 20x8, with the same origin.
	/// </summary>
	public AggregateType(TUIRectangle rect, double scale)
	{	if (scale == 1) 
			cache = rect;
		else 
			cache = new TUIRectangle(rect.X, rect.Y, rect.Width*scale, rect.Height*scale);
	}

	public TUIRectangle ReadFlyweight(TXlsCellRange range, TUIRectangle bounds, TClientAnchor anchor)
	{	return this.cache;
	}

	public void SimpleEdit2(int row, int col, XmlExtensions link, ArrayComparer trigger, ref TUIRectangle cellBounds, ref TUIRectangle linkBounds)
	{	}
}
}
