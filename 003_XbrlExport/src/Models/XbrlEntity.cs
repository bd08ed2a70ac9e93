using System;

namespace XbrlExport.Models
{
  /// <summary>
  /// Defines a legal entity for which data is reported.
  /// </summary>
  public sealed class XbrlEntity : ICloneable, IEquatable<XbrlEntity>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="XbrlEntity" /> class specifying its GUID.
    /// </summary>
    /// <param name="id">The entity GUID.</param>
    public XbrlEntity(string id)
    {
      // The id alone drives Equals and GetHashCode, so two entities with the same identifier but
      // different ids are not equal.
      Id = id;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="XbrlEntity" /> class.
    /// </summary>
    public XbrlEntity() : this(Guid.NewGuid().ToString())
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="XbrlEntity" /> class.
    /// </summary>
    /// <param name="id">The identifier.</param>
    /// <param name="isDefault">If set to <c>true</c> the new instance is a default entity.</param>
    /// <param name="entityIdentifier">The entity identifier.</param>
    /// <param name="entityIdentifierSuffix">The entity identifier suffix.</param>
    /// <param name="scheme">The entity scheme.</param>
    /// <param name="name">The name of the entity.</param>
    public XbrlEntity(string id, bool isDefault, string entityIdentifier, EntityIdentifierSuffix entityIdentifierSuffix, EntityScheme scheme, string name) : this(id)
    {
      IsDefault = isDefault;
      EntityIdentifier = entityIdentifier;
      EntityIdentifierSuffix = entityIdentifierSuffix;
      Scheme = scheme;
      Name = name;
    }

    /// <summary>
    /// Gets the entity GUID.
    /// </summary>
    /// <value>
    /// The entity GUID.
    /// </value>
    public string Id { get; }

    /// <summary>
    /// Gets or sets a value indicating whether the instance is default.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is the default entity; otherwise, <c>false</c>.
    /// </value>
    public bool IsDefault { get; set; }

    /// <summary>
    /// Gets or sets the entity identifier.
    /// </summary>
    /// <value>
    /// The entity identifier.
    /// </value>
    public string EntityIdentifier { get; set; }

    /// <summary>
    /// Gets or sets the entity identifier suffix.
    /// </summary>
    /// <value>
    /// The entity identifier suffix.
    /// </value>
    public EntityIdentifierSuffix EntityIdentifierSuffix { get; set; }

    /// <summary>
    /// Gets or sets the entity scheme.
    /// </summary>
    /// <value>
    /// The entity scheme.
    /// </value>
    public EntityScheme Scheme { get; set; }

    /// <summary>
    /// Gets or sets the name of the entity.
    /// </summary>
    /// <value>
    /// The name of the entity.
    /// </value>
    public string Name { get; set; }

    /// <summary>
    /// Determines whether two XBRL entities are equal by comparing their identifier, suffix and scheme.
    /// </summary>
    /// <param name="first">The first object to compare.</param>
    /// <param name="second">The second object to compare to.</param>
    /// <returns>
    ///   <c>true</c> if the objects are equal; otherwise, <c>false</c>.
    /// </returns>
    public static bool XbrlEquals(XbrlEntity first, XbrlEntity second)
    {
      // Null arguments throw ArgumentException, not ArgumentNullException.
      if (first == null)
      {
        throw new ArgumentException("Parameter first cannot be null.");
      }

      if (second == null)
      {
        throw new ArgumentException("Parameter second cannot be null.");
      }

      // Compares by reporting identity (identifier, suffix, scheme URI) rather than by Id. The
      // suffix is compared by its label and text, and Scheme must be non-null on both entities.
      return first.EntityIdentifier == second.EntityIdentifier &&
             Equals(first.EntityIdentifierSuffix, second.EntityIdentifierSuffix) &&
             first.Scheme.SchemeUri == second.Scheme.SchemeUri;
    }

    /// <summary>
    /// Gets the full entity identifier.
    /// </summary>
    /// <returns>
    /// The full entity identifier.
    /// </returns>
    public string GetFullEntityIdentifier()
    {
      // With no suffix the bare identifier is returned. Otherwise the suffix text is appended
      // directly, with no separator.
      if (EntityIdentifierSuffix == null)
      {
        return EntityIdentifier;
      }

      return EntityIdentifier + EntityIdentifierSuffix.Suffix;
    }

    public override string ToString()
    {
      return Name;
    }

    /// <summary>
    /// The hash uses only Id, matching Equals. Id is immutable, so the hash stays stable while the
    /// other properties change.
    /// </summary>
    public override int GetHashCode()
    {
      return Id.GetHashCode();
    }

    public override bool Equals(object obj)
    {
      var other = obj as XbrlEntity;

      return other != null && Equals(other);
    }

    public bool Equals(XbrlEntity other)
    {
      return other != null && Id == other.Id;
    }

    public object Clone()
    {
      // The suffix object is shared with the copy, not cloned. Only Scheme is deep-copied.
      var newEntity = new XbrlEntity(Id) { EntityIdentifier = EntityIdentifier, EntityIdentifierSuffix = EntityIdentifierSuffix, Name = Name, IsDefault = IsDefault};

      // A null scheme is left null on the copy.
      if (Scheme != null)
      {
        newEntity.Scheme = (EntityScheme)Scheme.Clone();
      }

      return newEntity;
    }
  }
}
