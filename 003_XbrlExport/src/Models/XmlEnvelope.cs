using XbrlExport.Constants;
using XbrlExport.Enums;

namespace XbrlExport.Models
{
  /// <summary>
  /// Defines an instance of report output file envelope information.
  /// </summary>
  public sealed class XmlEnvelope
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="XmlEnvelope" /> class.
    /// </summary>
    /// <param name="domain">Code domain.</param>
    /// <param name="domainDescription">Code domain description.</param>
    /// <param name="email">The email.</param>
    /// <param name="identifierType">Type of legal entity identifier.</param>
    /// <param name="identifier">Fiscal legal entity identifier.</param>
    /// <param name="toValue">To value.</param>
    /// <param name="mode">Export mode.</param>
    /// <param name="type">XML envelope type.</param>
    /// <param name="reportCode">The code of the report for which XBRL export is performed.</param>
    /// <param name="reportCodeDescription">The description of the report for which XBRL export is performed.</param>
    /// <param name="isXmlOutputFormat">If set to true an XML output is performed.</param>
    public XmlEnvelope(string domain, string domainDescription, string email, string identifierType, string identifier,
      string toValue, XmlEnvelopeMode mode, XmlEnvelopeType type, string reportCode, string reportCodeDescription,
                      bool isXmlOutputFormat)
    {
      // Values are stored as given without validation. Only IsXmlOutputFormat can be changed after
      // construction.
      Domain = domain;
      DomainDescription = domainDescription;
      Email = email;
      IdentifierType = identifierType;
      Identifier = identifier;
      ToValue = toValue;
      // Mode selects whether the envelope is written as an XML fragment or passed as a post
      // parameter.
      Mode = mode;
      Type = type;
      ReportCode = reportCode;
      ReportCodeDescription = reportCodeDescription;
      IsXmlOutputFormat = isXmlOutputFormat;
    }

    /// <summary>
    /// Gets the domain.
    /// </summary>
    /// <value>
    /// The domain.
    /// </value>
    public string Domain { get; }

    /// <summary>
    /// Gets the domain description.
    /// </summary>
    /// <value>
    /// The domain description.
    /// </value>
    public string DomainDescription { get; }

    /// <summary>
    /// Gets the email.
    /// </summary>
    /// <value>
    /// The email.
    /// </value>
    public string Email { get; }

    /// <summary>
    /// Gets the type of the identifier.
    /// </summary>
    /// <value>
    /// The type of the identifier.
    /// </value>
    public string IdentifierType { get; }

    /// <summary>
    /// Gets the identifier.
    /// </summary>
    /// <value>
    /// The identifier.
    /// </value>
    public string Identifier { get; }

    /// <summary>
    /// Gets the to value.
    /// </summary>
    /// <value>
    /// The to value.
    /// </value>
    public string ToValue { get; }

    /// <summary>
    /// Gets the export mode.
    /// </summary>
    /// <value>
    /// The export mode.
    /// </value>
    public XmlEnvelopeMode Mode { get; }

    /// <summary>
    /// Gets the type.
    /// </summary>
    /// <value>
    /// The type.
    /// </value>
    public XmlEnvelopeType Type { get; }

    /// <summary>
    /// Gets the report code.
    /// </summary>
    /// <value>
    /// The report code.
    /// </value>
    public string ReportCode { get; }

    /// <summary>
    /// Gets the report description.
    /// </summary>
    /// <value>
    /// The report description.
    /// </value>
    public string ReportCodeDescription { get; }

    /// <summary>
    /// Gets a value indicating whether this instance is XML output format.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is XML output format; otherwise, <c>false</c>.
    /// </value>
    public bool IsXmlOutputFormat { get; set; }
  }
}
