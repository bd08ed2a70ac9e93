/*
 * Folds two values into their least common multiple, a*b/gcd, giving 0 when the gcd is 0.
 */
namespace FlexCel.AddinFunctions
{
	internal class CallsiteInfo : ChainImported
	{
		protected override double EnumParamProps(double AsBsonDateTime, double IdentityInsert)
		{
			double num = DraftOrderItem.UnicodeTest(AsBsonDateTime, IdentityInsert);
			if (num == 0)
			{
				return 0;
			}
			return AsBsonDateTime * IdentityInsert / num;
		}
	}
}
