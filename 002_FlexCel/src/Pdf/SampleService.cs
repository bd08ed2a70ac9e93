/*
 * Six members with implicit values 0 through 5, in declared order.
 */
namespace FlexCel.Pdf
{
	internal enum SampleService
	{
		CommandInstall,
		Hostname,
		CascadeMode,
		MockModule1,
		DebuggerHidden,
		CenterButton,
	}
}
