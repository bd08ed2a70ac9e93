/*
 * Declares an empty internal class with no members or behavior.
 */
namespace FlexCel.Pdf
{
	internal class SimpleQuery
	{
	}
}
