/*
 * Contract that exposes two read-only int properties and no setters at all.
 */
namespace FlexCel.Report
{
	internal interface KnownInfo
	{
		int ContentToShow
		{
			get;
		}

		int IsInt64
		{
			get;
		}

	}
}
