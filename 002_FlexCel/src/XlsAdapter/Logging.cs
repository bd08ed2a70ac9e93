/*
 * Passes its three constructor arguments to JsonTextReader and adds nothing.
 */
namespace FlexCel.XlsAdapter
{
	internal class Logging : JsonTextReader
	{
		internal Logging(int DataSubtypeId, byte[] OrderType, TFormulaChain IsFlaged) :base(DataSubtypeId, OrderType, IsFlaged)
		{
		}
	}
}
