/*
 * Writes XMP metadata packets with an XmlWriter. CreateXmlWriter first makes a UTF-8 writer over
 * the PdfStream's XMP stream. WriteXmpStart then opens the xpacket and the x:xmpmeta and rdf:RDF
 * elements, and WriteDescriptionStart opens an rdf:Description that declares a schema prefix. The
 * WriteDate, WriteLangAlt, WriteSeq and WriteBag helpers add properties inside it. WriteXPacketEnd
 * writes the closing packet marker as raw bytes to the PdfStream.
 */
using System;
using System.IO;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class XmpWriter
    {
        public const string rdf = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        public const string pdf = "http://ns.adobe.com/pdf/1.3/";
        public const string dc = "http://purl.org/dc/elements/1.1/";
        public const string xmp = "http://ns.adobe.com/xap/1.0/";
        public const string xmpMM = "http://ns.adobe.com/xap/1.0/mm/";
        public const string PDFAId = "http://www.aiim.org/pdfa/ns/id/";
        public const string xmpRights = "http://ns.adobe.com/xap/1.0/rights/";
        public static void WriteDate(XmlWriter writer, string localName, string ns, DateTime date)
        {
            // The pattern gives date and time joined by a literal T, with the zzz offset in +hh:mm
            // form. The invariant culture keeps the digits and separators the same whatever the
            // current culture is.
            writer.WriteElementString(localName, ns, date.ToString(@"yyyy-MM-dd""T""HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Wraps the value in an rdf:Alt holding a single li tagged xml:lang="x-default". A null or
        /// empty value writes nothing at all, not even the property element.
        /// </summary>
        public static void WriteLangAlt(string value, string localName, XmlWriter writer, string rdfNs, string schemaNs)
        {
            if (!string.IsNullOrEmpty(value))
            {
                writer.WriteStartElement(localName, schemaNs);
                writer.WriteStartElement("Alt", rdfNs);
                writer.WriteStartElement("li", rdfNs);
                writer.WriteAttributeString("xml", "lang", null, "x-default");
                writer.WriteValue(value);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        public static void WriteSeq(string value, string localName, XmlWriter writer, string rdfNs,
            string schemaNs)
        {
            WriteArray("Seq", value, localName, writer, rdfNs, schemaNs);
        }

        public static void WriteBag(string value, string localName, XmlWriter writer, string rdfNs,
            string schemaNs)
        {
            WriteArray("Bag", value, localName, writer, rdfNs, schemaNs);
        }

        /// <summary>
        /// Builds a one-item rdf:Seq or rdf:Bag. The whole value goes into a single li and is not
        /// split, and a null or empty value writes nothing.
        /// </summary>
        static void WriteArray(string arrayType, string value, string localName, XmlWriter writer,
            string rdfNs, string schemaNs)
        {
            if (!string.IsNullOrEmpty(value))
            {
                writer.WriteStartElement(localName, schemaNs);
                writer.WriteStartElement(arrayType, rdfNs);
                writer.WriteStartElement("li", rdfNs);
                writer.WriteValue(value);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        public static void WriteXPacketEnd(PdfStream output)
        {
            // The end="w" marker is written directly to the PdfStream as UTF-8 bytes and does not
            // go through the XmlWriter.
            output.Write(System.Text.Encoding.UTF8.GetBytes(@"<?xpacket end=""w""?>"));
        }

        internal static XmlWriter CreateXmlWriter(PdfStream info)
        {
            // CloseOutput false leaves the XMP stream open when the XmlWriter is disposed. The XML
            // declaration is omitted because the packet starts with the xpacket processing
            // instruction.
            var settings = new XmlWriterSettings
            {
                CloseOutput = false,
                Encoding = new System.Text.UTF8Encoding(false), //UTF-8 compliant with XMP spec
                OmitXmlDeclaration = true,
                NewLineChars = TPdfTokens.NewLine
            };
            return XmlWriter.Create(info.GetXmpStream(), settings);
        }

        internal static void WriteXmpStart(XmlWriter writer)
        {
            // The begin attribute holds a U+FEFF byte order mark character, and the id is a fixed
            // string.
            writer.WriteProcessingInstruction("xpacket", "begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"");
            writer.WriteStartElement("x", "xmpmeta", "adobe:ns:meta/");
            // Both elements stay open, so callers must close them.
            writer.WriteStartElement("rdf", "RDF", rdf);
        }

        internal static string WriteDescriptionStart(XmlWriter writer, string prefix, string xmlns)
        {
            writer.WriteStartElement("rdf", "Description", rdf);
            writer.WriteAttributeString("about", rdf, "");
            // Declares the given prefix for the extension schema on this Description. The
            // namespace is returned unchanged.
            writer.WriteAttributeString("xmlns", prefix, null, xmlns); //extension schema namespace
            return xmlns;
        }
    }
}
