namespace FlexCel.Core
{
	public class TShapeOptionList
	{
	}
}
