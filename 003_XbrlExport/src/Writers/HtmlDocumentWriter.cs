/*
 * Thin layer over XmlWriter that tracks open element names on a stack, strips XML-invalid control
 * characters from text, and records every namespace prefix seen in element names, attribute values
 * and text in UsedPrefixes. Callers can read that set after writing to learn which prefixes the
 * document referenced. Create builds the XmlWriter from the format settings, which control the
 * byte order mark and the XML declaration. Each EndTag flushes, so closed elements reach the
 * stream as they finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using XbrlExport.Models;

namespace XbrlExport.Writers
{
    internal sealed class HtmlDocumentWriter : IHtmlWriter, IDisposable
    {
        private const string NonBreakingSpace = "&#160;";
        private readonly XmlWriter _xmlWriter;
        private readonly Stack<string> _tagStack = new Stack<string>();
        /// <summary>
        /// Values starting with "http" match the first alternative, leaving group 1 empty, so a URI
        /// does not register "http" as a prefix. Otherwise group 1 is the text before the first
        /// colon: "iso4217:EUR" gives "iso4217", and a value with no colon does not match.
        /// </summary>
        private readonly Regex _prefixRegex = new Regex("^http.+|([^:]+):.+$", RegexOptions.Compiled);
        /// <summary>
        /// Removes C0 control characters except tab, LF and CR, since XML 1.0 forbids them and
        /// CheckCharacters would otherwise make the writer throw.
        /// </summary>
        private readonly Regex _invalidXmlCharactersRegex = new Regex(@"[\x00-\x08\x0B\x0C\x0E-\x1F]", RegexOptions.Compiled);

        /// <summary>
        /// Empty string when no element is open.
        /// </summary>
        public string CurrentTag => _tagStack.Count > 0 ? _tagStack.Peek() : string.Empty;

        /// <summary>
        /// Starts with "link" already registered.
        /// </summary>
        public ISet<string> UsedPrefixes { get; } = new HashSet<string>(new[] { "link" });

        HtmlDocumentWriter(XmlWriter xmlWriter)
        {
            _xmlWriter = xmlWriter;
        }

        public static IHtmlWriter Create(Stream output, XbrlFormatSettings formatSettings)
        {
            return new HtmlDocumentWriter(CreateXmlWriter(output, formatSettings));
        }

        public void WriteStartDocument()
        {
            _xmlWriter.WriteStartDocument();
            Flush();
        }

        public void AddAttribute(string localName, string value)
        {
            AddPrefixIfExist(value);
            _xmlWriter.WriteAttributeString(localName, value);
        }

        /// <summary>
        /// The prefix itself is recorded, so namespace declarations written with prefix "xmlns" add
        /// "xmlns" to the set.
        /// </summary>
        public void AddAttribute(string prefix, string localName, string ns, string value)
        {
            UsedPrefixes.Add(prefix);
            AddPrefixIfExist(value);
            _xmlWriter.WriteStartAttribute(prefix, localName, ns);
            _xmlWriter.WriteValue(value);
            _xmlWriter.WriteEndAttribute();
        }

        public void StartTag(string tagName)
        {
            _xmlWriter.WriteStartElement(tagName);
            _tagStack.Push(tagName);
        }

        public void StartTag(string tagName, string ns)
        {
            _xmlWriter.WriteStartElement(tagName, ns);
            _tagStack.Push(tagName);
        }

        public void StartTag(string prefix, string tagName, string ns)
        {
            UsedPrefixes.Add(prefix);
            AddPrefixIfExist(tagName);
            _xmlWriter.WriteStartElement(prefix, tagName, ns);
            _tagStack.Push(tagName);
        }

        /// <summary>
        /// Pops after the underlying end element so the stack mirrors the writer's open elements.
        /// </summary>
        public void EndTag()
        {
            _xmlWriter.WriteEndElement();
            _xmlWriter.Flush();
            _tagStack.Pop();
        }

        /// <summary>
        /// Closes every element down to and including the innermost open tagName. If tagName is not
        /// open, the loop runs past the outermost element and the writer throws.
        /// </summary>
        public void EndCurrentTags(string tagName)
        {
            while (CurrentTag != tagName)
            {
                EndTag();
            }

            EndTag();
        }

        /// <summary>
        /// Text is written unescaped, so it must already be well-formed markup; it is still
        /// sanitized and scanned for prefixes.
        /// </summary>
        public void WriteRawValue(string text)
        {
            var sanitizedText = RemoveInvalidXmlCharacters(text);
            AddPrefixIfExist(sanitizedText);
            _xmlWriter.WriteRaw(sanitizedText);
        }

        public void WriteValue(string text)
        {
            var sanitizedText = RemoveInvalidXmlCharacters(text);
            AddPrefixIfExist(sanitizedText);
            _xmlWriter.WriteValue(sanitizedText);
        }

        /// <summary>
        /// Streams the file in fixed-size chunks instead of loading it whole.
        /// </summary>
        public void WriteFileAsBase64(string filePath)
        {
            var buffer = new byte[81918];
            using (var fileStream = File.OpenRead(filePath))
            {
                var readByteCount = 0;
                while ((readByteCount = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    _xmlWriter.WriteBase64(buffer, 0, readByteCount);
                }
            }
        }

        public void WriteValue(DateTime date)
        {
            _xmlWriter.WriteValue(date);
        }

        public void WriteComment(string comment)
        {
            _xmlWriter.WriteComment(comment);
        }

        /// <summary>
        /// A single space becomes a raw &amp;#160; entity so it survives as visible content; any
        /// other text is escaped normally.
        /// </summary>
        public void WriteSpanValue(string text)
        {
            if (text == " ")
            {
                _xmlWriter.WriteRaw(NonBreakingSpace);
            }
            else
            {
                _xmlWriter.WriteValue(text);
            }
        }

        public void WriteInstanceGeneratorInformation(string applicationName, string applicationVersion)
        {
            //Note: When processing instructions with invalid syntax will be encountered, the Arelle tool will stop processing the file
            // and display an error in the application. Do not remove this condition!
            if (string.IsNullOrWhiteSpace(applicationName) || string.IsNullOrWhiteSpace(applicationVersion))
            {
                return;
            }
                
            // Produces, for example, id="App" version="1.2" creationdate="…T10:00:00+02:00".
            var content = $"id=\"{applicationName}\" version=\"{applicationVersion}\" creationdate=\"{GetLocalTimeWithOffset()}\"";
            _xmlWriter.WriteProcessingInstruction("instance-generator", content);
        }

        public void Flush()
        {
            _xmlWriter.Flush();
        }

        public void Dispose()
        {
            _xmlWriter.Dispose();
        }

        private static XmlWriter CreateXmlWriter(Stream output, XbrlFormatSettings formatSettings)
        {
            // NamespaceHandling.OmitDuplicates drops redundant xmlns declarations.
            // NewLineHandling.None leaves line breaks in values untouched. The declaration is
            // omitted unless UseXmlHeader is set.
            var settings = new XmlWriterSettings
            {
                CheckCharacters = true,
                ConformanceLevel = ConformanceLevel.Document,
                Encoding = new UTF8Encoding(formatSettings.UseByteOrderMark),
                Indent = true,
                NamespaceHandling = NamespaceHandling.OmitDuplicates,
                NewLineHandling = NewLineHandling.None,
                NewLineOnAttributes = false,
                OmitXmlDeclaration = !formatSettings.UseXmlHeader
            };

            return XmlWriter.Create(output, settings);
        }

        private string RemoveInvalidXmlCharacters(string text)
        {
            return _invalidXmlCharactersRegex.Replace(text, string.Empty);
        }

        private void AddPrefixIfExist(string value)
        {
            // Group 1 is empty for URIs and for colon-free values, so nothing is added in those
            // cases.
            var prefix = _prefixRegex.Match(value).Groups[1].Value;
            if (!String.IsNullOrWhiteSpace(prefix))
            {
                UsedPrefixes.Add(prefix);
            }
        }

        private static string GetLocalTimeWithOffset()
        {
            // zzz gives the offset with a colon, such as +02:00, and invariant culture keeps the
            // separators fixed.
            return DateTimeOffset.Now.ToString("yyyy-MM-dd'T'HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
