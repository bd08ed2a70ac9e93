/*
 * Names five consecutive integer values, 0 to 4, in one enum.
 */
namespace FlexCel.XlsAdapter
{
	internal enum DropModel
	{
		INDENT = 0,
		MatchLength = 1,
		CompileTasks = 2,
		CorAppDomain = 3,
		OwnerTree = 4
	}
}
