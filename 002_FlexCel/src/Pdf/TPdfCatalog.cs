/*
 * Writes the PDF catalog (the root object) and the objects that only it points to: the output
 * intent with its sRGB ICC profile, and the XMP metadata stream. WriteCatalog reserves ids with
 * XRef.NextObj while the root dictionary is still open. It writes the objects behind those ids
 * only after the root has ended, so no object is written inside another. The metadata stream's
 * length goes into its own indirect object, written after the stream, because the length is only
 * known once the XMP has been written. The XMP packet carries the document properties, three
 * dates, one history event and, for PDF/A, the pdfaid part and conformance.
 */
using System;
using System.IO;
using FlexCel.Core;
using System.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml;

namespace FlexCel.Pdf
{
	internal static class TPdfCatalog
	{
		private const string NamespaceRdf = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
		/// <summary>
		/// Namespace of the stEvt elements in the history entry; WriteXmp declares it with the
		/// stEvt prefix on the li element.
		/// </summary>
		private const string NamespaceXmpEvent = "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#";

		/// <summary>
		/// Writes the root object, then the output intent (when HasOutputIntents) and the metadata
		/// stream it refers to. A negative id leaves out its entry; the Pages entry is always
		/// written.
		/// </summary>
		internal static void WriteCatalog(PdfStream DataStream, PdfWriter XRef, int id_Root, int id_Pages, int id_Outlines, int id_AcroForm, int id_Perms, int id_StructTreeRoot, TPdfToken TokenPageMode, bool IsTagged, bool HasOutputIntents, TPdfType PdfType, TPdfProperties Properties, string DocumentId, DateTime MetadataDate, int id_Names, int id_AF)
		{
			ObjectWriter.BeginObj(XRef, DataStream, id_Root);

			PdfDict.WriteStart(DataStream);
			PdfDict.WriteTokenProp(DataStream, TPdfToken.TypeName, TPdfToken.CatalogName);
			PdfDict.WriteProp(DataStream, TPdfToken.PagesName, ObjectWriter.GetReference(id_Pages));

			// Each optional reference below is written only when its id is zero or more.
			if (id_Outlines >= 0)
				PdfDict.WriteProp(DataStream, TPdfToken.OutlinesName, ObjectWriter.GetReference(id_Outlines));

			// TPdfToken.None means the file sets no page mode and the viewer chooses.
			if (TokenPageMode != TPdfToken.None)
				PdfDict.WriteTokenProp(DataStream, TPdfToken.PageModeName, TokenPageMode);

			if (id_AcroForm >= 0)
				PdfDict.WriteProp(DataStream, TPdfToken.AcroFormName, ObjectWriter.GetReference(id_AcroForm));

			if (id_Perms >= 0)
				PdfDict.WriteProp(DataStream, TPdfToken.PermsName, ObjectWriter.GetReference(id_Perms));
			
			if (id_Names >= 0)
				PdfDict.WriteProp(DataStream, TPdfToken.NamesName, ObjectWriter.GetReference(id_Names));

			if (id_AF >= 0)
				PdfDict.WriteProp(DataStream, TPdfToken.AFName, ObjectWriter.GetReference(id_AF));


			// The structure tree is referenced only for a tagged file that has one; MarkInfo below
			// needs only IsTagged.
			if (IsTagged && id_StructTreeRoot >= 0)
				PdfDict.WriteProp(DataStream, TPdfToken.StructTreeRootName, ObjectWriter.GetReference(id_StructTreeRoot));

			if (IsTagged)
			{
				// MarkInfo is written inline as a nested dictionary holding /Marked true, not as a
				// separate object.
				PdfText.Write(DataStream, TPdfTokens.GetString(TPdfToken.MarkInfoName));
				PdfDict.WriteStart(DataStream);
				PdfDict.WriteProp(DataStream, TPdfToken.MarkedName, "true");
				PdfDict.WriteEnd(DataStream);
			}
			// Stays 0 and unused when there are no output intents.
			int id_OutputIntent = 0;
			if (HasOutputIntents)
			{
				// Only the id is taken here; the object itself is written after the root has
				// ended.
				id_OutputIntent = XRef.NextObj();
				PdfDict.WriteProp(DataStream, TPdfToken.OutputIntentsName, ObjectWriter.GetReference(id_OutputIntent));
			}

			// A metadata id is reserved for every file, whatever its PdfType, so every file gets
			// an XMP stream.
			int id_PdfaMetadata = (XRef.NextObj());
			PdfDict.WriteProp(DataStream, TPdfToken.MetadataName, ObjectWriter.GetReference(id_PdfaMetadata));
			if (!string.IsNullOrEmpty(Properties.Language)) PdfDict.ScanGetter(DataStream, TPdfToken.LangName, Properties.Language);


			PdfDict.WriteEnd(DataStream);
			ObjectWriter.EndObj(DataStream);

			// These objects are written here because the root object had to be closed before
			// another object could begin.
			if (HasOutputIntents)
			{
				WriteOutputIntents(DataStream, XRef, id_OutputIntent);
			}

			WriteMetadata(DataStream, XRef, id_PdfaMetadata, PdfType, Properties, DocumentId, MetadataDate, IsTagged);
		}

		/// <summary>
		/// Writes the output intents as an array object holding one OutputIntent dictionary for
		/// sRGB. Its DestOutputProfile points to a stream whose id is reserved here and written
		/// straight after this object ends.
		/// </summary>
		private static void WriteOutputIntents(PdfStream DataStream, PdfWriter XRef, int id_OutputIntent)
		{
			// Reserved before the array is written, because the dictionary refers to it.
			int id_DestOutputProfile = XRef.NextObj();

			ObjectWriter.BeginObj(XRef, DataStream, id_OutputIntent);
			PdfText.WriteLine(DataStream, TPdfTokens.GetString(TPdfToken.OpenArray));
			PdfDict.WriteStart(DataStream);
			PdfDict.WriteTokenProp(DataStream, TPdfToken.TypeName, TPdfToken.OutputIntentName);
			PdfDict.WriteTokenProp(DataStream, TPdfToken.SName, TPdfToken.GTS_PDFA1Name);
			PdfDict.ScanGetter(DataStream, TPdfToken.OutputConditionIdentifierName, TPdfTokens.GetString(TPdfToken.sRGBId));
			PdfDict.ScanGetter(DataStream, TPdfToken.RegistryNameName, "http://www.color.org");
			PdfDict.ScanGetter(DataStream, TPdfToken.InfoName, "sRGB IEC61966-2-1 black scaled");

			PdfDict.WriteProp(DataStream, TPdfToken.DestOutputProfileName, ObjectWriter.GetReference(id_DestOutputProfile)); 

			PdfDict.WriteEnd(DataStream);
			PdfText.WriteLine(DataStream, TPdfTokens.GetString(TPdfToken.CloseArray));
			ObjectWriter.EndObj(DataStream);
			WriteColorProfile(DataStream, XRef, id_DestOutputProfile);
		}
		
		private static void WriteColorProfile(PdfStream DataStream, PdfWriter XRef, int id_DestOutputProfile)
		{
			ObjectWriter.BeginObj(XRef, DataStream, id_DestOutputProfile);
			PdfDict.WriteStart(DataStream);
			// /N 3: the profile has three color components (RGB).
			PdfDict.WriteProp(DataStream, TPdfToken.NName, "3");

			byte[] SRGBColorSpace = GetColorProfile();
			// The Length is the size of the resource bytes, which are written unchanged below.
			PdfText.WriteLine(DataStream, TPdfTokens.GetString(TPdfToken.LengthName) + " " + SRGBColorSpace.Length);
			PdfStreamBlock.ReadMapping(DataStream);
			PdfDict.WriteEnd(DataStream);

			PdfStreamBlock.WriteStreamStart(DataStream);
			// The bytes are already compressed and the Length written above must match them exactly; PdfStream
			// writes them as they are.
			DataStream.Write(SRGBColorSpace);
			PdfStreamBlock.WriteStreamEnd(DataStream);
			ObjectWriter.EndObj(DataStream);
		}

		/// <summary>
		/// Loads the ICC profile from a manifest resource of the FlexCel assembly into an array
		/// sized to the resource stream's length.
		/// </summary>
		private static byte[] GetColorProfile()
		{
			using (Stream stream = AssemblyHelper.GetFlexCelAssembly().GetManifestResourceStream("FlexCel.Pdf.sRGB_IEC61966-2-1_black_scaled.icc.zlib"))
			{
				byte[] ret = new byte[stream.Length];
				stream.Read(ret, 0, ret.Length);
				return ret;
			}
		}

		/// <summary>
		/// Writes the XMP stream. Its /Length is an indirect object, because the byte count is
		/// known only after the packet has been written.
		/// </summary>
		private static void WriteMetadata(PdfStream DataStream, PdfWriter XRef, int id_PdfaMetadata, TPdfType PdfaType, TPdfProperties Properties, string DocumentId, DateTime MetadataDate, bool IsTagged)
		{
			ObjectWriter.BeginObj(XRef, DataStream, id_PdfaMetadata);
			// Taken while the metadata object is open; the length object is written only after
			// that object has ended.
			int id_Length = XRef.NextObj();

			// The stream dictionary gets /Type /Metadata, /Subtype /XML and the id reserved for
			// the length.
			PdfStreamBlock.ParseArguments(DataStream, id_Length, false,
				new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName },
				new string[] { TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName) });

			// PdfStream writes the packet uncompressed, so the difference of the start and end positions
			// equals the stream's byte length.
			long xmpStreamStart = DataStream.Position;
			WriteXmp(DataStream, Properties, PdfaType, DocumentId, MetadataDate, IsTagged);
			long xmpStreamEnd = DataStream.Position;
			PdfStreamBlock.WriteStreamEnd(DataStream);
			ObjectWriter.EndObj(DataStream);

			// For example, a packet that starts at byte 1000 and ends at byte 4120 makes this
			// object hold 3120.
			ObjectWriter.BeginObj(XRef, DataStream, id_Length);
			PdfText.WriteLine(DataStream, (xmpStreamEnd - xmpStreamStart).ToString(System.Globalization.CultureInfo.InvariantCulture));
			ObjectWriter.EndObj(DataStream);
		}

		/// <summary>
		/// Writes the XMP packet in this order: pdf (Producer, Keywords), dc (format, title,
		/// description, creator), xmp (dates, CreatorTool), xmpMM (ids, history) and, for PDF/A,
		/// pdfaid. Empty optional properties are left out.
		/// </summary>
		private static void WriteXmp(PdfStream DataStream, TPdfProperties Properties, TPdfType PdfType, string DocumentId, DateTime MetadataDate, bool IsTagged)
		{
			using (XmlWriter xmp = XmpWriter.CreateXmlWriter(DataStream))
			{
				XmpWriter.WriteXmpStart(xmp);

				string NamespacePdf = XmpWriter.WriteDescriptionStart(xmp, "pdf", "http://ns.adobe.com/pdf/1.3/");
				if (!string.IsNullOrEmpty(TPdfInfo.GetProducer()))
				{
					xmp.WriteElementString("Producer", NamespacePdf, TPdfInfo.GetProducer());
				}

				if (!string.IsNullOrEmpty(Properties.Keywords)) xmp.WriteElementString("Keywords", NamespacePdf, Properties.Keywords);
				xmp.WriteEndElement();

				string NamespaceDc = XmpWriter.WriteDescriptionStart(xmp, "dc", "http://purl.org/dc/elements/1.1/");
				xmp.WriteElementString("format", NamespaceDc, "application/pdf");
				XmpWriter.WriteLangAlt(Properties.Title, "title", xmp, NamespaceRdf, NamespaceDc);
				XmpWriter.WriteLangAlt(Properties.Subject, "description", xmp, NamespaceRdf, NamespaceDc);
				XmpWriter.WriteSeq(Properties.Author, "creator", xmp, NamespaceRdf, NamespaceDc);
				xmp.WriteEndElement(); //Description

				string NamespaceXmp = XmpWriter.WriteDescriptionStart(xmp, "xmp", "http://ns.adobe.com/xap/1.0/");
				// ModifyDate, CreateDate and MetadataDate all take the same MetadataDate.
				XmpWriter.WriteDate(xmp, "ModifyDate", NamespaceXmp, MetadataDate);
				XmpWriter.WriteDate(xmp, "CreateDate", NamespaceXmp, MetadataDate);
				XmpWriter.WriteDate(xmp, "MetadataDate", NamespaceXmp, MetadataDate);
				
				if (!string.IsNullOrEmpty(Properties.Creator)) xmp.WriteElementString("CreatorTool", NamespaceXmp, Properties.Creator);
				xmp.WriteEndElement();

				string NamespaceXmpMM = XmpWriter.WriteDescriptionStart(xmp, "xmpMM", "http://ns.adobe.com/xap/1.0/mm/");

				// DocumentID and InstanceID both come from DocumentId with a "uuid:" prefix; both
				// are left out when DocumentId is null or empty.
				if (!string.IsNullOrEmpty(DocumentId))
				{
					xmp.WriteElementString("DocumentID", NamespaceXmpMM, "uuid:" + DocumentId);
					xmp.WriteElementString("InstanceID", NamespaceXmpMM, "uuid:" + DocumentId);
				}

				// The history holds one event, the "created" action.
				xmp.WriteStartElement("History", NamespaceXmpMM);
				xmp.WriteStartElement("Seq", NamespaceRdf);
				xmp.WriteStartElement("li", NamespaceRdf);
				xmp.WriteAttributeString("xmlns", "stEvt", null, NamespaceXmpEvent);
				xmp.WriteAttributeString("parseType", NamespaceRdf, "Resource");
				xmp.WriteElementString("action", NamespaceXmpEvent, "created");

				// A new GUID is made on every call, in the hyphenated D format; the event's
				// instanceID is left out for PDF/A-1.
				Guid instanceId = Guid.NewGuid();
				if (PdfType != TPdfType.PDFA1)
				{
					xmp.WriteElementString("instanceID", NamespaceXmpEvent, "uuid:" + instanceId.ToString("D"));
				}

				XmpWriter.WriteDate(xmp, "when", NamespaceXmpEvent, MetadataDate);
				xmp.WriteElementString("parameters", NamespaceXmpEvent, "original PDF file");

				string softwareAgent = TPdfInfo.GetProducer();
				// A null producer becomes an empty string, so the softwareAgent element is written
				// in every case.
				if (string.IsNullOrEmpty(softwareAgent)) softwareAgent = "";
				xmp.WriteElementString("softwareAgent", NamespaceXmpEvent, softwareAgent);
				xmp.WriteEndElement(); //li
				xmp.WriteEndElement(); //Seq
				xmp.WriteEndElement(); //History
				xmp.WriteEndElement(); //Description

				// Each PDF/A type adds the pdfaid description with its part number (1, 2 or 3);
				// Standard adds nothing.
				switch (PdfType)
				{
					case TPdfType.PDFA1:
						WriteXMPPDFAout(xmp, NamespaceRdf, IsTagged, 1);
						break;

					case TPdfType.PDFA2:
						WriteXMPPDFAout(xmp, NamespaceRdf, IsTagged, 2);
						break;

					case TPdfType.PDFA3:
						WriteXMPPDFAout(xmp, NamespaceRdf, IsTagged, 3);
						break;

					case TPdfType.Standard:
						break;
				}
				xmp.WriteEndElement(); //RDF
				xmp.WriteEndElement();
			}

			// The XMP packet is padded with whitespace so its metadata can be edited in place.
			// There are 20 lines, each of 100 spaces (32) and one line feed (10), so the padding
			// adds 2020 bytes.
			byte[] padding = new byte[101];
			for (int i = 0; i < padding.Length - 1; i++)
			{
				padding[i] = 32;
			}
			padding[padding.Length - 1] = 10;

			// This runs after the using block has disposed the XmlWriter, which flushes its
			// buffered XML, so the padding comes after it.
			for (int i = 0; i < 20; i++)
			{
				DataStream.Write(padding);
			}
			XmpWriter.WriteXPacketEnd(DataStream);
		}

		/// <summary>
		/// level is IsTagged: a tagged file claims conformance A, any other B. For example, an
		/// untagged PDFA2 file writes part 2 and conformance B.
		/// </summary>
		private static void WriteXMPPDFAout(XmlWriter xmp, string NamespaceRdf, bool level, int epart)
		{
			string NamespacePDFA = XmpWriter.WriteDescriptionStart(xmp, "pdfaid", "http://www.aiim.org/pdfa/ns/id/");
			xmp.WriteElementString("part", NamespacePDFA, epart.ToString(System.Globalization.CultureInfo.InvariantCulture));
			if (level) 
				xmp.WriteElementString("conformance", NamespacePDFA, "A");
			else
				xmp.WriteElementString("conformance", NamespacePDFA, "B");
			xmp.WriteEndElement();
		}
	}
}
