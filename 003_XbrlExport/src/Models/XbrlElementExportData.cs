using System.Collections.Generic;
using XbrlExport.Interfaces;

namespace XbrlExport.Models
{
  /// <summary>
  /// Defines the data needed by the XBRL element instances in the exported file.
  /// </summary>
  /// <remarks>
  /// This class is only used internally when exporting the data.
  /// </remarks>
  public sealed class XbrlElementExportData
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="XbrlElementExportData" /> class.
    /// </summary>
    /// <param name="contexts">The contexts.</param>
    /// <param name="units">The units.</param>
    /// <param name="xbrlElement">The element.</param>
    public XbrlElementExportData(IReadOnlyCollection<FactContext> contexts, IReadOnlyCollection<XbrlUnit> units,
      IXbrlElement xbrlElement)
    {
      // The collections are stored as given and not copied. Contexts and units list everything the
      // element may refer to, not only what it actually uses.
      Contexts = contexts;
      Units = units;
      XbrlElement = xbrlElement;
    }

    /// <summary>
    /// Gets the contexts that could be used in the exported file.
    /// </summary>
    /// <value>
    /// The contexts.
    /// </value>
    public IReadOnlyCollection<FactContext> Contexts { get; }

    /// <summary>
    /// Gets the units that could be used by monetary elements.
    /// </summary>
    /// <value>
    /// The units.
    /// </value>
    public IReadOnlyCollection<XbrlUnit> Units { get; }

    /// <summary>
    /// Gets the element.
    /// </summary>
    /// <value>
    /// The element.
    /// </value>
    public IXbrlElement XbrlElement { get; }
  }
}
