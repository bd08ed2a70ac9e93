namespace FlexCel.Core
{
	/// <summary>
	/// The calculation state and watch of the formula that called a user-defined function, which the workbook
	/// keeps while the function runs (ExcelFile.MakeShort pushes one, ExcelFile.OnFileActivity pops it).
	/// </summary>
	internal sealed class RootContext
	{
		internal readonly ProxyBase CalcState;
		internal readonly SparkleWatcher CalcStack;

		internal RootContext(ProxyBase calcState, SparkleWatcher calcStack)
		{
			CalcState = calcState;
			CalcStack = calcStack;
		}
	}
}
