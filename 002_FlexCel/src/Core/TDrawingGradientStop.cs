namespace FlexCel.Core
{
	public class TDrawingGradientStop
	{
	}
}
