namespace FlexCel.Core
{
	public class THeaderOrFooterImageProperties
	{
	}
}
