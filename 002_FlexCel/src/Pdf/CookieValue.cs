/*
 * Writes the PDF document catalog, then two things it points to: the output intent array with its
 * embedded ICC profile, and the XMP metadata stream. LogProc writes the catalog entries first. For
 * objects not yet written, it reserves ids from objStm so their references can appear early. Only
 * after the catalog object is finished does it write those objects, in the same order. A negative
 * id means the entry is absent. The metadata stream's length is unknown until the XMP has been
 * written, so it is measured from the writer position and stored afterwards in a separate object.
 */
using System;
using System.Xml;
using System.IO;
using System.IO.Compression;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal static class CookieValue
    {
        #region Static Methods
        /// <summary>
        /// Outlines, acroForm, perms, names and af are each written only when non-negative, while
        /// pages is written unconditionally. The catalog body sits between Refund.EndBreakLease
        /// with its id and Refund.SpeedTest, and its entries between NamingStyle.GetPort and
        /// AddParameter, so the dependent objects are written only after SpeedTest.
        /// </summary>
        internal static void LogProc(AbstractParser pw, LayerActions objStm, int catalog, int pages, int outlines, int acroForm, int perms, int structTreeRoot, TPdfToken pageMode, TPdfToken pageLayout, string openAction, bool markInfo, bool outputIntents, TPdfType pdfType, TPdfProperties docProps, string instanceId, DateTime creationDate, int names, int af)
		{	
			
			Refund.EndBreakLease(objStm, pw, catalog);
            NamingStyle.GetPort(pw);
            NamingStyle.GetBlobStorage(pw, TPdfToken.TypeName, TPdfToken.CatalogName);

            NamingStyle.WriteName(pw, TPdfToken.PagesName, Refund.Selector(pages));

            if (outlines >= 0)
                NamingStyle.WriteName(pw, TPdfToken.OutlinesName, Refund.Selector(outlines));

			if (pageMode != TPdfToken.None)
				NamingStyle.GetBlobStorage(pw, TPdfToken.PageModeName, pageMode);

			if (pageLayout != TPdfToken.None)
				NamingStyle.GetBlobStorage(pw, TPdfToken.PageLayoutName, pageLayout);

            if (openAction != null)
                NamingStyle.WriteName(pw, TPdfToken.OpenActionName, openAction);

            if (acroForm >= 0)
                NamingStyle.WriteName(pw, TPdfToken.AcroFormName, Refund.Selector(acroForm));

            if (perms >= 0)
                NamingStyle.WriteName(pw, TPdfToken.PermsName, Refund.Selector(perms));

            if (names >= 0)
                NamingStyle.WriteName(pw, TPdfToken.NamesName, Refund.Selector(names));

            if (af >= 0)
                NamingStyle.WriteName(pw, TPdfToken.AFName, Refund.Selector(af));

            // StructTreeRoot is emitted only for marked documents, so a tree id passed with
            // markInfo false is dropped.
            if (markInfo && structTreeRoot >= 0)
                NamingStyle.WriteName(pw, TPdfToken.StructTreeRootName, Refund.Selector(structTreeRoot));

			if (markInfo)
			{
                // MarkInfo is a nested dictionary holding Marked true, with its own
                // GetPort/AddParameter pair inside the catalog.
                ChaserCaughtUp.CreateKeyInput(pw, CommandBinder.GetAccessToken(TPdfToken.MarkInfoName));
                NamingStyle.GetPort(pw);

                NamingStyle.WriteName(pw, TPdfToken.MarkedName, "true");
                NamingStyle.AddParameter(pw);
			}

			// Stays 0 when there are no output intents; it is only read under the same
			// outputIntents check further down.
			int outputIntentsId = 0;

			if (outputIntents)
			{
				// Reserved here so the catalog can reference the output intents object before that
				// object is written.
				outputIntentsId = objStm.JValueEquals();
				NamingStyle.WriteName(pw, TPdfToken.OutputIntentsName, Refund.Selector(outputIntentsId));
			}
			
            // Metadata is written for every document, so its id is always reserved; when
            // outputIntents is set it comes after outputIntentsId.
            int metadataId = objStm.JValueEquals();
			NamingStyle.WriteName(pw, TPdfToken.MetadataName, Refund.Selector(metadataId));

            if (!string.IsNullOrEmpty(docProps.Language))
                NamingStyle.GetProxy(pw, TPdfToken.LangName, docProps.Language);
			
			
			// Closes the catalog dictionary; the catalog object is then finished before any
			// referenced object starts.
			NamingStyle.AddParameter(pw);
			Refund.SpeedTest(pw);

			
			if (outputIntents)
				WriteOutputIntents(pw, objStm, outputIntentsId);
			
			// markInfo doubles as the conformance flag: a marked document declares PDF/A
			// conformance A, an unmarked one B.
			WriteMetadata(pw, objStm, metadataId, pdfType, docProps, instanceId, creationDate, markInfo);


		}
		
		/// <summary>
		/// Writes an array with a single GTS_PDFA1 output intent for sRGB, whose DestOutputProfile
		/// points at the ICC profile object written right after it.
		/// </summary>
		private static void WriteOutputIntents(AbstractParser pw, LayerActions objStm, int outputIntentsId)
		{
            // The profile id has to exist before the intent dictionary that references it is
            // written.
            int profileId = objStm.JValueEquals();

			//First OutputIntent.
			Refund.EndBreakLease(objStm, pw, outputIntentsId);


			ChaserCaughtUp.EmitDispose(pw, CommandBinder.GetAccessToken(TPdfToken.OpenArray));

			NamingStyle.GetPort(pw);
			NamingStyle.GetBlobStorage(pw, TPdfToken.TypeName, TPdfToken.OutputIntentName);
			NamingStyle.GetBlobStorage(pw, TPdfToken.SName, TPdfToken.GTS_PDFA1Name);
			NamingStyle.GetProxy(pw, TPdfToken.OutputConditionIdentifierName, CommandBinder.GetAccessToken(TPdfToken.sRGBId));
			NamingStyle.GetProxy(pw, TPdfToken.RegistryNameName, "http://www.color.org");
			NamingStyle.GetProxy(pw, TPdfToken.InfoName, "sRGB IEC61966-2-1 black scaled");
			NamingStyle.WriteName(pw, TPdfToken.DestOutputProfileName, Refund.Selector(profileId));
			NamingStyle.AddParameter(pw);

			ChaserCaughtUp.EmitDispose(pw, CommandBinder.GetAccessToken(TPdfToken.CloseArray));
			
			Refund.SpeedTest(pw);

			WriteIccProfile(pw, objStm, profileId);
		}

		/// <summary>
		/// Writes the ICC profile stream; N 3 declares three colour components, and Length is the
		/// byte count of the resource as stored, because the bytes are copied unchanged.
		/// </summary>
		private static void WriteIccProfile(AbstractParser pw, LayerActions objStm, int profileId)
		{
			Refund.EndBreakLease(objStm, pw, profileId);

			NamingStyle.GetPort(pw);
            NamingStyle.WriteName(pw, TPdfToken.NName, "3");
            byte[] data = GetIccProfile();
			ChaserCaughtUp.EmitDispose(pw, CommandBinder.GetAccessToken(TPdfToken.LengthName) + " " + data.Length.ToString());
			TwitterStream.TryReadAt(pw);
			NamingStyle.AddParameter(pw);
			TwitterStream.ExportGraph(pw);

			// Wrapper is switched off while the raw profile bytes go out and restored in finally,
			// so the caller's setting returns even if writing throws.
			bool savedWrapper = pw.Wrapper;
			try
			{
				pw.Wrapper = false;
				pw.GetPredicate(data);
			}
			finally
			{
				pw.Wrapper = savedWrapper;
			}
			
			TwitterStream.SetFullName(pw);
			Refund.SpeedTest(pw);

		}
		
		/// <summary>
		/// Loads the profile from a manifest resource of the assembly returned by
		/// FieldBinder.NumberComplex, sizing the buffer from the stream length and returning the
		/// bytes without decompressing them.
		/// </summary>
		private static byte[] GetIccProfile()
		{
		    using (Stream st = FlexCel.Core.FieldBinder.NumberComplex().GetManifestResourceStream("FlexCel.Pdf.sRGB_IEC61966-2-1_black_scaled.icc.zlib"))
		    {
		        byte[] ret = new byte[st.Length];
		        st.Read(ret, 0, ret.Length);
		        return ret;
		    }
        }


		/// <summary>
		/// Writes the XMP stream with its length held in the separate object lengthId, because the
		/// size is only known after the XML has been produced.
		/// </summary>
		private static void WriteMetadata(AbstractParser pw, LayerActions objStm, int metadataId, TPdfType pdfType, TPdfProperties docProps, string instanceId, DateTime creationDate, bool conformanceA)
		{
			Refund.EndBreakLease(objStm, pw, metadataId);
            int lengthId = objStm.JValueEquals();
            TwitterStream.ScanSetter(pw, lengthId, false, new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName }, new string[] { CommandBinder.GetAccessToken(TPdfToken.MetadataName), CommandBinder.GetAccessToken(TPdfToken.XMLName) });

            // OnFailure is read as the writer position before and after the XMP; for example,
            // positions 1000 and 4200 give a length of 3200.
            long startPos = pw.OnFailure;
            bool savedWrapper = pw.Wrapper;
            try
            {
                pw.Wrapper = false;
                WriteXmpMetadata(pw, pdfType, docProps, instanceId, creationDate, conformanceA);
            }
            finally
            {
                pw.Wrapper = savedWrapper;
            }
            // Taken before SetFullName so the bytes that close the stream are not counted in its
            // length.
            long endPos = pw.OnFailure;

            TwitterStream.SetFullName(pw);
            Refund.SpeedTest(pw);

            // The length object follows the metadata object and holds only the measured byte
            // count, formatted in invariant culture.
            Refund.EndBreakLease(objStm, pw, lengthId);
            ChaserCaughtUp.EmitDispose(pw, (endPos - startPos).ToString(CultureInfo.InvariantCulture));
            Refund.SpeedTest(pw);
		}

		/// <summary>
		/// Fills the pdf element, skipping Producer and Keywords when they are empty. The final
		/// WriteEndElement closes the element begun by the OptionSet.RemoveElement call just before
		/// this helper, a pairing the helpers below keep too.
		/// </summary>
		private static void WriteProducer(XmlWriter xml, string pdf, string producer, TPdfProperties docProps)
		{
			if (!String.IsNullOrEmpty(producer))
				xml.WriteElementString("Producer", pdf, producer);

			if (!String.IsNullOrEmpty(docProps.Keywords))
				xml.WriteElementString("Keywords", pdf, docProps.Keywords);
			
			xml.WriteEndElement();
		}

		/// <summary>
		/// Dublin Core part: format is fixed, title and description go through
		/// OptionSet.ConfirmName, and creator goes through OptionSet.ReadFlood, each given the RDF
		/// namespace.
		/// </summary>
		private static void WriteDcFormat(XmlWriter xml, string dc, TPdfProperties docProps)
		{
            xml.WriteElementString("format", dc, "application/pdf");
            OptionSet.ConfirmName(docProps.Title, "title", xml, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dc);
            OptionSet.ConfirmName(docProps.Subject, "description", xml, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dc); 
            OptionSet.ReadFlood(docProps.Author, "creator", xml, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dc);
	
			xml.WriteEndElement();
		}

		/// <summary>
		/// The modify, create and metadata dates all carry the same creationDate; CreatorTool is
		/// left out when creator is empty.
		/// </summary>
		private static void WriteXmp(XmlWriter xml, string xmp, string creator, DateTime creationDate)
		{
			OptionSet.BookmarkAdded(xml, "ModifyDate", xmp, creationDate);
			OptionSet.BookmarkAdded(xml, "CreateDate", xmp, creationDate);
            OptionSet.BookmarkAdded(xml, "MetadataDate", xmp, creationDate);

			if (!String.IsNullOrEmpty(creator))
				xml.WriteElementString("CreatorTool", xmp, creator); 
			
			xml.WriteEndElement();
		}

		
		private static void WriteXmp_mm(XmlWriter xml, string xmp_mm, string instanceId, DateTime creationDate, TPdfType pdfType)
		{
			// DocumentID and InstanceID share instanceId with a uuid: prefix and are both omitted
			// when it is empty.
			if (!String.IsNullOrEmpty(instanceId))
			{
				xml.WriteElementString("DocumentID", xmp_mm, "uuid:" + instanceId);
				xml.WriteElementString("InstanceID", xmp_mm, "uuid:" + instanceId);
			}
			// History is an RDF Seq holding one li, marked as a resource, that describes a single
			// created event.
			xml.WriteStartElement("History", xmp_mm);

			xml.WriteStartElement("Seq", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
			xml.WriteStartElement("li", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
			xml.WriteAttributeString("xmlns", "stEvt", null, "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#");
			xml.WriteAttributeString("parseType", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", "Resource");
			xml.WriteElementString("action", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "created");

			Guid guid = ArrayRangeNode.GetAllModules();

			// The event's instanceID is written for every type except PDFA1.
			if (pdfType != TPdfType.PDFA1)
                xml.WriteElementString("instanceID", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "uuid:" + guid.ToString("D"));

            OptionSet.BookmarkAdded(xml, "when", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", creationDate);
			xml.WriteElementString("parameters", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "original PDF file");
			
			string sa = FindByTask.ReadComment();
			// Falls back to an empty string so that softwareAgent is always written.
			if (String.IsNullOrEmpty(sa)) sa = "";
			xml.WriteElementString("softwareAgent", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", sa);
			
			// These three close li, Seq and History; the fourth closes the xmpMM element.
			xml.WriteEndElement();
			xml.WriteEndElement();
			xml.WriteEndElement();

			
			xml.WriteEndElement();

		}
		/// <summary>
		/// part is the PDF/A level passed in (1, 2 or 3); conformance is A when conformanceA is set
		/// and B otherwise.
		/// </summary>
		private static void WritePdfAId(XmlWriter xml, string rdf, bool conformanceA, int level)
		{
            string pdfaid = OptionSet.RemoveElement(xml, "pdfaid", "http://www.aiim.org/pdfa/ns/id/");

            xml.WriteElementString("part", pdfaid, level.ToString(CultureInfo.InvariantCulture));
			if (conformanceA)
				xml.WriteElementString("conformance", pdfaid, "A");
			else
				xml.WriteElementString("conformance", pdfaid, "B");

			xml.WriteEndElement();
		}

		/// <summary>
		/// Writes the XMP packet through an XmlWriter over pw, followed by 20 lines of whitespace
		/// padding. The helpers run in a fixed order, each adding one namespace element, and pdfaid
		/// is added only for the PDF/A types.
		/// </summary>
		private static void WriteXmpMetadata(AbstractParser pw, TPdfType pdfType, TPdfProperties docProps, string instanceId, DateTime creationDate, bool conformanceA)
		{
			// One padding line: 100 spaces followed by a line feed, 101 bytes in all.
			byte[] endline = new byte[101];
			for (int i = 0; i < endline.Length - 1; i++)
				endline[i] = 32;

			endline[endline.Length - 1] = 10;

            using (XmlWriter xml = OptionSet.MakeMethod(pw))
            {
                OptionSet.WebChat(xml);

                string pdf = OptionSet.RemoveElement(xml, "pdf", "http://ns.adobe.com/pdf/1.3/");
                WriteProducer(xml, pdf, FindByTask.ReadComment(), docProps);

                string dc = OptionSet.RemoveElement(xml, "dc", "http://purl.org/dc/elements/1.1/");
                WriteDcFormat(xml, dc, docProps);
            
                string xmp = OptionSet.RemoveElement(xml, "xmp", "http://ns.adobe.com/xap/1.0/");
                WriteXmp(xml, xmp, docProps.Creator, creationDate);

                string xmp_mm = OptionSet.RemoveElement(xml, "xmpMM", "http://ns.adobe.com/xap/1.0/mm/");
                WriteXmp_mm(xml, xmp_mm, instanceId, creationDate, pdfType);

                switch (pdfType)
                {
                    case TPdfType.PDFA1:
                        WritePdfAId(xml, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", conformanceA, 1);
                        break;

                    case TPdfType.PDFA2:
                        WritePdfAId(xml, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", conformanceA, 2);
                        break;

                    case TPdfType.PDFA3:  
                        WritePdfAId(xml, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", conformanceA, 3);
                        break;

                    // Standard and any other type add no pdfaid element.
                    case TPdfType.Standard: 
                        break;
                    default:
                        break;
                }

                // Close the outer elements still open once all helpers have finished.
                xml.WriteEndElement();
                xml.WriteEndElement();
            }

			// Runs after the using block has disposed the XmlWriter, which flushes it, so the 2020
			// padding bytes (20 × 101) come after the whole XML.
			for (int i = 0; i < 20; i++)
				pw.GetPredicate(endline);

			OptionSet.TakeStart(pw);
		}

		#endregion
	}
}
