/*
 * Holds three public integer fields and has no behavior of its own.
 */
#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class HttpStatusCode
	{
		public int Library;
		public int DumpStatistics;
		public int MHWND;

	}
}
