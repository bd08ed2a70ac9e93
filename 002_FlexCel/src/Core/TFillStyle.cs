namespace FlexCel.Core
{
	public class TFillStyle
	{
	}
}
