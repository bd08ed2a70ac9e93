/*
 * Builds an XMP metadata packet for a PDF with an XmlWriter. AppRelative creates a writer over the
 * stream that NullResolver.RedirectToCall returns, ToArgb opens the packet and the x:xmpmeta and
 * rdf:RDF elements, and CleanUpName opens an rdf:Description that declares one schema prefix. The
 * property writers then add simple, date, language-alternative, Seq or Bag values to that
 * description. None of these methods closes the elements it opens, and EvenHourDate writes the
 * closing packet trailer as raw bytes to the resolver rather than through the writer.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Xml;

namespace FlexCel.Pdf
{
    internal class PathIsEmpty
    {
        #region Namespaces
        public const string ManagedMask = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        public const string PropertiesFile = "http://ns.adobe.com/pdf/1.3/";
        public const string EvalComplete = "http://purl.org/dc/elements/1.1/";
        public const string CannotOpen = "http://ns.adobe.com/xap/1.0/";
        public const string Stopwatch = "http://ns.adobe.com/xap/1.0/mm/";
        public const string Capture = "http://www.aiim.org/pdfa/ns/id/";
        public const string StartLocation = "http://ns.adobe.com/xap/1.0/rights/";
        #endregion

        /// <summary>
        /// Writes a date property as ISO 8601 local time plus the UTC offset (zzz gives a form like
        /// +02:00), using the invariant culture so the digits and separators do not depend on the
        /// machine's locale.
        /// </summary>
        public static void SendIdle(XmlWriter AllowDropOrder, string IsInt32, string Jobtype, DateTime ElementName)
        {
            AllowDropOrder.WriteElementString(IsInt32, Jobtype, ElementName.ToString("yyyy-MM-dd\"T\"HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes NameSuffix &gt; Alt &gt; li with xml:lang="x-default" holding the text, with Alt
        /// and li in the IsAddOn namespace; a null or empty value writes nothing at all.
        /// </summary>
        public static void CtorGoodUri(string IsConnected, string NameSuffix, XmlWriter EnumBraceStyle, string IsAddOn, string JoinType)
        {
            if (!string.IsNullOrEmpty(IsConnected))
            {
                EnumBraceStyle.WriteStartElement(NameSuffix, JoinType);
                EnumBraceStyle.WriteStartElement("Alt", IsAddOn);
                EnumBraceStyle.WriteStartElement("li", IsAddOn);
                // The xml prefix is predefined, so a null namespace is accepted for it.
                EnumBraceStyle.WriteAttributeString("xml", "lang", null, "x-default");
                EnumBraceStyle.WriteValue(IsConnected);
                EnumBraceStyle.WriteEndElement();
                EnumBraceStyle.WriteEndElement();
                EnumBraceStyle.WriteEndElement();
            }
        }

        public static void UpperCaseTest(string EventParsing, string IsDelegate, XmlWriter ExpirationTime, string TrueExpression, string IsBsonArray)
        {
            // Seq marks the list as ordered.
            FindAllAs("Seq", EventParsing, IsDelegate, ExpirationTime, TrueExpression, IsBsonArray);
        }

        public static void PreCompute(string PrepareRecord, string SelectLambda, XmlWriter ViewFactory, string CursorID, string Orientation)
        {
            // Bag marks the list as unordered.
            FindAllAs("Bag", PrepareRecord, SelectLambda, ViewFactory, CursorID, Orientation);
        }

        /// <summary>
        /// Shared body of the Seq and Bag writers: the property element, then the container, then a
        /// single li holding the value; it is skipped entirely when the value is null or empty.
        /// </summary>
        private static void FindAllAs(string Collation, string RequiresSSL, string QuoteChar, XmlWriter Schedule, string IsLifted, string Protection)
        {
            if (!string.IsNullOrEmpty(RequiresSSL))
            {
                Schedule.WriteStartElement(QuoteChar, Protection);
                Schedule.WriteStartElement(Collation, IsLifted);
                Schedule.WriteStartElement("li", IsLifted);
                Schedule.WriteValue(RequiresSSL);
                Schedule.WriteEndElement();
                Schedule.WriteEndElement();
                Schedule.WriteEndElement();
            }
        }

        /// <summary>
        /// Goes straight to the resolver, not through an XmlWriter.
        /// </summary>
        public static void EvenHourDate(NullResolver InputBindings)
        {
            InputBindings.NotSupported(Encoding.UTF8.GetBytes("<?xpacket end=\"w\"?>"));
        }


        internal static XmlWriter AppRelative(NullResolver IDoWork)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            // Disposing the writer leaves the underlying stream open, so more can be written after
            // the XML part.
            settings.CloseOutput = false;
            settings.Encoding = new UTF8Encoding(false); //To avoid BOM.
            // No XML declaration, because the packet begins with the xpacket processing
            // instruction.
            settings.OmitXmlDeclaration = true;
            settings.NewLineChars = ManualQueue.StringObj;
            return XmlWriter.Create(IDoWork.RedirectToCall(), settings);
        }

        internal static void ToArgb(XmlWriter UniqueID)
        {
            // The begin attribute carries U+FEFF itself; the id is a fixed literal.
            UniqueID.WriteProcessingInstruction("xpacket", "begin=\"\uFEFF\" id=\"" + "W5M0MpCehiHzreSzNTczkc9d" + "\"");

            UniqueID.WriteStartElement("x", "xmpmeta", "adobe:ns:meta/");

            UniqueID.WriteStartElement("rdf", "RDF", ManagedMask);
        }

        /// <summary>
        /// Returns the namespace URI it declared so the caller can pass it on to the property
        /// writers.
        /// </summary>
        internal static string CleanUpName(XmlWriter NumberToSkip, string ContentLength, string DateProperty)
        {
            //Instead of coding the schema, we take the short way here. The advantage is that the name of our schema can change.
            NumberToSkip.WriteStartElement("rdf", "Description", ManagedMask);
            // Empty about value in the RDF namespace.
            NumberToSkip.WriteAttributeString("about", ManagedMask, string.Empty);
            NumberToSkip.WriteAttributeString("xmlns", ContentLength, null, DateProperty);
            return DateProperty;
        }

    }
}
