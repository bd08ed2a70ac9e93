/*
 * Int enum with five consecutive values, 0 through 4.
 */
namespace FlexCel.Render
{
	enum BsonBuffer : int
	{
		Simple = 0,
		LookupMode = 1,
		CommandBus = 2,
		CurrentPos = 3,
		Socket = 4
	}
}
