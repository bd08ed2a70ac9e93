/*
 * Holds two unsigned integers, both set by the constructor.
 */
namespace FlexCel.Pdf
{
	internal struct IsFunction
	{
		internal uint SystemVersion;
		internal uint CallQueue;

		internal IsFunction(uint offset, uint partialMatch)
		{
			SystemVersion = offset;
			CallQueue = partialMatch;
		}
	}
}
