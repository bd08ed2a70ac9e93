/*
 * Names five consecutive integer values, 0 to 4, in one enum.
 */
namespace FlexCel.XlsAdapter
{
	internal enum CorMethodAttr
	{
		CssUrlRegex = 0,
		Contexts = 1,
		NotCachedReads = 2,
		CallGetter = 3,
		InpcProperty = 4
	}
}
