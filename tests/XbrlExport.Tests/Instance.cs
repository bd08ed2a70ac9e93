/*
 * Shared fixtures for the writer tests: prefix table, format settings, one entity, one 2024
 * duration period and a Euro measure. Helpers build contexts and facts against these. WriteRoot
 * writes one xbrli:xbrl element through a writer, Write runs a callback on a fresh writer over
 * memory and returns its bytes, and Parse turns those bytes back into an XDocument for assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;
using XbrlExport.Enums;
using XbrlExport.Interfaces;
using XbrlExport.Models;
using XbrlExport.Writers;

namespace XbrlExport.Tests
{
    /// <summary>
    /// Builds the models of a small instance and writes them through the public writers.
    /// </summary>
    internal static class Instance
    {
        /// <summary>
        /// These XNamespace values serve only for finding elements in parsed output; Namespaces
        /// below is what the writer declares.
        /// </summary>
        public static readonly XNamespace Xbrli = "http://www.xbrl.org/2003/instance";
        public static readonly XNamespace Xbrldi = "http://xbrl.org/2006/xbrldi";
        public static readonly XNamespace Ex = "http://example.com/t";

        /// <summary>
        /// Every prefix used in a fact name must be listed here; a fact named "other:A" makes the
        /// writer throw ArgumentException. xbrldi is not listed, yet dimension output still parses
        /// in that namespace, and a caller may add it without a duplicate declaration.
        /// </summary>
        public static readonly XmlNamespace[] Namespaces =
        {
            new XmlNamespace("xbrli", Xbrli.NamespaceName),
            new XmlNamespace("iso4217", "http://www.xbrl.org/2003/iso4217"),
            new XmlNamespace("ex", Ex.NamespaceName),
        };

        /// <summary>
        /// The first two flags are the XML header and the byte order mark (see
        /// DocumentStartFollowsFormatSettings), so by default output starts with "&lt;?xml" and has
        /// no BOM.
        /// </summary>
        public static readonly XbrlFormatSettings Settings = new XbrlFormatSettings(true, false, false, true, 2);

        /// <summary>
        /// Contexts given this for segment and scenario are written with no segment or scenario
        /// element.
        /// </summary>
        public static readonly BaseDomainMemberReference[] NoMembers = new BaseDomainMemberReference[0];

        public static XbrlEntity Entity { get; } = new XbrlEntity("e", true, "123", new EntityIdentifierSuffix("branch", "-01"),
            new EntityScheme("LEI", "http://scheme", ".*", ""), "Entity");

        /// <summary>
        /// The id set in the initializer is the one written as the context's id attribute; the
        /// period and entity ids go only to the constructor.
        /// </summary>
        public static FactContext Context(string id, XbrlPeriod period, IEnumerable<BaseDomainMemberReference> segment,
            IEnumerable<BaseDomainMemberReference> scenario)
        {
            // Every context built here uses the single shared Entity.
            return new FactContext(period.Id, Entity.Id, period, Entity, segment, scenario) { Id = id };
        }

        /// <summary>
        /// Written as startDate 2024-01-01 and endDate 2024-12-31.
        /// </summary>
        public static XbrlPeriod Duration { get; } = new XbrlPeriod("p1", true, "2024", PeriodType.Duration,
            new DateTime(2024, 1, 1), new DateTime(2024, 12, 31), PeriodRole.NotSet, XbrlPeriod.CurrentPeriodCategoryId);

        /// <summary>
        /// Written in units as "iso4217:EUR".
        /// </summary>
        public static XbrlMeasure Euro { get; } = new XbrlMeasure(MeasureType.Currency, "Euro", "EUR", "ISO4217",
            "http://www.xbrl.org/2003/iso4217", "Euro", "EUR");

        /// <summary>
        /// Every fact refers to context "c1", whether or not such a context is written. A null
        /// unitRef or decimals leaves that attribute out. Order decides placement inside a tuple,
        /// where children come out in ascending order. The custom attribute dictionary starts empty
        /// and may be filled by the caller.
        /// </summary>
        public static XbrlFact Fact(string name, string value, DataType type, double order = 0, bool overridden = false,
            string unitRef = null, string decimals = null)
        {
            return new XbrlFact(name, value, "c1", unitRef, decimals, order, overridden, type, new Dictionary<string, string>());
        }

        /// <summary>
        /// Writes one xbrli:xbrl root holding the given contexts, units and element.
        /// </summary>
        public static void WriteRoot(XbrlDocumentWriter writer, IXbrlElement element, FactContext[] contexts = null, XbrlUnit[] units = null)
        {
            // Namespace declarations are attributes of this start tag, so they must be written
            // before any context, unit or fact content.
            writer.StartTag("xbrli", "xbrl", Xbrli.NamespaceName);
            writer.WriteNamespacesForXbrlElement(Namespaces);
            // Null contexts or units become empty arrays, so a call can pass only the element.
            writer.WriteXbrlElementData(new XbrlElementExportData(contexts ?? new FactContext[0], units ?? new XbrlUnit[0], element),
                Namespaces, Settings);
            writer.EndTag();
        }

        /// <summary>
        /// The writer is disposed before the stream is read, so the returned bytes hold the whole
        /// document. A null settings argument falls back to the shared Settings.
        /// </summary>
        public static byte[] Write(Action<XbrlDocumentWriter> write, XbrlFormatSettings settings = null)
        {
            var output = new MemoryStream();
            using (var writer = XbrlDocumentWriter.Create(output, settings ?? Settings))
            {
                write(writer);
            }

            return output.ToArray();
        }

        public static XDocument Parse(byte[] bytes)
        {
            // Decoding keeps a byte order mark as U+FEFF at the front of the text, which TrimStart
            // removes so XDocument.Parse also accepts output written with a BOM.
            return XDocument.Parse(new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'));
        }
    }
}
