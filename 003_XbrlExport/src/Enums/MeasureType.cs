namespace XbrlExport.Enums
{
  /// <summary>
  /// Defines the type of the measure.
  /// </summary>
  public enum MeasureType
  {
    /// <summary>
    /// No measure type assigned.
    /// </summary>
    NotSet,

    /// <summary>
    /// The metric is monetary.
    /// </summary>
    Currency,

    /// <summary>
    /// The metric is a percentage.
    /// </summary>
    Pure,

    /// <summary>
    /// The metric is number of shares.
    /// </summary>
    Shares,

    /// <summary>
    /// Another type of metric.
    /// </summary>
    Other
  }
}
