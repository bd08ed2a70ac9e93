/*
 * Writes the PDF document catalog, then the objects written here that it points to: an optional
 * output intent with its embedded ICC profile, and the XMP metadata stream with a separate length
 * object. NoFocusMessage takes ids from XRef for the output intent and the metadata before it
 * closes the catalog, so the catalog can refer to objects that are written after it.
 * WriteOutputIntent in turn takes the profile id before handing off to WriteIccProfile, and
 * WriteMetadata measures the XMP bytes to fill the length object last. Around the raw ICC bytes
 * and the XMP, the ExampleText flag on DataStream is set to false and restored in finally blocks.
 */
using System;
using System.IO;
using System.Globalization;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Helper class that will save a document in PDF format.
	/// </summary>
	internal static class RedirectType
	{
		/// <summary>
		/// Ids below zero, TPdfToken.None and a null OpenAction each mean the entry is left out of
		/// the catalog, while the Pages and Metadata entries are always written.
		/// </summary>
		internal static void NoFocusMessage(ResolveFlags DataStream, SetChannel XRef, int CatalogId, int PagesId, int OutlinesId, int AcroFormId, 
			int PermsId, int StructTreeRootId,
			TPdfToken PageMode, TPdfToken PageLayout, string OpenAction, bool Tagged, bool HasOutputIntents, TPdfType PdfType,
			TPdfProperties Properties, string DocumentId, DateTime CreateDate, int NamesId, int AFId)
		{

			BytesFormatter.AddNullType(XRef, DataStream, CatalogId);

			// IsNextToMargin here pairs with the OnReconnecting before MatchString, and every
			// entry written between them belongs to the catalog.
			BadJob2.IsNextToMargin(DataStream);
			BadJob2.MatchArguments(DataStream, TPdfToken.TypeName, TPdfToken.CatalogName);
			BadJob2.GetReadLock(DataStream, TPdfToken.PagesName, BytesFormatter.CreateHasher(PagesId));
			if (OutlinesId >= 0) 
				BadJob2.GetReadLock(DataStream, TPdfToken.OutlinesName, BytesFormatter.CreateHasher(OutlinesId));

			if (PageMode != TPdfToken.None) BadJob2.MatchArguments(DataStream, TPdfToken.PageModeName, PageMode);
			if (PageLayout != TPdfToken.None) BadJob2.MatchArguments(DataStream, TPdfToken.PageLayoutName, PageLayout);
			if (OpenAction != null) BadJob2.GetReadLock(DataStream, TPdfToken.OpenActionName, OpenAction);

			if (AcroFormId >= 0) BadJob2.GetReadLock(DataStream, TPdfToken.AcroFormName, BytesFormatter.CreateHasher(AcroFormId));
			if (PermsId >= 0) BadJob2.GetReadLock(DataStream, TPdfToken.PermsName, BytesFormatter.CreateHasher(PermsId));

			if (NamesId >= 0) BadJob2.GetReadLock(DataStream, TPdfToken.NamesName, BytesFormatter.CreateHasher(NamesId));
			if (AFId >= 0) BadJob2.GetReadLock(DataStream, TPdfToken.AFName, BytesFormatter.CreateHasher(AFId));

			// StructTreeRoot needs both Tagged and a non-negative id, but a tagged document with a
			// negative id still gets the MarkInfo entry below.
			if (Tagged && StructTreeRootId >= 0)
					BadJob2.GetReadLock(DataStream, TPdfToken.StructTreeRootName, BytesFormatter.CreateHasher(StructTreeRootId));
			if (Tagged) 
			{
				// MarkInfo's value is its own IsNextToMargin/OnReconnecting pair holding Marked
				// true, nested inside the catalog's pair.
				LocationRegion.BuildOptions(DataStream, ObjectPool.TryRemoveRule(TPdfToken.MarkInfoName));
				BadJob2.IsNextToMargin(DataStream);
				BadJob2.GetReadLock(DataStream, TPdfToken.MarkedName, "true");
				BadJob2.OnReconnecting(DataStream);
			}

			int outputIntentPos = 0;
			if (HasOutputIntents)
			{
				// The id is taken now so the catalog can refer to the output intent, which is only
				// written after the catalog is closed.
				outputIntentPos = XRef.ToGdkPoint();
				BadJob2.GetReadLock(DataStream, TPdfToken.OutputIntentsName, BytesFormatter.CreateHasher(outputIntentPos));
			}
        
			// Metadata gets an id on every call, so every catalog written here points to a
			// metadata stream.
			int metadata = XRef.ToGdkPoint();
			BadJob2.GetReadLock(DataStream, TPdfToken.MetadataName, BytesFormatter.CreateHasher(metadata));
			if (!string.IsNullOrEmpty(Properties.Language))
			{
				BadJob2.ResolveLayout(DataStream, TPdfToken.LangName , Properties.Language);
			}
        
			BadJob2.OnReconnecting(DataStream);
			// The catalog is finished here, and the objects it refers to follow as separate
			// objects in this order: output intent, ICC profile, metadata, metadata length.
			BytesFormatter.MatchString(DataStream);

			if (HasOutputIntents)
			{
				WriteOutputIntent(DataStream, XRef, outputIntentPos);
			}

			WriteMetadata(DataStream, XRef, metadata, PdfType, Properties, DocumentId, CreateDate, Tagged);
		}

		private static void WriteOutputIntent(ResolveFlags DataStream, SetChannel XRef, int OutputIntentId)
		{
			// The profile id is taken first so that DestOutputProfile can refer to the profile
			// WriteIccProfile writes after this object.
			int iccpos = XRef.ToGdkPoint();

			BytesFormatter.AddNullType(XRef, DataStream, OutputIntentId);
			// OpenArray and CloseArray wrap the single dictionary, so the OutputIntents value is
			// an array holding one intent.
			LocationRegion.PushBack(DataStream, ObjectPool.TryRemoveRule(TPdfToken.OpenArray));
			BadJob2.IsNextToMargin(DataStream);
			BadJob2.MatchArguments(DataStream, TPdfToken.TypeName, TPdfToken.OutputIntentName);
			BadJob2.MatchArguments(DataStream, TPdfToken.SName , TPdfToken.GTS_PDFA1Name);
			BadJob2.ResolveLayout(DataStream, TPdfToken.OutputConditionIdentifierName , ObjectPool.TryRemoveRule(TPdfToken.sRGBId));
			BadJob2.ResolveLayout(DataStream, TPdfToken.RegistryNameName , "http://www.color.org");
			BadJob2.ResolveLayout(DataStream, TPdfToken.InfoName , "sRGB IEC61966-2-1 black scaled");
			BadJob2.GetReadLock(DataStream, TPdfToken.DestOutputProfileName, BytesFormatter.CreateHasher(iccpos));
			BadJob2.OnReconnecting(DataStream);
			LocationRegion.PushBack(DataStream, ObjectPool.TryRemoveRule(TPdfToken.CloseArray));
			BytesFormatter.MatchString(DataStream);

			WriteIccProfile(DataStream, XRef, iccpos);
		}

		private static void WriteIccProfile(ResolveFlags DataStream, SetChannel  XRef, int  IccId)
		{
			BytesFormatter.AddNullType(XRef, DataStream, IccId);
			BadJob2.IsNextToMargin(DataStream);
			// N is 3, the number of color components in the RGB profile.
			BadJob2.GetReadLock(DataStream, TPdfToken.NName, "3");
			byte[] iccBuffer = GetIccProfile();
        
			// Length is the size of the buffer exactly as loaded from the resource.
			LocationRegion.PushBack(DataStream, ObjectPool.TryRemoveRule(TPdfToken.LengthName) + " " + iccBuffer.Length.ToString());
        
			NaiveUriRouter.TestOneBinary(DataStream);
			BadJob2.OnReconnecting(DataStream);
			NaiveUriRouter.RemapNormal(DataStream);
            // The flag is saved, cleared for the raw write and restored in finally, so an
            // exception during the write still leaves DataStream's setting as it was.
            bool OldAllowCompress = DataStream.ExampleText;
            try
            {
                DataStream.ExampleText = false;
                DataStream.CreateArgNames(iccBuffer);
            }
            finally
            {
                DataStream.ExampleText = OldAllowCompress;
            }
			NaiveUriRouter.DecodeRot13(DataStream);
			BytesFormatter.MatchString(DataStream);
		}

		private static byte[] GetIccProfile()
		{
			// The whole embedded resource is read into a buffer sized by the stream's Length.
			using (Stream r = TFontFileIndex.TestTwelve().GetManifestResourceStream("FlexCel.Pdf.sRGB_IEC61966-2-1_black_scaled.icc.zlib"))
			{
				byte[] Buffer = new byte[r.Length];
				r.Read(Buffer, 0, Buffer.Length);
				return Buffer;
			}
		}

		private static void WriteMetadata(ResolveFlags DataStream, SetChannel XRef, int MetadataId, TPdfType PdfType, TPdfProperties Properties, string DocumentId, DateTime CreateDate, bool Tagged)
		{
			BytesFormatter.AddNullType(XRef, DataStream, MetadataId);
			// A further id is taken for the stream length, because the length is only known after
			// the XMP has been written.
			int mDataPos = XRef.ToGdkPoint();
			NaiveUriRouter.GetTags(DataStream, mDataPos, false, new TPdfToken[]{TPdfToken.TypeName, TPdfToken.SubtypeName},
				new string[]{ObjectPool.TryRemoveRule(TPdfToken.MetadataName), ObjectPool.TryRemoveRule(TPdfToken.XMLName)});

			// Counter3 read before and after the write gives the XMP byte count; for example, 1200
			// before and 5420 after gives a length of 4220, padding included.
			long xmpLen = DataStream.Counter3;
            bool OldAllowCompress = DataStream.ExampleText;
            try
            {
                DataStream.ExampleText = false;
                WriteXmp(DataStream, Properties, PdfType, DocumentId, CreateDate, Tagged);
            }
            finally
            {
                DataStream.ExampleText = OldAllowCompress;
            }
			long xmpLen1 = DataStream.Counter3;

			NaiveUriRouter.DecodeRot13(DataStream);
			BytesFormatter.MatchString(DataStream);
        
			BytesFormatter.AddNullType(XRef, DataStream, mDataPos);
			// The length object holds only the number and is written after the metadata stream has
			// been closed.
			LocationRegion.PushBack(DataStream, (xmpLen1 - xmpLen).ToString(CultureInfo.InvariantCulture));
			BytesFormatter.MatchString(DataStream);
		}

		private static void WriteXmp(ResolveFlags DataStream, TPdfProperties Properties, TPdfType PdfType, string DocumentId, DateTime CreateDate, bool Tagged)
		{
			byte[] buffer;
			// Each namespace block below ends with one WriteEndElement, so the balance relies on
			// ConvertToLong opening one element; the last two WriteEndElement calls close the
			// outer elements left open from the start.
			using(XmlWriter rdf = Richstatus.RepairDatabase(DataStream))
			{ 
				Richstatus.Substitute8(rdf);

				string pdfns = Richstatus.ConvertToLong(rdf, "pdf", "http://ns.adobe.com/pdf/1.3/");
				if(!string.IsNullOrEmpty(ResourceLoader.Open16())) 
					rdf.WriteElementString("Producer", pdfns, ResourceLoader.Open16());
				if(!string.IsNullOrEmpty(Properties.Keywords)) 
					rdf.WriteElementString("Keywords", pdfns, Properties.Keywords);
				rdf.WriteEndElement();

				string dcns = Richstatus.ConvertToLong(rdf, "dc", "http://purl.org/dc/elements/1.1/"); 
				rdf.WriteElementString("format", dcns, "application/pdf");
				Richstatus.GetPageContent(Properties.Title, "title", rdf, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcns);
				Richstatus.GetPageContent(Properties.Subject, "description", rdf, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcns);
				Richstatus.GetDictionary(Properties.Author, "creator", rdf, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcns);
				rdf.WriteEndElement();

				string xmpns = Richstatus.ConvertToLong(rdf, "xmp", "http://ns.adobe.com/xap/1.0/");
				// CreateDate is used for the modify, create and metadata dates, and again for the
				// history entry's when.
				Richstatus.ReadStartArray(rdf, "ModifyDate", xmpns, CreateDate);
				Richstatus.ReadStartArray(rdf, "CreateDate", xmpns, CreateDate);
				Richstatus.ReadStartArray(rdf, "MetadataDate", xmpns, CreateDate);
				if(!string.IsNullOrEmpty(Properties.Creator)) rdf.WriteElementString("CreatorTool", xmpns, Properties.Creator);
				rdf.WriteEndElement();

				string xmpmmns = Richstatus.ConvertToLong(rdf, "xmpMM", "http://ns.adobe.com/xap/1.0/mm/");
				if (!string.IsNullOrEmpty(DocumentId))
				{
					rdf.WriteElementString("DocumentID", xmpmmns, "uuid:" + DocumentId);
					rdf.WriteElementString("InstanceID", xmpmmns, "uuid:" + DocumentId);
				}

				// History holds an RDF Seq with a single li for the creation event, and the four
				// WriteEndElement calls below close li, Seq, History and the xmpMM block.
				rdf.WriteStartElement("History", xmpmmns);
				rdf.WriteStartElement("Seq", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
				rdf.WriteStartElement("li", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");

				rdf.WriteAttributeString("xmlns", "stEvt", null, "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#");
				rdf.WriteAttributeString("parseType", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", "Resource");
				rdf.WriteElementString("action", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "created");

				// A new Guid is made on every call, but it is written only when PdfType is not
				// PDFA1.
				Guid instanceId = ProjectsSample.IndentLines();
				if (PdfType != TPdfType.PDFA1)
					rdf.WriteElementString("instanceID", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#",
										   "uuid:" + instanceId.ToString("D"));

				Richstatus.ReadStartArray(rdf, "when", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", CreateDate);
				rdf.WriteElementString("parameters", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "original PDF file");
				string producer = ResourceLoader.Open16();
				if (string.IsNullOrEmpty(producer)) producer = ""; //Mandatory
				rdf.WriteElementString("softwareAgent", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", producer);
				rdf.WriteEndElement();
				rdf.WriteEndElement();
				rdf.WriteEndElement();
				rdf.WriteEndElement();

				// Only the three PDF/A types add a pdfaid block, and any other PdfType adds
				// nothing here.
				switch (PdfType)
				{
					case TPdfType.PDFA1:
						WritePdfAId(rdf, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", Tagged, 1);
						break;

					case TPdfType.PDFA2:
						WritePdfAId(rdf, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", Tagged, 2);
						break;

					case TPdfType.PDFA3:
						WritePdfAId(rdf, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", Tagged, 3);
						break;

				}

				rdf.WriteEndElement();
				rdf.WriteEndElement();
			}

			// Each padding line is 100 spaces and a newline, 101 bytes, so the twenty writes add
			// 2020 bytes after the XMP, all counted in the stream length.
			buffer = new byte[101];

			for (int i = 0; i < buffer.Length - 1; i++)
			{
				buffer[i] = 32; //spaces
			}
			buffer[buffer.Length - 1] = 10; //new line

			//Padding. Append twenty times.
			for (int i = 0; i < 20; i++)
			{
				DataStream.CreateArgNames(buffer);
			}

			Richstatus.BeginingOfLine(DataStream);
		}

		/// <summary>
		/// Part is 1, 2 or 3 from the switch in WriteXmp, conformance is A for tagged output and B
		/// otherwise, and the closing WriteEndElement balances ConvertToLong.
		/// </summary>
		private static void WritePdfAId(XmlWriter Writer, string RdfNs, bool Tagged, int Part)
		{
			string pdfaid = Richstatus.ConvertToLong(Writer, "pdfaid","http://www.aiim.org/pdfa/ns/id/");

			Writer.WriteElementString("part", pdfaid, Part.ToString(CultureInfo.InvariantCulture));
			if (Tagged)
			{
				Writer.WriteElementString("conformance", pdfaid, "A");
			} 
			else
			{
				Writer.WriteElementString("conformance", pdfaid, "B");
			}
			Writer.WriteEndElement();
		}
	}
}
