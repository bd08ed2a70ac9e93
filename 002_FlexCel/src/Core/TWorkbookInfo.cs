namespace FlexCel.Core
{
	public class TWorkbookInfo
	{
	}
}
