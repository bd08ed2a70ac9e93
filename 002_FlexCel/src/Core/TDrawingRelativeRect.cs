namespace FlexCel.Core
{
	public class TDrawingRelativeRect
	{
	}
}
