namespace FlexCel.Core
{
	public class TObjectProperties
	{
	}
}
