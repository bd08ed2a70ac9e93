using System.Collections.Generic;
using System.Linq;

namespace XbrlExport.Models
{
  /// <summary>
  /// A typed dimension value: a named element with a text value and optional nested child elements.
  /// </summary>
  public sealed class TypedDomainMember : System.IEquatable<TypedDomainMember>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="TypedDomainMember"/> class.
    /// </summary>
    /// <param name="elementName">Name of the element.</param>
    public TypedDomainMember(string elementName, string elementValue, List<TypedDomainMember> items)
    {
      // Items is kept as the caller's list, not a copy, so later changes to that list change this
      // member's equality and hash.
      ElementName = elementName;
      ElementValue = elementValue;
      Items = items;
    }

    /// <summary>
    /// Gets the name of the element.
    /// </summary>
    /// <value>
    /// The name of the element.
    /// </value>
    public string ElementName { get; }

    /// <summary>
    /// Gets the value of the element.
    /// </summary>
    /// <value>The value of the element.</value>
    public string ElementValue { get; }

    /// <summary>
    /// Gets the child items of this element.
    /// </summary>
    /// <value>
    /// The child items.
    /// </value>
    public List<TypedDomainMember> Items { get; }

    /// <summary>
    /// Determines whether the current instance is equal to the other specified instance.
    /// </summary>
    /// <param name="other">The object to compare with.</param>
    /// <returns>
    ///   <c>true</c> if the current instance is equal to the other specified instance; otherwise, <c>false</c>.
    /// </returns>
    public bool Equals(TypedDomainMember other)
    {
      // Child items are compared with Except, which works by set difference. The result is true
      // when each list holds every item of the other, in any order.
      return ElementName == other.ElementName && ElementValue == other.ElementValue
        && Items.Except(other.Items).Count() == 0 && other.Items.Except(Items).Count() == 0;
    }

    public override string ToString()
    {
      // The child items follow, each by its own text.
      return string.Join(", ", new[] { ElementName, ElementValue }.Concat(Items.Select(item => item.ToString())));
    }

    /// <summary>
    /// Determines whether the current instance is equal to the other specified instance.
    /// </summary>
    /// <param name="obj">The object to compare with.</param>
    /// <returns>
    ///   <c>true</c> if the current instance is equal to the other specified instance; otherwise, <c>false</c>.
    /// </returns>
    public override bool Equals(object obj)
    {
      // Anything that is not a TypedDomainMember, including null, compares unequal.
      var member = obj as TypedDomainMember;
      return member != null && Equals(member);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
      // ElementName and ElementValue are hashed directly, so both must be non-null. Items must be
      // non-null because it is enumerated for the hash.
      var hashCode = -1715044369;

      hashCode = hashCode * -1521134295 + ElementName.GetHashCode();
      hashCode = hashCode * -1521134295 + ElementValue.GetHashCode();
      hashCode = hashCode * -1521134295 + GetDomainMembersHash(Items, hashCode);

      return hashCode;
    }

    /// <summary>
    /// Children are sorted by element name before folding, so the same children in another order
    /// give the same hash.
    /// </summary>
    private static int GetDomainMembersHash(IEnumerable<TypedDomainMember> domainMembers, int initialHash)
    {
      // order by element names to ensure same hash code for the same domain members regardless their initial order
      return domainMembers.OrderBy(d => d.ElementName)
                          .Aggregate(initialHash, (currentHash, member) => (currentHash * 17) + member.GetHashCode());
    }
  }
}
