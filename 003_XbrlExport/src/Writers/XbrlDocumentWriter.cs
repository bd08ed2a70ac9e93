/*
 * Writes an XBRL instance through an IHtmlWriter. It starts the document with an optional
 * generator instruction and comment, then writes namespace declarations and schemaRef links, and
 * then, for each exported element, its contexts, units and the fact or tuple. Each context holds
 * an entity identifier with an optional segment, a period and an optional scenario; dimension
 * members are explicit, typed, or explicit but written as typed. Element names are "alias:name"
 * QNames resolved against the namespace list passed in, and an unknown alias throws
 * ArgumentException. Namespace declarations are attributes of the open root element, so
 * WriteNamespacesForXbrlElement must run before any child is written.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using XbrlExport.Enums;
using XbrlExport.Interfaces;
using XbrlExport.Models;

namespace XbrlExport.Writers
{
    public class XbrlDocumentWriter : IDisposable
    {
        private static readonly char[] XmlAttributeNamespaceDelimiters = { ':' };
        /// <summary>
        /// Only compared with documentPublisher to decide whether schemaRef gets an arcrole
        /// attribute.
        /// </summary>
        public const string NarodowyBankPolskiPublisher = "250d2411-8d47-4105-a8ee-71f010e6aeec";
        public const string XbrlDefaultDateFormat = "yyyy-MM-dd";
        /// <summary>
        /// Per-writer memo, so each distinct DateTime is formatted once however many contexts
        /// repeat it.
        /// </summary>
        private readonly IDictionary<DateTime, string> _xbrlFormattedDateTimeCache = new Dictionary<DateTime, string>();
        /// <summary>
        /// Shared with subclasses; the enveloped writer writes its envelope through the same
        /// instance.
        /// </summary>
        internal readonly IHtmlWriter Writer;
        /// <summary>
        /// Exposes the prefixes the underlying writer collected so far.
        /// </summary>
        public ISet<string> UsedPrefixes => Writer.UsedPrefixes;

        internal XbrlDocumentWriter(IHtmlWriter writer)
        {
            Writer = writer;
        }

        public static XbrlDocumentWriter Create(Stream output, XbrlFormatSettings formatSettings)
        {
            return new XbrlDocumentWriter(HtmlDocumentWriter.Create(output, formatSettings));
        }

        public void StartTag(string tagName, string ns)
        {
            Writer.StartTag(tagName, ns);
        }

        public void StartTag(string prefix, string tagName, string ns)
        {
            Writer.StartTag(prefix, tagName, ns);
        }

        public void WriteFileAsBase64(string filePath)
        {
            Writer.WriteFileAsBase64(filePath);
        }

        public void EndTag()
        {
            Writer.EndTag();
        }

        public void WriteComment(string comment)
        {
            Writer.WriteComment(comment);
        }

        public void Flush()
        {
            Writer.Flush();
        }

        public void WriteDocumentStart(string creationComment = null)
        {
            Writer.WriteStartDocument();
            WriteCreationComment(creationComment);
        }

        /// <summary>
        /// The processing instruction goes before the creation comment; it is skipped when the name
        /// or version is blank.
        /// </summary>
        public void WriteDocumentStartAndGeneratorInformation(string applicationName, string applicationVersion, string creationComment = null)
        {
            Writer.WriteStartDocument();
            Writer.WriteInstanceGeneratorInformation(applicationName, applicationVersion);
            WriteCreationComment(creationComment);
        }

        private void WriteCreationComment(string creationComment)
        {
            if (!String.IsNullOrWhiteSpace(creationComment))
            {
                Writer.WriteComment(creationComment);
            }
        }

        /// <summary>
        /// The sequence is enumerated more than once, so it should be a materialized collection.
        /// </summary>
        public void WriteNamespacesForXbrlElement(IEnumerable<XmlNamespace> namespaces)
        {
            foreach (var xmlNamespace in namespaces)
            {
                WriteNamespaceAttribute(xmlNamespace.Alias, xmlNamespace.Uri);
            }

            // xsi is required because empty typed members are written with xsi:nil.
            if (namespaces.All(x => x.Alias != "xsi"))
            {
                WriteNamespaceAttribute("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            }

            // xbrldi is always declared (unless the caller supplied it, as xsi) because explicit and
            // typed dimension members are written with that prefix.
            if (namespaces.All(x => x.Alias != "xbrldi"))
            {
                WriteNamespaceAttribute("xbrldi", "http://xbrl.org/2006/xbrldi");
            }
        }

        /// <summary>
        /// Writes one schemaRef per href, each with xlink href and type attributes; the arcrole is
        /// added only for the matching publisher.
        /// </summary>
        public void WriteReferenceElements(IEnumerable<string> schemaReferences, string documentPublisher)
        {
            foreach (var href in schemaReferences)
            {
                Writer.StartTag("schemaRef", "http://www.xbrl.org/2003/linkbase");
                Writer.AddAttribute("xlink", "href", "http://www.w3.org/1999/xlink", href);
                Writer.AddAttribute("xlink", "type", "http://www.w3.org/1999/xlink", "simple");
                if (documentPublisher == NarodowyBankPolskiPublisher)
                {
                    Writer.AddAttribute("xlink", "arcrole", "http://www.w3.org/1999/xlink", "http://www.w3.org/1999/xlink/properties/linkbase");
                }
                Writer.EndTag();
            }
        }

        /// <summary>
        /// Contexts and units are written before the element that references them; an element that
        /// is neither a tuple nor a fact writes nothing after its units.
        /// </summary>
        public void WriteXbrlElementData(XbrlElementExportData data, IEnumerable<XmlNamespace> namespaces, XbrlFormatSettings formatSettings)
        {
            foreach (var context in data.Contexts)
            {
                WriteContextElement(namespaces, context);
            }

            foreach (var unit in data.Units)
            {
                WriteUnitElement(unit);
            }

            switch (data.XbrlElement)
            {
                case XbrlTuple tuple:
                    WriteTuple(namespaces, tuple);
                    break;
                case XbrlFact fact:
                    WriteXbrlFact(namespaces, fact);
                    break;
            }
        }

        /// <summary>
        /// Children follow the XBRL order of entity, period, then scenario, and the scenario is
        /// omitted when its set is empty.
        /// </summary>
        private void WriteContextElement(IEnumerable<XmlNamespace> namespaces, FactContext context)
        {
            Writer.StartTag("xbrli", "context", "http://www.xbrl.org/2003/instance");
            Writer.AddAttribute("id", context.Id);
            WriteEntityElement(namespaces, context);
            WritePeriodElement(context.Period);
            WriteDomainMembersElement(namespaces, context.ScenarioContent, "scenario");
            Writer.EndTag();
        }

        /// <summary>
        /// Each measure is repeated once per unit of exponent, so numerator m with exponent 2
        /// writes two m measures, and exponent 0 writes none. With IsDivide, numerator EUR and
        /// denominator shares, each with exponent 1, give EUR per share inside divide.
        /// </summary>
        private void WriteUnitElement(XbrlUnit unit)
        {
            Writer.StartTag("xbrli", "unit", "http://www.xbrl.org/2003/instance");
            Writer.AddAttribute("id", unit.Id);
            if (unit.IsDivide)
            {
                Writer.StartTag("xbrli", "divide", "http://www.xbrl.org/2003/instance");
                Writer.StartTag("xbrli", "unitNumerator", "http://www.xbrl.org/2003/instance");
                for (var n = 0; n < unit.NumeratorExponent; n++)
                {
                    WriteMeasureElement(unit.Numerator);
                }

                Writer.EndTag();
                Writer.StartTag("xbrli", "unitDenominator", "http://www.xbrl.org/2003/instance");
                for (var d = 0; d < unit.DenominatorExponent; d++)
                {
                    WriteMeasureElement(unit.Denominator);
                }

                Writer.EndTag();
                Writer.EndTag();
            }
            else
            {
                for (var n = 0; n < unit.NumeratorExponent; n++)
                {
                    WriteMeasureElement(unit.Numerator);
                }
            }
            

            Writer.EndTag();
        }

        private void WriteNamespaceAttribute(string localName, string value)
        {
            // Writing an attribute with prefix "xmlns" and no namespace is how XmlWriter emits a
            // namespace declaration such as xmlns:xbrldi.
            Writer.AddAttribute("xmlns", localName, null, value);
        }

        private void WriteEntityElement(IEnumerable<XmlNamespace> namespaces, FactContext context)
        {
            Writer.StartTag("xbrli", "entity", "http://www.xbrl.org/2003/instance");
            Writer.StartTag("xbrli", "identifier", "http://www.xbrl.org/2003/instance");
            // The scheme comes from the scheme URI and the text from the entity's full identifier;
            // the segment follows the identifier inside entity.
            Writer.AddAttribute("scheme", context.Entity.Scheme.SchemeUri);
            Writer.WriteValue(context.Entity.GetFullEntityIdentifier());
            Writer.EndTag();
            WriteDomainMembersElement(namespaces, context.SegmentContent, "segment");
            Writer.EndTag();
        }

        /// <summary>
        /// An empty set writes no element at all, so no empty segment or scenario appears.
        /// </summary>
        private void WriteDomainMembersElement(IEnumerable<XmlNamespace> namespaces, ISet<BaseDomainMemberReference> domainMemberReferences, string elementName)
        {
            if (!domainMemberReferences.Any())
            {
                return;
            }
            Writer.StartTag("xbrli", elementName, "http://www.xbrl.org/2003/instance");
            foreach (var memberReference in domainMemberReferences)
            {
                // Subclasses other than the two handled here are skipped.
                switch (memberReference)
                {
                    case ExplicitDomainMemberReference explicitMemberReference:
                    {
                        if (!String.IsNullOrWhiteSpace(explicitMemberReference.TypedAsExplicitDimensionMemberName))
                        {
                            WriteTypedAsExplicitDomainMember(namespaces, explicitMemberReference,
                                explicitMemberReference.TypedAsExplicitDimensionMemberName);
                        }
                        else
                        {
                            WriteExplicitDomainMember(explicitMemberReference);
                        }

                        break;
                    }
                    case TypedDomainMemberReference typedMemberReference:
                        WriteTypedDomainMember(namespaces, typedMemberReference);
                        break;
                }
            }
            Writer.EndTag();
        }

        /// <summary>
        /// The typed child element is named by memberName, and its text is the member's local part,
        /// so "abc:X1" is written as X1.
        /// </summary>
        private void WriteTypedAsExplicitDomainMember(IEnumerable<XmlNamespace> namespaces, ExplicitDomainMemberReference memberReference, string memberName)
        {
            WriteTypedDomainMember(memberReference.Dimension, () =>
            {
                var memberElement = GetXbrlElementDetail(namespaces, memberName);
                Writer.StartTag(memberElement.Alias, memberElement.Name, memberElement.Uri);
                Writer.WriteValue(memberReference.GetValue());
                Writer.EndTag();
            });
        }

        private void WriteExplicitDomainMember(ExplicitDomainMemberReference memberReference)
        {
            Writer.StartTag("xbrldi", "explicitMember", "http://xbrl.org/2006/xbrldi");
            Writer.AddAttribute("dimension", memberReference.Dimension);
            Writer.WriteValue(memberReference.Member);
            Writer.EndTag();
        }

        /// <summary>
        /// The dimension attribute is set before writeMember starts child content.
        /// </summary>
        private void WriteTypedDomainMember(string dimensionName, Action writeMember)
        {
            Writer.StartTag("xbrldi", "typedMember", "http://xbrl.org/2006/xbrldi");
            Writer.AddAttribute("dimension", dimensionName);
            writeMember();
            Writer.EndTag();
        }

        private void WriteTypedDomainMember(IEnumerable<XmlNamespace> namespaces, TypedDomainMemberReference memberReference)
        {
            WriteTypedDomainMember(memberReference.Dimension, () =>
            {
                WriteTypedDomainItem(namespaces, memberReference.TypedDomainMember);
            });
        }

        /// <summary>
        /// Recurses so that nested items become nested child elements. A leaf with no value gets
        /// xsi:nil="true" instead of empty text.
        /// </summary>
        private void WriteTypedDomainItem(IEnumerable<XmlNamespace> namespaces, TypedDomainMember typedDomainMember)
        {
            var typedDomainItemElement = GetXbrlElementDetail(namespaces, typedDomainMember.ElementName);
            Writer.StartTag(typedDomainItemElement.Alias, typedDomainItemElement.Name, typedDomainItemElement.Uri);
            if (!typedDomainMember.Items.Any())
            {
                if (string.IsNullOrEmpty(typedDomainMember.ElementValue))
                {
                    Writer.AddAttribute("xsi", "nil", "http://www.w3.org/2001/XMLSchema-instance", "true");
                }
                else
                {
                    Writer.WriteValue(typedDomainMember.ElementValue);
                }
            }
            else
            {
                foreach (var member in typedDomainMember.Items)
                {
                    WriteTypedDomainItem(namespaces, member);
                }
            }

            Writer.EndTag();
        }

        private string FormatDateValueForExport(DateTime dateValue)
        {
            if (_xbrlFormattedDateTimeCache.TryGetValue(dateValue, out string formattedDate))
            {
                return formattedDate;
            }
            // The yyyy-MM-dd pattern drops any time part, so two DateTimes on the same day get
            // separate cache entries but identical text.
            formattedDate = XmlConvert.ToString(dateValue, XbrlDefaultDateFormat);
            _xbrlFormattedDateTimeCache.Add(dateValue, formattedDate);
            return formattedDate;
        }

        /// <summary>
        /// Instant uses StartDate. Duration also reads EndDate.Value, which throws
        /// InvalidOperationException when EndDate is null. Any other period type leaves period
        /// empty.
        /// </summary>
        private void WritePeriodElement(XbrlPeriod period)
        {
            Writer.StartTag("xbrli", "period", "http://www.xbrl.org/2003/instance");
            switch (period.Type)
            {
                case PeriodType.Instant:
                    Writer.StartTag("xbrli", "instant", "http://www.xbrl.org/2003/instance");
                    Writer.WriteValue(FormatDateValueForExport(period.StartDate));
                    Writer.EndTag();
                    break;
                case PeriodType.Duration:
                    Writer.StartTag("xbrli", "startDate", "http://www.xbrl.org/2003/instance");
                    Writer.WriteValue(FormatDateValueForExport(period.StartDate));
                    Writer.EndTag();
                    Writer.StartTag("xbrli", "endDate", "http://www.xbrl.org/2003/instance");
                    Writer.WriteValue(FormatDateValueForExport(period.EndDate.Value));
                    Writer.EndTag();
                    break;
            }
            Writer.EndTag();
        }

        private void WriteMeasureElement(XbrlMeasure measure)
        {
            Writer.StartTag("xbrli", "measure", "http://www.xbrl.org/2003/instance");
            Writer.WriteValue(measure.GetXbrlValue());
            Writer.EndTag();
        }

        /// <summary>
        /// "ifrs:Revenue" gives alias ifrs and name Revenue. A name with no colon throws
        /// IndexOutOfRangeException, and parts after a second colon are ignored.
        /// </summary>
        private XbrlElementDetail GetXbrlElementDetail(IEnumerable<XmlNamespace> namespaces, string elementName)
        {
            var nameParts = elementName.Split(':');
            var prefix = nameParts[0];
            var name = nameParts[1];
            var xmlNamespace = namespaces.FirstOrDefault(ns => ns.Alias == prefix) ??
                               throw new ArgumentException(
                                   $"Cannot find namespace reference for namespace with alias '{prefix}'");
            return new XbrlElementDetail(xmlNamespace, name);
        }

        /// <summary>
        /// Children are written in TupleOrder, and nested tuples recurse.
        /// </summary>
        private void WriteTuple(IEnumerable<XmlNamespace> namespaces, XbrlTuple tuple, int currentTupleTagIndex = 1)
        {
            var tupleElementDetail = GetXbrlElementDetail(namespaces, tuple.ElementName);
            Writer.StartTag(tupleElementDetail.Alias, tupleElementDetail.Name, tupleElementDetail.Uri);
            foreach (var child in tuple.Children.OrderBy(item => item.TupleOrder))
            {
                switch (child)
                {
                    case XbrlFact fact:
                        WriteXbrlFact(namespaces, fact);
                        currentTupleTagIndex++;
                        break;
                    case XbrlTuple tupleChild:
                        WriteTuple(namespaces, tupleChild, currentTupleTagIndex);
                        break;
                }
            }
            Writer.EndTag();
        }

        private void WriteXbrlFact(IEnumerable<XmlNamespace> namespaces, XbrlFact fact)
        {
            var factElementDetail = GetXbrlElementDetail(namespaces, fact.ElementName);
            Writer.StartTag(factElementDetail.Alias, factElementDetail.Name, factElementDetail.Uri);
            Writer.AddAttribute("contextRef", fact.ContextRef);
            // finally closes the fact element even when writing its data throws, keeping the tag
            // stack in step with the writer.
            try
            {
                WriteXbrlTagData(fact);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                Writer.EndTag();
            }
        }

        private void WriteXbrlTagData(XbrlFact fact)
        {
            // Custom attributes come first because attributes must precede any text.
            WriteCustomAttributes(fact);
            switch (fact.DataType)
            {
                case DataType.Date:
                {
                    Writer.WriteValue(fact.Value);
                    break;
                }
                case DataType.Numeric:
                {
                    // Numeric facts also carry unitRef and decimals, added before the value for
                    // the same reason.
                    Writer.AddAttribute("unitRef", fact.UnitRef);
                    Writer.AddAttribute("decimals", fact.Decimals);
                    Writer.WriteValue(fact.Value);
                    break;
                }
                case DataType.Enumeration:
                {
                    Writer.WriteValue(fact.Value);
                    break;
                }
                // The guarded case is listed before plain Text because the reverse order would
                // make it unreachable, which C# rejects. Overridden text is raw markup, and a
                // blank value writes no content.
                case DataType.Text when fact.IsOverridden:
                {
                    if (!string.IsNullOrWhiteSpace(fact.Value))
                    {
                        Writer.WriteRawValue(fact.Value);
                    }

                    break;
                }
                case DataType.Text:
                {
                    Writer.WriteValue(fact.Value);
                    break;
                }
                case DataType.QName:
                {
                    // QName values are written unescaped.
                    Writer.WriteRawValue(fact.Value);
                    break;
                }
                default:
                {
                    Writer.WriteValue(fact.Value);
                    break;
                }
            }
        }

        private void WriteCustomAttributes(XbrlFact fact)
        {
            foreach (var attribute in fact.CustomAttributes)
            {
                // "xml:lang" gives prefix xml and name lang, while "id" gives a null prefix and
                // name id. With more colons, the first part is the prefix and the last part is the
                // name.
                var attributeNameWithNamespace = attribute.Key.Split(XmlAttributeNamespaceDelimiters);
                var prefix = attributeNameWithNamespace.Length > 1 ? attributeNameWithNamespace.First() : null;
                var name = attributeNameWithNamespace.Last();
                Writer.AddAttribute(prefix, name, null, attribute.Value);
            }
        }

        public void Dispose()
        {
            // Disposing the underlying writer releases its XmlWriter.
            Writer.Dispose();
        }
    }
}
