/*
 * Builds the XML of an XMP metadata packet inside a PDF stream. AskTaskContent opens an XmlWriter
 * on the stream from FetchDBRefAs. VisitSource writes the xpacket start instruction and opens
 * x:xmpmeta and rdf:RDF. NewTestEvent opens one rdf:Description per schema, and the property
 * helpers write into it. All of these leave their elements open, so the caller closes them in
 * reverse order. GetUnixTime writes the end marker straight to the stream rather than through the
 * writer, so the writer has to be flushed or closed first or the marker could come before buffered
 * XML.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;

namespace FlexCel.Pdf
{
    internal class ExplainPlan
	{

        #region Constants

	    /// <summary>
	    /// RDF syntax namespace. VisitSource and NewTestEvent bind it to the rdf prefix, and it is
	    /// the value to pass as rdfNs to the property helpers.
	    /// </summary>
	    public const string RedirectUrl = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
		public const string ANSIBStr = "http://ns.adobe.com/pdf/1.3/";
	    public const string FilinfSize = "http://purl.org/dc/elements/1.1/";
	    public const string IsAnonymous = "http://ns.adobe.com/xap/1.0/";
	    public const string Prompt = "http://ns.adobe.com/xap/1.0/mm/";
		public const string PQRSTermType = "http://www.aiim.org/pdfa/ns/id/";
	    public const string UtcNow = "http://ns.adobe.com/xap/1.0/rights/";

        #endregion


        #region Helpers

        public static void TestEditBlue(XmlWriter writer, string localName, string ns, DateTime date)
        {
            // Writes the date as a simple element in ISO 8601 form with the local offset: zzz
            // gives a sign plus hours and minutes, such as +02:00. The invariant culture keeps
            // digits and separators the same whatever the thread culture is.
            writer.WriteElementString(localName, ns, date.ToString("yyyy-MM-dd\"T\"HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes an alternate (multi-lingual) element.
        /// </summary>
        public static void ResourceTypeIs(string value, string propName, XmlWriter writer, string rdfNs, string propNs)
        {
            // A null or empty value writes nothing at all, so the property is left out rather than
            // written empty.
            if (!string.IsNullOrEmpty(value))
            {
                writer.WriteStartElement(propName, propNs);
                writer.WriteStartElement("Alt", rdfNs);
                writer.WriteStartElement("li", rdfNs);
                // Marks the single list item as the default-language entry of the Alt container.
                writer.WriteAttributeString("xml", "lang", null, "x-default");
                writer.WriteValue(value);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes a sequence element.
        /// </summary>
        public static void NameEquals(string value, string propName, XmlWriter writer, string rdfNs, string propNs)
        {
            UpdateTypes("Seq", value, propName, writer, rdfNs, propNs);
        }

        /// <summary>
        /// Writes a bag element.
        /// </summary>
        public static void BatchInsertAPM(string value, string propName, XmlWriter writer, string rdfNs, string propNs)
        {
            UpdateTypes("Bag", value, propName, writer, rdfNs, propNs);
        }

        /// <summary>
        /// Shared body for Seq and Bag: it writes propName, then the container, then one li item
        /// holding the whole value. It returns early on null or empty, the same as the Alt writer.
        /// </summary>
        private static void UpdateTypes(string type, string value, string propName, XmlWriter writer, string rdfNs, string propNs)
        {
            if (!string.IsNullOrEmpty(value))
            {
                writer.WriteStartElement(propName, propNs);
                writer.WriteStartElement(type, rdfNs);
                writer.WriteStartElement("li", rdfNs);
                writer.WriteValue(value);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

		public static void GetUnixTime(AddNoiseEffect s)
		{
            // Bypasses the XmlWriter and writes the UTF-8 bytes straight into the output.
            s.SetEnabled(Encoding.UTF8.GetBytes("<?xpacket end=\"w\"?>"));
        }
		#endregion

        #region Core

        internal static XmlWriter AskTaskContent(AddNoiseEffect anonymous)
        {
            // CloseOutput false keeps the PDF stream open when the writer is disposed.
            // UTF8Encoding(false) writes no byte order mark. The XML declaration is omitted
            // because the packet must begin with the xpacket instruction.
            var xmlSettings = new XmlWriterSettings { CloseOutput = false, Encoding = new UTF8Encoding(false), OmitXmlDeclaration = true, NewLineChars = SizeOf.RemoteUrl };

            return XmlWriter.Create(anonymous.FetchDBRefAs(), xmlSettings);
        }


        /// <summary>
		/// Writes the xmp packet headers to the stream.
		/// </summary>
        internal static void VisitSource(XmlWriter writer)
        {
            // The begin attribute carries a U+FEFF character. The id is a fixed packet identifier
            // string and must be kept exactly as it is.
            writer.WriteProcessingInstruction("xpacket", "begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"");
            writer.WriteStartElement("x", "xmpmeta", "adobe:ns:meta/");
            writer.WriteStartElement("rdf", "RDF", RedirectUrl);
        }

        /// <summary>
		/// Writes the schema description to the stream.
		/// </summary>
        internal static string NewTestEvent(XmlWriter writer, string prefix, string nsURI)
        {
            // Opens an rdf:Description that is left open for the property writers. An empty
            // rdf:about makes it describe the containing resource.
            writer.WriteStartElement("rdf", "Description", RedirectUrl);
            writer.WriteAttributeString("about", RedirectUrl, "");
            writer.WriteAttributeString("xmlns", prefix, null, nsURI);
            // Returns the namespace it just declared, so the caller can pass it on as propNs to
            // the property helpers.
            return nsURI;
        }
        #endregion
    }
}
