/*
 * Int enum with four consecutive values, 0 through 3.
 */
namespace FlexCel.Pdf
{
	internal enum LeafOEM2 : int
	{
		EventStore = 0,
		LinqKeywords = 1,
		BadRequest = 2,
		EmittedEvents = 3
	}
}
