namespace XbrlExport.Interfaces
{
  /// <summary>
  /// Defines the contract for an XBRL element.
  /// </summary>
  public interface IXbrlElement
  {
    /// <summary>
    /// Gets the name of the element.
    /// </summary>
    /// <value>The element name.</value>
    string ElementName { get; }

    /// <summary>
    /// Gets the order of the element in the tuple.
    /// </summary>
    /// <value>
    /// The order of the element in the tuple.
    /// </value>
    double TupleOrder { get; }
  }
}
