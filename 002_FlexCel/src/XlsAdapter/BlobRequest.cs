/*
 * Declares two void methods that each take two XlsAdapter-specific values and one integer, in
 * differing argument order.
 */
namespace FlexCel.XlsAdapter
{
	internal interface BlobRequest
	{
		void GetBitmap(FlexCel.XlsAdapter.PlainStylizer MapFunction, FlexCel.XlsAdapter.ProdTypeB Partitions, int MinifyOutput);
		void LogData(FlexCel.XlsAdapter.BlobHeapBuffer TimeDelta, int DeviceInfo, FlexCel.XlsAdapter.MyArray ShortcutKey);
	}
}
