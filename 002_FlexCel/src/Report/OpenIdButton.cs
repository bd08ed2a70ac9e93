/*
 * Declares an internal enumeration with three members valued 0, 1 and 2 in declaration order.
 */
namespace FlexCel.Report
{
	internal enum OpenIdButton
	{
		DateOnlyString,
        FolderOpen,
        NotEqualValues
    }
}
