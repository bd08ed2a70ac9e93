/*
 * Writes the PDF catalog and the objects it points to for PDF/A output: the output intent with its
 * embedded sRGB ICC profile, and the XMP metadata packet. ReDraw writes the catalog first. It
 * reserves indices through determineType.TestFunctions for the output intent and the metadata, so
 * the catalog can refer to objects that are written only after the catalog is closed.
 * ValidateObject reserves the profile index and writes the profile through UseNamespace;
 * OnLaunched wraps AppendText, which builds the XMP XML with AssetElement's PDF/A section. Each
 * object is opened by BodyExpr.ErrorMessage4 with its index and closed by BodyExpr.SetUnchecked.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using FlexCel.Core;
using System.Security.Cryptography;

namespace FlexCel.Pdf
{
    internal static partial class HsvColor
    {
        /// <summary>
        /// An index below zero leaves the matching entry out, so every entry except Type, Pages and
        /// Metadata is optional. The tagged flag adds the structure and MarkInfo entries, and it is
        /// also passed on as useInterleaving, which selects conformance A in the XMP.
        /// </summary>
        internal static void ReDraw(SecondChrome question, PopType determineType, int indexOfCatalog, int indexOfPageTree,
            int indexOfOutline, int indexOfAcroForm, int indexOfPerms, int indexOfStructTreeRoot, TPdfToken pageModeName, TPdfToken pageLayout,
            string openActionPage, bool tagged, bool includeOutputIntents, TPdfType type1, TPdfSubType subType, TPdfProperties properties, string guid, DateTime modDate, int indexOfNames, int indexOfAssociatedFiles, bool validating)
        {
            // Opens the catalog under indexOfCatalog; the SetUnchecked call near the end closes it
            // before any object it refers to is written here.
            BodyExpr.ErrorMessage4(determineType, question, indexOfCatalog);

            NLogApiMerger.GetTokenSecret(question);
            NLogApiMerger.HandleCreated(question, TPdfToken.TypeName, TPdfToken.CatalogName);

            NLogApiMerger.Intercept(question, TPdfToken.PagesName, BodyExpr.NameContains(indexOfPageTree));
            if (indexOfOutline >= 0)
                NLogApiMerger.Intercept(question, TPdfToken.OutlinesName, BodyExpr.NameContains(indexOfOutline));

            if (pageModeName != TPdfToken.None)
                NLogApiMerger.HandleCreated(question, TPdfToken.PageModeName, pageModeName);

            if (pageLayout != TPdfToken.None)
                NLogApiMerger.HandleCreated(question, TPdfToken.PageLayoutName, pageLayout);

            if (openActionPage != null)
                NLogApiMerger.Intercept(question, TPdfToken.OpenActionName, openActionPage);

            if (indexOfAcroForm >= 0)
                NLogApiMerger.Intercept(question, TPdfToken.AcroFormName, BodyExpr.NameContains(indexOfAcroForm));

            if (indexOfPerms >= 0)
                NLogApiMerger.Intercept(question, TPdfToken.PermsName, BodyExpr.NameContains(indexOfPerms));

            if (indexOfNames >= 0)
                NLogApiMerger.Intercept(question, TPdfToken.NamesName, BodyExpr.NameContains(indexOfNames));

            if (indexOfAssociatedFiles >= 0)
                NLogApiMerger.Intercept(question, TPdfToken.AFName, BodyExpr.NameContains(indexOfAssociatedFiles));

            // StructTreeRoot needs both tagged and a valid index, so an untagged document never
            // gets it even when an index is supplied.
            if (tagged && indexOfStructTreeRoot >= 0)
                NLogApiMerger.Intercept(question, TPdfToken.StructTreeRootName, BodyExpr.NameContains(indexOfStructTreeRoot));

            if (tagged)
            {
                // MarkInfo is written as a nested group: the key, then GetTokenSecret and
                // AddFieldLayout around the single Marked true entry.
                HtmlOptions.ClearHandlers(question, TPdfTokens.GetString(TPdfToken.MarkInfoName));
                NLogApiMerger.GetTokenSecret(question);
                NLogApiMerger.Intercept(question, TPdfToken.MarkedName, "true");
                NLogApiMerger.AddFieldLayout(question);
            }

            // Stays 0 when output intents are off, and in that case it is never referenced or
            // written.
            int outputIntentElement = 0;
            if (includeOutputIntents)
            {
                // Reserved now so the catalog can point at an object that ValidateObject writes
                // only after the catalog is closed.
                outputIntentElement = determineType.TestFunctions();
                NLogApiMerger.Intercept(question, TPdfToken.OutputIntentsName, BodyExpr.NameContains(outputIntentElement));
            }

            // Metadata is reserved and referenced unconditionally, so every catalog gets an XMP
            // stream written by OnLaunched.
            int metadata = determineType.TestFunctions();
            NLogApiMerger.Intercept(question, TPdfToken.MetadataName, BodyExpr.NameContains(metadata));
            if (!string.IsNullOrEmpty(properties.Language))
                NLogApiMerger.ScanGetter(question, TPdfToken.LangName, properties.Language);

            NLogApiMerger.AddFieldLayout(question);
            BodyExpr.SetUnchecked(question);

            // Must come after SetUnchecked, so the catalog object is closed before the output
            // intent object is opened.
            if (includeOutputIntents)
                ValidateObject(question, determineType, outputIntentElement);

            OnLaunched(question, determineType, metadata, type1, properties, guid, modDate, tagged, validating, subType);
        }

        /// <summary>
        /// Writes the output intent array under outputIntentsIndex, then the ICC profile object it
        /// references. The profile index is reserved before the array is written so that
        /// DestOutputProfile can name it.
        /// </summary>
        private static void ValidateObject(SecondChrome data, PopType app, int outputIntentsIndex)
        {
            int indexOfICCProfile = app.TestFunctions();
            BodyExpr.ErrorMessage4(app, data, outputIntentsIndex);

            // The object's content is an array holding one entry group, enclosed by raw OpenArray
            // and CloseArray tokens.
            HtmlOptions.AddUnwrapper(data, TPdfTokens.GetString(TPdfToken.OpenArray));
            NLogApiMerger.GetTokenSecret(data);
            NLogApiMerger.HandleCreated(data, TPdfToken.TypeName, TPdfToken.OutputIntentName);
            // The S, condition and registry values are fixed here and do not depend on which PDF/A
            // part was requested.
            NLogApiMerger.HandleCreated(data, TPdfToken.SName, TPdfToken.GTS_PDFA1Name);
            NLogApiMerger.ScanGetter(data, TPdfToken.OutputConditionIdentifierName, TPdfTokens.GetString(TPdfToken.sRGBId));
            NLogApiMerger.ScanGetter(data, TPdfToken.RegistryNameName, "http://www.color.org");
            NLogApiMerger.ScanGetter(data, TPdfToken.InfoName, "sRGB IEC61966-2-1 black scaled");
            NLogApiMerger.Intercept(data, TPdfToken.DestOutputProfileName, BodyExpr.NameContains(indexOfICCProfile));
            NLogApiMerger.AddFieldLayout(data);
            HtmlOptions.AddUnwrapper(data, TPdfTokens.GetString(TPdfToken.CloseArray));


            BodyExpr.SetUnchecked(data);
            UseNamespace(data, app, indexOfICCProfile);
        }

        /// <summary>
        /// Writes the ICC profile stream under index stream, with N 3 for three colour components
        /// and Length set to the byte count of the resource.
        /// </summary>
        private static void UseNamespace(SecondChrome clob, PopType paper, int stream)
        {
            BodyExpr.ErrorMessage4(paper, clob, stream);

            NLogApiMerger.GetTokenSecret(clob);
            NLogApiMerger.Intercept(clob, TPdfToken.NName, "3");

            byte[] icc = TestWriteBytes();
            // Length is the size of the bytes exactly as read from the resource, and those same
            // bytes are written unchanged below, so the two values agree.
            HtmlOptions.AddUnwrapper(clob, TPdfTokens.GetString(TPdfToken.LengthName) + " " + icc.Length.ToString());
            GuidUtil.ReadMapping(clob);
            NLogApiMerger.AddFieldLayout(clob);
            GuidUtil.GetTokenName(clob);

            // CheckObjectsOutputOid is switched off only for the raw profile bytes and restored in
            // finally, so an exception during the write does not leave it off for later objects.
            bool savedCheckObjectsOutputOid = clob.CheckObjectsOutputOid;
            try
            {
                clob.CheckObjectsOutputOid = false;
                clob.TryGetBySecond(icc);
            }
            finally
            {
                clob.CheckObjectsOutputOid = savedCheckObjectsOutputOid;
            }
            GuidUtil.GetLambda(clob);
            BodyExpr.SetUnchecked(clob);
        }

        /// <summary>
        /// Loads the embedded profile resource whole. A missing resource goes to
        /// FlxMessages.ThrowException with ErrInternal instead of returning null.
        /// </summary>
        private static byte[] TestWriteBytes()
        {
            using (Stream icc = AssemblyHelper.GetFlexCelAssembly().GetManifestResourceStream("FlexCel.Pdf.sRGB_IEC61966-2-1_black_scaled.icc.zlib"))
            {
                if (icc == null)
                    FlxMessages.ThrowException(FlxErr.ErrInternal);

                // The buffer is sized to the resource stream's full Length.
                byte[] ret = new byte[icc.Length];
                Sh.Read(icc, ret, 0, ret.Length);
                return ret;
            }
        }

        /// <summary>
        /// Builds the XMP packet in the data stream: pdf, dc, xmp and xmpMM sections, a one-entry
        /// creation history, a pdfaid section for PDF/A types, and then padding. Every date is
        /// written from modDate, so ModifyDate, CreateDate, MetadataDate and the history's when are
        /// equal.
        /// </summary>
        private static void AppendText(SecondChrome data, TPdfProperties properties, TPdfType type, TPdfSubType subType, string guid, DateTime modDate, bool useInterleaving, bool validating)
        {
            using (XmlWriter xml = SocketArgsPool.OneTimeCommand(data))
            {
                SocketArgsPool.MakeArray(xml);

                // Each ThrowInternal call opens a namespaced section and returns the namespace
                // used for its children; the WriteEndElement that ends the section closes it.
                string pdfNS = SocketArgsPool.ThrowInternal(xml, "pdf", "http://ns.adobe.com/pdf/1.3/");
                //We will not output the creator in favor of the xmp data if present.
                if (!string.IsNullOrEmpty(TPdfInfo.GetProducer())) xml.WriteElementString("Producer", pdfNS, TPdfInfo.GetProducer());

                if (!string.IsNullOrEmpty(properties.Keywords)) xml.WriteElementString("Keywords", pdfNS, properties.Keywords);
                xml.WriteEndElement(); //pdf:

                string dcNS = SocketArgsPool.ThrowInternal(xml, "dc", "http://purl.org/dc/elements/1.1/");
                xml.WriteElementString("format", dcNS, "application/pdf");
                // Title and description go through TestReadString and creator through
                // ReadTextUntil, with the RDF namespace passed alongside the dc one.
                SocketArgsPool.TestReadString(properties.Title, "title", xml, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcNS);
                SocketArgsPool.TestReadString(properties.Subject, "description", xml, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcNS);
                SocketArgsPool.ReadTextUntil(properties.Author, "creator", xml, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcNS);
                xml.WriteEndElement(); //dc:

                string xmpNS = SocketArgsPool.ThrowInternal(xml, "xmp", "http://ns.adobe.com/xap/1.0/");
                SocketArgsPool.OptionalQuery(xml, "ModifyDate", xmpNS, modDate);
                SocketArgsPool.OptionalQuery(xml, "CreateDate", xmpNS, modDate);
                SocketArgsPool.OptionalQuery(xml, "MetadataDate", xmpNS, modDate);
                if (!string.IsNullOrEmpty(properties.Creator)) xml.WriteElementString("CreatorTool", xmpNS, properties.Creator);
                xml.WriteEndElement(); //xmp:

                string xmpmmNS = SocketArgsPool.ThrowInternal(xml, "xmpMM", "http://ns.adobe.com/xap/1.0/mm/");
                // DocumentID and InstanceID share the same uuid; a null or empty guid omits both.
                if (!string.IsNullOrEmpty(guid))
                {
                    xml.WriteElementString("DocumentID", xmpmmNS, "uuid:" + guid);
                    xml.WriteElementString("InstanceID", xmpmmNS, "uuid:" + guid);
                }

                xml.WriteStartElement("History", xmpmmNS); //xmp:History.
                xml.WriteStartElement("Seq", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                xml.WriteStartElement("li", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                xml.WriteAttributeString("xmlns", "stEvt", null, "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#");
                xml.WriteAttributeString("parseType", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", "Resource");

                xml.WriteElementString("action", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "created");
                // The history event's instanceID uses the Guid from OptsHelper.HasCondition and is
                // left out for PDFA1 only. For example, PDFA2 writes it and PDFA1 does not.
                Guid docGuid = OptsHelper.HasCondition();
                if (type != TPdfType.PDFA1)
                {
                    xml.WriteElementString("instanceID", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "uuid:" + docGuid.ToString("D"));
                }
                SocketArgsPool.OptionalQuery(xml, "when", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", modDate);
                xml.WriteElementString("parameters", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "original PDF file");
                string softwareAgent = TPdfInfo.GetProducer();
                // A null or empty producer becomes an empty softwareAgent element instead of being
                // dropped.
                if (string.IsNullOrEmpty(softwareAgent)) softwareAgent = "";
                xml.WriteElementString("softwareAgent", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", softwareAgent);
                // These three calls close li, Seq and History in that order; the fourth closes the
                // xmpMM section.
                xml.WriteEndElement();
                xml.WriteEndElement();
                xml.WriteEndElement(); //xmp:History.
                xml.WriteEndElement(); //xmpMM:
                // Only PDF/A types get a pdfaid section, with the part number taken from the type;
                // Standard adds nothing.
                switch (type)
                {
                    case TPdfType.PDFA1:
                        AssetElement(xml, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", useInterleaving, validating, 1, subType);
                        break;
                    case TPdfType.PDFA2:
                        AssetElement(xml, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", useInterleaving, validating, 2, subType);
                        break;
                    case TPdfType.PDFA3:
                        AssetElement(xml, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", useInterleaving, validating, 3, subType);
                        break;
                    case TPdfType.PDFA4:
                        AssetElement(xml, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", useInterleaving, validating, 4, subType);
                        break;
                    case TPdfType.Standard:
                        break;
                }

                // Closes the two elements that were still open before the first section began.
                xml.WriteEndElement();
                xml.WriteEndElement();
            }

            //Some viewers have trouble reading metadata with just one '\n'
            byte[] eof = new byte[101];
            for (int i = 0; i < eof.Length - 1; i++)
                eof[i] = 0x20;

            eof[eof.Length - 1] = 0x0A;

            const int startPaddings = 20;
            for (int i = 0; i < startPaddings; i++)
                data.TryGetBySecond(eof);

            SocketArgsPool.GetExactType(data);
        }

        /// <summary>
        /// Writes the pdfaid section: the part number, rev 2020 for part 4 only, and a conformance
        /// letter chosen from the flags.
        /// </summary>
        private static void AssetElement(XmlWriter xml, string rdfSns, bool useInterleaving, bool validating, int part, TPdfSubType subType)
        {
            string pdfaidNS = SocketArgsPool.ThrowInternal(xml, "pdfaid", "http://www.aiim.org/pdfa/ns/id/");

            xml.WriteElementString("part", pdfaidNS, part.ToString(CultureInfo.InvariantCulture));
            if (part == 4)
                xml.WriteElementString("rev", pdfaidNS, "2020");

            // For parts 1 to 3 conformance is always written: A when useInterleaving (the tagged
            // flag) is set, otherwise U for PDFA2_or_A3u, otherwise B. For example, an untagged
            // PDFA3 with subtype PDFA2_or_A3u gets U.
            if (part < 4)
            {
                if (useInterleaving)
                    xml.WriteElementString("conformance", pdfaidNS, "A");
                else
                {
                    if (subType == TPdfSubType.PDFA2_or_A3u)
                        xml.WriteElementString("conformance", pdfaidNS, "U");
                    else
                        xml.WriteElementString("conformance", pdfaidNS, "B");

                }
            }
            else if (validating && subType != TPdfSubType.PDFA4Only)
            {
                // Part 4 writes conformance F only when validating and the subtype is not
                // PDFA4Only; otherwise it carries only part and rev.
                xml.WriteElementString("conformance", pdfaidNS, "F");
            }
            xml.WriteEndElement();
        }
    }
}
