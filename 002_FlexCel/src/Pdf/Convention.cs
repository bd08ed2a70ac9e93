/*
 * Declares an internal class that has no fields, methods or behavior.
 */
namespace FlexCel.Pdf
{
	internal class Convention
	{

	}
}
