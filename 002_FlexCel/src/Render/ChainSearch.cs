/*
 * Five exclusive values numbered 0 to 4 in declaration order.
 */
namespace FlexCel.Render
{
	internal enum ChainSearch
	{
		Binders,
		GettingContent,
		Months,
		MapFunc,
		Macros
	}
}
