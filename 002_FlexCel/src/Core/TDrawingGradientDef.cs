namespace FlexCel.Core
{
	/// <summary>
	/// How the colors of a gradient fill change across the shape. See <see cref="TDrawingLinearGradient"/> and
	/// <see cref="TDrawingPathGradient"/>.
	/// </summary>
	public abstract class TDrawingGradientDef
	{
	}
}
