/*
 * Writes an XMP metadata packet through an XmlWriter. AfterInstall creates the writer over the
 * ExitKind's stream. GetPropSig writes the packet instruction and opens x:xmpmeta and rdf:RDF, and
 * StartOf opens one rdf:Description per schema. The property helpers then write a date, a language
 * alternative, or a one-item Seq or Bag. Elements opened by GetPropSig and StartOf are left for
 * the caller to close, and DeleteTrigger appends the closing packet instruction as raw UTF-8 bytes
 * outside the writer.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Helper class for writing XMP metadata.
    /// </summary>
    internal class JsonLists
	{
        /// <summary>
        /// Namespace URIs for RDF, the PDF schema, Dublin Core, XMP basic, XMP media management,
        /// PDF/A identification and XMP rights.
        /// </summary>
        public const string V11TypeUris = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        public const string MyEvent = "http://ns.adobe.com/pdf/1.3/";
        public const string AttributeUsage = "http://purl.org/dc/elements/1.1/";
        public const string ChannelType = "http://ns.adobe.com/xap/1.0/";
        public const string Layer = "http://ns.adobe.com/xap/1.0/mm/";
        public const string Retargetable = "http://www.aiim.org/pdfa/ns/id/";
        public const string XRepeat = "http://ns.adobe.com/xap/1.0/rights/";

        public static void WithOptions(XmlWriter MergeLayerDown, string NewToken, string NoElement, DateTime ChunkNumber)
        {
            // zzz adds the time-zone offset, such as +02:00, and the invariant culture keeps the
            // digits and separators fixed under any locale.
            MergeLayerDown.WriteElementString(NewToken, NoElement, ChunkNumber.ToString("yyyy-MM-dd\"T\"HH:mm:sszzz", CultureInfo.InvariantCulture));
        }

        public static void DoSomething(string UseCheckpoints, string SwitchToken, XmlWriter Suffix, string JobDetail, string Localization)
        {
            // A null or empty value writes nothing. Otherwise the property holds an Alt with one
            // li tagged xml:lang x-default, the form used for localizable text.
            if (!string.IsNullOrEmpty(UseCheckpoints))
            {
                Suffix.WriteStartElement(SwitchToken, Localization);
                Suffix.WriteStartElement("Alt", JobDetail);
                Suffix.WriteStartElement("li", JobDetail);
                Suffix.WriteAttributeString("xml", "lang", null, "x-default");
                Suffix.WriteValue(UseCheckpoints);
                Suffix.WriteEndElement();
                Suffix.WriteEndElement();
                Suffix.WriteEndElement();
            }
        }

        public static void VerifyInternal(string AddNewLines, string Results, XmlWriter MaxRedirects, string Manufacture, string RegularExit)
        {
            NormalizeLine("Seq", AddNewLines, Results, MaxRedirects, Manufacture, RegularExit);            
        }
        
        public static void MethodSpec(string OpenFileImpl, string UseV1MD5, XmlWriter MaxStackSize, string CallMethod, string LogOnText)
        {
            NormalizeLine("Bag", OpenFileImpl, UseV1MD5, MaxStackSize, CallMethod, LogOnText);            
        }

        /// <summary>
        /// Shared by the Seq and Bag writers, whose container name arrives as IsInteger. The
        /// property goes in namespace County and the container and its li in Dispatcher; an empty
        /// value writes nothing.
        /// </summary>
        private static void NormalizeLine(string IsInteger, string HasFixedSize, string IsDeclared, XmlWriter RankCodeKey, string Dispatcher, string County)
        {
            if (!string.IsNullOrEmpty(HasFixedSize))
            {
                RankCodeKey.WriteStartElement(IsDeclared, County);
                RankCodeKey.WriteStartElement(IsInteger, Dispatcher);
                RankCodeKey.WriteStartElement("li", Dispatcher);
                RankCodeKey.WriteValue(HasFixedSize);
                RankCodeKey.WriteEndElement();
                RankCodeKey.WriteEndElement();
                RankCodeKey.WriteEndElement();
            }
        }


        public static void DeleteTrigger(ExitKind CommandRunner)
        {
            CommandRunner.AppendHeader(Encoding.UTF8.GetBytes("<?xpacket end=\"w\"?>"));
        }

        internal static XmlWriter AfterInstall(ExitKind QuotedName)
        {
            // CloseOutput false leaves the stream open after the writer is disposed. UTF-8 without
            // a BOM and no XML declaration let the packet instruction start the output.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.CloseOutput = false;
            settings.Encoding = new UTF8Encoding(false); 
            settings.OmitXmlDeclaration = true;
            settings.NewLineChars = GlowBlendOp.InlineSwitch;
            return XmlWriter.Create(QuotedName.WriteInt32(), settings);
        }

        internal static void GetPropSig(XmlWriter IsBase)
        {
            // Both attribute values are fixed text written unchanged; begin holds a single U+FEFF
            // character.
            IsBase.WriteProcessingInstruction("xpacket", "begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"");
            IsBase.WriteStartElement("x", "xmpmeta", "adobe:ns:meta/");

            IsBase.WriteStartElement("rdf", "RDF", V11TypeUris);
        }

        internal static string StartOf(XmlWriter BirthdayDate, string IsByRef, string IsUnpausing)
        {
            BirthdayDate.WriteStartElement("rdf", "Description", V11TypeUris);
            BirthdayDate.WriteAttributeString("about", V11TypeUris, "");
            BirthdayDate.WriteAttributeString("xmlns", IsByRef, null, IsUnpausing);
            return IsUnpausing;
        }
	}
}
