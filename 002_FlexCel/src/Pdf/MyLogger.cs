/*
 * Writes XMP metadata as RDF/XML through an XmlWriter. CreatePoco makes a writer over the stream
 * from dataStream.VisitNew(), and Input1 opens the packet and the x:xmpmeta and rdf:RDF elements,
 * leaving both open. GetNext then opens an rdf:Description, and the property helpers write
 * elements into it. IsSameType passes the UTF-8 bytes of the packet trailer to the FloatParser.
 * The constants are the namespace URIs the callers pass in.
 */
using FlexCel.Core;
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace FlexCel.Pdf
{
	internal class MyLogger
	{

		public const string DockBarTop = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";

		public const string DecimalType = "http://ns.adobe.com/pdf/1.3/";

		public const string RecursionLimit = "http://purl.org/dc/elements/1.1/";

		public const string Service = "http://ns.adobe.com/xap/1.0/";

		public const string ColumnIntProp1 = "http://ns.adobe.com/xap/1.0/mm/";

		public const string PopupHeight = "http://www.aiim.org/pdfa/ns/id/";

		public const string QueryFailure = "http://ns.adobe.com/xap/1.0/rights/";

		public static void IsElement(XmlWriter writer, string localName, string ns, DateTime date)
		{
			// The zzz specifier writes the UTC offset with a colon, such as +02:00, and the
			// invariant culture keeps the digits and separators the same on every machine.
			writer.WriteElementString(localName, ns, date.ToString("yyyy-MM-dd\"T\"HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Writes a language alternative whose single item is tagged x-default. A null or empty
		/// value writes nothing at all, not even the outer element.
		/// </summary>
		public static void TrickyCast2(string value, string localName, XmlWriter writer, string rdfNs, string ns)
		{
			if (!string.IsNullOrEmpty(value))
			{
				writer.WriteStartElement(localName, ns);
				writer.WriteStartElement("Alt", rdfNs);
				writer.WriteStartElement("li", rdfNs);
				writer.WriteAttributeString("xml", "lang", null, "x-default");
				writer.WriteValue(value);
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
		}

		public static void FindFile(string value, string localName, XmlWriter writer, string rdfNs, string ns)
		{
			WriteArray("Seq", value, localName, writer, rdfNs, ns);
		}

		public static void SeqReturnsASeq(string value, string localName, XmlWriter writer, string rdfNs, string ns)
		{
			WriteArray("Bag", value, localName, writer, rdfNs, ns);
		}

		/// <summary>
		/// Seq marks the items as ordered and Bag as unordered. A null or empty value is skipped,
		/// as in TrickyCast2.
		/// </summary>
		private static void WriteArray(string arrayType, string value, string localName, XmlWriter writer, string rdfNs, string ns)
		{
			if (!string.IsNullOrEmpty(value))
			{
				writer.WriteStartElement(localName, ns);
				writer.WriteStartElement(arrayType, rdfNs);
				writer.WriteStartElement("li", rdfNs);
				writer.WriteValue(value);
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
		}

		public static void IsSameType(FloatParser dataStream)
		{
			dataStream.TestWithin(Encoding.UTF8.GetBytes("<?xpacket end=\"w\"?>"));
		}

		internal static XmlWriter CreatePoco(FloatParser dataStream)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			// CloseOutput is false, so disposing the writer leaves the underlying stream open for
			// the trailer bytes that follow.
			settings.CloseOutput = false;
			settings.Encoding = new UTF8Encoding(false);
			// No XML declaration is written, so the xpacket processing instruction from Input1
			// comes first.
			settings.OmitXmlDeclaration = true;
			settings.NewLineChars = Output1.BlockSucc;
			return XmlWriter.Create(dataStream.VisitNew(), settings);
		}

		internal static void Input1(XmlWriter writer)
		{
			writer.WriteProcessingInstruction("xpacket", "begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"");
			// These elements are left open, so the caller must close both after the descriptions
			// are written.
			writer.WriteStartElement("x", "xmpmeta", "adobe:ns:meta/");
			writer.WriteStartElement("rdf", "RDF", DockBarTop);
		}

		internal static string GetNext(XmlWriter writer, string prefix, string ns)
		{
			writer.WriteStartElement("rdf", "Description", DockBarTop);
			// Writes an empty rdf:about, and the writer reuses the rdf prefix that is already in
			// scope. The Description element stays open for the caller to close.
			writer.WriteAttributeString("about", DockBarTop, "");
			writer.WriteAttributeString("xmlns", prefix, null, ns);
			return ns;
		}
	}
}
