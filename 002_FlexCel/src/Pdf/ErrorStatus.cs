/*
 * Declares an empty internal class with no members or behaviour.
 */
namespace FlexCel.Pdf
{
	internal class ErrorStatus
	{
	}
}
