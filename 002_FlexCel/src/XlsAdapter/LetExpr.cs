/*
 * Keeps RouteTries ordered by a long key and looks keys up by binary search with the shared static
 * comparer, reusing one probe object for every call.
 */
namespace FlexCel.XlsAdapter
{
	internal class LetExpr : RegisterModel<ParameterUtils>
	{
		private static readonly FlexCel.Core.Midpoint SparseKey = new FlexCel.Core.Midpoint();

		private readonly ParameterUtils OffCod = new ParameterUtils(0);
		internal LetExpr()
		{
			CreditedAmount = SparseKey;
		}

		internal bool LoadResponses(long key, out int low)
		{
			if (!HasNull) TestAppendText();

			OffCod.SelectedIndex = key;
			low = RouteTries.BinarySearch(0, RouteTries.Count, OffCod, CreditedAmount);
			bool found = low >= 0;
			// On a miss BinarySearch returns the complement of the insertion point, so -3 becomes
			// index 2.
			if (low < 0) low = ~low;
			return found;
		}
	}
}
