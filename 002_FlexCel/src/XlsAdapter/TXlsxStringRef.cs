using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A string reference (strRef: f, strCache) or a string literal (strLit: the cache alone) of an
	/// xlsx chart, as the chart reader fills it and the writer writes it.
	/// </summary>
	internal class TXlsxStringRef : FileActions
	{
		internal SquaresBrush q1739ba4c6da441dc90069093ead0eab7;

		/// <summary>
		/// The formula (f), under the name the chart reader gives it.
		/// </summary>
		internal ref TXlsxChartRefFormula CommandF => ref i4b374617dd714d5a92368b5fb777c1da;

		/// <summary>
		/// The formula (f), under the name XlsxChart gives it.
		/// </summary>
		internal ref TXlsxChartRefFormula Formula => ref i4b374617dd714d5a92368b5fb777c1da;

		/// <summary>
		/// A copy with its own formula and cache.
		/// </summary>
		internal TXlsxStringRef RemoveItemRec()
		{
			TXlsxStringRef result = new TXlsxStringRef();
			GenTypedArg(result);
			if (q1739ba4c6da441dc90069093ead0eab7 != null) result.q1739ba4c6da441dc90069093ead0eab7 = q1739ba4c6da441dc90069093ead0eab7.Homogenize();
			return result;
		}

		internal override FileActions DetokenizeUrl() { return RemoveItemRec(); }
	}
}
