/*
 * Pairs an alias with a namespace URI, and XbrlElementDetail reads both through it.
 */
namespace XbrlExport.Models
{
  public sealed class XmlNamespace
  {
    public XmlNamespace(string alias, string uri)
    {
      Alias = alias;
      Uri = uri;
    }

    public string Alias { get; }

    public string Uri { get; }
  }
}
