namespace XbrlExport.Enums
{
  /// <summary>
  /// Defines the data type for the value of the element.
  /// </summary>
  public enum DataType
  {
    /// <summary>
    /// No data type assigned.
    /// </summary>
    NotSet,

    /// <summary>
    /// Date data type.
    /// </summary>
    Date,

    /// <summary>
    /// Numeric data type.
    /// </summary>
    Numeric,

    /// <summary>
    /// Code list data type.
    /// </summary>
    Enumeration,

    /// <summary>
    /// Text data type.
    /// </summary>
    Text,

    /// <summary>
    /// A qualified name.
    /// </summary>
    QName
  }
}
