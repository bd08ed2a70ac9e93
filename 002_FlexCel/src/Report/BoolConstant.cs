/*
 * Three exclusive values numbered 0 to 2; MockContext is the default.
 */
namespace FlexCel.Report
{
	internal enum BoolConstant
	{
		MockContext,
		PropertyName,
		HostFactories
	}
}
