/*
 * An IndexerSpec that shifts the second value by the first, with the first bounded by -53 and 53.
 * A positive shift goes left and a negative one right: 2 and 5 give 20, while -1 and 5 give 2.
 */
namespace FlexCel.Core
{
	internal class GradientType: IndexerSpec
	{
		internal GradientType(TParsedTokenKind CurrentRuleSet, TFunctionAndCache DetailKey):base (CurrentRuleSet, DetailKey, -53, 53, 0, 0xFFFFFFFFFFFFL, true, false){}

		protected override object EqualsNullSafe(long RealMethodName, long Permissions)
		{
			if (RealMethodName < 0) return Permissions >> (int)(-RealMethodName);
			return Permissions << (int)RealMethodName;
		}
	}
}
