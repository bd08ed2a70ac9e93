namespace FlexCel.Core
{
	public class TLabColor
	{
	}
}
