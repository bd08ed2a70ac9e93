namespace FlexCel.Core
{
	public class TSolidFill
	{
	}
}
