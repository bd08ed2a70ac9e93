using System;
using XbrlExport.Enums;

namespace XbrlExport.Models
{
  /// <summary>
  /// A reporting period. Equals and GetHashCode use only Id, while XbrlEquals compares the type and
  /// dates.
  /// </summary>
  public sealed class XbrlPeriod : ICloneable, IEquatable<XbrlPeriod>
  {
    /// <summary>
    /// Category ids used to tell the previous period from the current one.
    /// </summary>
    public const int PreviousPeriodCategoryId = 1;
    public const int CurrentPeriodCategoryId = 2;
    public static readonly string PeriodOpeningName = "Opening";
    public static readonly string PeriodClosingName = "Closing";
    public static readonly string PeriodMovementName = "Movement";

    /// <summary>
    /// Initializes a new instance of the <see cref="XbrlPeriod" /> class specifying its GUID.
    /// </summary>
    /// <param name="id">The period GUID.</param>
    public XbrlPeriod(string id)
    {
      Id = id;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="XbrlPeriod" /> class.
    /// </summary>
    public XbrlPeriod() : this(Guid.NewGuid().ToString())
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="XbrlPeriod"/> class.
    /// </summary>
    /// <param name="id">The identifier of the instance.</param>
    /// <param name="isDefault">If set to <c>true</c> the new instance is a default instance.</param>
    /// <param name="name">The name of the period.</param>
    /// <param name="type">The type of the period.</param>
    /// <param name="startDate">The start date.</param>
    /// <param name="endDate">The end date.</param>
    /// <param name="role">The role.</param>
    /// <param name="categoryId">The month or year of the period.</param>
    public XbrlPeriod(string id, bool isDefault, string name, PeriodType type, DateTime startDate, DateTime? endDate, PeriodRole role, int categoryId) : this(id)
    {
      IsDefault = isDefault;
      Name = name;
      Type = type;
      StartDate = startDate;
      EndDate = endDate;
      Role = role;
      CategoryId = categoryId;
    }

    /// <summary>
    /// Gets the period GUID.
    /// </summary>
    /// <value>
    /// The period GUID.
    /// </value>
    public string Id { get; }

    /// <summary>
    /// Gets or sets a value indicating whether the current instance is default.
    /// </summary>
    /// <value>
    /// <c>true</c> if the current instance is the default instance; otherwise, <c>false</c>.
    /// </value>
    public bool IsDefault { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the type.
    /// </summary>
    /// <value>
    /// The type.
    /// </value>
    public PeriodType Type { get; set; }

    /// <summary>
    /// Gets or sets the start date.
    /// </summary>
    /// <value>
    /// The start date.
    /// </value>
    public DateTime StartDate { get; set; }

    /// <summary>
    /// Gets or sets the end date.
    /// </summary>
    /// <value>
    /// The end date.
    /// </value>
    public DateTime? EndDate { get; set; }

    /// <summary>
    /// Gets or sets the period role.
    /// </summary>
    /// <value>
    /// The period role.
    /// </value>
    public PeriodRole Role { get; set; }

    /// <summary>
    /// Gets or sets the financial category (period) identifier.
    /// </summary>
    /// <value>
    /// The category id.
    /// </value>
    public int CategoryId { get; set; }

    /// <summary>
    /// Determines whether two XBRL periods are equal by comparing their dates and type.
    /// </summary>
    /// <param name="first">The first object to compare.</param>
    /// <param name="second">The second object to compare to.</param>
    /// <returns>
    ///   <c>true</c> if the objects are equal; otherwise, <c>false</c>.
    /// </returns>
    public static bool XbrlEquals(XbrlPeriod first, XbrlPeriod second)
    {
      // Two missing end dates (instants) match; a missing one matches no date. Both arguments
      // must be non-null.
      return first.Type == second.Type && first.StartDate == second.StartDate &&
             first.EndDate == second.EndDate;
    }

    public override string ToString()
    {
      return Name;
    }

    /// <summary>
    /// Hash and equality use only the immutable Id, so changing the mutable fields does not move
    /// the period within a hashed set.
    /// </summary>
    public override int GetHashCode()
    {
      return Id.GetHashCode();
    }

    public override bool Equals(object obj)
    {
      var other = obj as XbrlPeriod;

      return other != null && Equals(other);
    }

    public bool Equals(XbrlPeriod other)
    {
      return other != null && Id == other.Id;
    }

    public object Clone()
    {
      // Every field is a value type or string, so this copy is fully independent of the original.
      return new XbrlPeriod(Id) { Name = this.Name, Type = this.Type, StartDate = this.StartDate, EndDate = this.EndDate, IsDefault = this.IsDefault, Role = this.Role, CategoryId = this.CategoryId};
    }
  }
}
