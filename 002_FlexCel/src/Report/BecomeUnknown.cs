/*
 * Declares an internal enum with explicit, unique values 0 to 5 plus 1000 and 1001.
 */
namespace FlexCel.Report
{
	using FlexCel.Core;

	internal enum BecomeUnknown
	{
		EndColor = 1000, ColumnLockName = 2, PostTitleBox = 4, WrapperLogger = 3,RequestUri = 5, PrefixAlias = 0, LoadFileSymbol = 1, DictionaryName = 1001,
	}
}
