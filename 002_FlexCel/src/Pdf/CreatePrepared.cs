/*
 * Writes an XMP metadata packet with an XmlWriter. RemoveItemRec creates the writer and OnValidate
 * opens the xpacket instruction, x:xmpmeta and rdf:RDF. OnQueryCursor opens an rdf:Description,
 * and the property helpers write elements inside it. ParseUGate writes the closing xpacket
 * instruction as raw bytes. The open elements are left for the caller to close.
 */
using System;

using System.Xml;



using FlexCel.Pdf;



namespace FlexCel.Pdf

{

    internal class CreatePrepared

    {



        /// <summary>
        /// The date uses a fixed pattern with the time-zone offset and the invariant culture, so
        /// the text does not depend on the machine's locale.
        /// </summary>
        public static void Matching(XmlWriter UseHttpPath, String JoinIdentifier, String Negate, DateTime TypeArguments)

        {

            UseHttpPath.WriteElementString(JoinIdentifier, Negate, TypeArguments.ToString("yyyy-MM-dd\"T\"HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));

        }



        /// <summary>
        /// Writes a language alternative whose one li carries xml:lang x-default. A null or empty
        /// value writes nothing at all.
        /// </summary>
        public static void OnWarning(String EraseSelection, String PersonType, XmlWriter LineContent, String IsOpen, String ParentSpaceId)

        {

            if (!string.IsNullOrEmpty(EraseSelection))

            {

                LineContent.WriteStartElement(PersonType, ParentSpaceId);

                LineContent.WriteStartElement("Alt", IsOpen);

                LineContent.WriteStartElement("li", IsOpen);

                LineContent.WriteAttributeString("xml", "lang", null, "x-default");

                LineContent.WriteValue(EraseSelection);

                LineContent.WriteEndElement();

                LineContent.WriteEndElement();

                LineContent.WriteEndElement();

            }

        }



        /// <summary>
        /// Ordered list wrapper around DrawChannel.
        /// </summary>
        public static void EnableAsync(String ThreadExecutor, String SlaveOk, XmlWriter RecoveryResult, String LookAhead, String HasStackTrace)

        {

            DrawChannel("Seq", ThreadExecutor, SlaveOk, RecoveryResult, LookAhead, HasStackTrace);

        }



        /// <summary>
        /// Unordered set wrapper around DrawChannel.
        /// </summary>
        public static void IsOwnerOf(String SubtypeId, String Deletions, XmlWriter ModuleCompiled, String Capacity, String ShowToDoList)

        {

            DrawChannel("Bag", SubtypeId, Deletions, ModuleCompiled, Capacity, ShowToDoList);

        }



        /// <summary>
        /// Writes EndLocation (namespace LineId) containing a GroupType container (namespace
        /// Filepath) with a single li holding the value. Null or empty input writes nothing.
        /// </summary>
        private static void DrawChannel(String GroupType, String EffectData, String EndLocation, XmlWriter Checkin, String Filepath, String LineId)

        {

            if (!string.IsNullOrEmpty(EffectData))

            {

                Checkin.WriteStartElement(EndLocation, LineId);

                Checkin.WriteStartElement(GroupType, Filepath);

                Checkin.WriteStartElement("li", Filepath);

                Checkin.WriteValue(EffectData);

                Checkin.WriteEndElement();

                Checkin.WriteEndElement();

                Checkin.WriteEndElement();

            }

        }

        /// <summary>
        /// Bypasses the XmlWriter, so the writer must be flushed or closed first or its buffered
        /// output would land after this trailer.
        /// </summary>
        public static void ParseUGate(RefundStatus SASToken)

        {

            SASToken.WordBoundary5(System.Text.Encoding.UTF8.GetBytes("<?xpacket end=\"w\"?>"));

        }



        internal static XmlWriter RemoveItemRec(RefundStatus TypExpression)

        {

            // CloseOutput false leaves the target stream open when the writer is disposed, so
            // ParseUGate can still append to it.
            XmlWriterSettings settings = new XmlWriterSettings();

            settings.CloseOutput = false;

            // UTF8Encoding(false) emits no byte order mark.
            settings.Encoding = new System.Text.UTF8Encoding(false);

            // No XML declaration, because the packet starts with the xpacket instruction.
            settings.OmitXmlDeclaration = true;

            settings.NewLineChars = SchemaScope.DurableField;

            return XmlWriter.Create(TypExpression.UseAlias(), settings);

        }



        internal static void OnValidate(XmlWriter IsInValidState)

        {

            // The begin attribute holds the U+FEFF character itself.
            IsInValidState.WriteProcessingInstruction("xpacket", "begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"");

            IsInValidState.WriteStartElement("x", "xmpmeta", "adobe:ns:meta/");

            // x:xmpmeta and rdf:RDF stay open after this returns.
            IsInValidState.WriteStartElement("rdf", "RDF", FakeDnsJson);

        }



        internal static string OnQueryCursor(XmlWriter BestCandidate, string NameKey, string CachedChunks)

        {

            // The rdf:Description is left open so properties can be written inside it. It gets an
            // empty rdf:about and a declaration of prefix NameKey for CachedChunks, which is also
            // returned.
            BestCandidate.WriteStartElement("rdf", "Description", FakeDnsJson);

            BestCandidate.WriteAttributeString("about", FakeDnsJson, "");

            BestCandidate.WriteAttributeString("xmlns", NameKey, null, CachedChunks);

            return CachedChunks;

        }







        /// <summary>
        /// Namespace URIs in order: RDF syntax, PDF, Dublin Core, XMP basic, XMP media management,
        /// PDF/A identification and XMP rights.
        /// </summary>
        public const String FakeDnsJson = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";

        public const String Dict1 = "http://ns.adobe.com/pdf/1.3/";

        public const String StdErrWriter = "http://purl.org/dc/elements/1.1/";

        public const String Duration = "http://ns.adobe.com/xap/1.0/";

        public const String PrettyPrinter = "http://ns.adobe.com/xap/1.0/mm/";

        public const String BigInt = "http://www.aiim.org/pdfa/ns/id/";

        public const String ScopedQueue = "http://ns.adobe.com/xap/1.0/rights/";

    }

}
