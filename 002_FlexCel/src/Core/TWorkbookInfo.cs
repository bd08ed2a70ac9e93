namespace FlexCel.Core
{
	/// <summary>
	/// Information about the workbook that the formula engine hands from one function to the next while it
	/// evaluates a formula.
	/// </summary>
	public class TWorkbookInfo
	{
	}
}
