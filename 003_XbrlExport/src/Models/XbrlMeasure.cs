using System;
using System.ComponentModel;
using XbrlExport.Constants;
using XbrlExport.Enums;

namespace XbrlExport.Models
{
  /// <summary>
  /// A single measure of a unit. Equality looks only at Value, so measures that share a value but
  /// differ in namespace are equal.
  /// </summary>
  public sealed class XbrlMeasure : IEquatable<XbrlMeasure>, ICloneable
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="XbrlMeasure" /> class.
    /// </summary>
    /// <param name="type">The measure type.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    /// <param name="namespacePrefix">The namespace prefix.</param>
    /// <param name="namespaceUri">The namespace URI.</param>
    /// <param name="description">The description.</param>
    /// <param name="id">The identifier.</param>
    public XbrlMeasure(MeasureType type, string name, string value, string namespacePrefix,  string namespaceUri, string description, string id)
    {
      Type = type;
      Name = name;
      Value = value;
      NamespacePrefix = namespacePrefix;
      NamespaceUri = namespaceUri;
      Description = description;
      Id = id;
    }

    /// <summary>
    /// Gets the name of the unit.
    /// </summary>
    /// <value>
    /// The name of the unit.
    /// </value>
    /// <remarks>This property is used in combination with <see cref="MeasureType"/> = <see cref="MeasureType.Other"/>.</remarks>
    public string Name { get; } = String.Empty;

    /// <summary>
    /// Gets the type of the unit.
    /// </summary>
    /// <value>
    /// The unit type.
    /// </value>
    public MeasureType Type { get; }

    /// <summary>
    /// Gets the value of the unit.
    /// </summary>
    /// <value>
    /// The value.
    /// </value>
    public string Value { get; }

    /// <summary>
    /// Gets the namespace prefix of the unit.
    /// </summary>
    /// <value>
    /// The namespace prefix.
    /// </value>
    /// <remarks>This property is used in combination with <see cref="MeasureType"/> = <see cref="MeasureType.Other"/>.</remarks>
    public string NamespacePrefix { get; }

    /// <summary>
    /// Gets the namespace URI.
    /// </summary>
    /// <value>
    /// The namespace URI.
    /// </value>
    /// <remarks>This property is used in combination with <see cref="MeasureType"/> = <see cref="MeasureType.Other"/>.</remarks>
    public string NamespaceUri { get; }

    /// <summary>
    /// Gets the description of the unit.
    /// </summary>
    /// <value>Unit description.</value>
    /// <remarks>This property is used in combination with <see cref="MeasureType"/> = <see cref="MeasureType.Other"/>.</remarks>
    public string Description { get; }

    /// <summary>
    /// Gets the identifier of the unit.
    /// </summary>
    /// <value>Unit identifier.</value>
    /// <remarks>This property is used in combination with <see cref="MeasureType"/> type Description.</remarks>
    public string Id { get; }

    /// <summary>
    /// Gets the name of the unit. If name is empty or null, returns the value.
    /// </summary>
    /// <returns>
    /// The name of the unit.
    /// </returns>
    public string GetName()
    {
      // Both null and empty names fall back to Value.
      if (!String.IsNullOrEmpty(Name))
        return Name;

      return Value;
    }

    /// <summary>
    /// Gets the XBRL value of this measure.
    /// </summary>
    /// <returns>The XBRL value.</returns>
    public string GetXbrlValue()
    {
      // A prefix is added only when both the prefix and the URI are non-blank. Values in the XBRL
      // instance namespace always get the xbrli prefix, whatever prefix was stored. For example,
      // prefix "ISO4217" with URI "urn:x" and value "EUR" gives "iso4217:EUR".
      if (!String.IsNullOrWhiteSpace(NamespacePrefix) && !String.IsNullOrWhiteSpace(NamespaceUri))
        if (NamespaceUri != Namespaces.Instance)
        {
          return NamespacePrefix.ToLowerInvariant() + ":" + Value;
        }
        else
        {
          return XbrlNames.XbrliPrefix + ":" + Value;
        }

      // Without a complete namespace the bare value is returned.
      return Value;
    }

    /// <summary>
    /// Gets the alias and URI for the namespace that will be used for this measure.
    /// </summary>
    /// <returns>The alias and URI.</returns>
    public (string, string) GetAliasAndUri()
    {
      // NamespacePrefix must be non-null when the URI is not the instance namespace, including
      // when the URI is null.
      if (NamespaceUri != Namespaces.Instance)
        return (NamespacePrefix.ToLowerInvariant(), NamespaceUri);

      return (XbrlNames.XbrliPrefix, NamespaceUri);
    }

    /// <summary>
    /// Determines whether the current instance is equal to the other specified instance.
    /// </summary>
    /// <param name="other">The object to compare with.</param>
    /// <returns>
    ///   <c>true</c> if the current instance is equal to the other specified instance; otherwise, <c>false</c>.
    /// </returns>
    public bool Equals(XbrlMeasure other)
    {
      // Value must not be null on both sides for a meaningful match. Two null values compare as
      // equal.
      return other != null && Value == other.Value;
    }

    /// <summary>
    /// Determines whether the specified object is equal to the current instance.
    /// </summary>
    /// <param name="obj">The object to compare with.</param>
    /// <returns>
    ///   <c>true</c> if the specified object is equal to the current instance; otherwise, <c>false</c>.
    /// </returns>
    public override bool Equals(object obj)
    {
      return Equals(obj as XbrlMeasure);
    }

    /// <summary>
    /// Returns a hash code for this instance, based on Value only.
    /// </summary>
    /// <returns>A hash code for this instance.</returns>
    public override int GetHashCode()
    {
      return Value == null ? 0 : Value.GetHashCode();
    }

    public object Clone()
    {
      return new XbrlMeasure(Type, Name, Value, NamespacePrefix, NamespaceUri, Description, Id);
    }
  }
}
