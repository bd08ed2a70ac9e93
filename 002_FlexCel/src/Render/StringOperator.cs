/*
 * A three-member rendering enum, explicitly numbered 0, 1 and 2.
 */
namespace FlexCel.Render
{
	internal enum StringOperator
	{
		TableNonce = 0,
		FInlSpec = 1,
		Loaded = 2
	}
}
