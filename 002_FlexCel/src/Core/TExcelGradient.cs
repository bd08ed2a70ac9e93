namespace FlexCel.Core
{
	public class TExcelGradient
	{
	}
}
