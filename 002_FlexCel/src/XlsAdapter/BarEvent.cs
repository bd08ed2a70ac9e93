namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A list of records that can be written out: to an xls stream (SimpleType) and in the compact
	/// form (AddBreakpoint). The record lists (TRecordListBase&lt;T&gt;) implement it by writing each record
	/// they hold, in list order.
	/// </summary>
	internal interface BarEvent
	{
		void SimpleType(IXlsStreamWriter pr, TSaveData h, int colorMode);
		void AddBreakpoint(TPxlStream tw, int xfCount, TPxlSaveData fonts);
	}
}
