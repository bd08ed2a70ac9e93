using System;
using System.Collections.Generic;
using XbrlExport.Enums;
using XbrlExport.Interfaces;

namespace XbrlExport.Models
{
  /// <summary>
  /// A single reported value in the instance document. Context and unit are referenced by id
  /// strings, not by object.
  /// </summary>
  public sealed class XbrlFact : IXbrlElement
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="XbrlFact"/> class.
    /// </summary>
    /// <param name="elementName">The name of the element.</param>
    /// <param name="value">The value.</param>
    /// <param name="contextRef">The context reference.</param>
    /// <param name="unitRef">The unit reference.</param>
    /// <param name="decimals">The decimals.</param>
    /// <param name="tupleOrder">The order of the element in the tuple.</param>
    /// <param name="isOverriden">if set to <c>true</c> the element is overridden.</param>
    /// <param name="dataType">Type of the data.</param>
    /// <param name="customAttributes">The custom attributes.</param>
    public XbrlFact(string elementName, string value, string contextRef, string unitRef, string decimals, double tupleOrder,
                    bool isOverriden, DataType dataType, IDictionary<string, string> customAttributes)
    {
      // The custom attribute dictionary is kept by reference, not copied.
      ElementName = elementName;
      Value = value;
      ContextRef = contextRef;
      UnitRef = unitRef;
      Decimals = decimals;
      // TupleOrder is a double, which allows an element to be placed between two existing
      // positions.
      TupleOrder = tupleOrder;
      IsOverridden = isOverriden;
      DataType = dataType;
      CustomAttributes = customAttributes;
    }

    /// <summary>
    /// Gets the name of the element.
    /// </summary>
    /// <value>
    /// The name of the element.
    /// </value>
    public string ElementName { get; }

    public DataType DataType { get; }

    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <value>
    /// The value.
    /// </value>
    public string Value { get; }

    /// <summary>
    /// Gets the context reference.
    /// </summary>
    /// <value>
    /// The context reference.
    /// </value>
    public string ContextRef { get; }

    /// <summary>
    /// Gets the unit reference.
    /// </summary>
    /// <value>
    /// The unit reference.
    /// </value>
    public string UnitRef { get; }

    /// <summary>
    /// Gets the order of the element in the tuple.
    /// </summary>
    /// <value>
    /// The order of the element in the tuple.
    /// </value>
    public double TupleOrder { get; }

    /// <summary>
    /// Gets a value indicating whether this instance is overridden.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is overridden; otherwise, <c>false</c>.
    /// </value>
    public bool IsOverridden { get; }

    /// <summary>
    /// Gets the decimals.
    /// </summary>
    /// <value>
    /// The decimals.
    /// </value>
    public string Decimals { get; }

    /// <summary>
    /// Gets the custom attributes.
    /// </summary>
    /// <value>
    /// The custom attributes.
    /// </value>
    public IDictionary<string, string> CustomAttributes { get; }
  }
}
