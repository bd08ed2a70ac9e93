using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Pairs an integer with its lookup table of cell values, passed on as shared data.
	/// </summary>
	internal class SharedSteps
	{
		internal int HostServer;
		internal HiResTimer EQUALS;

		internal SharedSteps(int m, HiResTimer d)
		{
			HostServer = m;
			EQUALS = d;
		}
	}
}
