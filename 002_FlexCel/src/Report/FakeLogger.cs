/*
 * Holds six integer offsets passed to commands; GetCellPosition adds ServiceName and AwaitBlock to
 * relative coordinates, plus FirstTimestamp or GetMethod past CallerFilePath or Profiles.
 */
namespace FlexCel.Report
{
	internal class FakeLogger
	{
		internal int ServiceName;
		internal int AwaitBlock;
		internal int FirstTimestamp;
		internal int GetMethod;
		internal int CallerFilePath;
		internal int Profiles;

		internal FakeLogger(int serviceName, int awaitBlock, int firstTimestamp, int getMethod, int callerFilePath, int profiles )
		{
			ServiceName = serviceName;
			AwaitBlock = awaitBlock;
			FirstTimestamp = firstTimestamp;
			GetMethod = getMethod;
			CallerFilePath = callerFilePath;
			Profiles = profiles;
		}
	}
}
