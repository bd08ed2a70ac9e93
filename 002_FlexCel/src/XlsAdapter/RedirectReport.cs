using System.Xml;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// What TOpenXmlReader saves of the part it is reading when it opens a related part: the xml reader,
	/// the part and the default namespace of that part.
	/// </summary>
	internal class RedirectReport
	{
		internal readonly XmlReader XmlMetadata;
		internal readonly EndsWithSlash GroupHasItems;
		internal readonly string DockBarItem;

		internal RedirectReport(XmlReader reader, EndsWithSlash part, string defaultNamespace)
		{
			XmlMetadata = reader;
			GroupHasItems = part;
			DockBarItem = defaultNamespace;
		}
	}
}
