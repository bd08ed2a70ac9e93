/*
 * Int enum with four consecutive values, 0 through 3.
 */
namespace FlexCel.Render
{
	enum LeafOct : int
	{
		Projection = 0,
		Diamond = 1,
		Version1MD5 = 2,
		InvalidMd5 = 3,
	}
}
