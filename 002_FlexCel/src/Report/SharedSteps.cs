using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Pairs an integer with its lookup table of cell values, passed on as shared data.
	/// </summary>
	internal class SharedSteps
	{
		internal int HostServer;
		internal TExpressionDictionary EQUALS;

		internal SharedSteps(int m, TExpressionDictionary d)
		{
			HostServer = m;
			EQUALS = d;
		}
	}
}
