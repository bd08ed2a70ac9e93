/*
 * Writes the document catalog, then the output intent with its ICC profile and the XMP metadata
 * stream. AddEvents takes object numbers for these from AnnotTracker while the catalog is still
 * open, so the references come before the objects. After the catalog is closed it writes the
 * output intent, if requested, and then the metadata. Other catalog entries refer to object
 * numbers supplied by the caller, and a negative number leaves the entry out.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Security.Cryptography;
using System.Globalization;
using FlexCel.Core;

using System.IO;
namespace FlexCel.Pdf
{
	internal static class ListDependency
	{
		internal static void AddEvents(SimpleObjectC aWriter, ArraySeq_bool AnnotTracker, int AnnotsId, int catalogCount, int outlinesCount, int acroFormCount, int permsCount, int structTreeRootCount, TPdfToken aPageMode, TPdfToken aPageLayout, string openAction, bool aPdfA, bool addOutputIntents, TPdfType aPDFAStandard, TPdfProperties docInfo, string documentId, DateTime aModificationTime, int namesCount, int AFCount)
		{
			CV_fldattr.SetIsChecked(AnnotTracker, aWriter, AnnotsId);
			ReplayStorage.InferWithType(aWriter);
			ReplayStorage.CreateEventA(aWriter, TPdfToken.TypeName, TPdfToken.CatalogName);
			ReplayStorage.ShowNodes(aWriter, TPdfToken.PagesName, CV_fldattr.GetNextBatch(catalogCount));
			// A negative count omits the entry and 0 or more writes a reference: outlinesCount -1
			// writes no Outlines key.
			if (outlinesCount >= 0) ReplayStorage.ShowNodes(aWriter, TPdfToken.OutlinesName, CV_fldattr.GetNextBatch(outlinesCount));
			// None leaves PageMode or PageLayout out, and a null openAction omits OpenAction;
			// openAction text is written as given.
			if (aPageMode != TPdfToken.None) ReplayStorage.CreateEventA(aWriter, TPdfToken.PageModeName, aPageMode);
			if (aPageLayout != TPdfToken.None) ReplayStorage.CreateEventA(aWriter, TPdfToken.PageLayoutName, aPageLayout);
			if (openAction != null) ReplayStorage.ShowNodes(aWriter, TPdfToken.OpenActionName, openAction);
			if (acroFormCount >= 0) ReplayStorage.ShowNodes(aWriter, TPdfToken.AcroFormName, CV_fldattr.GetNextBatch(acroFormCount));
			if (permsCount >= 0) ReplayStorage.ShowNodes(aWriter, TPdfToken.PermsName, CV_fldattr.GetNextBatch(permsCount));
			if (namesCount >= 0) ReplayStorage.ShowNodes(aWriter, TPdfToken.NamesName, CV_fldattr.GetNextBatch(namesCount));
			if (AFCount >= 0) ReplayStorage.ShowNodes(aWriter, TPdfToken.AFName, CV_fldattr.GetNextBatch(AFCount));

			// StructTreeRoot is written only for PDF/A output with a non-negative count, and
			// MarkInfo with Marked true only for PDF/A.
			if (aPdfA && structTreeRootCount >= 0)
				ReplayStorage.ShowNodes(aWriter, TPdfToken.StructTreeRootName, CV_fldattr.GetNextBatch(structTreeRootCount));

			if (aPdfA)
			{
				TableItem.Authenticate(aWriter, TPdfTokens.GetString(TPdfToken.MarkInfoName));
				ReplayStorage.InferWithType(aWriter);
				ReplayStorage.ShowNodes(aWriter, TPdfToken.MarkedName, "true");
				ReplayStorage.ForwardEmail(aWriter);
			}

			// The output-intent number is taken before the metadata number, so when
			// addOutputIntents is true both come from VerifyToken in that order.
			int intentsCount = 0;
			if (addOutputIntents)
			{
				intentsCount = AnnotTracker.VerifyToken();
				ReplayStorage.ShowNodes(aWriter, TPdfToken.OutputIntentsName, CV_fldattr.GetNextBatch(intentsCount));
			}

			// Metadata is referenced whatever the PDF/A setting.
			int infoCount = AnnotTracker.VerifyToken();
			ReplayStorage.ShowNodes(aWriter, TPdfToken.MetadataName, CV_fldattr.GetNextBatch(infoCount));

			if (!string.IsNullOrEmpty(docInfo.Language))
			{
				ReplayStorage.DeleteCalendar(aWriter, TPdfToken.LangName, docInfo.Language);
			}

			//End of Catalog
			ReplayStorage.ForwardEmail(aWriter);
			CV_fldattr.TestBookmark(aWriter);


			// The referenced objects are written only after the catalog is closed, in the same
			// order their numbers were taken.
			if (addOutputIntents)
				WriteRawValue(aWriter, AnnotTracker, intentsCount);

			FailMismatch(aWriter, AnnotTracker, infoCount, aPDFAStandard, docInfo, documentId, aModificationTime, aPdfA);


		}

		/// <summary>
		/// Writes object intentsCount as an array holding one output-intent dictionary, whose S
		/// entry is GTS_PDFA1 for every PDF/A part. The profile number ri is taken first, so
		/// DestOutputProfile can refer to it before RoundInPlace writes the profile.
		/// </summary>
		private static void WriteRawValue(SimpleObjectC aWriter, ArraySeq_bool aWriteEntryCount, int intentsCount)
		{
			int ri = aWriteEntryCount.VerifyToken();
			CV_fldattr.SetIsChecked(aWriteEntryCount, aWriter, intentsCount);
			TableItem.FindModelType(aWriter, TPdfTokens.GetString(TPdfToken.OpenArray));

			ReplayStorage.InferWithType(aWriter);
			ReplayStorage.CreateEventA(aWriter, TPdfToken.TypeName, TPdfToken.OutputIntentName);
			ReplayStorage.CreateEventA(aWriter, TPdfToken.SName, TPdfToken.GTS_PDFA1Name);
			ReplayStorage.DeleteCalendar(aWriter, TPdfToken.OutputConditionIdentifierName, TPdfTokens.GetString(TPdfToken.sRGBId));
			ReplayStorage.DeleteCalendar(aWriter, TPdfToken.RegistryNameName, "http://www.color.org");
			ReplayStorage.DeleteCalendar(aWriter, TPdfToken.InfoName, "sRGB IEC61966-2-1 black scaled");
			ReplayStorage.ShowNodes(aWriter, TPdfToken.DestOutputProfileName, CV_fldattr.GetNextBatch(ri));
			ReplayStorage.ForwardEmail(aWriter);

			TableItem.FindModelType(aWriter, TPdfTokens.GetString(TPdfToken.CloseArray));
			CV_fldattr.TestBookmark(aWriter);

			RoundInPlace(aWriter, aWriteEntryCount, ri);

		}

		/// <summary>
		/// Writes the ICC profile object ri with N 3, for three color components. The resource
		/// bytes pass through unchanged, so Length equals their count: a 3000-byte resource gives
		/// Length 3000.
		/// </summary>
		private static void RoundInPlace(SimpleObjectC aWriter, ArraySeq_bool aWriteEntryCount, int ri)
		{
			CV_fldattr.SetIsChecked(aWriteEntryCount, aWriter, ri);
			ReplayStorage.InferWithType(aWriter);
			ReplayStorage.ShowNodes(aWriter, TPdfToken.NName, "3");

			byte[] data = TestTwoMaxKeys();
			TableItem.FindModelType(aWriter, TPdfTokens.GetString(TPdfToken.LengthName) + " " + data.Length.ToString());
			FieldAccessor.SetEndOfFile(aWriter);
			ReplayStorage.ForwardEmail(aWriter);


			FieldAccessor.ColumnText(aWriter);
			// CornerRadius is forced false while the bytes are written, and the finally block
			// restores it even if writing throws.
			bool oldNoLength = aWriter.CornerRadius;
			try
			{
				aWriter.CornerRadius = false;
				aWriter.GetRuleSet(data);
			}
			finally
			{
				aWriter.CornerRadius = oldNoLength;
			}
			FieldAccessor.AddOnce(aWriter);

			CV_fldattr.TestBookmark(aWriter);
		}


		/// <summary>
		/// Returns the Raw data from the sRGB_IEC61966-2-1_black_scaled icc profile.
		/// </summary>
		private static byte[] TestTwoMaxKeys()
		{
			// The resource is looked up by its fixed manifest name, and a missing one goes to
			// ErrInternal.
			using (Stream fs = AssemblyHelper.GetFlexCelAssembly().GetManifestResourceStream("FlexCel.Pdf.sRGB_IEC61966-2-1_black_scaled.icc.zlib"))
			{
				if (fs == null)
				{
					FlxMessages.ThrowException(FlxErr.ErrInternal);
				}

				// The buffer is sized from fs.Length and handed to Sh.Read before being returned.
				byte[] data = new byte[fs.Length];
				Sh.Read(fs, data, 0, data.Length);

				return data;
			}
		}


		/// <summary>
		/// Writes the metadata stream object metadataCount. AddIncludeFile receives metaData2, a
		/// further object number reserved here, along with Type Metadata and Subtype XML. The
		/// SnapshotTime readings before and after TestMaxBson are subtracted and written as
		/// metaData2's body: readings of 5000 and 7020 give 2020.
		/// </summary>
		private static void FailMismatch(SimpleObjectC aWriter, ArraySeq_bool aWriteEntryCount, int metadataCount, TPdfType aPDFAStandard, TPdfProperties docInfo, string documentId, DateTime aModificationTime, bool aPdfA)
		{
			CV_fldattr.SetIsChecked(aWriteEntryCount, aWriter, metadataCount);
			int metaData2 = aWriteEntryCount.VerifyToken();

			FieldAccessor.AddIncludeFile(aWriter, metaData2, false, new[] { TPdfToken.TypeName, TPdfToken.SubtypeName }, new string[] { TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName) });

			long dateTicks = aWriter.SnapshotTime;
			// As in RoundInPlace, CornerRadius is false only while the XMP body is written.
			bool oldNoLength = aWriter.CornerRadius;
			try
			{
				aWriter.CornerRadius = false;
				TestMaxBson(aWriter, docInfo, aPDFAStandard, documentId, aModificationTime, aPdfA);
			}
			finally
			{
				aWriter.CornerRadius = oldNoLength;
			}
			long dateTicksAfter = aWriter.SnapshotTime;
			FieldAccessor.AddOnce(aWriter);
			CV_fldattr.TestBookmark(aWriter);
			CV_fldattr.SetIsChecked(aWriteEntryCount, aWriter, metaData2);
			TableItem.FindModelType(aWriter, (dateTicksAfter - dateTicks).ToString(CultureInfo.InvariantCulture));
			CV_fldattr.TestBookmark(aWriter);
		}

		/// <summary>
		/// Builds the XMP packet as a series of rdf:Description blocks for the pdf, dc, xmp and
		/// xmpMM schemas, plus pdfaid for PDF/A parts 1 to 3. Each AddHtml.DocInfo call opens a
		/// block and each marked WriteEndElement closes one, so a new block must keep them paired.
		/// </summary>
		private static void TestMaxBson(SimpleObjectC aWriter, TPdfProperties docInfo, TPdfType aPDFAStandard, string documentId, DateTime aModificationTime, bool aPdfA)
		{
			byte[] newMetaData;

			using (XmlWriter xw = AddHtml.GetAtIndex(aWriter))
			{
				AddHtml.IsText(xw);

				string pdfPrefix = AddHtml.DocInfo(xw, "pdf", @"http://ns.adobe.com/pdf/1.3/");
				if (!string.IsNullOrEmpty(Adapter.PrepareForEmit()))
				{
					xw.WriteElementString("Producer", pdfPrefix, Adapter.PrepareForEmit());
				}

				if (!string.IsNullOrEmpty(docInfo.Keywords))
				{
					xw.WriteElementString("Keywords", pdfPrefix, docInfo.Keywords);
				}

				xw.WriteEndElement(); //rdf:Description

				string dcPrefix = AddHtml.DocInfo(xw, "dc", @"http://purl.org/dc/elements/1.1/");
				xw.WriteElementString("format", dcPrefix, @"application/pdf");

				AddHtml.GetOrientation(docInfo.Title, "title", xw, @"http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcPrefix);
				AddHtml.GetOrientation(docInfo.Subject, "description", xw, @"http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcPrefix);
				AddHtml.AbortSession(docInfo.Author, "creator", xw, @"http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcPrefix);

				xw.WriteEndElement(); //rdf:Description


				string xmpPrefix = AddHtml.DocInfo(xw, "xmp", @"http://ns.adobe.com/xap/1.0/");
				// ModifyDate, CreateDate and MetadataDate all take aModificationTime, as does the
				// history event's when.
				AddHtml.TraceWindow(xw, "ModifyDate", xmpPrefix, aModificationTime);
				AddHtml.TraceWindow(xw, "CreateDate", xmpPrefix, aModificationTime);
				AddHtml.TraceWindow(xw, "MetadataDate", xmpPrefix, aModificationTime);
				if (!string.IsNullOrEmpty(docInfo.Creator))
				{
					xw.WriteElementString("CreatorTool", xmpPrefix, docInfo.Creator);
				}

				xw.WriteEndElement(); //rdf:Description

				string xmpMMPrefix = AddHtml.DocInfo(xw, "xmpMM", @"http://ns.adobe.com/xap/1.0/mm/");
				// DocumentID and InstanceID are both uuid: plus documentId, and both are left out
				// when documentId is null or empty.
				if (!string.IsNullOrEmpty(documentId))
				{
					xw.WriteElementString("DocumentID", xmpMMPrefix, "uuid:" + documentId);
					xw.WriteElementString("InstanceID", xmpMMPrefix, "uuid:" + documentId);
				}
				xw.WriteStartElement("History", xmpMMPrefix);
				xw.WriteStartElement("Seq", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
				xw.WriteStartElement("li", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
				xw.WriteAttributeString("xmlns", "stEvt", null, "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#");
				xw.WriteAttributeString("parseType", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", "Resource");
				xw.WriteElementString("action", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "created");
				// The Guid from EmittedEvent.ParseProperty is taken on every call but written as
				// the event's instanceID only when the standard is not PDFA1.
				Guid g = EmittedEvent.ParseProperty();
				if (aPDFAStandard != TPdfType.PDFA1)
				{
					xw.WriteElementString("instanceID", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "uuid:" + g.ToString("D"));
				}
				AddHtml.TraceWindow(xw, "when", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", aModificationTime);
				xw.WriteElementString("parameters", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "original PDF file");
				string sa = Adapter.PrepareForEmit();
				if (string.IsNullOrEmpty(sa)) sa = "";
				xw.WriteElementString("softwareAgent", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", sa);

				xw.WriteEndElement(); //rdf:li
				xw.WriteEndElement(); //rdf:Seq
				xw.WriteEndElement(); //xmpMM:History
				xw.WriteEndElement(); //rdf:Description

				// Standards other than PDFA1, PDFA2 and PDFA3 write no pdfaid block.
				switch (aPDFAStandard)
				{
					case TPdfType.PDFA1:
						TcpProxyTest(xw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", aPdfA, 1);
						break;

					case TPdfType.PDFA2:
						TcpProxyTest(xw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", aPdfA, 2);
						break;

					case TPdfType.PDFA3:
						TcpProxyTest(xw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", aPdfA, 3);
						break;

					default:
						break;
				}

				xw.WriteEndElement(); //rdf:RDF
				xw.WriteEndElement(); //x:xmpmeta
			} 

			// After the XML writer is disposed, 20 lines go straight to aWriter, each 100 spaces
			// and a line feed, 2020 bytes in all, before AddHtml.CreateBranch.
			newMetaData = new byte[100 + 1]; 
			for (int i = 0; i < newMetaData.Length - 1; i++)
			{
				newMetaData[i] = 0x20;
			}
			newMetaData[newMetaData.Length - 1] = 0xA;
      
    
			for (int i = 0; i < 20; i++)
				aWriter.GetRuleSet(newMetaData);


			AddHtml.CreateBranch(aWriter);
		}

		/// <summary>
		/// Writes the pdfaid part number, with conformance A when basic is true and B otherwise;
		/// AddEvents passes aPdfA as basic.
		/// </summary>
		private static void TcpProxyTest(XmlWriter aWriter, string rdfPrefix, bool basic, int part)
		{
			string pdfaidPrefix = AddHtml.DocInfo(aWriter, "pdfaid", @"http://www.aiim.org/pdfa/ns/id/");
			aWriter.WriteElementString("part", pdfaidPrefix, part.ToString(CultureInfo.InvariantCulture));
			if (basic)
			{
				aWriter.WriteElementString("conformance", pdfaidPrefix, "A");
			}
			else
			{
				aWriter.WriteElementString("conformance", pdfaidPrefix, "B");
			}

			aWriter.WriteEndElement(); //rdf:Description
		}
	}
}
