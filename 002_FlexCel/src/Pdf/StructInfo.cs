/*
 * Writes the document catalog and the objects the catalog refers to: the sRGB output intent with
 * its ICC profile stream, and the XMP metadata stream. SetColumns is the only entry point. It
 * writes the catalog, then the output intent, then the metadata. Object ids for the output intent
 * and the metadata are obtained while the catalog is being written. Those objects are written only
 * after the catalog is closed. Metadata length is measured from the writer position, and 20
 * padding lines are appended after the XMP.
 */
using System;
using System.Globalization;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Creates the basic catalog dict, and the Xml metadata.
    /// </summary>
	internal static class StructInfo
	{
		
        /// <summary>
		/// Write the Catalog Dictionary.
		/// </summary>
		internal static void SetColumns(ValueMapping pw, MetroImage pdfd, int catalogId, int pages, int outlines, 
			int formReference, int permsRef, int structTreeRootRef, TPdfToken pageMode, TPdfToken pageLayout, string openAction, 
			bool marked, bool outputIntent, TPdfType pdfType, TPdfProperties dp, string documentId, DateTime utcNow,
			int namedDestRef, int afRef)
		{
			// Object catalogId: Type Catalog and a reference to the page tree. Optional entries
			// follow only when their arguments are present.
			QueryCommand.GetString(pdfd, pw, catalogId);
			SetValueReport.Display(pw);
			SetValueReport.KeepTemp(pw, TPdfToken.TypeName, TPdfToken.CatalogName);
			SetValueReport.HasDefinition(pw, TPdfToken.PagesName, QueryCommand.Intercept(pages));

			// A negative reference means the entry is left out. The same rule applies to the
			// AcroForm, Perms, Names and AF references below.
			if (outlines>=0)
			{
				SetValueReport.HasDefinition(pw, TPdfToken.OutlinesName, QueryCommand.Intercept(outlines));
			}

			if (pageMode!=TPdfToken.None)
			{
				SetValueReport.KeepTemp(pw, TPdfToken.PageModeName, pageMode);
			}

			if (pageLayout!=TPdfToken.None)
			{
				SetValueReport.KeepTemp(pw, TPdfToken.PageLayoutName, pageLayout);
			}

			if (openAction!=null)
			{
				SetValueReport.HasDefinition(pw, TPdfToken.OpenActionName, openAction);
			}

			if (formReference>=0)
			{
				SetValueReport.HasDefinition(pw, TPdfToken.AcroFormName, QueryCommand.Intercept(formReference));
			}

			if (permsRef>=0)
			{
				SetValueReport.HasDefinition(pw, TPdfToken.PermsName, QueryCommand.Intercept(permsRef));
			}

			if (namedDestRef>=0) 
			{
				SetValueReport.HasDefinition(pw, TPdfToken.NamesName, QueryCommand.Intercept(namedDestRef));
			}

			if (afRef >=0)
			{
				SetValueReport.HasDefinition(pw, TPdfToken.AFName, QueryCommand.Intercept(afRef));
			}

			// The structure tree root is referenced only for marked documents that have a root id
			// of zero or more. MarkInfo with Marked true is written for every marked document.
			if (marked && structTreeRootRef>=0)
			{
				SetValueReport.HasDefinition(pw, TPdfToken.StructTreeRootName, QueryCommand.Intercept(structTreeRootRef));
			}

			if (marked)
			{
				DataElement.MergeStatus(pw, AfterPipeline.DeleteObject(TPdfToken.MarkInfoName));
				SetValueReport.Display(pw);
				SetValueReport.HasDefinition(pw, TPdfToken.MarkedName, "true");
				SetValueReport.FromEvent(pw);
			}

			// Stays 0 when there is no output intent. In that case it is never written or used.
			int outputIntentId=0;
			if (outputIntent)
			{
				outputIntentId = pdfd.GetAccessors();
				SetValueReport.HasDefinition(pw, TPdfToken.OutputIntentsName, QueryCommand.Intercept(outputIntentId));
			}

			// Metadata is always referenced, so its id is always obtained here, even though its
			// object is written after the catalog closes.
			int metadataId = pdfd.GetAccessors();
			SetValueReport.HasDefinition(pw, TPdfToken.MetadataName, QueryCommand.Intercept(metadataId));

			// Lang is written only for a non-empty language.
			if (!String.IsNullOrEmpty(dp.Language))
			{
				SetValueReport.Relocate(pw, TPdfToken.LangName, dp.Language);
			}

			SetValueReport.FromEvent(pw);
			QueryCommand.GetUsername(pw);

			// Objects referenced above are written only now, because the catalog object has to be
			// closed first.
			if (outputIntent)
			{
				CreateOutputIntent(pw, pdfd, outputIntentId);
			}

			WriteMetadata(pw, pdfd, metadataId, pdfType, dp, documentId, utcNow, marked);
		}

		/// <summary>
		/// Writes the output intent, that references the Icc profile.
		/// </summary>
		private static void CreateOutputIntent(ValueMapping pw, MetroImage pdfd, int outputIntentId)
		{
			// The ICC profile id is obtained first, so the output intent dictionary can refer to
			// it before the profile is written.
			int outIccPRef = pdfd.GetAccessors();
			QueryCommand.GetString(pdfd, pw, outputIntentId);
			// OutputIntents holds an array that contains this one dictionary. It names the sRGB
			// condition and points DestOutputProfile to the profile object.
			DataElement.IsRunningOnMac(pw, AfterPipeline.DeleteObject(TPdfToken.OpenArray));
			SetValueReport.Display(pw);
			SetValueReport.KeepTemp(pw, TPdfToken.TypeName, TPdfToken.OutputIntentName);
			SetValueReport.KeepTemp(pw, TPdfToken.SName, TPdfToken.GTS_PDFA1Name);
			SetValueReport.Relocate(pw, TPdfToken.OutputConditionIdentifierName, AfterPipeline.DeleteObject(TPdfToken.sRGBId));
			SetValueReport.Relocate(pw, TPdfToken.RegistryNameName, "http://www.color.org");
			SetValueReport.Relocate(pw, TPdfToken.InfoName, "sRGB IEC61966-2-1 black scaled");
			SetValueReport.HasDefinition(pw, TPdfToken.DestOutputProfileName, QueryCommand.Intercept(outIccPRef));
			SetValueReport.FromEvent(pw);
			DataElement.IsRunningOnMac(pw, AfterPipeline.DeleteObject(TPdfToken.CloseArray));
			QueryCommand.GetUsername(pw);

			WriteIccProfile(pw, pdfd, outIccPRef);
		}

		/// <summary>
		/// Writes the stream with the Icc profile.
		/// </summary>
		private static void WriteIccProfile(ValueMapping pw, MetroImage pdfd, int outIccPRef)
		{
			QueryCommand.GetString(pdfd, pw, outIccPRef);
			SetValueReport.Display(pw);
			SetValueReport.HasDefinition(pw, TPdfToken.NName, "3"); //n is the number of color components (4 for CMYK)

			// Length is the byte count of the embedded resource, written as it is.
			byte[] buffer = ReadIccProfile();
			DataElement.IsRunningOnMac(pw, AfterPipeline.DeleteObject(TPdfToken.LengthName) + " " + buffer.Length);
			ViewModel4.UpdateIndices(pw);
			SetValueReport.FromEvent(pw);
			ViewModel4.ReplyUpdated(pw);

			// Hidden is cleared while the buffer is written and restored in finally, even if
			// writing throws, so later objects keep the caller's setting.
			bool previousCompress = pw.Hidden;
			try 
			{
				pw.Hidden = false;
				pw.GetArrayRank(buffer);
			}
			finally
			{
				pw.Hidden = previousCompress;			
			}

			ViewModel4.GetILProcessor(pw);
			QueryCommand.GetUsername(pw);
		}

		/// <summary>
		/// Reads the embedded ICC resource into an array as long as the stream.
		/// </summary>
		private static byte[] ReadIccProfile()
		{
			using (Stream outputIntendStream = AspNetRequest.GetNextSegment().GetManifestResourceStream("FlexCel.Pdf.sRGB_IEC61966-2-1_black_scaled.icc.zlib"))
			{
				var deflated = new byte[outputIntendStream.Length];
				outputIntendStream.Read(deflated, 0, deflated.Length);

				return deflated;
			}
		}

		private static void WriteMetadata(ValueMapping pw, MetroImage pdfd, int metadataId, TPdfType pdfType, TPdfProperties dp, string documentId, DateTime utcNow, bool tagged)
		{
			QueryCommand.GetString(pdfd, pw, metadataId);
			// The stream length is not known until the XMP is written, so Length is written as a
			// reference to a separate object lengthId.
			int lengthId = pdfd.GetAccessors();
			ViewModel4.TestBAsA(pw, lengthId, false, new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName }, new string[] { AfterPipeline.DeleteObject(TPdfToken.MetadataName), AfterPipeline.DeleteObject(TPdfToken.XMLName) });

			// The writer position before and after the XMP gives the length. Going from 1000 to
			// 4500 writes 3500.
			long streamStart = pw.SegmentsCount;
			bool previousCompress = pw.Hidden;
			try
			{
				pw.Hidden = false;
				MetadataToXmp(pw, dp, pdfType, documentId, utcNow, tagged);
			}
			finally
			{
				pw.Hidden = previousCompress;
			}
			long streamEnd = pw.SegmentsCount;

			ViewModel4.GetILProcessor(pw);
			QueryCommand.GetUsername(pw);

			// After the stream object closes, object lengthId is written holding only that number.
			QueryCommand.GetString(pdfd, pw, lengthId);
			DataElement.IsRunningOnMac(pw, (streamEnd - streamStart).ToString(CultureInfo.InvariantCulture));
			QueryCommand.GetUsername(pw);
		}

		/// <summary>
		/// Creates Xmp metadata.
		/// </summary>
		/// <param name="pw"></param>
		/// <param name="dp">Properties to be included on the xmp.</param>
		/// <param name="pdfType"></param>
		/// <param name="documentId"></param>
		/// <param name="utcNow">Date of the document.</param>
		/// <param name="tagged"></param>
		private static void MetadataToXmp(ValueMapping pw, TPdfProperties dp, TPdfType pdfType, string documentId, DateTime utcNow, bool tagged)
		{
			byte[] min;
			// Builds the XMP with one section per namespace: pdf (producer, keywords), dc (format,
			// title, description, creator), xmp (dates, creator tool), xmpMM (ids and a one-entry
			// history), then pdfaid for PDF/A types.
			using (System.Xml.XmlWriter writer = TypeNameObject.ReadSections(pw))
			{
				TypeNameObject.AddInstance(writer);

				string pdfNs = TypeNameObject.SetILMap(writer, "pdf", "http://ns.adobe.com/pdf/1.3/");
				// Producer and Keywords are written only when non-empty.
				if (!string.IsNullOrEmpty(SeatsReserved.GenerateItems()))
					writer.WriteElementString("Producer", pdfNs, SeatsReserved.GenerateItems());
				if (!String.IsNullOrEmpty(dp.Keywords))
					writer.WriteElementString("Keywords", pdfNs, dp.Keywords);
				writer.WriteEndElement();

                string pdfdc = TypeNameObject.SetILMap(writer, "dc", "http://purl.org/dc/elements/1.1/");

				writer.WriteElementString("format", pdfdc, "application/pdf");
				TypeNameObject.SetupInput(dp.Title, "title", writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", pdfdc);
				TypeNameObject.SetupInput(dp.Subject, "description", writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", pdfdc);
				TypeNameObject.EditSeat(dp.Author, "creator", writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", pdfdc);
				writer.WriteEndElement();

				string xmpNs = TypeNameObject.SetILMap(writer, "xmp", "http://ns.adobe.com/xap/1.0/");
				// Modify, create and metadata dates all use the same utcNow.
				TypeNameObject.TestWhereBNot(writer, "ModifyDate", xmpNs, utcNow);
				TypeNameObject.TestWhereBNot(writer, "CreateDate", xmpNs, utcNow);
				TypeNameObject.TestWhereBNot(writer, "MetadataDate", xmpNs, utcNow);

				if (!String.IsNullOrEmpty(dp.Creator))
					writer.WriteElementString("CreatorTool", xmpNs, dp.Creator);
				writer.WriteEndElement();

				string xmpMM = TypeNameObject.SetILMap(writer, "xmpMM", "http://ns.adobe.com/xap/1.0/mm/");
				// Without a documentId, DocumentID and InstanceID are left out. When present, both
				// carry the same uuid value.
				if (!string.IsNullOrEmpty(documentId))
				{
					writer.WriteElementString("DocumentID", xmpMM, "uuid:" + documentId);
					writer.WriteElementString("InstanceID", xmpMM, "uuid:" + documentId);
				}

                writer.WriteStartElement("History", xmpMM);
                writer.WriteStartElement("Seq", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                writer.WriteStartElement("li", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                writer.WriteAttributeString("xmlns", "stEvt", null, "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#");
                writer.WriteAttributeString("parseType", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", "Resource");
                writer.WriteElementString("action", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "created");

                // A new Guid is obtained for the history entry. It is written for every type
                // except PDFA1.
                Guid instanceID = EchoModel.SimpleParseAt();
                if (pdfType != TPdfType.PDFA1)
                {
                    writer.WriteElementString("instanceID", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "uuid:" + instanceID.ToString("D"));
                }
                TypeNameObject.TestWhereBNot(writer, "when", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", utcNow);
                writer.WriteElementString("parameters", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "original PDF file");

                string producer = SeatsReserved.GenerateItems();
				// An empty producer is written as an empty softwareAgent element instead of being
				// left out.
				if (String.IsNullOrEmpty(producer)) producer = "";
				writer.WriteElementString("softwareAgent", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", producer);

                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();

				// Only PDFA1, PDFA2 and PDFA3 get a pdfaid section, with part 1, 2 or 3. Other
				// types get none.
				switch (pdfType)
				{
					case TPdfType.PDFA1:
						ArrayFloat(writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", tagged, 1);
						break;
					case TPdfType.PDFA2:
						ArrayFloat(writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", tagged, 2);
						break;
					case TPdfType.PDFA3:
						ArrayFloat(writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", tagged, 3);
						break;
				}
				writer.WriteEndElement();

				writer.WriteEndElement();
			}
			// One padding line is 100 spaces and a newline, 101 bytes. Twenty of them add 2020
			// bytes after the XMP.
			min = new byte[101];
			for (int i = 0; i < min.Length - 1; i++)
				min[i] = (byte)' ';
			min[min.Length - 1] = (byte)'\n';
			for (int i = 0; i < 20; i++) //padding, so the xmp can be replaced in place in the future.
				pw.GetArrayRank(min);
			TypeNameObject.WithCookie(pw);
		}

		/// <summary>
		/// Writes the PDF/A part number and conformance level. The level is "A" for tagged
		/// documents and "B" otherwise, so PDFA2 untagged gives part 2, conformance B.
		/// </summary>
		private static void ArrayFloat(System.Xml.XmlWriter writer, string rdfNs, bool tagged, int part)
		{
			string adobeNs = TypeNameObject.SetILMap(writer, "pdfaid", "http://www.aiim.org/pdfa/ns/id/");
			writer.WriteElementString("part", adobeNs, part.ToString(CultureInfo.InvariantCulture));
			
			if (tagged)
				writer.WriteElementString("conformance", adobeNs, "A");
			else
				writer.WriteElementString("conformance", adobeNs, "B");
            writer.WriteEndElement();
		}
	}
}
