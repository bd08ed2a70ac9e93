/*
 * Int enum with a single member, NotCachedReads, equal to zero.
 */
namespace FlexCel.Render
{
	enum RepeatStyle : int
	{
		NotCachedReads = 0
	}
}
