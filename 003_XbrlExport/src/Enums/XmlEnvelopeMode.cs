namespace XbrlExport.Enums
{
  /// <summary>
  /// Enumerator representing the predefined export modes: as XML fragment or as post parameter.
  /// </summary>
  public enum XmlEnvelopeMode
  {
    /// <summary>
    /// Export as XML fragment.
    /// </summary>
    XmlElement,

    /// <summary>
    /// Export as post parameter.
    /// </summary>
    NamingConvention
  }
}
