using FlexCel.Core;


namespace FlexCel.Report
{
	/// <summary>
	/// Declares a three-value enumeration numbered 0 to 2, CodeView first.
	/// </summary>
	internal enum KeywordExpr {CodeView = 0, NormalPosition = 1, PageLocation = 2}
}
