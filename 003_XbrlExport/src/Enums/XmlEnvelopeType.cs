namespace XbrlExport.Enums
{
  /// <summary>
  /// Enumerates the supported XML envelope types.
  /// </summary>
  public enum XmlEnvelopeType
  {
    /// <summary>
    /// XML envelope Belgium.
    /// </summary>
    Belgium,

    /// <summary>
    /// XML envelope French.
    /// </summary>
    French
  }
}
