/*
 * Writes an XMP metadata packet with an XmlWriter. IsFound builds the writer over the GenClass
 * output stream. InsertFirst then opens the packet, x:xmpmeta and rdf:RDF, and InitClass opens one
 * rdf:Description per schema. Between these calls the property helpers write each value as an Alt,
 * Seq or Bag list, or as a dated element. The caller closes the open elements, and WriteConstant
 * writes the closing xpacket marker as raw bytes through GenClass.
 */
namespace FlexCel.Pdf
{
	using System;
	using System.Text;
	using System.Xml;

	#region Namespaces
	internal class NamespaceEntry
	{	
		/// <summary>
		/// Namespace URIs for the schemas in the packet: RDF syntax, Adobe PDF, Dublin Core, XMP
		/// basic, XMP media management, PDF/A identification and XMP rights.
		/// </summary>
		public const string MetaWrite = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
		public const string Value2 = "http://ns.adobe.com/pdf/1.3/";
		public const string InsertModeImpl = "http://purl.org/dc/elements/1.1/";
		public const string NgProperty = "http://ns.adobe.com/xap/1.0/";
		public const string Validator = "http://ns.adobe.com/xap/1.0/mm/";
		public const string StatusIcon = "http://www.aiim.org/pdfa/ns/id/";
		public const string Evaluating = "http://ns.adobe.com/xap/1.0/rights/";

		/// <summary>
		/// Formats the date with a colon-separated UTC offset such as +02:00. The invariant culture
		/// keeps the digits and separators the same whatever the thread culture is.
		/// </summary>
		public static void UnRead(XmlWriter w, string name, string val, DateTime dt)
		{
			w.WriteElementString(name, val, dt.ToString("yyyy-MM-dd\"T\"HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
		}
		
		/// <summary>
		/// Writes a language-alternative property: aName in namespace alt wraps Alt/li in namespace
		/// dc, tagged xml:lang x-default. A null or empty value writes nothing at all.
		/// </summary>
		public static void GetAliasOrName(string aValue, string aName, XmlWriter w, string dc, string alt)
		{
			if (!string.IsNullOrEmpty(aValue))
			{
                w.WriteStartElement(aName, alt);
                w.WriteStartElement("Alt", dc);
				w.WriteStartElement("li", dc);
				// The "xml" prefix with a null namespace binds to the predefined XML namespace.
				w.WriteAttributeString("xml", "lang", null, "x-default");
				w.WriteValue(aValue);
				w.WriteEndElement(); //li
				w.WriteEndElement();//Alt
				w.WriteEndElement(); //dc
			}
		}

		public static void GetAdapter(string aValue, string aName, XmlWriter w, string dc, string end)
		{
			Abandon("Seq", aValue, aName, w, dc, end);
		}

		public static void FindUser(string aValue, string aName, XmlWriter w, string dc, string end)
		{
			Abandon("Bag", aValue, aName, w, dc, end);
		}

		/// <summary>
		/// Shared body for Seq and Bag lists: aName in namespace end wraps aRoot and a single li,
		/// both in namespace dc, so the whole value becomes one item. A null or empty value writes
		/// nothing.
		/// </summary>
		private static void Abandon(string aRoot, string aValue, string aName, XmlWriter w, string dc, string end)
		{
			if (!string.IsNullOrEmpty(aValue))
			{
                w.WriteStartElement(aName, end);
                w.WriteStartElement(aRoot, dc);
				w.WriteStartElement("li", dc);
				w.WriteValue(aValue);
				w.WriteEndElement(); //li
				w.WriteEndElement(); //seq
				w.WriteEndElement(); //dc
			}
		}
		#endregion

		#region Shared Methods
		public static void WriteConstant(GenClass PDFWriter)
		{
            // Bypasses the XmlWriter, so any XML still buffered in it has to reach the stream
            // before this trailer does.
            PDFWriter.CheckedResolve(Encoding.UTF8.GetBytes("<?xpacket end=\"w\"?>"));
		}

		internal static XmlWriter IsFound(GenClass w)
		{
			XmlWriterSettings settings = (new XmlWriterSettings());
			settings.CloseOutput = false; //XmlWriter will not close the stream.
			// A UTF-8 encoding without BOM and no XML declaration let the output start directly
			// with the xpacket processing instruction.
			settings.Encoding = new UTF8Encoding(false);
			settings.OmitXmlDeclaration = true;
			settings.NewLineChars = KnownInfo.Ellipsized;
			return XmlWriter.Create(w.GetTfPos(), settings); 
        }    

		internal static void InsertFirst(XmlWriter w)
		{
            // The begin attribute holds a U+FEFF character. The x:xmpmeta and rdf:RDF elements
            // opened here stay open until the caller closes them.
            w.WriteProcessingInstruction("xpacket", "begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"");
			w.WriteStartElement("x", "xmpmeta", "adobe:ns:meta/");
			w.WriteStartElement("rdf", "RDF", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
		}

		/// <summary>
		/// Opens rdf:Description with an empty rdf:about and declares prefix for ns. The element
		/// stays open, and ns is returned so the caller can pass it on to the property writers.
		/// </summary>
		internal static string InitClass(XmlWriter w, string prefix, string ns)
		{
            w.WriteStartElement("rdf", "Description", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
			w.WriteAttributeString("about", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", "");
			w.WriteAttributeString("xmlns", prefix, null, ns);
			return ns;
			#endregion		
		}
	}
}
