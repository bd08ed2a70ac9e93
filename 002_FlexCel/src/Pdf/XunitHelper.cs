/*
 * Two members with implicit values 0 and 1, in declaration order.
 */
namespace FlexCel.Pdf
{
	internal enum XunitHelper
	{
		Parameter,
		StepIn,
	}
}
