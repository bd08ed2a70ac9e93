/*
 * Writes an XMP metadata packet for a PDF through an XmlWriter. DrawImage creates the writer over
 * what SerializeTest returns, StartBlock writes the packet header and opens the x:xmpmeta and
 * rdf:RDF elements, LogRoute opens an rdf:Description that declares a schema prefix, and the
 * property helpers write dates and single-item Alt, Seq or Bag values into it. ResolveMember
 * appends the closing xpacket instruction as raw UTF-8 bytes through the CatchClause rather than
 * through the writer. Elements opened by StartBlock and LogRoute are left open for the caller to
 * close.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;


namespace FlexCel.Pdf
{
    internal class BreakOrigin
    {
        /// <summary>
        /// Namespace URIs of the RDF syntax, PDF, Dublin Core, XMP basic, XMP media management,
        /// PDF/A identification and XMP rights schemas, in that order.
        /// </summary>
        public const string RequestTraces = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        public const string AllSpecInt = "http://ns.adobe.com/pdf/1.3/";
        public const string UnaryAddress = "http://purl.org/dc/elements/1.1/";
        public const string AllPluginTypes = "http://ns.adobe.com/xap/1.0/";
        public const string Typearg = "http://ns.adobe.com/xap/1.0/mm/";
        public const string TestKey = "http://www.aiim.org/pdfa/ns/id/";
        public const string InnerCache = "http://ns.adobe.com/xap/1.0/rights/";

        public static void CreateManager(XmlWriter IsNonVariant, string IsBsonSymbol, string ExtentWidth, DateTime RequestUrl)
        {
		    // The zzz specifier gives a "+hh:mm" offset and seconds are the finest unit;
		    // InvariantCulture keeps digits and separators the same on every machine.
		    IsNonVariant.WriteElementString(IsBsonSymbol, ExtentWidth, RequestUrl.ToString("yyyy-MM-dd\"T\"HH:mm:sszzz", CultureInfo.InvariantCulture));
        }

        public static void InitializeNew(string ActiveElements, string RotateZoom, XmlWriter IsDirty, string PassedModules, string ResponseType)
        {
            // A null or empty value writes nothing, so the property is left out of the packet.
            if (!string.IsNullOrEmpty(ActiveElements))
            {
                IsDirty.WriteStartElement(RotateZoom, ResponseType);
			    // A language alternative holding a single li marked as the x-default language.
			    IsDirty.WriteStartElement("Alt", PassedModules);
                IsDirty.WriteStartElement("li", PassedModules);
                IsDirty.WriteAttributeString("xml", "lang", null, "x-default");
                IsDirty.WriteValue(ActiveElements);
                IsDirty.WriteEndElement();
                IsDirty.WriteEndElement();
                IsDirty.WriteEndElement();
            }
        }

         public static void UpdateRotation(string TextLength, string NotRequired, XmlWriter Features, string LockHandler, string OverflowAction)
        {
            FetchPage("Seq", TextLength, NotRequired, Features, LockHandler, OverflowAction);
        }

         public static void PostMetadata(string RestartMessage, string SubscriptionId, XmlWriter IsPublic, string InnerText, string PoolSize)
         {
             FetchPage("Bag", RestartMessage, SubscriptionId, IsPublic, InnerText, PoolSize);
         }

         /// <summary>
         /// Writes element ReturnToUrl in namespace ComboBox wrapping a container named
         /// IsBackground ("Seq" from UpdateRotation, "Bag" from PostMetadata) in namespace
         /// RoutePattern, holding one li with the value; null or empty values write nothing.
         /// </summary>
         private static void FetchPage(string IsBackground, string Counter3, string ReturnToUrl, XmlWriter NLogDir, string RoutePattern, string ComboBox)
         {
            if (!string.IsNullOrEmpty(Counter3))
            {
                NLogDir.WriteStartElement(ReturnToUrl, ComboBox);
                 NLogDir.WriteStartElement(IsBackground, RoutePattern);
                NLogDir.WriteStartElement("li", RoutePattern);
                NLogDir.WriteValue(Counter3);
                NLogDir.WriteEndElement();
                NLogDir.WriteEndElement();
                NLogDir.WriteEndElement();
            }
        }

        public static void ResolveMember(CatchClause ReservationId)
        {
            ReservationId.TriggerResumed(Encoding.UTF8.GetBytes("<?xpacket end=\"w\"?>"));
        }

        internal static XmlWriter DrawImage(CatchClause BlargPlus3)
        {
            XmlWriterSettings Local_settings = new XmlWriterSettings();
            // CloseOutput false keeps the underlying output open after the writer is disposed;
            // there is no BOM and no XML declaration because the packet begins with the xpacket
            // instruction.
            Local_settings.CloseOutput = false;
            Local_settings.Encoding = new UTF8Encoding(false);
            Local_settings.OmitXmlDeclaration = true;
            Local_settings.NewLineChars = BarResolver.MachineKeyImpl;
            return XmlWriter.Create(BlargPlus3.SerializeTest(), Local_settings);
        }

        internal static void StartBlock(XmlWriter SqlDbType)
        {
            // The two elements opened here stay open and must be closed by the caller.
            SqlDbType.WriteProcessingInstruction("xpacket", "begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"");
            SqlDbType.WriteStartElement("x", "xmpmeta", "adobe:ns:meta/");
            SqlDbType.WriteStartElement("rdf", "RDF", RequestTraces);
        }

        internal static string LogRoute(XmlWriter CatchBlocks, string SubValue, string VisualLineMode)
        {
            // The Description stays open; the namespace URI is returned so the caller can use it
            // for the properties written inside.
            CatchBlocks.WriteStartElement("rdf", "Description", RequestTraces);
			CatchBlocks.WriteAttributeString("about", RequestTraces, "");
			CatchBlocks.WriteAttributeString("xmlns", SubValue, null, VisualLineMode);
            return VisualLineMode;
        }
    }
}
