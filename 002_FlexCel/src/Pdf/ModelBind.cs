/*
 * Writes XMP metadata packets through an XmlWriter. WriteMaxKey creates the writer over the output
 * stream. ParsePageRange opens the packet and its x:xmpmeta and rdf:RDF elements, and GetPayLoad
 * opens an rdf:Description. The property helpers then write values inside that description.
 * Callers close the open elements, and Unread writes the closing packet trailer.
 */
using System;
using System.Xml;

namespace FlexCel.Pdf
{
	internal class ModelBind
	{
		#region Schemas

		public const string StartColumnKey = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
		public const string HitCount = "http://ns.adobe.com/pdf/1.3/";
		public const string IsCachePublic = "http://purl.org/dc/elements/1.1/";
		public const string Ampersand = "http://ns.adobe.com/xap/1.0/";
		public const string Detach = "http://ns.adobe.com/xap/1.0/mm/";
		public const string XmlMetadata = "http://www.aiim.org/pdfa/ns/id/";
		public const string DefaultCulture = "http://ns.adobe.com/xap/1.0/rights/";
		#endregion

		/// <summary>
		/// Writes a local time followed by its UTC offset (zzz gives a form such as +02:00). The
		/// invariant culture keeps digits and separators independent of the machine's locale.
		/// </summary>
		public static void TryMasterJoin(System.Xml.XmlWriter xw, string localName, string ns, DateTime time)
		{
			xw.WriteElementString(localName, ns, time.ToString("yyyy-MM-dd\"T\"HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Writes a language-alternative property: an rdf:Alt holding one rdf:li marked xml:lang
		/// x-default. A null or empty value writes nothing at all.
		/// </summary>
		public static void SetAlias(string value, string localName, System.Xml.XmlWriter xw, string rdfNs, string ns)
		{
			if (!string.IsNullOrEmpty(value))
			{
				xw.WriteStartElement(localName, ns);
				xw.WriteStartElement("Alt", rdfNs);
				xw.WriteStartElement("li", rdfNs);
				xw.WriteAttributeString("xml", "lang", null, "x-default");
				xw.WriteValue(value);
				xw.WriteEndElement();
				xw.WriteEndElement();
				xw.WriteEndElement();
			}
		}

		public static void GenerateNewId(string value, string localName, System.Xml.XmlWriter xw, string rdfNs, string ns)
		{
			WriteList("Seq", value, localName, xw, rdfNs, ns);
		}

		public static void ListTemplates(string value, string localName, System.Xml.XmlWriter xw, string rdfNs, string ns)
		{
			WriteList("Bag", value, localName, xw, rdfNs, ns);
		}

		/// <summary>
		/// Writes the value as the only item of an rdf:Seq (from GenerateNewId) or an rdf:Bag (from
		/// ListTemplates). A null or empty value skips the whole property.
		/// </summary>
		private static void WriteList(string listType, string value, string localName, System.Xml.XmlWriter xw, string rdfNs, string ns)
		{
			if (!string.IsNullOrEmpty(value))
			{
				xw.WriteStartElement(localName, ns);
				xw.WriteStartElement(listType, rdfNs);
				xw.WriteStartElement("li", rdfNs);
				xw.WriteValue(value);
				xw.WriteEndElement();
				xw.WriteEndElement();
				xw.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes straight to outDoc without going through the XmlWriter. Flush or close the writer
		/// first, or its buffered XML could end up after this trailer.
		/// </summary>
		public static void Unread(BaseSource outDoc)
		{
			outDoc.SetMemberValue(System.Text.Encoding.UTF8.GetBytes("<?xpacket end=\"w\"?>"));
		}

		#region XmpWriter
		internal static System.Xml.XmlWriter WriteMaxKey(BaseSource outData)
		{
			System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
			// With CloseOutput false, the stream from WriteArray stays open after the writer
			// closes. UTF8Encoding(false) leaves out the byte-order mark.
			settings.CloseOutput = false;
			settings.Encoding = new System.Text.UTF8Encoding(false);
			settings.OmitXmlDeclaration = true;
			settings.NewLineChars = TPdfTokens.NewLine;
			return System.Xml.XmlWriter.Create(outData.WriteArray(), settings);
		}
		internal static void ParsePageRange(System.Xml.XmlWriter xw)
		{
			xw.WriteProcessingInstruction("xpacket", "begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"");
			xw.WriteStartElement("x", "xmpmeta", "adobe:ns:meta/");
			xw.WriteStartElement("rdf", "RDF", StartColumnKey);
		}

		internal static string GetPayLoad(XmlWriter xw, string prefix, string ns)
		{
			xw.WriteStartElement("rdf", "Description", StartColumnKey);
			// Opens rdf:Description with an empty rdf:about and declares the prefix, then returns
			// ns unchanged. The element stays open for the caller to close.
			xw.WriteAttributeString("about", StartColumnKey, "");
			xw.WriteAttributeString("xmlns", prefix, null, ns);
			return ns;
		}
		#endregion
	}
}
