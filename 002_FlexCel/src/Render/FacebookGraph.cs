/*
 * Plain holder of two public long values with no behaviour.
 */
namespace FlexCel.Render
{
	using FlexCel.Core;

	internal class FacebookGraph
	{
		public long Change;

		public long BitsPerDigit;
	}

}
