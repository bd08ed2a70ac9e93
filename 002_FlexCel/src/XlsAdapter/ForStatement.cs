/*
 * Names five consecutive integer values, 0 to 4, in one enum.
 */
namespace FlexCel.XlsAdapter
{
	internal enum ForStatement
	{
		Excluded = 0,
		InstanceExpr = 1,
		EnvVar1Key = 2,
		QueryTimeout = 3,
		FlagOverride = 4
	}
}
