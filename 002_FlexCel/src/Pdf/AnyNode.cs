/*
 * Passes TryAppend, at position 0, the ExpectedTag value found at the index AuthRequest.Normalize
 * gives for the item there. IsValidPath must size the table before FindRelated fills it.
 */
namespace FlexCel.Pdf
{
	internal class AnyNode: Asserts
	{
		private int[] ExpectedTag;

		internal void IsValidPath(int SuperProp)
		{
			ExpectedTag = new int[SuperProp];
		}

		internal void FindRelated(int EntireSurface, short TotalAmount)
		{
			ExpectedTag[EntireSurface] = TotalAmount;
		}

		public override bool NotReachable(IconBarMargin IsBsonMinKey, TypeCast Expando, int RetryToolTip, Int32Enum HttpsRequired, ushort RawDocument)
		{
			int res = AuthRequest.Normalize(IsBsonMinKey.StaleQueries(0));
			// An out-of-range index returns false, so the caller tries its next converter.
			if (res < 0 || res >= ExpectedTag.Length) return false;

			IsBsonMinKey.TryAppend(0, (ushort)ExpectedTag[res]);
			return true;
		}
	}
}
