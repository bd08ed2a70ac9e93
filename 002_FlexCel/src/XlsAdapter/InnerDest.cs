/*
 * Record type that only passes its constructor arguments through to TXlsRecord.
 */
namespace FlexCel.XlsAdapter
{
	internal class InnerDest : TXlsRecord
	{
		internal InnerDest(int p_Count_Length, byte[] p_Count, TContinueRecord p_WeakType_Length)
			: base(p_Count_Length, p_Count, p_WeakType_Length)
		{
		}
	}
}
