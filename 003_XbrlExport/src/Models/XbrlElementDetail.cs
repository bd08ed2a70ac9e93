namespace XbrlExport.Models
{
  /// <summary>
  /// Details of an XBRL element.
  /// </summary>
  internal sealed class XbrlElementDetail
  {
    /// <summary>
    /// Alias and Uri are read from this namespace on each access, so it must be non-null whenever
    /// they are used.
    /// </summary>
    private readonly XmlNamespace _namespaceReference;

    /// <summary>
    /// Initializes a new instance of the <see cref="XbrlElementDetail" /> class.
    /// </summary>
    /// <param name="namespaceReference">The namespace reference.</param>
    /// <param name="name">The name.</param>
    public XbrlElementDetail(XmlNamespace namespaceReference, string name)
    {
      _namespaceReference = namespaceReference;
      Name = name;
    }

    /// <summary>
    /// Gets the alias.
    /// </summary>
    /// <value>
    /// The alias of the namespace.
    /// </value>
    public string Alias => _namespaceReference.Alias;

    /// <summary>
    /// Gets the URI of the namespace.
    /// </summary>
    /// <value>
    /// The URI.
    /// </value>
    public string Uri => _namespaceReference.Uri;

    /// <summary>
    /// Gets the name of the reference.
    /// </summary>
    /// <value>
    /// The name of the reference.
    /// </value>
    public string Name { get; }
  }
}
