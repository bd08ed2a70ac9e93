namespace FlexCel.Core
{
	public class TShapeProperties
	{
	}
}
