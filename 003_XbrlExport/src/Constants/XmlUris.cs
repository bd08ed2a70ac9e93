/*
 * Holds further namespace URIs as constants. XbrlInstance has the same value as
 * Namespaces.Instance.
 */
namespace XbrlExport.Constants
{
  internal static class XmlUris
  {
    public const string W3SchemaInstance = "http://www.w3.org/2001/XMLSchema-instance";
    public const string XbrlInstance = "http://www.xbrl.org/2003/instance";
    public const string W3Linkbase = "http://www.w3.org/1999/xlink/properties/linkbase";
  }
}
