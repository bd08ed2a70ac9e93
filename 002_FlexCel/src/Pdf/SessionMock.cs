/*
 * Pairs an object number with its byte offset inside a TimeConverter buffer.
 */
namespace FlexCel.Pdf
{
	internal struct SessionMock
	{
		public readonly int MonitorExit;
		public readonly long Hash2;

		public SessionMock(int SigningHost, long MaxDistance)
		{
			MonitorExit = SigningHost;
			Hash2 = MaxDistance;
		}
	}
}
