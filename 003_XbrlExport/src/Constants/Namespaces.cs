/*
 * Namespace URIs used when writing XBRL output, kept as string constants for the linkbase, XLink,
 * XML, instance and dimension schemas.
 */
namespace XbrlExport.Constants
{
  internal static class Namespaces
  {
    public const string Link = "http://www.xbrl.org/2003/linkbase";
    public const string XLink = "http://www.w3.org/1999/xlink";
    public const string Xml = "http://www.w3.org/XML/1998/namespace";
    /// <summary>
    /// XbrlMeasure compares measure namespaces with this value to choose the xbrli prefix.
    /// </summary>
    public const string Instance = "http://www.xbrl.org/2003/instance";
    public const string DomainItem = "http://xbrl.org/2006/xbrldi";
  }
}
