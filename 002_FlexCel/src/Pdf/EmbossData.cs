/*
 * Writes the document catalog object and the objects it points to for an output intent and XMP
 * metadata. RunBottles writes the catalog with references to objects already numbered by the
 * caller. It then closes the catalog and writes the output intent array with its ICC profile
 * stream (FindUsesLimit, Reconnect) and the metadata stream (StoreDurably, MultiplyTest). Numbers
 * for the new objects are taken from the ReadingMode before the catalog is closed, so the catalog
 * can refer to objects whose bodies are written later.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal static class EmbossData
	{
		/// <summary>
		/// Each int that names a referenced object is optional: a negative value leaves that entry
		/// out. InitValue is the exception and is always written as Pages. StructTreeRoot needs
		/// both MouseScrollBars and a non-negative VCLFormPath.
		/// </summary>
		internal static void RunBottles(FloatParser ClassNames, ReadingMode Visual, int ExcludeCName, int InitValue, int SetX, int DotNet, int ExpatParserCreate, int VCLFormPath, TPdfToken TheRest, TPdfToken TParamType, string WshShell, bool MouseScrollBars, bool RValue, TPdfType IView, TPdfProperties m_Col, string ExePath, DateTime In, int CommonLispPath, int EData)
		{
			FragmentEffect.DeleteLayer(Visual, ClassNames, ExcludeCName);

			MemberAccess.EnsurePositive(ClassNames);
			MemberAccess.AddEffect(ClassNames, TPdfToken.TypeName, TPdfToken.CatalogName);
			MemberAccess.GetMean(ClassNames, TPdfToken.PagesName, FragmentEffect.HandleDrop(InitValue));
			if ((SetX >= 0)) MemberAccess.GetMean(ClassNames, TPdfToken.OutlinesName, FragmentEffect.HandleDrop(SetX));
			if ((TheRest != TPdfToken.None)) MemberAccess.AddEffect(ClassNames, TPdfToken.PageModeName, TheRest);
			if ((TParamType != TPdfToken.None)) MemberAccess.AddEffect(ClassNames, TPdfToken.PageLayoutName, TParamType);
			if ((WshShell != null)) MemberAccess.GetMean(ClassNames, TPdfToken.OpenActionName, WshShell);
			if ((DotNet >= 0)) MemberAccess.GetMean(ClassNames, TPdfToken.AcroFormName, FragmentEffect.HandleDrop(DotNet));
			if ((ExpatParserCreate >= 0)) MemberAccess.GetMean(ClassNames, TPdfToken.PermsName, FragmentEffect.HandleDrop(ExpatParserCreate));
			if ((CommonLispPath >= 0)) MemberAccess.GetMean(ClassNames, TPdfToken.NamesName, FragmentEffect.HandleDrop(CommonLispPath));
			if ((EData >= 0)) MemberAccess.GetMean(ClassNames, TPdfToken.AFName, FragmentEffect.HandleDrop(EData));
			if ((MouseScrollBars && VCLFormPath >= 0)) MemberAccess.GetMean(ClassNames, TPdfToken.StructTreeRootName, FragmentEffect.HandleDrop(VCLFormPath));
			// When MouseScrollBars is set, a nested MarkInfo dictionary with Marked true is
			// written inside the catalog.
			if ((MouseScrollBars))
			{
				LineCurveTool.LogProc(ClassNames, Output1.FullUrl(TPdfToken.MarkInfoName));
				MemberAccess.EnsurePositive(ClassNames);
				MemberAccess.GetMean(ClassNames, TPdfToken.MarkedName, "true");
				MemberAccess.StartComment(ClassNames);
			}

			// This number is reserved only when RValue is set, and the same condition later writes
			// the object, so the reference and the body always agree.
			int oIntentIndex = 0;
			if ((RValue))
			{
				oIntentIndex = Visual.AssertJArray();
				MemberAccess.GetMean(ClassNames, TPdfToken.OutputIntentsName, FragmentEffect.HandleDrop(oIntentIndex));
			}

			// The metadata object number is always reserved, so every catalog gets a Metadata
			// entry.
			int metaIndex = Visual.AssertJArray();
			MemberAccess.GetMean(ClassNames, TPdfToken.MetadataName, FragmentEffect.HandleDrop(metaIndex));
            if (!string.IsNullOrEmpty(m_Col.Language))
            {
                MemberAccess.InsertAddEnd(ClassNames, TPdfToken.LangName, m_Col.Language);
            }

			MemberAccess.StartComment(ClassNames);
			FragmentEffect.InlineDefaults(ClassNames);

			//Output intent
			if ((RValue))
			{
				FindUsesLimit(ClassNames, Visual, oIntentIndex);
			}

			//Metadata
			StoreDurably(ClassNames, Visual, metaIndex, IView, m_Col, ExePath, In, MouseScrollBars);
		}

		/// <summary>
		/// Writes object hmacProvider as a one-element array that holds an OutputIntent dictionary.
		/// It reserves oDests first so that DestOutputProfile can refer to the ICC stream, which
		/// Reconnect writes right after.
		/// </summary>
		private static void FindUsesLimit(FloatParser utf8Offset, ReadingMode Sess, int hmacProvider)
		{
			int oDests = Sess.AssertJArray();
			FragmentEffect.DeleteLayer(Sess, utf8Offset, hmacProvider);
			LineCurveTool.RemoveChild(utf8Offset, Output1.FullUrl(TPdfToken.OpenArray));

			MemberAccess.EnsurePositive(utf8Offset);
			MemberAccess.AddEffect(utf8Offset, TPdfToken.TypeName, TPdfToken.OutputIntentName);
			MemberAccess.AddEffect(utf8Offset, TPdfToken.SName, TPdfToken.GTS_PDFA1Name);
			MemberAccess.InsertAddEnd(utf8Offset, TPdfToken.OutputConditionIdentifierName, Output1.FullUrl(TPdfToken.sRGBId));
			MemberAccess.InsertAddEnd(utf8Offset, TPdfToken.RegistryNameName, "http://www.color.org");
			MemberAccess.InsertAddEnd(utf8Offset, TPdfToken.InfoName, "sRGB IEC61966-2-1 black scaled");
			MemberAccess.GetMean(utf8Offset, TPdfToken.DestOutputProfileName, FragmentEffect.HandleDrop(oDests));
			MemberAccess.StartComment(utf8Offset);
			LineCurveTool.RemoveChild(utf8Offset, Output1.FullUrl(TPdfToken.CloseArray));
			FragmentEffect.InlineDefaults(utf8Offset);

			//ICC
			Reconnect(utf8Offset, Sess, oDests);
		}

		/// <summary>
		/// Writes object val as a stream with N 3, and its Length is the byte count of the embedded
		/// resource data.
		/// </summary>
		private static void Reconnect(FloatParser Datapath, ReadingMode Sents, int val)
		{
			FragmentEffect.DeleteLayer(Sents, Datapath, val);
			MemberAccess.EnsurePositive(Datapath);
			MemberAccess.GetMean(Datapath, TPdfToken.NName, "3");
			byte[] iccData = Precalculate();
			LineCurveTool.RemoveChild(Datapath, Output1.FullUrl(TPdfToken.LengthName) + " " + iccData.Length);
			GuidGenerator.AddRight(Datapath);

			MemberAccess.StartComment(Datapath);
			GuidGenerator.WrappingSearch(Datapath);
			// RParToken is turned off only while the raw profile bytes are written, and the
			// finally block restores it even if TestWithin throws.
			bool b = Datapath.RParToken;
			try
			{
				Datapath.RParToken = false;
				Datapath.TestWithin(iccData);
			}
			finally
			{
				Datapath.RParToken = b;
			}

			GuidGenerator.WithAttribute(Datapath);
			FragmentEffect.InlineDefaults(Datapath);
		}

		/// <summary>
		/// Reads the whole manifest resource into an array sized to the stream length with a single
		/// Read call, and returns the bytes unchanged.
		/// </summary>
		private static byte[] Precalculate()
		{
			using (Stream ICCStream = TStructTagWriter.ResourceAssembly().GetManifestResourceStream("FlexCel.Pdf.sRGB_IEC61966-2-1_black_scaled.icc.zlib"))
			{
				byte[] result = new byte[ICCStream.Length];
				ICCStream.Read(result, 0, result.Length);
				return result;
			}
		}

		/// <summary>
		/// The metadata stream's length is not known until the XMP is written, so a second object
		/// number, streamOffset, is reserved for it. The stream header refers to it, and that
		/// object is filled in afterwards. For example, if WasProcessed is 1000 before and 3500
		/// after, the object gets the text 2500.
		/// </summary>
		private static void StoreDurably(FloatParser Factory, ReadingMode Length, int startColumn, TPdfType fDetails, TPdfProperties state, string returnType, DateTime d, bool Status)
		{
			FragmentEffect.DeleteLayer(Length, Factory, startColumn);
			int streamOffset = Length.AssertJArray();
			GuidGenerator.SelectNode(Factory, streamOffset, false, new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName }, new string[] { Output1.FullUrl(TPdfToken.MetadataName), Output1.FullUrl(TPdfToken.XMLName) });

			long metadataStartPos = Factory.WasProcessed;
			bool b = Factory.RParToken;
			try
			{
				Factory.RParToken = false;
				MultiplyTest(Factory, state, fDetails, returnType, d, Status);
			}
			finally
			{
				Factory.RParToken = b;
			}
            
			long metadataLength = Factory.WasProcessed;
			GuidGenerator.WithAttribute(Factory);
			FragmentEffect.InlineDefaults(Factory);

			FragmentEffect.DeleteLayer(Length, Factory, streamOffset);
			// The invariant culture keeps the number free of locale group separators.
			LineCurveTool.RemoveChild(Factory, (metadataLength - metadataStartPos).ToString(System.Globalization.CultureInfo.InvariantCulture));
			FragmentEffect.InlineDefaults(Factory);
		}

		/// <summary>
		/// Writes the XMP packet in sections: pdf, dc, xmp, xmpMM and, for PDF/A types only,
		/// pdfaid. Each section is opened by MyLogger.GetNext and closed by a WriteEndElement. All
		/// three xmp dates take the same dateNode.
		/// </summary>
		private static void MultiplyTest(FloatParser NextByte, TPdfProperties Prop, TPdfType Type, string DocID, DateTime dateNode, bool Attributes)
		{
			byte[] bytesToWrite;
			using (System.Xml.XmlWriter writer = MyLogger.CreatePoco(NextByte))
			{
				MyLogger.Input1(writer);

				string pdfNode = MyLogger.GetNext(writer, "pdf", "http://ns.adobe.com/pdf/1.3/");
            
				if (!string.IsNullOrEmpty(DocumentLine.ExtractDate()))
					writer.WriteElementString("Producer", pdfNode, DocumentLine.ExtractDate());
				if (!string.IsNullOrEmpty(Prop.Keywords))
					writer.WriteElementString("Keywords", pdfNode, Prop.Keywords);
				writer.WriteEndElement(); //pdf:rdf

				string dcNode = MyLogger.GetNext(writer, "dc", "http://purl.org/dc/elements/1.1/");
				writer.WriteElementString("format", dcNode, "application/pdf");
                MyLogger.TrickyCast2(Prop.Title, "title", writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcNode);
                MyLogger.TrickyCast2(Prop.Subject, "description", writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcNode);
                MyLogger.FindFile(Prop.Author, "creator", writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcNode);
				writer.WriteEndElement(); //dc:rdf

				string xmpNode = MyLogger.GetNext(writer, "xmp", "http://ns.adobe.com/xap/1.0/");
            
				MyLogger.IsElement(writer, "ModifyDate", xmpNode, dateNode);
				MyLogger.IsElement(writer, "CreateDate", xmpNode, dateNode);
				MyLogger.IsElement(writer, "MetadataDate", xmpNode, dateNode);

				if (!string.IsNullOrEmpty(Prop.Creator)) 
					writer.WriteElementString("CreatorTool", xmpNode, Prop.Creator);
				writer.WriteEndElement(); //xmp:rdf

				string xmpmmNode = MyLogger.GetNext(writer, "xmpMM", "http://ns.adobe.com/xap/1.0/mm/");
                // DocumentID and InstanceID both reuse DocID and are left out when it is null or
                // empty.
                if (!String.IsNullOrEmpty(DocID))
                {
                    writer.WriteElementString("DocumentID", xmpmmNode, "uuid:" + DocID);
                    writer.WriteElementString("InstanceID", xmpmmNode, "uuid:" + DocID);
                }
                writer.WriteStartElement("History", xmpmmNode);
                writer.WriteStartElement("Seq", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                writer.WriteStartElement("li", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                writer.WriteAttributeString("xmlns", "stEvt", null, "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#");
	            writer.WriteAttributeString("parseType", "http://www.w3.org/1999/02/22-rdf-syntax-ns#", "Resource");
                writer.WriteElementString("action", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "created");
                Guid timeId = DbTypeLookup.HasView();
	            // The history entry's instanceID is a new Guid each call and is left out for
	            // PDFA1.
	            if (Type != TPdfType.PDFA1) writer.WriteElementString("instanceID", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "uuid:" + timeId.ToString("D"));
                MyLogger.IsElement(writer, "when", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", dateNode);
                writer.WriteElementString("parameters", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "original PDF file");

	            string studiodtString = DocumentLine.ExtractDate() ?? "";

                writer.WriteElementString("softwareAgent", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", studiodtString);
                writer.WriteEndElement(); //stEvt:li
                writer.WriteEndElement(); //rdf:Seq
                writer.WriteEndElement(); //xmpmm:History
                writer.WriteEndElement(); //xmpmm:rdf
            
				// The Standard case writes no pdfaid section.
				switch (Type)
				{
					case TPdfType.PDFA1:
						DefineValue(writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", Attributes, 1);
						break;

					case TPdfType.PDFA2:
						DefineValue(writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", Attributes, 2);
						break;

					case TPdfType.PDFA3:
						DefineValue(writer, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", Attributes, 3);
						break;

					case TPdfType.Standard:
						break;
				}

				// These close the two outer elements that are still open after the last section.
				writer.WriteEndElement();
				writer.WriteEndElement();
                
			}

			// One line of padding has 101 bytes: indexes 0 to 99 are spaces and index 100 is a
			// newline.
			bytesToWrite = new byte[101];
			for (int i = 0; i < bytesToWrite.Length - 1; i++)
			{
				bytesToWrite[i] = 32;
			}

			bytesToWrite[bytesToWrite.Length - 1] = 10;

			// Twenty lines add 20 × 101 = 2020 bytes after the XMP.
			for (int i = 0; i < 20; i++)//Leave some free space to fill ID's and dates in PDF/A 1 if needed.
				NextByte.TestWithin(bytesToWrite);
			MyLogger.IsSameType(NextByte);
		}


		/// <summary>
		/// Writes the pdfaid section: part is NumParams as an invariant number (1, 2 or 3), and
		/// conformance is A when DifferentProp is true, otherwise B.
		/// </summary>
		private static void DefineValue(System.Xml.XmlWriter EventLog, string IsString, bool DifferentProp, int NumParams)
		{
			string pdfaid = MyLogger.GetNext(EventLog, "pdfaid", "http://www.aiim.org/pdfa/ns/id/");
			EventLog.WriteElementString("part", pdfaid, NumParams.ToString(System.Globalization.CultureInfo.InvariantCulture));
			EventLog.WriteElementString("conformance", pdfaid, DifferentProp ? "A" : "B");
			EventLog.WriteEndElement();
		}
	}
}
