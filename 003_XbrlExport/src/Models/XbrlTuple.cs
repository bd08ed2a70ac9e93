using System.Collections.Generic;
using XbrlExport.Interfaces;

namespace XbrlExport.Models
{
  /// <summary>
  /// A container element whose children are written in order of their TupleOrder values.
  /// </summary>
  public sealed class XbrlTuple : IXbrlElement
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="XbrlTuple"/> class.
    /// </summary>
    /// <param name="elementName">Name of the element.</param>
    /// <param name="children">The children elements of the tuple.</param>
    /// <param name="tupleOrder">The order of the element in the tuple.</param>
    public XbrlTuple(string elementName, IEnumerable<IXbrlElement> children, double tupleOrder)
    {
      ElementName = elementName;
      // Children is kept as the given sequence. A lazy sequence is evaluated again each time it is
      // enumerated.
      Children = children;
      TupleOrder = tupleOrder;
    }

    /// <summary>
    /// Gets the name of the element.
    /// </summary>
    /// <value>
    /// The name of the element.
    /// </value>
    public string ElementName { get; }

    /// <summary>
    /// Gets the child elements.
    /// </summary>
    /// <value>
    /// The child elements.
    /// </value>
    public IEnumerable<IXbrlElement> Children { get; }

    /// <summary>
    /// Gets the order of the element in the tuple.
    /// </summary>
    /// <value>
    /// The order of the element in the tuple.
    /// </value>
    public double TupleOrder { get; }
  }
}
