namespace FlexCel.Core
{
	public class TShapeFill
	{
	}
}
