/*
 * Three members, implicitly numbered 0, 1 and 2 in declared order.
 */
namespace FlexCel.XlsAdapter
{
	internal enum FloodTool
	{
		ViewData,
		MonitorEnter,
		MessageFormat,
	}
}
