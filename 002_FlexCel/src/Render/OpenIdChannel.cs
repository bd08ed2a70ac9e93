/*
 * NavPage3 is set to 0 explicitly, and the next two follow as 1 and 2.
 */
namespace FlexCel.Render
{
	enum OpenIdChannel : int
	{
		NavPage3 = 0,
		VirtualMethod,
		UnknownBang,
	}
}
