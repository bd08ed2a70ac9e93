/*
 * Writes the PDF catalog dictionary, followed by the catalog-referenced objects this code owns:
 * the output intent with its embedded ICC profile, and the XMP metadata stream. Ids for these
 * later objects are taken from xref while the catalog is still open, so their references go in
 * first. The objects themselves are emitted once the catalog is closed. The metadata length is not
 * known in advance, so it goes into a separate object written after the XMP bytes, holding the
 * measured size. Two small value types sit alongside: a position with paper dimensions, and a font
 * choice with an Arial default.
 */
#region uses
using System;
using System.Xml;
using FlexCel.Core;
using System.IO;
using System.IO.Compression;
#endregion

namespace FlexCel.Pdf
{
	internal static class Simple
	{
		/// <summary>
		/// Negative ids mean the object is absent and its entry is skipped; pagesId has no such
		/// check and is always referenced. The catalog is written and ended first, then the output
		/// intent, then the metadata.
		/// </summary>
		internal static void ReadTypeID(CatchClause DataStream, XshdSpan xref, int catalogId, int pagesId, int outlinesId, int acroFormId, int permsId, int structTreeRootId, TPdfToken pageMode, TPdfToken pageLayout, string openAction, bool tagged, bool hasOutputIntent, TPdfType pdfType, TPdfProperties tpp, string fileId, DateTime creationDate, int namesId, int afId)
		{
			DockedPane.Calculate(xref, DataStream, catalogId);
			SqlCeDialect.EvenPow(DataStream);
			SqlCeDialect.LoadCodeFor(DataStream, TPdfToken.TypeName, TPdfToken.CatalogName);
			SqlCeDialect.DetectFileType(DataStream, TPdfToken.PagesName, DockedPane.SchemaChanged(pagesId));

			if (outlinesId >= 0)
			{
				SqlCeDialect.DetectFileType(DataStream, TPdfToken.OutlinesName, DockedPane.SchemaChanged(outlinesId));
			}

            if (pageMode != TPdfToken.None)
            {
                SqlCeDialect.LoadCodeFor(DataStream, TPdfToken.PageModeName, pageMode);
            }

            if (pageLayout != TPdfToken.None)
            {
                SqlCeDialect.LoadCodeFor(DataStream, TPdfToken.PageLayoutName, pageLayout);
            }

            if (openAction != null)
            {
                SqlCeDialect.DetectFileType(DataStream, TPdfToken.OpenActionName, openAction);
            }

            if (acroFormId >= 0)
            {
                SqlCeDialect.DetectFileType(DataStream, TPdfToken.AcroFormName, DockedPane.SchemaChanged(acroFormId));
            }

            if (permsId >= 0)
            {
                SqlCeDialect.DetectFileType(DataStream, TPdfToken.PermsName, DockedPane.SchemaChanged(permsId));
            }

            if (namesId >= 0)
            {
                SqlCeDialect.DetectFileType(DataStream, TPdfToken.NamesName, DockedPane.SchemaChanged(namesId));
            }

            if (afId >= 0)
            {
                SqlCeDialect.DetectFileType(DataStream, TPdfToken.AFName, DockedPane.SchemaChanged(afId));
            }

            // Tagged output adds the StructTreeRoot reference when one exists, plus a MarkInfo
            // sub-dictionary with Marked true that is opened and closed in place.
            if (tagged)
            {
                if (structTreeRootId >= 0) SqlCeDialect.DetectFileType(DataStream, TPdfToken.StructTreeRootName, DockedPane.SchemaChanged(structTreeRootId));

                FancyReader.EnumeratorTest(DataStream, BarResolver.GetMethodInfo(TPdfToken.MarkInfoName));
                SqlCeDialect.EvenPow(DataStream);
                SqlCeDialect.DetectFileType(DataStream, TPdfToken.MarkedName, "true");
                SqlCeDialect.AddUIElement(DataStream);
            }

			int catalogMetadataOffset = 0;
			// The OutputIntents id is taken only when needed, so without an output intent the
			// metadata receives the next id instead.
			if (hasOutputIntent)
			{
				catalogMetadataOffset = xref.ConvertCast();
				SqlCeDialect.DetectFileType(DataStream, TPdfToken.OutputIntentsName, DockedPane.SchemaChanged(catalogMetadataOffset)); //Points to array
			}

			// Metadata is referenced for every PDF type, not only PDF/A.
			int metadataOffset = xref.ConvertCast();
			SqlCeDialect.DetectFileType(DataStream, TPdfToken.MetadataName, DockedPane.SchemaChanged(metadataOffset));

            if (!string.IsNullOrEmpty(tpp.Language))
            {
                SqlCeDialect.TestLength2(DataStream, TPdfToken.LangName, tpp.Language);
            }

			SqlCeDialect.AddUIElement(DataStream);

			// The objects after the catalog can be written only once MergeImpl has ended it; their
			// ids were already taken above.
			DockedPane.MergeImpl(DataStream);
			if (hasOutputIntent)
			{
				WriteOutputIntent(DataStream, xref, catalogMetadataOffset);
			}
			WriteMetadata(DataStream, xref, metadataOffset, pdfType, tpp, fileId, creationDate, tagged);
		}

		/// <summary>
		/// The catalog's OutputIntents entry points to this object, which holds an array with one
		/// intent dictionary. The profile stream's id is taken first so the dictionary can
		/// reference it, and DestOutputProfile writes that stream after this object ends.
		/// </summary>
		private static void WriteOutputIntent(CatchClause DataStream, XshdSpan xref, int position)
		{
			int outputIntentOffset = xref.ConvertCast();
			DockedPane.Calculate(xref, DataStream, position);
			FancyReader.CreateDirsTest(DataStream, BarResolver.GetMethodInfo(TPdfToken.OpenArray));
			SqlCeDialect.EvenPow(DataStream);

			SqlCeDialect.LoadCodeFor(DataStream, TPdfToken.TypeName, TPdfToken.OutputIntentName);
			// GTS_PDFA1 is the output intent subtype used for PDF/A, and it is used here for every
			// part.
			SqlCeDialect.LoadCodeFor(DataStream, TPdfToken.SName, TPdfToken.GTS_PDFA1Name);
			SqlCeDialect.TestLength2(DataStream, TPdfToken.OutputConditionIdentifierName, BarResolver.GetMethodInfo(TPdfToken.sRGBId));
			SqlCeDialect.TestLength2(DataStream, TPdfToken.RegistryNameName, "http://www.color.org");
			SqlCeDialect.TestLength2(DataStream, TPdfToken.InfoName, "sRGB IEC61966-2-1 black scaled");
			SqlCeDialect.DetectFileType(DataStream, TPdfToken.DestOutputProfileName, DockedPane.SchemaChanged(outputIntentOffset));

			SqlCeDialect.AddUIElement(DataStream);
			FancyReader.CreateDirsTest(DataStream, BarResolver.GetMethodInfo(TPdfToken.CloseArray));

			DockedPane.MergeImpl(DataStream);
			DestOutputProfile(DataStream, xref, outputIntentOffset);
		}

		private static void DestOutputProfile(CatchClause DataStream, XshdSpan xref, int position)
		{
			DockedPane.Calculate(xref, DataStream, position);
			SqlCeDialect.EvenPow(DataStream);
			// N 3 declares three color components, matching an RGB profile.
			SqlCeDialect.DetectFileType(DataStream, TPdfToken.NName, "3");

			byte[] byteArray = Icc();

			// Length is the byte count of the resource exactly as loaded, so the stream data
			// written below must be those same bytes unchanged.
			FancyReader.CreateDirsTest(DataStream, BarResolver.GetMethodInfo(TPdfToken.LengthName) + " " + byteArray.Length.ToString());

			DispatchReader.GetBlobStorage(DataStream);
			SqlCeDialect.AddUIElement(DataStream);
			DispatchReader.CastToString(DataStream);

			// The flag is cleared only while the raw profile bytes are written, and it is restored
			// in finally so an exception cannot leave the stream changed.
			bool oldLowerCase = DataStream.LowerCase;
			try
			{
				DataStream.LowerCase = false;
				DataStream.TriggerResumed(byteArray);
			}
			finally
			{
				DataStream.LowerCase = oldLowerCase;
			}
			DispatchReader.Extend(DataStream);

			DockedPane.MergeImpl(DataStream);
		}

		private static byte[] Icc()
		{
			// Reads the whole embedded resource into one array sized by the stream length.
			using (Stream stream = FlexCel.Core.ListAuto.RudeAbort().GetManifestResourceStream("FlexCel.Pdf.sRGB_IEC61966-2-1_black_scaled.icc.zlib"))
			{
				byte[] ret = new byte[stream.Length];
				stream.Read(ret, 0, ret.Length);
				return ret;
			}
		}

		/// <summary>
		/// The stream Length is an indirect object. lengthOffset is taken first and passed to
		/// TranslateCount with the stream dictionary, then the XMP is written and measured by
		/// stream position, and then the length object is written with the difference. For example,
		/// positions 1200 before and 4220 after give a Length of 3020.
		/// </summary>
		private static void WriteMetadata(CatchClause sheet, XshdSpan locator, int position, TPdfType type, TPdfProperties infoBook, string fileId, DateTime itemCreated, bool tagged)
		{
			DockedPane.Calculate(locator, sheet, position);
			int lengthOffset = locator.ConvertCast();

            DispatchReader.TranslateCount(sheet, lengthOffset, false, new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName },
                new string[] { BarResolver.GetMethodInfo(TPdfToken.MetadataName), BarResolver.GetMethodInfo(TPdfToken.XMLName) });

			long xmpPos = sheet.UseInlinePath;
			bool oldLowerCase = sheet.LowerCase;
			try
			{
				sheet.LowerCase = false;
				WriteXMP(sheet, infoBook, type, fileId, itemCreated, tagged);
			}
			finally
			{
				sheet.LowerCase = oldLowerCase;
			}
			long xmpEndPos = sheet.UseInlinePath;
			DispatchReader.Extend(sheet);
			DockedPane.MergeImpl(sheet);

            // The length object is written after the stream so the measured count is known;
            // invariant culture keeps the digits plain ASCII.
            DockedPane.Calculate(locator, sheet, lengthOffset);
            FancyReader.CreateDirsTest(sheet, (xmpEndPos - xmpPos).ToString(System.Globalization.CultureInfo.InvariantCulture));
			DockedPane.MergeImpl(sheet);
		}

		/// <summary>
		/// Builds the XMP packet with an XmlWriter on the stream. Each namespace block opened by
		/// LogRoute is closed by one WriteEndElement before the next block opens.
		/// </summary>
		private static void WriteXMP(CatchClause DataStream, TPdfProperties tpp, TPdfType tpt, string fileId, DateTime dt, bool tagged)
		{
			using (XmlWriter xmp = BreakOrigin.DrawImage(DataStream))
			{
				BreakOrigin.StartBlock(xmp);

				string pdfContext = BreakOrigin.LogRoute(xmp, "pdf", "http://ns.adobe.com/pdf/1.3/");
				if (!String.IsNullOrEmpty(GeoNearHits.AttachDragDrop()))
					xmp.WriteElementString(
						"Producer",
						pdfContext,
						GeoNearHits.AttachDragDrop()
					);

				if (!String.IsNullOrEmpty(tpp.Keywords))
					xmp.WriteElementString(
						"Keywords",
						pdfContext,
						tpp.Keywords
					);

				xmp.WriteEndElement();

				string dcContext = BreakOrigin.LogRoute(xmp, "dc", "http://purl.org/dc/elements/1.1/");
				xmp.WriteElementString(
					"format",
					dcContext,
					"application/pdf"
				);
				BreakOrigin.InitializeNew(tpp.Title, "title", xmp, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcContext);
				BreakOrigin.InitializeNew(tpp.Subject, "description", xmp, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcContext);
				BreakOrigin.UpdateRotation(tpp.Author, "creator", xmp, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcContext);
				xmp.WriteEndElement();

				string xmpContext = BreakOrigin.LogRoute(xmp, "xmp", "http://ns.adobe.com/xap/1.0/");
				// All three XMP dates use the same dt, the same value that is passed for the
				// creation date.
				BreakOrigin.CreateManager(xmp, "ModifyDate", xmpContext, dt);
				BreakOrigin.CreateManager(xmp, "CreateDate", xmpContext, dt);
				BreakOrigin.CreateManager(xmp, "MetadataDate", xmpContext, dt);
				if (!String.IsNullOrEmpty(tpp.Creator))
				{
					xmp.WriteElementString(
						"CreatorTool",
						xmpContext,
						tpp.Creator
					);
				}
				xmp.WriteEndElement();

				string xmpMMContext = BreakOrigin.LogRoute(xmp, "xmpMM", "http://ns.adobe.com/xap/1.0/mm/");
                // DocumentID and InstanceID share the same uuid built from fileId, and both are
                // skipped when fileId is empty.
                if (!String.IsNullOrEmpty(fileId))
                {
                    xmp.WriteElementString(
                        "DocumentID",
                        xmpMMContext,
                        "uuid:" + fileId
                    );
                    xmp.WriteElementString(
                        "InstanceID",
                        xmpMMContext,
                        "uuid:" + fileId
                    );
                }
				// A single History event records creation. The four WriteEndElement calls below
				// close li, Seq, History and the xmpMM block, in that order.
				xmp.WriteStartElement("History", xmpMMContext);
				xmp.WriteStartElement("Seq", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
				xmp.WriteStartElement("li", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
				xmp.WriteAttributeString("xmlns", "stEvt", null, "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#");
                xmp.WriteAttributeString("parseType", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", "Resource");
				xmp.WriteElementString("action", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "created");

				Guid instanceId = EventLogTarget.Retrieve();
				// PDF/A-1 leaves out the event's instanceID; every other type gets the GUID from
				// EventLogTarget.Retrieve.
				if (tpt != TPdfType.PDFA1)
				{
					xmp.WriteElementString("instanceID", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "uuid:" + instanceId.ToString("D"));
				}

				BreakOrigin.CreateManager(xmp, "when", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", dt);

				xmp.WriteElementString("parameters", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "original PDF file");
				String softwareAgent = GeoNearHits.AttachDragDrop();
				// softwareAgent is always written, and it is an empty element when there is no
				// producer text.
				if (String.IsNullOrEmpty(softwareAgent)) softwareAgent = "";
				xmp.WriteElementString("softwareAgent", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", softwareAgent);

				xmp.WriteEndElement();
				xmp.WriteEndElement();
				xmp.WriteEndElement();
				xmp.WriteEndElement();

				//PDF/A identification goes at the end of the stream
				switch (tpt)
				{
					case TPdfType.PDFA1:
						WritePdfAId(xmp, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", tagged, 1);
						break;

					case TPdfType.PDFA2:
						WritePdfAId(xmp, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", tagged, 2);
						break;

					case TPdfType.PDFA3:
						WritePdfAId(xmp, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", tagged, 3);
						break;

					case TPdfType.Standard:
						break;
				}

				// These two calls balance the outer elements begun before the first namespace
				// block, leaving the XML complete before the padding is written.
				xmp.WriteEndElement();
				xmp.WriteEndElement();
			}

			// The padding is 20 lines of 100 spaces and a newline, 2020 bytes in total. It is
			// written inside the range WriteMetadata measures, so the Length includes it. XMP
			// padding lets the packet grow in place.
			byte[] blank = new byte[101];
			for (int i = 0; i < blank.Length - 1; i++)
				blank[i] = (byte)' ';
			blank[blank.Length - 1] = (byte)'\n';

			for (int k = 0; k < 20; k++)
				DataStream.TriggerResumed(blank); //Padding for adding extra pdfa info
			BreakOrigin.ResolveMember(DataStream);
		}

		/// <summary>
		/// The part argument is the PDF/A part number. Conformance is A when the document is tagged
		/// and B otherwise.
		/// </summary>
		private static void WritePdfAId(XmlWriter xmp, string rdfNamespace, bool tagged, Int32 part)
		{
			string PdfAIdContext = BreakOrigin.LogRoute(xmp, "pdfaid", "http://www.aiim.org/pdfa/ns/id/");
			xmp.WriteElementString(
				"part",
				PdfAIdContext,
				part.ToString(System.Globalization.CultureInfo.InvariantCulture)
			);
			if (tagged)
				xmp.WriteElementString(
					"conformance",
					PdfAIdContext,
					"A"
				);
			else
				xmp.WriteElementString(
					"conformance",
					PdfAIdContext,
					"B"
					);
			xmp.WriteEndElement();
		}
	}

	internal class TextArea
	{
		internal int pos;
		internal TPaperDimensions paperDimensions;

		internal TextArea(int pos, TPaperDimensions paperDimensions)
		{
			this.pos = pos;
			this.paperDimensions = paperDimensions;
		}
	}

	/// <summary>
	/// NestedLambda returns IsSingleProc unless it is null or empty, in which case it returns
	/// Arial. WriteRegex gives action Error and no name, so that value resolves to Arial.
	/// </summary>
	internal struct ServiceGraph
	{
		public TUnlicensedFontAction ZoomOut;
		public string IsSingleProc;

		internal string NestedLambda()
		{
			if (!string.IsNullOrEmpty(IsSingleProc)) return IsSingleProc;
			return "Arial";
		}

		internal static ServiceGraph WriteRegex()
		{
			ServiceGraph ret = new ServiceGraph();
			ret.ZoomOut = TUnlicensedFontAction.Error;
			ret.IsSingleProc = null;
			return ret;
		}
	}
}
