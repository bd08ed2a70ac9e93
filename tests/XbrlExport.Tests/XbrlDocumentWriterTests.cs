/*
 * Writes small instances through the plain document writer and checks the parsed XML. Each test
 * builds models with the Instance helpers, writes them in one callback and asserts on the result.
 * The tests cover contexts, units and tuple order, base64 file embedding, the document start,
 * culture independence, typed and explicit dimension members, divide units, raw versus escaped
 * values, namespace declarations and the error for an unknown prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using XbrlExport.Enums;
using XbrlExport.Interfaces;
using XbrlExport.Models;
using Xunit;
using static XbrlExport.Tests.Instance;

namespace XbrlExport.Tests
{
    public class XbrlDocumentWriterTests
    {
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";

        [Fact]
        public void WritesContextsUnitsAndTupleOfFacts()
        {
            // An instant period is written as a single instant element holding its date.
            var instant = new XbrlPeriod("p2", false, "end", PeriodType.Instant, new DateTime(2024, 12, 31), null, PeriodRole.EndDate, XbrlPeriod.CurrentPeriodCategoryId);
            var typed = new TypedDomainMember("ex:Code", "42", new List<TypedDomainMember>());
            var contexts = new[]
            {
                Context("c1", Duration, NoMembers, NoMembers),
                Context("c2", instant, new[] { new ExplicitDomainMemberReference("ex:Axis", "ex:Member", null) },
                    new[] { new TypedDomainMemberReference("ex:TypedAxis", typed) }),
            };
            // Name has order 2 and Revenue order 1, yet Revenue is written first: tuple children
            // come out in ascending order, not list order.
            var tuple = new XbrlTuple("ex:Group", new IXbrlElement[]
            {
                Fact("ex:Name", "Acme & Co", DataType.Text, 2),
                Fact("ex:Revenue", "1000", DataType.Numeric, 1, unitRef: "u1", decimals: "0"),
            }, 0);
            // Numerator Euro with exponent 1 and no denominator gives one plain measure element,
            // with no divide.
            var doc = Parse(Write(w => WriteRoot(w, tuple, contexts, new[] { new XbrlUnit("u1", "EUR", Euro, 1, null, 0) })));

            var context = doc.Root.Elements(Xbrli + "context").ToArray();
            Assert.Equal(new[] { "c1", "c2" }, context.Select(c => (string)c.Attribute("id")));
            var identifier = context[0].Element(Xbrli + "entity").Element(Xbrli + "identifier");
            Assert.Equal("123-01", identifier.Value);
            Assert.Equal("http://scheme", (string)identifier.Attribute("scheme"));
            // The segment lies inside the entity element, so Descendants is used; NoMembers leaves
            // out both segment and scenario.
            Assert.Null(context[0].Descendants(Xbrli + "segment").FirstOrDefault());
            Assert.Null(context[0].Element(Xbrli + "scenario"));
            // A duration yields two period children, start then end, in yyyy-MM-dd form.
            Assert.Equal(new[] { "2024-01-01", "2024-12-31" }, context[0].Element(Xbrli + "period").Elements().Select(e => e.Value));
            Assert.Equal("2024-12-31", context[1].Element(Xbrli + "period").Element(Xbrli + "instant").Value);
            // An explicit reference with a null domain stays an explicitMember, with the axis in
            // the dimension attribute and the member as its text.
            var explicitMember = context[1].Descendants(Xbrli + "segment").Single().Element(Xbrldi + "explicitMember");
            Assert.Equal("ex:Axis", (string)explicitMember.Attribute("dimension"));
            Assert.Equal("ex:Member", explicitMember.Value);
            // A typed member holds one child element named by the member's qualified name, with
            // the value as its text.
            var typedMember = context[1].Element(Xbrli + "scenario").Element(Xbrldi + "typedMember");
            Assert.Equal("ex:TypedAxis", (string)typedMember.Attribute("dimension"));
            Assert.Equal("42", typedMember.Element(Ex + "Code").Value);
            Assert.Equal("iso4217:EUR", doc.Root.Element(Xbrli + "unit").Element(Xbrli + "measure").Value);

            var facts = doc.Root.Element(Ex + "Group").Elements().ToArray();
            Assert.Equal(new[] { "Revenue", "Name" }, facts.Select(f => f.Name.LocalName));
            Assert.Equal(new[] { "c1", "u1", "0" }, new[] { "contextRef", "unitRef", "decimals" }.Select(a => (string)facts[0].Attribute(a)));
            // Markup characters in a non-overridden text fact are escaped on write, so the value
            // parses back unchanged.
            Assert.Equal("Acme & Co", facts[1].Value);
            // A fact with a null unitRef gets no unitRef attribute.
            Assert.Null(facts[1].Attribute("unitRef"));
        }

        [Fact]
        public void EmbedsFileAsBase64AndWritesComment()
        {
            // Larger than the writer's buffer, so the file is encoded in several chunks.
            var bytes = new byte[200000];
            // A fixed seed makes the bytes the same on every run.
            new Random(3).NextBytes(bytes);
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, bytes);
            var doc = Parse(Write(w =>
            {
                w.StartTag("ex", "Attachment", Ex.NamespaceName);
                w.WriteComment("attached file");
                w.WriteFileAsBase64(path);
                w.EndTag();
            }));
            // The temp file is deleted only after the writer has finished reading it inside Write.
            File.Delete(path);

            Assert.Equal("attached file", doc.Root.Nodes().OfType<XComment>().Single().Value);
            // FromBase64String rejects padding in mid-text, so this check holds the concatenated
            // chunks to exactly the original 200000 bytes.
            Assert.Equal(bytes, Convert.FromBase64String(doc.Root.Value));
        }

        /// <summary>
        /// The first case has a header and a generator name. The second has no header but a BOM and
        /// a blank name, so it should start with U+FEFF and then a comment and carry no generator
        /// instruction.
        /// </summary>
        [Theory]
        [InlineData(true, false, "App", "<?xml")]
        [InlineData(false, true, " ", "\uFEFF<!--")]
        public void DocumentStartFollowsFormatSettings(bool useXmlHeader, bool useByteOrderMark, string application, string start)
        {
            var bytes = Write(w =>
            {
                w.WriteDocumentStartAndGeneratorInformation(application, "1.0", "created");
                WriteRoot(w, Fact("ex:A", "a", DataType.Text));
            }, new XbrlFormatSettings(useXmlHeader, useByteOrderMark, false, false, 2));

            // The decoder keeps a BOM as U+FEFF, so the second case can match it at the start of
            // the string.
            Assert.StartsWith(start, new System.Text.UTF8Encoding(false).GetString(bytes));
            // The generator processing instruction needs both a name and a version.
            Assert.Equal(application == "App", Parse(bytes).Nodes().OfType<XProcessingInstruction>().Any());
        }

        [Theory]
        [InlineData("fi-FI")]
        [InlineData("tr-TR")]
        public void CultureChangesNoWrittenValue(string cultureName)
        {
            // The thread culture is saved here and restored in finally, so later tests on the same
            // thread run unchanged.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(cultureName);
            try
            {
                var doc = Parse(Write(w =>
                {
                    w.WriteDocumentStartAndGeneratorInformation("App", "1.0");
                    WriteRoot(w, Fact("ex:A", "a", DataType.Text), units: new[] { new XbrlUnit("u1", "EUR", Euro, 1, null, 0) });
                }));
                var generator = doc.Nodes().OfType<XProcessingInstruction>().Single();
                // The creation date must use ISO form, with colons in the time and in the offset,
                // whatever the current culture.
                Assert.Matches(@"creationdate=""\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d[+-]\d\d:\d\d""", generator.Data);
                Assert.Equal("iso4217:EUR", doc.Root.Element(Xbrli + "unit").Element(Xbrli + "measure").Value);
                // The Euro measure was built with "ISO4217", so a lowercase "iso4217" alias under
                // tr-TR shows that no culture-sensitive casing was applied.
                Assert.Equal("iso4217", Euro.GetAliasAndUri().Item1);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void WritesTypedNilNestedAndTypedAsExplicitMembers()
        {
            // Three cases: a typed member with an empty value and no children, a typed member
            // whose empty-valued outer element has one child, and an explicit member that names a
            // domain.
            var members = new BaseDomainMemberReference[]
            {
                new TypedDomainMemberReference("ex:NilAxis", new TypedDomainMember("ex:Code", "", new List<TypedDomainMember>())),
                new TypedDomainMemberReference("ex:NestedAxis", new TypedDomainMember("ex:Outer", "", new List<TypedDomainMember>
                {
                    new TypedDomainMember("ex:Inner", "7", new List<TypedDomainMember>()),
                })),
                new ExplicitDomainMemberReference("ex:ExplicitAxis", "ex:Member", "ex:Domain"),
            };
            var doc = Parse(Write(w => WriteRoot(w, Fact("ex:A", "a", DataType.Text), new[] { Context("c1", Duration, members, NoMembers) })));
            // Each typedMember is keyed by its dimension and mapped to its one child element.
            var typed = doc.Descendants(Xbrldi + "typedMember").ToDictionary(m => (string)m.Attribute("dimension"), m => m.Elements().Single());

            // An empty value with no children is written as xsi:nil="true".
            Assert.Equal("true", (string)typed["ex:NilAxis"].Attribute(Xsi + "nil"));
            Assert.Equal("7", typed["ex:NestedAxis"].Element(Ex + "Inner").Value);
            // An empty value with children is not nil, because the children are its content.
            Assert.Null(typed["ex:NestedAxis"].Attribute(Xsi + "nil"));
            // An explicit member given a domain is written as a typed member: the child element is
            // named by the domain and holds the member's local name, without its prefix.
            Assert.Equal(Ex + "Domain", typed["ex:ExplicitAxis"].Name);
            Assert.Equal("Member", typed["ex:ExplicitAxis"].Value);
            Assert.Empty(doc.Descendants(Xbrldi + "explicitMember"));
        }

        [Fact]
        public void DivideUnitRepeatsMeasuresByExponent()
        {
            // A pure measure in the xbrli namespace, used as the denominator.
            var pure = new XbrlMeasure(MeasureType.Pure, "", "pure", "xbrli", Xbrli.NamespaceName, "", "pure");
            // The numerator Euro has exponent 2 and the denominator pure has exponent 1, so EUR is
            // listed twice and pure once.
            var doc = Parse(Write(w => WriteRoot(w, Fact("ex:A", "a", DataType.Text), units: new[] { new XbrlUnit("u", "EUR2/pure", Euro, 2, pure, 1) })));
            var divide = doc.Root.Element(Xbrli + "unit").Element(Xbrli + "divide");

            Assert.Equal(new[] { "iso4217:EUR", "iso4217:EUR" }, divide.Element(Xbrli + "unitNumerator").Elements().Select(m => m.Value));
            Assert.Equal(new[] { "xbrli:pure" }, divide.Element(Xbrli + "unitDenominator").Elements().Select(m => m.Value));
        }

        [Fact]
        public void WritesValuesRawOrEscapedByDataType()
        {
            // Custom attributes go onto the fact element; "xml:lang" is written in the XML
            // namespace and "precision" without a namespace.
            var custom = Fact("ex:Custom", "x", DataType.Enumeration);
            custom.CustomAttributes["xml:lang"] = "fr";
            custom.CustomAttributes["precision"] = "2";
            // An overridden text fact is written raw, so its markup becomes a child element. A
            // non-overridden one is escaped, and an overridden blank value yields an empty
            // element.
            var tuple = new XbrlTuple("ex:T", new IXbrlElement[]
            {
                Fact("ex:Raw", "<b>bold</b>", DataType.Text, 1, overridden: true),
                Fact("ex:Escaped", "<b>bold</b>", DataType.Text, 2),
                Fact("ex:Blank", " ", DataType.Text, 3, overridden: true),
                custom,
            }, 0);
            var facts = Parse(Write(w => WriteRoot(w, tuple))).Root.Element(Ex + "T").Elements().ToDictionary(e => e.Name.LocalName);

            Assert.Equal("bold", facts["Raw"].Element("b").Value);
            Assert.Equal("<b>bold</b>", facts["Escaped"].Value);
            // IsEmpty holds only for a self-closing element with no content, so the single space
            // is not written at all.
            Assert.True(facts["Blank"].IsEmpty);
            Assert.Equal("fr", (string)facts["Custom"].Attribute(XNamespace.Xml + "lang"));
            Assert.Equal("2", (string)facts["Custom"].Attribute("precision"));
        }

        [Fact]
        public void XbrldiSuppliedByTheCallerIsDeclaredOnce()
        {
            // xbrldi is added to the caller's list on top of whatever the writer declares itself.
            var namespaces = Namespaces.Append(new XmlNamespace("xbrldi", Xbrldi.NamespaceName)).ToArray();
            var doc = Parse(Write(w =>
            {
                w.StartTag("xbrli", "xbrl", Xbrli.NamespaceName);
                w.WriteNamespacesForXbrlElement(namespaces);
                w.EndTag();
            }));

            // XDocument.Parse rejects a repeated attribute, so a successful parse together with
            // this value shows that xmlns:xbrldi is declared exactly once.
            Assert.Equal(Xbrldi.NamespaceName, (string)doc.Root.Attribute(XNamespace.Xmlns + "xbrldi"));
        }

        [Fact]
        public void ElementWithUndeclaredPrefixThrows()
        {
            // "other" is missing from Namespaces, so writing the fact throws, and the message
            // names the prefix in quotes.
            var error = Assert.Throws<ArgumentException>(() => Write(w => WriteRoot(w, Fact("other:A", "a", DataType.Text))));
            Assert.Contains("'other'", error.Message);
        }
    }
}
