namespace FlexCel.Core
{
	public class TShapeLine
	{
	}
}
