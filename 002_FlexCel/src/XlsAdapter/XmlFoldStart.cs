/*
 * Empty class used here only as a parameter and argument type.
 */
namespace FlexCel.XlsAdapter
{
	internal class XmlFoldStart
	{
		public XmlFoldStart()
		{
		}
	}
}
