/*
 * Passes its three constructor arguments to BlockingQueue and adds nothing.
 */
namespace FlexCel.XlsAdapter
{
	internal class XmlFormatter : BlockingQueue
	{
		internal XmlFormatter(int NullableDouble, byte[] ProcessName, TFormulaChain PreviousUrl):base(NullableDouble, ProcessName, PreviousUrl)
		{
		}
	}
}
