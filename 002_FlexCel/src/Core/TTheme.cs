namespace FlexCel.Core
{
	public class TTheme
	{
	}
}
