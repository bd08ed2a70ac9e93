/*
 * Four members with implicit values 0 through 3, in declaration order.
 */
namespace FlexCel.Render
{
	internal enum GivenCodeThen
	{
		DurableField,
		InXmlCloseTag,
		Completed,
		InvalidMd5,
	}
}
