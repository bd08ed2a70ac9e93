/*
 * Int enum with four consecutive values, 0 through 3.
 */
namespace FlexCel.Render
{
	enum CommonTypes : int
	{
		Immediatev2 = 0,
		OpenIdBox = 1,
		Consecutive = 2,
        UserDocument = 3
	}
}
