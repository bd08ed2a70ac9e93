/*
 * Static helpers that write an XMP metadata packet with an XmlWriter. InstanceMethod creates the
 * writer over Widget1's metadata stream. TestClear opens the packet and its root elements,
 * DoCommit opens a description declaring one prefix, and the value helpers each write one
 * property. The caller closes the open elements, and ClearBindings writes the closing packet
 * marker as raw bytes.
 */
using System;
using System.Text;
using System.Xml;

#nullable disable

namespace FlexCel.Pdf
{
    internal class VNodeFSM
    {
        /// <summary>
        /// Namespace URIs for RDF syntax, PDF properties, Dublin Core, XMP basic, XMP media
        /// management, PDF/A identification and XMP rights, in that order.
        /// </summary>
        public const string WhiteList = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        public const string Parrot = "http://ns.adobe.com/pdf/1.3/";
        public const string VariableRole = "http://purl.org/dc/elements/1.1/";
        public const string ObjectCreation = "http://ns.adobe.com/xap/1.0/";
        public const string MappingStore = "http://ns.adobe.com/xap/1.0/mm/";
        public const string Conneg = "http://www.aiim.org/pdfa/ns/id/";
        public const string OutputLock = "http://ns.adobe.com/xap/1.0/rights/";

        public static void GetPEKind(XmlWriter BtmRightPoint, string OrderVersion, string IsLcid, DateTime IsLastPage)
        {
            // The zzz specifier appends the UTC offset as +hh:mm, so 14:05:09 on a machine two
            // hours ahead of UTC ends in T14:05:09+02:00.
            BtmRightPoint.WriteElementString(OrderVersion, IsLcid, IsLastPage.ToString("yyyy-MM-dd\"T\"HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
        }

        public static void StartNewTask(string WeeklyToken, string CompletionText, XmlWriter CanThrow, string ServerHi, string TabStrip)
        {
            // Null or empty text writes nothing; otherwise the property gets a language
            // alternative with a single x-default item.
            if (!string.IsNullOrEmpty(WeeklyToken))
            {
                CanThrow.WriteStartElement(CompletionText, TabStrip);
                CanThrow.WriteStartElement("Alt", ServerHi);
                CanThrow.WriteStartElement("li", ServerHi);
                CanThrow.WriteAttributeString("xml", "lang", null, "x-default");
                CanThrow.WriteValue(WeeklyToken);
                CanThrow.WriteEndElement();
                CanThrow.WriteEndElement();
                CanThrow.WriteEndElement();
            }
        }

        public static void ArrayLong(string Hometown, string PrepareRecord, XmlWriter ViewCache, string InterestedIn, string IssuedUtc)
        {
            GetNextToken("Seq", Hometown, PrepareRecord, ViewCache, InterestedIn, IssuedUtc);
        }

        public static void EqualsNullSafe(string UpdateObject, string AffectedEntity, XmlWriter CallConcierge, string IsConnecting, string DotToken)
        {
            GetNextToken("Bag", UpdateObject, AffectedEntity, CallConcierge, IsConnecting, DotToken);
        }

        /// <summary>
        /// Shared by ArrayLong and EqualsNullSafe, which differ only in the container name, Seq or
        /// Bag. It writes the property, the container and one li item, and writes nothing for null
        /// or empty text.
        /// </summary>
        private static void GetNextToken(string IsNullable, string TablePrefix, string Jobgroup, XmlWriter DefaultLayout, string Northing, string LocalEndPoint)
        {
            if (!string.IsNullOrEmpty(TablePrefix))
            {
                DefaultLayout.WriteStartElement(Jobgroup, LocalEndPoint);
                DefaultLayout.WriteStartElement(IsNullable, Northing);
                DefaultLayout.WriteStartElement("li", Northing);
                DefaultLayout.WriteValue(TablePrefix);
                DefaultLayout.WriteEndElement();
                DefaultLayout.WriteEndElement();
                DefaultLayout.WriteEndElement();
            }
        }

        public static void ClearBindings(Widget1 TotalTime)
        {
            TotalTime.GetNames(Encoding.UTF8.GetBytes("<?xpacket end=\"w\"?>"));
        }

        internal static XmlWriter InstanceMethod(Widget1 LoadedAssembly)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            // With CloseOutput false, disposing the writer leaves the metadata stream open. No BOM
            // and no XML declaration are written, and line breaks use the PDF token newline.
            settings.CloseOutput = false;
            settings.Encoding = new UTF8Encoding(false);
            settings.OmitXmlDeclaration = true;
            settings.NewLineChars = TPdfTokens.NewLine;
            return XmlWriter.Create(LoadedAssembly.WriteMetadata(), settings);
        }

        internal static void TestClear(XmlWriter SpeechKey)
        {
            // Writes the packet start instruction, then opens x:xmpmeta and rdf:RDF, which stay
            // open for the caller to end.
            SpeechKey.WriteProcessingInstruction("xpacket", "begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"");
            SpeechKey.WriteStartElement("x", "xmpmeta", "adobe:ns:meta/");
            SpeechKey.WriteStartElement("rdf", "RDF", WhiteList);
        }

        internal static string DoCommit(XmlWriter ByStream, string FilePattern, string IsInstance)
        {
            ByStream.WriteStartElement("rdf", "Description", WhiteList);
            // Writes rdf:about as empty and declares FilePattern as the prefix for IsInstance. The
            // Description element stays open, and the method returns the URI passed in.
            ByStream.WriteAttributeString("about", WhiteList, "");
            ByStream.WriteAttributeString("xmlns", FilePattern, null, IsInstance);
            return IsInstance;
        }
    }
}
