/*
 * Names three consecutive integer values, 0 to 2, in a small enum.
 */
namespace FlexCel.Render
{
	internal enum SortBy
	{
		Adapters = 0,
		RecordType = 1,
		DisposeMe = 2
	}
}
