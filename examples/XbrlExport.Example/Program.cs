/*
 * Writes a small XBRL instance to the given file, bare, or wrapped in a reporting envelope when a
 * second argument names the envelope type, and then prints the file. WriteInstance builds the
 * entity, periods, contexts, unit and two facts and writes them between the root start and end
 * tags. On the envelope path it runs through the callback given to Export, so the instance lands
 * inside the envelope. The output stream is disposed before the file is read back for printing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using XbrlExport.Enums;
using XbrlExport.Models;
using XbrlExport.Writers;

namespace XbrlExport.Example
{
    /// <summary>
    /// Writes a small XBRL instance with two facts and an embedded note to a file and prints it:
    /// XbrlExport.Example.exe [output file] [Belgium|French] (the envelope type is optional).
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Prefixes declared on the root element and handed again to each WriteXbrlElementData
        /// call.
        /// </summary>
        private static readonly XmlNamespace[] Namespaces =
        {
            new XmlNamespace("xbrli", "http://www.xbrl.org/2003/instance"),
            new XmlNamespace("link", "http://www.xbrl.org/2003/linkbase"),
            new XmlNamespace("xlink", "http://www.w3.org/1999/xlink"),
            new XmlNamespace("iso4217", "http://www.xbrl.org/2003/iso4217"),
            new XmlNamespace("ex", "http://example.com/xbrl/taxonomy"),
        };

        private static int Main(string[] args)
        {
            var outputPath = args.Length > 0 ? args[0] : "example.xbrl";
            var settings = new XbrlFormatSettings(true, false, false, true, 2);
            using (var output = File.Create(outputPath))
            {
                if (args.Length > 1)
                {
                    // Parsing ignores case; a name that is not an XmlEnvelopeType throws
                    // ArgumentException before anything is written, leaving the created output
                    // file empty.
                    var type = (XmlEnvelopeType)Enum.Parse(typeof(XmlEnvelopeType), args[1], true);
                    // The sixth argument is "BDF" for a French envelope and "NBB" for any other
                    // type.
                    var envelope = new XmlEnvelope("COREP", "Common reporting", "reporting@example.com", "LEI",
                        "5493001KJTIIGC8Y1R12", type == XmlEnvelopeType.French ? "BDF" : "NBB", XmlEnvelopeMode.XmlElement, type, "COREP_LE", "Large exposures", true);
                    using (var writer = EnvelopedXbrlDocumentWriter.Create(output, settings, envelope))
                    {
                        writer.WriteDocumentStart("Example envelope");
                        writer.Export("XbrlExport.Example", "1.0", () => WriteInstance(writer));
                    }
                }
                else
                {
                    using (var writer = XbrlDocumentWriter.Create(output, settings))
                    {
                        // Without an envelope this writer emits the document start and generator
                        // information itself; on the envelope path, Export is handed the same name
                        // and version instead.
                        writer.WriteDocumentStartAndGeneratorInformation("XbrlExport.Example", "1.0", "Example instance");
                        WriteInstance(writer);
                    }
                }
            }

            Console.WriteLine(File.ReadAllText(outputPath));
            return 0;
        }

        private static void WriteInstance(XbrlDocumentWriter writer)
        {
            var scheme = new EntityScheme("LEI", "http://standards.iso.org/iso/17442", ".*", "");
            var entity = new XbrlEntity("e1", true, "5493001KJTIIGC8Y1R12", null, scheme, "Example Ltd");
            var year = new XbrlPeriod("p1", true, "2024", PeriodType.Duration, new DateTime(2024, 1, 1), new DateTime(2024, 12, 31), PeriodRole.NotSet, XbrlPeriod.CurrentPeriodCategoryId);
            var yearEnd = new XbrlPeriod("p2", false, "2024-12-31", PeriodType.Instant, new DateTime(2024, 12, 31), null, PeriodRole.EndDate, XbrlPeriod.CurrentPeriodCategoryId);
            var none = new BaseDomainMemberReference[0];
            // The first two arguments are the ids of the period and entity built above; Id is the
            // name that facts refer to.
            var total = new FactContext("p1", "e1", year, entity, none, none) { Id = "c_2024" };
            var europe = new FactContext("p2", "e1", yearEnd, entity,
                new[] { new ExplicitDomainMemberReference("ex:RegionAxis", "ex:EuropeMember", null) }, none) { Id = "c_2024_europe" };
            var euro = new XbrlMeasure(MeasureType.Currency, "Euro", "EUR", "ISO4217", "http://www.xbrl.org/2003/iso4217", "Euro", "EUR");
            var unit = new XbrlUnit("u_EUR", "EUR", euro, 1, null, 0);
            // Refers to context c_2024 and unit u_EUR by their ids, so these must match the
            // context and unit passed along with this fact.
            var revenue = new XbrlFact("ex:Revenue", "1250000", "c_2024", "u_EUR", "0", 1, false, DataType.Numeric, new Dictionary<string, string>());
            var name = new XbrlFact("ex:EntityName", "Example Ltd", "c_2024_europe", null, null, 2, false, DataType.Text,
                new Dictionary<string, string> { { "xml:lang", "en" } });

            writer.StartTag("xbrli", "xbrl", "http://www.xbrl.org/2003/instance");
            writer.WriteNamespacesForXbrlElement(Namespaces);
            writer.WriteReferenceElements(new[] { "http://example.com/xbrl/taxonomy/entry.xsd" }, null);
            writer.WriteXbrlElementData(new XbrlElementExportData(new[] { total, europe }, new[] { unit }, revenue), Namespaces, null);
            writer.WriteComment("The entity name, reported for the European segment");
            // The name fact is passed with no contexts or units, because c_2024_europe went out
            // with the revenue fact in the first call.
            writer.WriteXbrlElementData(new XbrlElementExportData(new FactContext[0], new XbrlUnit[0], name), Namespaces, null);
            // note.txt is written to the working directory and replaced on each run, then read
            // back by WriteFileAsBase64.
            File.WriteAllText("note.txt", "Figures approved on 2025-03-31.");
            writer.StartTag("ex", "Note", "http://example.com/xbrl/taxonomy");
            writer.WriteFileAsBase64("note.txt");
            // The first EndTag closes ex:Note and the second closes the xbrli:xbrl root, matching
            // the StartTag calls in reverse order.
            writer.EndTag();
            writer.EndTag();
        }
    }
}
