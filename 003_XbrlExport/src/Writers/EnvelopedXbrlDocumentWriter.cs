/*
 * Wraps an XBRL report in a OneGate-namespace delivery envelope. The structure is an optional
 * XbrlDelivery root, then XbrlDeclarationReport, an Administration header (creation time, sender,
 * recipient, domain, response email and language), and a Report element. The Report element holds
 * the instance-generator processing instruction followed by whatever the caller's exportReport
 * callback writes. All output goes through the inherited Writer, so the callback can use the base
 * class methods to write the instance inside Report. Instances come from Create; Export is the
 * single entry point.
 */
using System;
using XbrlExport.Enums;
using XbrlExport.Models;
using static System.FormattableString;

namespace XbrlExport.Writers
{
    public sealed class EnvelopedXbrlDocumentWriter : XbrlDocumentWriter
    {
        public const string OnegateNamespace = "http://www.onegate.eu/2010-01-01";
        private readonly XmlEnvelope _xmlEnvelope;

        /// <summary>
        /// Private so that the IHtmlWriter is always built by Create from the output stream and
        /// format settings.
        /// </summary>
        private EnvelopedXbrlDocumentWriter(IHtmlWriter writer, XmlEnvelope envelope) : base(writer)
        {
            this._xmlEnvelope = envelope;
        }

        public static EnvelopedXbrlDocumentWriter Create(System.IO.Stream output, XbrlFormatSettings formatSettings, XmlEnvelope xmlEnvelope)
        {
            return new EnvelopedXbrlDocumentWriter(HtmlDocumentWriter.Create(output, formatSettings), xmlEnvelope);
        }

        /// <summary>
        /// exportReport runs while Report is the open element and must leave its own tags balanced,
        /// because the envelope's EndTag calls close the elements above it.
        /// </summary>
        public void Export(string applicationName, string applicationVersion, Action exportReport)
        {
            // The French declaration type emits XbrlDeclarationReport as the root; every other type
            // adds an outer XbrlDelivery element around it.
            if (_xmlEnvelope.Type == XmlEnvelopeType.French)
            {
                WriteXbrlDeclarationReportTag(applicationName, applicationVersion, exportReport);
                return;
            }

            Writer.StartTag("XbrlDelivery", OnegateNamespace);
            Writer.AddAttribute("xmlns", OnegateNamespace);
            WriteXbrlDeclarationReportTag(applicationName, applicationVersion, exportReport);
            Writer.EndTag();
        }

        private void WriteXbrlDeclarationReportTag(string applicationName, string applicationVersion, Action exportReport)
        {
            Writer.StartTag("XbrlDeclarationReport", OnegateNamespace);
            Writer.AddAttribute("xmlns", OnegateNamespace);
            WriteAdministrationTag();
            WriteReportTag(applicationName, applicationVersion, exportReport);
            Writer.EndTag();
        }

        private void WriteAdministrationTag()
        {
            WriteTag("Administration", () =>
            {
                // Attributes must be added before any child element is written, because XmlWriter
                // rejects attributes once element content has started. For the same reason,
                // creationTime comes before From.
                Writer.AddAttribute("creationTime", GetUniversalTime());
                WriteFromTag();
                WriteToTag();
                WriteDomainTag();
                WriteResponseTag();
            });
        }

        private void WriteFromTag()
        {
            WriteTag("From", () =>
            {
                // declarerType is set before the identifier text for the same
                // attribute-before-content rule.
                Writer.AddAttribute("declarerType", _xmlEnvelope.IdentifierType);
                Writer.WriteValue(_xmlEnvelope.Identifier);
            });
        }

        private void WriteToTag()
        {
            WriteTag("To", () =>
            {
                Writer.WriteValue(_xmlEnvelope.ToValue);
            });
        }

        private void WriteDomainTag()
        {
            WriteTag("Domain", () => { Writer.WriteValue(_xmlEnvelope.Domain); });
        }

        private void WriteResponseTag()
        {
            WriteTag("Response", () =>
            {
                Writer.AddAttribute("feedback", "true");
                WriteEmail();
                WriteLanguage();
            });
        }

        private void WriteEmail()
        {
            WriteTag("Email", () => { Writer.WriteValue(_xmlEnvelope.Email); });
        }

        private void WriteLanguage()
        {
            WriteTag("Language", () => { Writer.WriteValue("FR"); });
        }

        private void WriteReportTag(string applicationName, string applicationVersion, Action exportReport)
        {
            WriteTag("Report", () =>
            {
                // action is always "replace"; code is added only when ReportCode is not blank.
                Writer.AddAttribute("action", "replace");
                if (!String.IsNullOrWhiteSpace(_xmlEnvelope.ReportCode))
                {
                    Writer.AddAttribute("code", _xmlEnvelope.ReportCode);
                }
                
                // The generator processing instruction is placed inside Report, ahead of the
                // report body.
                Writer.WriteInstanceGeneratorInformation(applicationName, applicationVersion);
                exportReport();
            });
        }

        /// <summary>
        /// Children are started without a namespace argument, so they take the default namespace in
        /// scope, which is the OneGate namespace declared on the enclosing element.
        /// </summary>
        private void WriteTag(string name, Action writeBody)
        {
            Writer.StartTag(name);
            writeBody();
            Writer.EndTag();
        }

        /// <summary>
        /// "s" is the sortable pattern yyyy-MM-ddTHH:mm:ss with no offset suffix; the value is
        /// converted to UTC first, so local 14:30 at UTC+2 is written as 12:30:00.
        /// </summary>
        private static string GetUniversalTime()
        {
            return DateTime.Now.ToUniversalTime().ToString("s");
        }
    }
}
