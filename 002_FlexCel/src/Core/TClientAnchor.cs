namespace FlexCel.Core
{
	public class TClientAnchor
	{
	}
}
