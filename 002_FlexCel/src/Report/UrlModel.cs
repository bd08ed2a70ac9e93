/*
 * Names three consecutive integer values, 0 to 2, in a small enum.
 */
namespace FlexCel.Report
{
	internal enum UrlModel
	{
		OldAuthors = 0,
		FieldLayouts = 1,
		InsertLock = 2
	}
}
