using System.ComponentModel;

namespace XbrlExport.Enums
{
  /// <summary>
  /// Enumerates the predefined values for the role of the period.
  /// </summary>
  public enum PeriodRole
  {
    /// <summary>
    /// No role specified.
    /// </summary>
    NotSet,

    /// <summary>
    /// The Start date of the period.
    /// </summary>
    [Description("Start Date")]
    StartDate,

    /// <summary>
    /// The End date of the period.
    /// </summary>
    [Description("End Date")]
    EndDate,

    /// <summary>
    /// The period is not applicable. 
    /// </summary>
    [Description("Not Applicable")]
    NotApplicable
  }
}
