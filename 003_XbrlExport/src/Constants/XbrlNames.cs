namespace XbrlExport.Constants
{
  /// <summary>
  /// Defines constants for different XBRL names.
  /// </summary>
  internal static class XbrlNames
  {
    /// <summary>
    /// The prefix used for XSI instance.
    /// </summary>
    public const string XsiPrefix = "xsi";

    /// <summary>
    /// The prefix used for XBRL names.
    /// </summary>
    public const string XbrliPrefix = "xbrli";

    /// <summary>
    /// The prefix used for the xmlns namespace.
    /// </summary>
    public const string XmlnsPrefix = "xmlns";

    /// <summary>
    /// Name of the schema reference attribute.
    /// </summary>
    public const string SchemaRef = "schemaRef";

    /// <summary>
    /// Name of the href attribute.
    /// </summary>
    public const string Href = "href";

    /// <summary>
    /// Name of the type attribute.
    /// </summary>
    public const string Type = "type";

    /// <summary>
    /// Name of the simple type attribute.
    /// </summary>
    public const string SimpleType = "simple";

    /// <summary>
    /// Name of the arcrole attribute.
    /// </summary>
    public const string Arcrole = "arcrole";
  }
}
