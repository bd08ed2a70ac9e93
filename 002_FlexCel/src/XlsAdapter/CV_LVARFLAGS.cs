/*
 * Three members with implicit values 0, 1 and 2, in order.
 */
namespace FlexCel.XlsAdapter
{
	internal enum CV_LVARFLAGS
	{
		DisplayOrder,
		Families,
		AdoAdapter,
	}
}
