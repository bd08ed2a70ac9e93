/*
 * Declares an empty internal class with no fields or methods.
 */
namespace FlexCel.Pdf
{
	internal class HiResTimer
	{
	}
}
