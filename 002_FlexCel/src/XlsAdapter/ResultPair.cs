namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The text (tx) of an xlsx chart series: a string reference, or a literal value (v). The
	/// chart reader keeps only the one that comes last.
	/// </summary>
	internal class ResultPair
	{
		internal TXlsxStringRef StrRef;
		internal string Rich;

		internal ref TXlsxStringRef ncfc1f966a55e41a69789ee4d2569dafb => ref StrRef;
		internal ref string rf985c87dcec1420ba20cb80c3d437e1d => ref Rich;

		/// <summary>
		/// A copy with its own reference.
		/// </summary>
		internal ResultPair SetOutput()
		{
			ResultPair result = new ResultPair();
			if (StrRef != null) result.StrRef = StrRef.RemoveItemRec();
			result.Rich = Rich;
			return result;
		}
	}
}
