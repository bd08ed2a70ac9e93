/*
 * Holds three flags and a point array; the constructor sets the flags from its arguments and
 * leaves the array null.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct BraceForcement
	{
		internal bool PostValue;

		internal bool Oldest;

		internal bool Predicate;

		internal TPointF[] NonceStore;

		internal BraceForcement(bool CurrentQueue, bool CurrentField, bool Int32Value)
		{
			PostValue = CurrentQueue;
			Oldest = CurrentField;
			Predicate = Int32Value;
			NonceStore = null;
		}
	}
}
