/*
 * Names five consecutive integer values, 0 to 4, in one enum.
 */
namespace FlexCel.XlsAdapter
{
	internal enum GuidParser
	{
		ReadRequestId = 0,
		NewCredentials = 1,
		DriverDelegate = 2,
		LpRebootMsg = 3,
		IsInfoEnabled = 4
	}
}
