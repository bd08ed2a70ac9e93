/*
 * Writes XMP metadata packets with an XmlWriter. SerializeId creates a writer over the stream from
 * LeafVFTPath with no byte-order mark and no XML declaration. WriteSByte opens the xpacket
 * instruction together with the x:xmpmeta and rdf:RDF elements. GetTaskID opens an rdf:Description
 * and declares one namespace prefix. The other helpers write single properties: a date, or rdf
 * Alt, Seq and Bag containers. SetCheckSum appends the closing xpacket trailer as raw UTF-8 bytes.
 * The elements opened by WriteSByte and GetTaskID are not closed here.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.IO;
using System.Xml;

namespace FlexCel.Pdf
{
	internal class LabelSym32
	{
		public static void ImageSections(XmlWriter AddressExample, string ViewData, string Branch, DateTime MouseSelection)
		{
			// The zzz specifier writes the UTC offset as +hh:mm. The invariant culture keeps
			// digits and separators fixed whatever the machine's locale.
			AddressExample.WriteElementString(ViewData, Branch, MouseSelection.ToString("yyyy-MM-dd\"T\"HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
		}

		public static void GetForeignKeys(string RecoveryResult, string Expiration, System.Xml.XmlWriter ShowEndOfLine, string BookPrice, string ResponseFlags)
		{
			// A null or empty value writes nothing, so the property is simply left out.
			if (!String.IsNullOrEmpty(RecoveryResult))
			{
				ShowEndOfLine.WriteStartElement(Expiration, ResponseFlags);
				ShowEndOfLine.WriteStartElement("Alt", BookPrice);
				ShowEndOfLine.WriteStartElement("li", BookPrice);
				// The single entry is tagged xml:lang="x-default", which marks it as the
				// default-language alternative of the rdf:Alt container.
				ShowEndOfLine.WriteAttributeString("xml", "lang", null, "x-default");
				ShowEndOfLine.WriteValue(RecoveryResult);
				ShowEndOfLine.WriteEndElement();
				ShowEndOfLine.WriteEndElement();
				ShowEndOfLine.WriteEndElement();
			}
		}

		public static void OnInlineDouble(string InitLocals, string Caching, System.Xml.XmlWriter Counter7, string Orientation, string MaxHistory)
		{
			HidesByName("Seq", InitLocals, Caching, Counter7, Orientation, MaxHistory);
		}

		public static void FetchChildren(string IsInstance, string PresetBorder, System.Xml.XmlWriter InlineResults, string Models, string Version2)
		{
			HidesByName("Bag", IsInstance, PresetBorder, InlineResults, Models, Version2);
		}

		/// <summary>
		/// Shared by the Seq and Bag helpers. It writes the property element in namespace
		/// IsCheckable, then a container named ViewModelType holding one li with the value. Unlike
		/// the Alt helper, it adds no xml:lang.
		/// </summary>
		private static void HidesByName(string ViewModelType, string UserHeaders, string IsFixedSize, System.Xml.XmlWriter NullableDate, string Opener, string IsCheckable)
		{
			if (!String.IsNullOrEmpty(UserHeaders))
			{
				NullableDate.WriteStartElement(IsFixedSize, IsCheckable);
				NullableDate.WriteStartElement(ViewModelType, Opener);
				NullableDate.WriteStartElement("li", Opener);
				NullableDate.WriteValue(UserHeaders);
				NullableDate.WriteEndElement();
				NullableDate.WriteEndElement();
				NullableDate.WriteEndElement();
			}
		}

		public static void SetCheckSum(LeafVFTPath ResourceLoader)
		{
			ResourceLoader.Benefits(UTF8Encoding.UTF8.GetBytes("<?xpacket end=\"w\"?>"));
		}

		internal static XmlWriter SerializeId(LeafVFTPath MinCount)
		{
			XmlWriterSettings ws = new XmlWriterSettings();
			// Disposing the writer leaves the underlying stream open, so further bytes such as the
			// trailer can still be written to it.
			ws.CloseOutput=false;
			ws.Encoding = new UTF8Encoding(false); //no preamble
			ws.OmitXmlDeclaration = true;
			ws.NewLineChars = ChromeContent.InvalidScope;

			return XmlWriter.Create(MinCount.IsDataReader(), ws);
		}

		internal static void WriteSByte(System.Xml.XmlWriter InPath)
		{
			// The begin attribute carries the U+FEFF character together with the fixed id that XMP
			// packet headers use.
			InPath.WriteProcessingInstruction("xpacket", "begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"");
			InPath.WriteStartElement("x", "xmpmeta", "adobe:ns:meta/");
			InPath.WriteStartElement("rdf", "RDF", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
		}

		internal static string GetTaskID(System.Xml.XmlWriter IfNoneMatch, string SetOnly, string CommandLine)
		{
			IfNoneMatch.WriteStartElement("rdf", "Description", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
			// An empty rdf:about makes the description apply to the document that contains the
			// packet.
			IfNoneMatch.WriteAttributeString("about", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", String.Empty);
			IfNoneMatch.WriteAttributeString("xmlns", SetOnly, null, CommandLine);
			return CommandLine;
		}
	}
}
