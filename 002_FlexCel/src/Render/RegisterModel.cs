/*
 * Int enum with four consecutive values, 0 through 3.
 */
namespace FlexCel.Render
{
	enum RegisterModel : int
	{
		CharacterData = 0,
		AlphaOnly = 1,
		Files = 2,
		Matches = 3
	}
}
