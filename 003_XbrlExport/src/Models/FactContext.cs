using System.Collections.Generic;
using System.Linq;
using XbrlExport.Enums;

namespace XbrlExport.Models
{
  /// <summary>
  /// A context is identified by its period dates and type, entity identifier, suffix and scheme
  /// URI, and its segment and scenario member sets. Id, PeriodRef and EntityRef take no part in
  /// equality, so two contexts with different ids can still compare equal.
  /// </summary>
  public sealed class FactContext : System.IEquatable<FactContext>
  {
    private const int HashCodeBase = 23;

    /// <summary>
    /// Initializes a new instance of the <see cref="FactContext"/> class.
    /// </summary>
    /// <param name="periodRef">The period reference.</param>
    /// <param name="entityRef">The entity reference.</param>
    /// <param name="period">The period of the context.</param>
    /// <param name="entity">The entity of the context.</param>
    /// <param name="segmentContent">The segment domain member references.</param>
    /// <param name="scenarioContent">The scenario domain member references.</param>
    public FactContext(string periodRef, string entityRef, XbrlPeriod period, XbrlEntity entity,
      IEnumerable<BaseDomainMemberReference> segmentContent, IEnumerable<BaseDomainMemberReference> scenarioContent)
    {
      // PeriodRef and EntityRef are stored as given and are not checked against Period or Entity.
      PeriodRef = periodRef;
      EntityRef = entityRef;
      Period = period;
      Entity = entity;
      // The member sequences are copied into hash sets, so duplicates collapse, input order is
      // lost, and later changes to the caller's collections are not seen here. A null sequence
      // throws.
      SegmentContent = new HashSet<BaseDomainMemberReference>(segmentContent);
      ScenarioContent = new HashSet<BaseDomainMemberReference>(scenarioContent);
    }

    /// <summary>
    /// Gets or sets the id.
    /// </summary>
    /// <value>
    /// The id.
    /// </value>
    public string Id { get; set; }

    /// <summary>
    /// Gets the period reference.
    /// </summary>
    /// <value>
    /// The period reference.
    /// </value>
    public string PeriodRef { get; }

    /// <summary>
    /// Gets the entity reference.
    /// </summary>
    /// <value>
    /// The entity reference.
    /// </value>
    public string EntityRef { get; }

    /// <summary>
    /// Gets the period of reporting.
    /// </summary>
    /// <value>
    /// The period of reporting.
    /// </value>
    public XbrlPeriod Period { get; }

    /// <summary>
    /// Gets the XBRL entity.
    /// </summary>
    /// <value>
    /// The XBRL entity.
    /// </value>
    public XbrlEntity Entity { get; }

    /// <summary>
    /// Gets the segment set of domain member references.
    /// </summary>
    /// <value>
    /// The segment domain member references.
    /// </value>
    public ISet<BaseDomainMemberReference> SegmentContent { get; }

    /// <summary>
    /// Gets the scenario set of domain member references.
    /// </summary>
    /// <value>
    /// The scenario domain member references.
    /// </value>
    public ISet<BaseDomainMemberReference> ScenarioContent { get; }

    /// <summary>
    /// Determines whether a context is equal to another context.
    /// </summary>
    /// <param name="otherContext">The context to compare with.</param>
    /// <returns>
    ///   <c>true</c> if this instance is equal to the other specified otherContext; otherwise, <c>false</c>.
    /// </returns>
    public bool Equals(FactContext otherContext)
    {
      // Period and Entity are dereferenced on both sides, so each context needs a non-null period,
      // entity and entity scheme. Member sets are compared by content, so the same members in
      // another order still match.
      return otherContext != null
             && Equals(Period.Type, otherContext.Period.Type)
             && Equals(Period.StartDate, otherContext.Period.StartDate)
             && Equals(Period.EndDate, otherContext.Period.EndDate)
             && Equals(Entity.EntityIdentifier, otherContext.Entity.EntityIdentifier)
             && Equals(Entity.EntityIdentifierSuffix, otherContext.Entity.EntityIdentifierSuffix)
             && Equals(Entity.Scheme.SchemeUri, otherContext.Entity.Scheme.SchemeUri)
             && ScenarioContent.SetEquals(otherContext.ScenarioContent)
             && SegmentContent.SetEquals(otherContext.SegmentContent);
    }

    /// <summary>
    /// Determines whether an object is equal to another object.
    /// </summary>
    /// <param name="other">The object to compare with.</param>
    /// <returns>
    ///   <c>true</c> if this instance is equal to the other specified object; otherwise, <c>false</c>.
    /// </returns>
    public override bool Equals(object other)
    {
      return Equals(other as FactContext);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
      // Each field is folded in as hash * 23 + fieldHash, starting from 17. Unchecked integer
      // overflow wraps around rather than throwing.
      var hash = 17;

      hash = (hash * HashCodeBase) + Period.Type.GetHashCode();
      hash = (hash * HashCodeBase) + Period.StartDate.GetHashCode();
      hash = (hash * HashCodeBase) + Period.EndDate.GetHashCode();

      hash = (hash * HashCodeBase) + Entity.EntityIdentifier.GetHashCode();
      hash = (hash * HashCodeBase) + Entity.EntityIdentifierSuffix?.GetHashCode() ?? 0;
      hash = (hash * HashCodeBase) + Entity.Scheme.SchemeUri.GetHashCode();

      // Segment members are folded in before scenario members. Moving the same members from one
      // set to the other can change the hash.
      hash = GetDomainMembersHash(SegmentContent, hash);

      hash = GetDomainMembersHash(ScenarioContent, hash);

      return hash;
    }

    /// <summary>
    /// Members are sorted by dimension before folding, so equal sets produce equal hashes whatever
    /// order they were enumerated in.
    /// </summary>
    private static int GetDomainMembersHash(IEnumerable<BaseDomainMemberReference> domainMembers, int initialHash)
    {
      // order by dimensions to ensure same hash code for the same domain members regardless their initial order
      return domainMembers.OrderBy(d => d.Dimension)
        .Aggregate(initialHash, (currentHash, member) => (currentHash * HashCodeBase)
        + member.GetHashCode());
    }
  }
}
