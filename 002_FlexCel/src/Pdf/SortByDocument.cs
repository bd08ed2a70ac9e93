/*
 * Writes the pieces of an XMP metadata packet with an XmlWriter, as RDF XML. HasRules creates the
 * writer and NameParameter opens the packet and its root elements. Descendants opens a description
 * element. The property helpers each write one element holding a text value, and skip it when the
 * value is null or empty. NameParameter and Descendants leave their elements open for the caller
 * to close, and PromptToLogin writes the packet's closing marker as raw UTF-8 bytes.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;

namespace FlexCel.Pdf
{
	internal class SortByDocument
	{
		/// <summary>
		/// XML namespace URIs; NewlineChars is the RDF namespace used for the packet's RDF elements
		/// and the rdf:about attribute.
		/// </summary>
		public const string NewlineChars = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
		public const string DocumentsList = "http://ns.adobe.com/pdf/1.3/";
		public const string Contains = "http://purl.org/dc/elements/1.1/";
		public const string Linked = "http://ns.adobe.com/xap/1.0/";
		public const string WordUtil = "http://ns.adobe.com/xap/1.0/mm/";
		public const string InsertedText = "http://www.aiim.org/pdfa/ns/id/";
		public const string Oauth2ScopeBox = "http://ns.adobe.com/xap/1.0/rights/";

		public static void ParseJoin(XmlWriter Dialog, string ForEachRequestScopeObject, string BlockKindField, DateTime ReplaceExp)
		{
			// The format gives year-month-day, a literal T, 24-hour time and the offset from zzz,
			// such as +02:00. Invariant culture keeps the digits and separators the same on every
			// machine.
			Dialog.WriteElementString(ForEachRequestScopeObject, BlockKindField, ReplaceExp.ToString("yyyy-MM-dd\"T\"HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
		}

		public static void ParseComment(string DownloadURL, string Store, XmlWriter CheckedIn, string LuminHashPath, string Alternate)
		{
			if (!string.IsNullOrEmpty(DownloadURL))
			{
				// Writes a language alternative: Store holds an Alt list with one li item marked
				// xml:lang x-default.
				CheckedIn.WriteStartElement(Store, Alternate);
				CheckedIn.WriteStartElement("Alt", LuminHashPath);
				CheckedIn.WriteStartElement("li", LuminHashPath);
				CheckedIn.WriteAttributeString("xml", "lang", null, "x-default");
				CheckedIn.WriteValue(DownloadURL);
				CheckedIn.WriteEndElement();
				CheckedIn.WriteEndElement();
				CheckedIn.WriteEndElement();
			}
		}

		public static void Rewrite(string OnRejectedReader, string SinkOpenApiSpecIntent, XmlWriter ContentEntry, string TestNode, string AddedPresaltedPasswordSeparator)
		{
			// Seq is the RDF container for an ordered list.
			GetFieldIndex("Seq", OnRejectedReader, SinkOpenApiSpecIntent, ContentEntry, TestNode, AddedPresaltedPasswordSeparator);
		}

		public static void OnDetaching(string InlineNote, string OperationProxy, XmlWriter DrawInlineSubpolygon, string SyncRobot, string SoNext)
		{
			// Bag is the RDF container for an unordered list.
			GetFieldIndex("Bag", InlineNote, OperationProxy, DrawInlineSubpolygon, SyncRobot, SoNext);
		}

		private static void GetFieldIndex(string DrillDownCommand, string HdBackground, string SubButton, XmlWriter PrimaryPackage, string ListText, string OrderNote)
		{
			if (!string.IsNullOrEmpty(HdBackground))
			{
				PrimaryPackage.WriteStartElement(SubButton, OrderNote);
				PrimaryPackage.WriteStartElement(DrillDownCommand, ListText);
				PrimaryPackage.WriteStartElement("li", ListText);
				PrimaryPackage.WriteValue(HdBackground);
				PrimaryPackage.WriteEndElement();
				PrimaryPackage.WriteEndElement();
				PrimaryPackage.WriteEndElement();
			}
		}

		public static void PromptToLogin(OptionType IfTrue)
		{
			// Bytes are written directly rather than through an XmlWriter.
			IfTrue.InsertNull(Encoding.UTF8.GetBytes("<?xpacket end=\"w\"?>"));
		}

        internal static XmlWriter HasRules(OptionType ProjectContent)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            // CloseOutput false leaves the underlying stream open when the writer is disposed, so
            // more bytes can follow.
            settings.CloseOutput = false;
            // Passing false to UTF8Encoding means no byte order mark is written.
            settings.Encoding = new UTF8Encoding(false);
            // The declaration is omitted because the packet begins with the xpacket processing
            // instruction instead.
            settings.OmitXmlDeclaration = true;
            settings.NewLineChars = ParserState.IsAnonymous;
		    return XmlWriter.Create(ProjectContent.GenLocal(), settings);
        }

		internal static void NameParameter(XmlWriter WatchContext)
		{
			// The begin attribute holds the U+FEFF character.
			WatchContext.WriteProcessingInstruction("xpacket", "begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"");
			WatchContext.WriteStartElement("x", "xmpmeta", "adobe:ns:meta/");
			WatchContext.WriteStartElement("rdf", "RDF", SortByDocument.NewlineChars);
		}

		internal static string Descendants(XmlWriter PauseDebouncer, string PropertyFilter, string LongDescription)
		{
			PauseDebouncer.WriteStartElement("rdf", "Description", SortByDocument.NewlineChars);
        
			PauseDebouncer.WriteAttributeString("about", SortByDocument.NewlineChars, "");
			// Declares the prefix PropertyFilter for the LongDescription namespace on this
			// element, and returns that namespace for the caller's property writes.
			PauseDebouncer.WriteAttributeString("xmlns", PropertyFilter, null, LongDescription);
			return LongDescription;
		}
	}
}
