namespace FlexCel.Core
{
	public class TBaseImageProperties
	{
	}
}
