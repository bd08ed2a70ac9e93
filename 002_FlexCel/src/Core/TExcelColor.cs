namespace FlexCel.Core
{
	public struct TExcelColor
	{
	}
}
