using XbrlExport.Enums;

namespace XbrlExport.Models
{
  /// <summary>
  /// A dimension paired with a typed member value. Equality and hashing combine the base dimension
  /// with the typed member.
  /// </summary>
  public sealed class TypedDomainMemberReference : BaseDomainMemberReference, System.IEquatable<TypedDomainMemberReference>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="TypedDomainMemberReference"/> class.
    /// </summary>
    /// <param name="dimension">The dimension.</param>
    /// <param name="typedDomainMember">The typed domain member.</param>
    public TypedDomainMemberReference(string dimension, TypedDomainMember typedDomainMember) : base(dimension)
    {
      TypedDomainMember = typedDomainMember;
    }

    /// <summary>
    /// Gets the typed domain member.
    /// </summary>
    /// <value>
    /// The typed domain member.
    /// </value>
    public TypedDomainMember TypedDomainMember { get; private set; }

    /// <inheritdoc />
    public override int GetHashCode()
    {
      // XOR of the two hashes. Dimension and TypedDomainMember must both be non-null here.
      return Dimension.GetHashCode() ^ TypedDomainMember.GetHashCode();
    }

    /// <summary>
    /// Determines whether the current instance is equal to the other specified instance.
    /// </summary>
    /// <param name="other">The object to compare with.</param>
    /// <returns>
    ///   <c>true</c> if the current instance is equal to the other specified instance; otherwise, <c>false</c>.
    /// </returns>
    public override bool Equals(object other)
    {
      return Equals(other as TypedDomainMemberReference);
    }

    /// <summary>
    /// Determines whether the current instance is equal to the other specified instance.
    /// </summary>
    /// <param name="other">The object to compare with.</param>
    /// <returns>
    ///   <c>true</c> if the current instance is equal to the other specified instance; otherwise, <c>false</c>.
    /// </returns>
    public bool Equals(TypedDomainMemberReference other)
    {
      // The typed members are compared only when the base comparison succeeds. The static
      // object.Equals call handles a null member on either side.
      if (base.Equals(other))
      {
        return Equals(other?.TypedDomainMember, TypedDomainMember);
      }

      return false;
    }

    /// <inheritdoc />
    public override string ToString()
    {
      // The dimension and member text are joined with no separator between them.
      return Dimension + TypedDomainMember.ToString();
    }
  }
}
