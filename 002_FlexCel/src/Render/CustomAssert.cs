/*
 * Six members numbered implicitly from 0 to 5 in declared order.
 */
namespace FlexCel.Render
{
	internal enum CustomAssert
	{
		SnSectionHdr,
		Configurator,
		Waiting,
		QueryOrLambda,
		MyNullableInt,
		DbPathEnv,
	}
}
