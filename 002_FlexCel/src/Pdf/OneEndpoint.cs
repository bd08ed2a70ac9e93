/*
 * Writes an XMP metadata packet as XML through an XmlWriter, using the namespace URIs declared
 * here. ContainsAny creates the writer over a SimpleSource, TransformUri writes the packet header
 * and opens x:xmpmeta and rdf:RDF, and ShowNode opens an rdf:Description. The property helpers
 * then write dates, language alternatives, and Seq or Bag lists inside that description. The
 * caller must close the opened elements, and UpdateFoldings writes the closing xpacket marker.
 */
using System;
using System.Xml;
using System.Text;

namespace FlexCel.Pdf
{
	internal class OneEndpoint
	{
		public const string Sharded = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
		public const string Slice = "http://ns.adobe.com/pdf/1.3/";
		public const string OriginalFile = "http://purl.org/dc/elements/1.1/";
		public const string CanExecute = "http://ns.adobe.com/xap/1.0/";
		public const string ListName = "http://ns.adobe.com/xap/1.0/mm/";
		public const string DoNotChange = "http://www.aiim.org/pdfa/ns/id/";
		public const string Container = "http://ns.adobe.com/xap/1.0/rights/";


        /// <summary>
        /// Uses the invariant culture to format the date as date, a literal T, the time, and then
        /// the time-zone offset in the form +hh:mm.
        /// </summary>
        public static void ResetMode(XmlWriter IsFinal, string CacheDecorator, string AsInt32, DateTime MediaPath)
        {
            IsFinal.WriteElementString(CacheDecorator, AsInt32, MediaPath.ToString("yyyy-MM-dd\"T\"HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
		}
		
        /// <summary>
        /// Writes the value as a one-item rdf Alt whose li carries xml:lang x-default. A null or
        /// empty value writes nothing, not even the property element.
        /// </summary>
        public static void InTimeZone(string HasMethods, string DatabaseSchema, XmlWriter IsVerbatim, string PropertyValue, string RotateZoom)
		{
			if (!string.IsNullOrEmpty(HasMethods))
			{
                IsVerbatim.WriteStartElement(DatabaseSchema, RotateZoom);
                IsVerbatim.WriteStartElement("Alt", PropertyValue);
                IsVerbatim.WriteStartElement("li", PropertyValue);
                IsVerbatim.WriteAttributeString("xml", "lang", null, "x-default");
                IsVerbatim.WriteValue(HasMethods);
                IsVerbatim.WriteEndElement();
                IsVerbatim.WriteEndElement();
                IsVerbatim.WriteEndElement();
			}

		}

        public static void InjectIntoCss(string VersionMajor, string Nullreal, XmlWriter Details, string TestRegister, string RenderResult)
		{
            PerformPaste("Seq", VersionMajor, Nullreal, Details, TestRegister, RenderResult);
        }

        public static void MapWithRemap3(string IgnoreProxy, string SpriteList, XmlWriter FaultedMessage, string CounterHelp, string Queries)
		{
            PerformPaste("Bag", IgnoreProxy, SpriteList, FaultedMessage, CounterHelp, Queries);
		}

        /// <summary>
        /// LastExtent and ThreadPoolSize name the property element and its namespace, and
        /// TokenSecret is the namespace of the container and its li item. As with InTimeZone, an
        /// empty value produces no output.
        /// </summary>
        private static void PerformPaste(string Assistant, string UndoStack, string LastExtent, XmlWriter SourceFiles, string TokenSecret, string ThreadPoolSize)
		{
			if (!string.IsNullOrEmpty(UndoStack))
			{
                SourceFiles.WriteStartElement(LastExtent, ThreadPoolSize);
                SourceFiles.WriteStartElement(Assistant, TokenSecret);
                SourceFiles.WriteStartElement("li", TokenSecret);
                SourceFiles.WriteValue(UndoStack);
                SourceFiles.WriteEndElement();
                SourceFiles.WriteEndElement();
                SourceFiles.WriteEndElement();
			}
		}

		public static void UpdateFoldings(SimpleSource IsConnected)
		{
            // Writes the trailer as raw UTF-8 bytes, not through the XmlWriter, so the writer's
            // output must be flushed and its elements closed before this call, or the trailer
            // lands in the wrong place.
            IsConnected.PerformHome(Encoding.UTF8.GetBytes("<?xpacket end=\"w\"?>"));
        }

        internal static XmlWriter ContainsAny(SimpleSource Boolean2)
        {
            XmlWriterSettings aSettings = new XmlWriterSettings();
            // CloseOutput set to false keeps the underlying stream open after the writer is
            // disposed, so the same SimpleSource can still be written to afterwards.
            aSettings.CloseOutput = false;
            // UTF8Encoding(false) writes no byte-order mark, and OmitXmlDeclaration suppresses the
            // XML declaration, so the output starts with the xpacket instruction.
            aSettings.Encoding = new UTF8Encoding(false);
            aSettings.OmitXmlDeclaration = true;
            aSettings.NewLineChars = ThingService.Blogger;
            return XmlWriter.Create(Boolean2.CastToString(), aSettings);
        }

        internal static void TransformUri(XmlWriter OrderedNodes)
		{
            OrderedNodes.WriteProcessingInstruction("xpacket", "begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"");

			//x:xmpmeta
            OrderedNodes.WriteStartElement("x", "xmpmeta", "adobe:ns:meta/");

			//rdf:RDF
            OrderedNodes.WriteStartElement("rdf", "RDF", Sharded);
		}

        /// <summary>
        /// Writes an empty rdf:about and declares the prefix AllEvents1 for the namespace
        /// ChildRules on this element. It returns that namespace so callers can pass it to the
        /// property helpers.
        /// </summary>
        internal static string ShowNode(XmlWriter IsLast, string AllEvents1, string ChildRules)
		{
			//rdf:Description
            IsLast.WriteStartElement("rdf", "Description", Sharded);
            IsLast.WriteAttributeString("about", Sharded, "");
            IsLast.WriteAttributeString("xmlns", AllEvents1, null, ChildRules);

			return ChildRules;
		}
	}
}
