/*
 * Maps each first-array value v to -v*v and adds the square of each later value, so a cell pair 3
 * then 4 gives -9 + 16 = 7.
 */
namespace FlexCel.Core;

internal sealed class DefRangeSym2 : EnumerableEx
{
	internal DefRangeSym2(TParsedTokenKind UserBinPath, TFunctionAndCache RequiredInput)
		: base(2, UserBinPath, RequiredInput, true)
	{
	}

	protected override double TestMapUInt32(double NestedSource)
	{
		return -NestedSource * NestedSource;
	}

	protected override double IsCheckIntent(double Numerator, double CopyMerged)
	{
		return Numerator + CopyMerged * CopyMerged;
	}
}
