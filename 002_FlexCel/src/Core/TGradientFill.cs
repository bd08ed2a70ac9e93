namespace FlexCel.Core
{
	public class TGradientFill
	{
	}
}
