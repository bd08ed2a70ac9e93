/*
 * Writes the PDF catalog and the objects it refers to that are produced here: an optional output
 * intent with its embedded ICC profile, and the XMP metadata stream. Object numbers for the output
 * intent and metadata are reserved while the catalog is open, so the catalog can refer to them.
 * Those objects are written after the catalog ends. The metadata length goes into its own object
 * once the XML has been written and measured, and a PDF/A identification block is added only for
 * the PDF/A types.
 */
using System;
using FlexCel.Core;
using System.IO;
using System.Text;
using System.Xml;
using System.Globalization;

namespace FlexCel.Pdf
{
	#region ExtendedPdfCheck

	static class LiteralExpr
	{
		/// <summary>
		/// Ids below 0 mean the object does not exist, and its key is left out. Pages and Metadata
		/// are always written.
		/// </summary>
		internal static void TestSQLite10(CommandBinder dataStream, MyFlagsEnum xRef, int catalogId, int pagesId, int outlinesId, int acroFormId, int permsId, int structTreeRootId, TPdfToken pageMode, TPdfToken pageLayout, string openAction, bool tagged, bool hasOutputIntent, TPdfType pdfType, TPdfProperties properties, string documentId, DateTime creationDate, int namesId, int afId)
        {
			EnumHelper.ODataStyleUrl(xRef, dataStream, catalogId);
			InvalidLogger.SetContext(dataStream);
			//Pdf Dictionaries are unordered, so it does not matter the order in witch they are written. However to help solve some bugs, I maintained the same order as in Adobe.
			InvalidLogger.TestCtor(dataStream, TPdfToken.TypeName, TPdfToken.CatalogName);
			InvalidLogger.UnmapProperty(dataStream, TPdfToken.PagesName, EnumHelper.NotifyWatches(pagesId));
        	
			if (outlinesId >= 0) InvalidLogger.UnmapProperty(dataStream, TPdfToken.OutlinesName, EnumHelper.NotifyWatches(outlinesId));

			if (pageMode != TPdfToken.None) InvalidLogger.TestCtor(dataStream, TPdfToken.PageModeName, pageMode);
			if (pageLayout != TPdfToken.None) InvalidLogger.TestCtor(dataStream, TPdfToken.PageLayoutName, pageLayout);

			if (openAction != null)
				InvalidLogger.UnmapProperty(dataStream, TPdfToken.OpenActionName, openAction);

			if (acroFormId >= 0) InvalidLogger.UnmapProperty(dataStream, TPdfToken.AcroFormName, EnumHelper.NotifyWatches(acroFormId));
        
					
			if (permsId >= 0) InvalidLogger.UnmapProperty(dataStream, TPdfToken.PermsName, EnumHelper.NotifyWatches(permsId));
			if (namesId >= 0) InvalidLogger.UnmapProperty(dataStream, TPdfToken.NamesName, EnumHelper.NotifyWatches(namesId));
			if (afId >= 0) InvalidLogger.UnmapProperty(dataStream, TPdfToken.AFName, EnumHelper.NotifyWatches(afId));

			// StructTreeRoot needs both tagged and a valid id, while MarkInfo below is written
			// whenever tagged is set.
			if (tagged && structTreeRootId >= 0)
			{
				InvalidLogger.UnmapProperty(dataStream, TPdfToken.StructTreeRootName, EnumHelper.NotifyWatches(structTreeRootId));
			}

			if (tagged)
			{
				// Nested MarkInfo dictionary holding Marked true.
				ErrorUtilities.Backpatch(dataStream, NameMatcher.CreateMiniNode(TPdfToken.MarkInfoName));
				InvalidLogger.SetContext(dataStream);
				InvalidLogger.UnmapProperty(dataStream, TPdfToken.MarkedName, "true");
				InvalidLogger.SetDescription(dataStream);
			}
				
			// Stays 0 and is used only when hasOutputIntent is set.
			int outputIntentId = 0;
			if (hasOutputIntent)
			{
				outputIntentId = xRef.Benefits();
				InvalidLogger.UnmapProperty(dataStream, TPdfToken.OutputIntentsName, EnumHelper.NotifyWatches(outputIntentId));
			}

			// A metadata number is reserved for every document, so the Metadata key is always
			// present.
			int metadataId = xRef.Benefits();
				
			InvalidLogger.UnmapProperty(dataStream, TPdfToken.MetadataName, EnumHelper.NotifyWatches(metadataId));

			if (!string.IsNullOrEmpty(properties.Language))
			{
				InvalidLogger.AddFileHandler(dataStream, TPdfToken.LangName, properties.Language);
			}

			// The catalog is closed first, so the dependent objects written next do not nest
			// inside it.
			InvalidLogger.SetDescription(dataStream);
			EnumHelper.TestCreation(dataStream);

			if (hasOutputIntent)
			{
				WriteOutputIntent(dataStream, xRef, outputIntentId);
			}

			WriteMetadata(dataStream, xRef, metadataId, pdfType, properties, documentId, creationDate, tagged);
		}

		private static void WriteOutputIntent(CommandBinder dataStream, MyFlagsEnum xRef, int outputIntentId)
		{
			// The ICC profile number is reserved first so DestOutputProfile can refer to it, and
			// the profile is written after the intent.
			int iccId = xRef.Benefits();
			EnumHelper.ODataStyleUrl(xRef, dataStream, outputIntentId);
			// The OutputIntents value is an array holding one intent dictionary.
			ErrorUtilities.AddLocation(dataStream, NameMatcher.CreateMiniNode(TPdfToken.OpenArray));

			InvalidLogger.SetContext(dataStream);
			InvalidLogger.TestCtor(dataStream, TPdfToken.TypeName, TPdfToken.OutputIntentName);
			InvalidLogger.TestCtor(dataStream, TPdfToken.SName, TPdfToken.GTS_PDFA1Name);
			InvalidLogger.AddFileHandler(dataStream, TPdfToken.OutputConditionIdentifierName, NameMatcher.CreateMiniNode(TPdfToken.sRGBId));
			InvalidLogger.AddFileHandler(dataStream, TPdfToken.RegistryNameName, "http://www.color.org");
			InvalidLogger.AddFileHandler(dataStream, TPdfToken.InfoName, "sRGB IEC61966-2-1 black scaled");
			InvalidLogger.UnmapProperty(dataStream, TPdfToken.DestOutputProfileName, EnumHelper.NotifyWatches(iccId));
			InvalidLogger.SetDescription(dataStream);

			ErrorUtilities.AddLocation(dataStream, NameMatcher.CreateMiniNode(TPdfToken.CloseArray));
			EnumHelper.TestCreation(dataStream);

			WriteICC(dataStream, xRef, iccId);
        }

        private static void WriteICC(CommandBinder dataStream, MyFlagsEnum xRef, int iccId)
        {
			EnumHelper.ODataStyleUrl(xRef, dataStream, iccId);
			InvalidLogger.SetContext(dataStream);
			InvalidLogger.UnmapProperty(dataStream, TPdfToken.NName, "3");
			byte[] iccBytes = GetIccBytes();
			// Length is the byte count of the resource exactly as stored.
			ErrorUtilities.AddLocation(dataStream, NameMatcher.CreateMiniNode(TPdfToken.LengthName) + " " + iccBytes.Length);
			NancyViewFile.GetString(dataStream);
			InvalidLogger.SetDescription(dataStream);
			NancyViewFile.IsBaseProperty(dataStream);
			// Compression is turned off while the stored bytes are written, so the bytes written
			// match Length. The finally block restores the flag even if writing throws.
			bool compress = dataStream.SeatInfo;
			try
			{
				dataStream.SeatInfo = false;
				dataStream.NotFullLine(iccBytes);
			}
			finally
			{
				dataStream.SeatInfo = compress;
			}
			NancyViewFile.MatchMembers(dataStream);
			EnumHelper.TestCreation(dataStream);
		}

		private static byte[] GetIccBytes()
		{
			// The resource name ends in .zlib, and its bytes are copied out unchanged.
			using (Stream stream = PathSegment.RotateImageCCW().GetManifestResourceStream("FlexCel.Pdf.sRGB_IEC61966-2-1_black_scaled.icc.zlib"))
			{
				// The buffer is sized to the whole resource and filled by a single Read call.
				byte[] buffer = new byte[stream.Length];
				stream.Read(buffer, 0, buffer.Length);
				return buffer;
			}
		}

		private static void WriteMetadata(CommandBinder dataStream, MyFlagsEnum xRef, int metadataId, TPdfType pdfType, TPdfProperties properties, string documentId, DateTime creationDate, bool tagged)
        {
        	EnumHelper.ODataStyleUrl(xRef, dataStream, metadataId);
        	// The length gets its own object because it is known only after the XML has been
        	// written.
        	int lengthId = xRef.Benefits();
        	NancyViewFile.AddField(dataStream, lengthId, false, new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName }, new string[] { NameMatcher.CreateMiniNode(TPdfToken.MetadataName), NameMatcher.CreateMiniNode(TPdfToken.XMLName) });

        	// Both positions are taken with compression off, so their difference is the exact
        	// number of bytes written. For example, 1200 and 4420 give "3220".
        	long xmlPosition = dataStream.SourceProjects;
        	bool compress = dataStream.SeatInfo;
        	try
        	{
        		dataStream.SeatInfo = false;
        		WriteXML(dataStream, properties, pdfType, documentId, creationDate, tagged);
        	}
        	finally
        	{
        		dataStream.SeatInfo = compress;
        	}
        	long xmlEnd = dataStream.SourceProjects;

        	NancyViewFile.MatchMembers(dataStream);
        	EnumHelper.TestCreation(dataStream);

        	// The length object is written only after the metadata stream has ended.
        	EnumHelper.ODataStyleUrl(xRef, dataStream, lengthId);
        	ErrorUtilities.AddLocation(dataStream, (xmlEnd - xmlPosition).ToString(CultureInfo.InvariantCulture));
        	EnumHelper.TestCreation(dataStream);
        }

        private static void WriteXML(CommandBinder dataStream, TPdfProperties properties, TPdfType pdfType, string documentId, DateTime creationDate, bool tagged)
        {
            // Each BsonToken.AreSame call below is matched by the next WriteEndElement after its
            // entries, so new entries must stay inside those pairs.
            using (XmlWriter writer = BsonToken.TestNoArgs(dataStream))
        	{
                BsonToken.RouteResolver(writer);

        		string ns1 = BsonToken.AreSame(writer, "pdf", "http://ns.adobe.com/pdf/1.3/");
        		string producer;
        		// Producer is written only when non-empty. Keywords is handled the same way.
        		if (!string.IsNullOrEmpty((producer = LazyInit.FolderExists())))
        		{
        			writer.WriteElementString("Producer", ns1, producer);
        		}
        		if (!string.IsNullOrEmpty(properties.Keywords))
        		{
        			writer.WriteElementString("Keywords", ns1, properties.Keywords);
        		}
        
        		writer.WriteEndElement();

        		string ns2 = BsonToken.AreSame(writer, "dc", "http://purl.org/dc/elements/1.1/");
        		writer.WriteElementString("format", ns2, "application/pdf");
        		BsonToken.EndWritePages(properties.Title, "title", writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", ns2);
        		BsonToken.EndWritePages(properties.Subject, "description", writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", ns2);
        		BsonToken.CheckFix(properties.Author, "creator", writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", ns2);
        		writer.WriteEndElement();

        		string ns3 = BsonToken.AreSame(writer, "xmp", "http://ns.adobe.com/xap/1.0/");
        		// All three XMP dates use creationDate.
        		BsonToken.SqlType(writer, "ModifyDate", ns3, creationDate);
        		BsonToken.SqlType(writer, "CreateDate", ns3, creationDate);
        		BsonToken.SqlType(writer, "MetadataDate", ns3, creationDate);
        
        		if (!string.IsNullOrEmpty(properties.Creator))
        		{
        			writer.WriteElementString("CreatorTool", ns3, properties.Creator);
        		}
        		
        		writer.WriteEndElement();

        		string ns4 = BsonToken.AreSame(writer, "xmpMM", "http://ns.adobe.com/xap/1.0/mm/");


        		// DocumentID and InstanceID both use documentId and are skipped when it is empty.
        		if (!string.IsNullOrEmpty(documentId))
        			{
        			writer.WriteElementString("DocumentID", ns4, "uuid:" + documentId);
        			writer.WriteElementString("InstanceID", ns4, "uuid:" + documentId);
                }

                writer.WriteStartElement("History", ns4);
                writer.WriteStartElement("Seq", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                writer.WriteStartElement("li", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                writer.WriteAttributeString("xmlns", "stEvt", null, "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#");
                writer.WriteAttributeString("parseType", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", "Resource");
        		writer.WriteElementString("action", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "created");

                Guid instanceId = AtomicLong.FormatWith();

        		// The history event's instanceID is written for every type except PDF/A-1.
        		if (pdfType != TPdfType.PDFA1)
        		{
        			writer.WriteElementString("instanceID", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "uuid:" + instanceId.ToString("D"));
        		}
                BsonToken.SqlType(writer, "when", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", creationDate);
                writer.WriteElementString("parameters", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "original PDF file");

                // softwareAgent is always written, as an empty string when there is no producer.
                string ac = LazyInit.FolderExists(); if (string.IsNullOrEmpty(ac)) ac = "";
                writer.WriteElementString("softwareAgent", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", ac);
        		
        		writer.WriteEndElement(); // li
        		writer.WriteEndElement(); // Seq        		
        		writer.WriteEndElement(); // History
        		
        		writer.WriteEndElement(); // rdf:Description

				// Other PDF types get no pdfaid block.
				switch(pdfType)
				{
					case TPdfType.PDFA1:
						WriteDescription(writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", tagged, 1);
						break;
					case TPdfType.PDFA2:
						WriteDescription(writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", tagged, 2);
						break;
					case TPdfType.PDFA3:
						WriteDescription(writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", tagged, 3);
						break;
				}

                writer.WriteEndElement(); //rdf:RDF 
                writer.WriteEndElement(); //x:xmpmeta
        	}

            // 100 spaces plus a newline. The 20 copies below add 2020 bytes of padding after the
            // XML.
            byte[] bytes = new byte[101];
            for (int i = 0; i < bytes.Length - 1; i++)
            {
                bytes[i] = 0x20; //SpaceCharacter;
            }
            bytes[bytes.Length - 1] = 0x0A; //NewLineCharacter;

            for (int i = 0; i < 20; i++)
            {
                dataStream.NotFullLine(bytes); //don't zip this, so it can be modified in place later.
            }
            
            BsonToken.ReturnsJson(dataStream);
        }

        private static void WriteDescription(XmlWriter writer, string ns0, bool conformanceA, int part)
		{
            // For example, PDFA2 with tagged set writes part 2 and conformance A; without tagged
            // it writes B.
            string ns = BsonToken.AreSame(writer, "pdfaid", "http://www.aiim.org/pdfa/ns/id/");
            writer.WriteElementString("part", ns, part.ToString(CultureInfo.InvariantCulture)); //PDF/A part
			if (conformanceA)
			{
				writer.WriteElementString("conformance", ns, "A");
			}
			else
			{
				writer.WriteElementString("conformance", ns, "B");
			}
			writer.WriteEndElement();

		}
	}
	#endregion
}
