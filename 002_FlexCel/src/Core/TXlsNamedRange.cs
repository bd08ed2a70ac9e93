namespace FlexCel.Core
{
	public class TXlsNamedRange
	{
	}
}
