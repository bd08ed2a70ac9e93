/*
 * Checks that the enveloped writer wraps an xbrli:xbrl instance in a Onegate declaration. For both
 * envelope types it checks the sender, recipient, domain and reply address in the Administration
 * block. It also checks that the report carries a generator processing instruction and the
 * instance's contexts and facts. The report code appears only for the French envelope, and the
 * Belgian root nests the declaration one level deeper.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using XbrlExport.Enums;
using XbrlExport.Models;
using XbrlExport.Writers;
using Xunit;
using static XbrlExport.Tests.Instance;

namespace XbrlExport.Tests
{
    public class EnvelopedXbrlDocumentWriterTests
    {
        private static readonly XNamespace Onegate = EnvelopedXbrlDocumentWriter.OnegateNamespace;

        [Theory]
        [InlineData(XmlEnvelopeType.French, "XbrlDeclarationReport", "COREP_LE")]
        [InlineData(XmlEnvelopeType.Belgium, "XbrlDelivery", " ")]
        public void ExportsReportInsideEnvelope(XmlEnvelopeType type, string root, string reportCode)
        {
            var envelope = new XmlEnvelope("COREP", "", "a@b.c", "LEI", "123", "BDF", XmlEnvelopeMode.XmlElement, type, reportCode, "", true);
            var output = new MemoryStream();
            using (var writer = EnvelopedXbrlDocumentWriter.Create(output, Settings, envelope))
            {
                writer.Export("App", "1.0", () => WriteRoot(writer, Fact("ex:A", "a", DataType.Text), new[] { Context("c1", Duration, NoMembers, NoMembers) }));
            }
            // The bytes are read only after the using block has disposed the writer, so parsing
            // sees the finished document.
            var doc = Parse(output.ToArray());

            Assert.Equal(Onegate + root, doc.Root.Name);
            // DescendantsAndSelf serves both cases: the French root is the declaration itself,
            // while the Belgian XbrlDelivery root holds it as a descendant.
            var declaration = doc.Root.DescendantsAndSelf(Onegate + "XbrlDeclarationReport").Single();
            var administration = declaration.Element(Onegate + "Administration");
            var from = administration.Element(Onegate + "From");
            Assert.Equal(new[] { "LEI", "123" }, new[] { (string)from.Attribute("declarerType"), from.Value });
            Assert.Equal(new[] { "BDF", "COREP" }, new[] { "To", "Domain" }.Select(n => administration.Element(Onegate + n).Value));
            Assert.Equal("a@b.c", administration.Element(Onegate + "Response").Element(Onegate + "Email").Value);
            var report = declaration.Element(Onegate + "Report");
            // The Belgian case passes a blank code and expects no code attribute at all, since
            // that attribute is written only for the French envelope.
            Assert.Equal(type == XmlEnvelopeType.French ? reportCode : null, (string)report.Attribute("code"));
            // Exactly one instance-generator instruction sits in Report, built from the "App" and
            // "1.0" given to Export.
            Assert.Equal("instance-generator", report.Nodes().OfType<XProcessingInstruction>().Single().Target);
            Assert.Equal("c1", (string)report.Element(Xbrli + "xbrl").Element(Xbrli + "context").Attribute("id"));
            Assert.Equal("a", report.Element(Xbrli + "xbrl").Element(Ex + "A").Value);
        }
    }
}
