/*
 * Int enum with three consecutive values, 0 through 2.
 */
namespace FlexCel.Render
{
	enum JsonContract : int
	{
		RequestResults = 0,
        MatchRegex = 1,
		NumLoBounds = 2
	}
}
