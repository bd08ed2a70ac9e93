namespace FlexCel.Core
{
	public class TImageProperties
	{
	}
}
