/*
 * Writes an XMP metadata packet into a PDF output stream through an XmlWriter. LookupMethod
 * creates the writer over the stream taken from a CronTrigger. GetBlobRequest opens the packet and
 * its root elements, and OnLoggedIn opens an rdf:Description with one namespace declared. The
 * other helpers each add a single property element. The caller closes the open elements, and
 * HandleMaximize then writes the closing packet marker straight to the CronTrigger.
 */
using System;
using System.Text;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// For PDF/A-1B.
    /// </summary>
    internal class GenericContext
    {
        /// <summary>
        /// Namespace URIs of the vocabularies used in the packet, in order: RDF, PDF, Dublin Core,
        /// XMP basic, XMP media management, PDF/A identification and XMP rights.
        /// </summary>
        public const string ScrollMode = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        public const string Alterations = "http://ns.adobe.com/pdf/1.3/";
        public const string CustomProfile = "http://purl.org/dc/elements/1.1/";
        public const string ServerError = "http://ns.adobe.com/xap/1.0/";
        public const string CurBufPages = "http://ns.adobe.com/xap/1.0/mm/";
        public const string ExactMatch = "http://www.aiim.org/pdfa/ns/id/";
        public const string Distance = "http://ns.adobe.com/xap/1.0/rights/";

        /// <summary>
        /// Writes the date as an ISO 8601 local time with its UTC offset (zzz gives a form such as
        /// +02:00), using the invariant culture so local calendar settings cannot change it.
        /// </summary>
        public static void ProcessFor(XmlWriter Picture, string StartOver, string FireInstanceId, DateTime MaxPoolSize)
        {
            Picture.WriteElementString(StartOver, FireInstanceId, MaxPoolSize.ToString("yyyy-MM-dd\"T\"HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes a language alternative: the property element wraps an Alt container holding one
        /// li marked xml:lang x-default. Priority is the namespace for Alt and li, and Threads is
        /// the property's namespace; nothing is written for a null or empty value.
        /// </summary>
        public static void ParseFilters(string RouteName, string EmptyMember, XmlWriter MappedType, string Priority, string Threads)
        {
            if (!string.IsNullOrEmpty(RouteName))
            {
                MappedType.WriteStartElement(EmptyMember, Threads);
                MappedType.WriteStartElement("Alt", Priority);
                MappedType.WriteStartElement("li", Priority);
                MappedType.WriteAttributeString("xml", "lang", null, "x-default");
                MappedType.WriteValue(RouteName);
                MappedType.WriteEndElement();
                MappedType.WriteEndElement();
                MappedType.WriteEndElement();
            }
        }

        public static void ClearExpired(string RotateCW, string IsWrapper, XmlWriter ParentGroup, string ExpiresColumn, string IdleWaitTime)
        {
            Test3x3("Seq", RotateCW, IsWrapper, ParentGroup, ExpiresColumn, IdleWaitTime);
        }

        public static void InvokeCommand(string RightMost, string OtherId, XmlWriter Strict, string Street, string GroupKeyword)
        {
            Test3x3("Bag", RightMost, OtherId, Strict, Street, GroupKeyword);
        }

        /// <summary>
        /// Shared body for ordered (Seq) and unordered (Bag) arrays holding a single li item. Like
        /// ParseFilters, it writes nothing for a null or empty value and leaves all three elements
        /// closed.
        /// </summary>
        private static void Test3x3(string Length, string QueueId, string TestDatabase, XmlWriter MergeLayerDown, string Dimensions, string AssemblyList)
        {
            if (!string.IsNullOrEmpty(QueueId))
            {
                MergeLayerDown.WriteStartElement(TestDatabase, AssemblyList);
                MergeLayerDown.WriteStartElement(Length, Dimensions);
                MergeLayerDown.WriteStartElement("li", Dimensions);
                MergeLayerDown.WriteValue(QueueId);
                MergeLayerDown.WriteEndElement();
                MergeLayerDown.WriteEndElement();
                MergeLayerDown.WriteEndElement();
            }
        }

        public static void HandleMaximize(CronTrigger FontWeight)
        {
            // The trailer goes to FontWeight directly rather than through an XmlWriter. Any writer
            // on the same stream has to be flushed or closed first, or its buffered text would
            // land after this marker.
            FontWeight.WriteAsJson(Encoding.UTF8.GetBytes("<?xpacket end=\"w\"?>"));
        }

        internal static XmlWriter LookupMethod(CronTrigger RegexValidator)
        {
            // CloseOutput false keeps the underlying stream open when the writer is disposed.
            // Output is UTF-8 without a byte order mark and with no XML declaration, because the
            // packet has to start with the xpacket processing instruction.
            XmlWriterSettings lSettings = new XmlWriterSettings();
            lSettings.CloseOutput = false;
            lSettings.Encoding = new UTF8Encoding(false);
            lSettings.OmitXmlDeclaration = true;
            lSettings.NewLineChars = TPdfTokens.NewLine;
            return XmlWriter.Create(RegexValidator.SetIdGenerator(), lSettings);
        }

        internal static void GetBlobRequest(XmlWriter CompleteCalled)
        {
            // The begin attribute holds a U+FEFF character, written as UTF-8 bytes, and the id is
            // a fixed value. The x:xmpmeta and rdf:RDF elements are left open for the caller to
            // close.
            CompleteCalled.WriteProcessingInstruction("xpacket", "begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"");
            CompleteCalled.WriteStartElement("x", "xmpmeta", "adobe:ns:meta/");
            CompleteCalled.WriteStartElement("rdf", "RDF", ScrollMode);
        }

        internal static string OnLoggedIn(XmlWriter ReadWindow, string ConnectTimeout, string HasNestedTypes)
        {
            // Opens rdf:Description with an empty rdf:about and declares ConnectTimeout as the
            // prefix for HasNestedTypes. The element stays open, and the namespace is returned so
            // the caller can write properties in it.
            ReadWindow.WriteStartElement("rdf", "Description", ScrollMode);
            ReadWindow.WriteAttributeString("about", ScrollMode, "");
            ReadWindow.WriteAttributeString("xmlns", ConnectTimeout, null, HasNestedTypes);
            return HasNestedTypes;
        }
    }
}
