using System;
using XbrlExport.Enums;

namespace XbrlExport.Models
{
  /// <summary>
  /// A unit, either a single measure or a division of two measures. Equality and hashing use only
  /// Id.
  /// </summary>
  public sealed class XbrlUnit : IEquatable<XbrlUnit>, ICloneable
  {
    /// <summary>
    /// Gets the identifier of the unit.
    /// </summary>
    /// <value>Unit identifier.</value>
    public string Id { get; }

    /// <summary>
    /// Gets the name of the unit.
    /// </summary>
    /// <value>Unit name.</value>
    public string Name { get; }

    /// <summary>
    /// Gets the numerator.
    /// </summary>
    /// <value>
    /// The numerator. e.g. Numerator is RON in RON/EUR
    /// </value>
    public XbrlMeasure Numerator { get; }

    /// <summary>
    /// Gets the numerator exponent.
    /// </summary>
    /// <value>
    /// The numerator exponent.
    /// </value>
    public int NumeratorExponent { get; }

    /// <summary>
    /// Gets the denominator.
    /// </summary>
    /// <value>
    /// The denominator. e.g. Denominator is EUR in RON/EUR
    /// </value>
    public XbrlMeasure Denominator { get; }

    /// <summary>
    /// Gets the denominator exponent.
    /// </summary>
    /// <value>
    /// The denominator exponent.
    /// </value>
    public int DenominatorExponent { get; }

    /// <summary>
    /// Gets a value indicating whether this instance is a division unit.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is division; otherwise, <c>false</c>.
    /// </value>
    public bool IsDivide
    {
      get
      {
        // A unit is treated as a division exactly when it has a denominator.
        return Denominator != null;
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="XbrlUnit" /> class.
    /// </summary>
    /// <param name="id">The identifier of the unit.</param>
    /// <param name="name">The name of the unit.</param>
    /// <param name="numerator">The numerator.</param>
    /// <param name="numeratorExponent">The numerator exponent.</param>
    /// <param name="denominator">The denominator.</param>
    /// <param name="denominatorExponent">The denominator exponent.</param>
    public XbrlUnit(string id, string name, XbrlMeasure numerator, int numeratorExponent, XbrlMeasure denominator,
                    int denominatorExponent)
    {
      Id = id;
      Name = name;
      Numerator = numerator;
      NumeratorExponent = numeratorExponent;
      Denominator = denominator;
      DenominatorExponent = denominatorExponent;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as XbrlUnit);
    }

    public override int GetHashCode()
    {
      // Id must be non-null.
      return Id.GetHashCode();
    }

    public bool Equals(XbrlUnit other)
    {
      return other != null && Id == other.Id;
    }

    public override string ToString()
    {
      return Name;
    }

    public object Clone()
    {
      // Numerator must be non-null. Denominator may be null, and stays null in the copy.
      return new XbrlUnit(Id, Name, (XbrlMeasure)Numerator.Clone(), NumeratorExponent, (XbrlMeasure)Denominator?.Clone(), DenominatorExponent);
    }
  }
}
