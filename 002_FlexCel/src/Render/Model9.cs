/*
 * Three-case enum numbered 0 to 2, taken by StateRange.RunQueries.
 */
namespace FlexCel.Render
{
	internal enum Model9
	{
		JoinOuter,
		EventId,
		KeptRecords
	}
}
