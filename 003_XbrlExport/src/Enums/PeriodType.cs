namespace XbrlExport.Enums
{
  /// <summary>
  /// Enumerates the possible period types.
  /// </summary>
  public enum PeriodType
  {
    /// <summary>
    /// No period type specified.
    /// </summary>
    NotApplicable,

    /// <summary>
    /// Instant period type.
    /// </summary>
    Instant,

    /// <summary>
    /// Duration period type.
    /// </summary>
    Duration
  }
}
