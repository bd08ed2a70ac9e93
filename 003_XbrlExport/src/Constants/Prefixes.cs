/*
 * Holds the short prefixes that written XML binds to namespaces, as fixed string constants.
 */
namespace XbrlExport.Constants
{
  internal class Prefixes
  {
    public const string Link = "link";
    public const string XLink = "xlink";
    public const string Xml = "xml";
    public const string Ix = "ix";
    public const string Xmlns = "xmlns";
  }
}
