/*
 * Writes the document catalog and the objects that only it refers to: the output intent with its
 * ICC profile stream, and the XMP metadata stream. Object numbers for these are taken from
 * UnscheduleJobs while the catalog is written, so the catalog can reference them. The objects
 * themselves are written after the catalog closes. During XMP writing, the writer's EncodeMessage
 * flag is switched off and restored afterwards. The XMP stream's length is measured and written as
 * a separate object after the stream.
 */
using System;
using System.IO;
using System.Globalization;
using System.Data;
namespace FlexCel.Pdf
{
	internal static class RectangleTool
	{
		private const string NS_RDF = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";

		/// <summary>
		/// Each int argument other than TabCount and ViewPath is optional, and a negative value
		/// leaves that catalog entry out. NullableGuid adds StructTreeRoot and MarkInfo, and later
		/// selects conformance A over B. AddNewLayer adds output intents.
		/// </summary>
		internal static void CountDocs(CronTrigger Counter3, DropModel WriteCount3, int TabCount, int ViewPath, int MovementType, int ActualName, int IsNLogPresent, int Address2,  TPdfToken PropertyA, TPdfToken CurrentSize, string CanBeSet, bool NullableGuid, bool AddNewLayer, TPdfType LastPoint, TPdfProperties IsAbsoluteUri, string HasConstant, System.DateTime ActualPolicies, int ReflectedType, int GridFS)
		{
			FakeProducer.MaxLinesTest(WriteCount3, Counter3, TabCount);
			Topics.LoadResource(Counter3);

			Topics.GetNamedValue(Counter3, TPdfToken.TypeName, TPdfToken.CatalogName);
			Topics.LoadDefault(Counter3, TPdfToken.PagesName, FakeProducer.OnProcessExit(ViewPath));
			if (MovementType >= 0)
				Topics.LoadDefault(Counter3, TPdfToken.OutlinesName, FakeProducer.OnProcessExit(MovementType));
			if (PropertyA != TPdfToken.None) 
				Topics.GetNamedValue(Counter3, TPdfToken.PageModeName, PropertyA);
			if (CurrentSize != TPdfToken.None)
				Topics.GetNamedValue(Counter3, TPdfToken.PageLayoutName, CurrentSize);
			if (CanBeSet != null)
				Topics.LoadDefault(Counter3, TPdfToken.OpenActionName, CanBeSet);
			if (ActualName >= 0)
				Topics.LoadDefault(Counter3, TPdfToken.AcroFormName, FakeProducer.OnProcessExit(ActualName));
			if (IsNLogPresent >= 0)
				Topics.LoadDefault(Counter3, TPdfToken.PermsName, FakeProducer.OnProcessExit(IsNLogPresent));
			if (ReflectedType >= 0)
				Topics.LoadDefault(Counter3, TPdfToken.NamesName, FakeProducer.OnProcessExit(ReflectedType));
			if (GridFS >= 0)
				Topics.LoadDefault(Counter3, TPdfToken.AFName, FakeProducer.OnProcessExit(GridFS));
			// StructTreeRoot needs both the flag and a valid number, while MarkInfo depends on the
			// flag alone.
			if (NullableGuid && Address2 >= 0)
				Topics.LoadDefault(Counter3, TPdfToken.StructTreeRootName, FakeProducer.OnProcessExit(Address2));
			if (NullableGuid)
			{
				// MarkInfo is an inline dictionary holding only Marked true.
				HttpResponse.TestTryCatch(Counter3, TPdfTokens.GetString(TPdfToken.MarkInfoName));
				Topics.LoadResource(Counter3);
				Topics.LoadDefault(Counter3, TPdfToken.MarkedName, "true");
				Topics.GetLogger(Counter3);
			}
			
			// Stays 0 when AddNewLayer is false. It is then neither written nor passed to
			// CreateAssembly.
			int OutputIntent = 0;
			if (AddNewLayer)
			{
				OutputIntent = WriteCount3.UnscheduleJobs();
				Topics.LoadDefault(Counter3, TPdfToken.OutputIntentsName, FakeProducer.OnProcessExit(OutputIntent));
			}

			// Metadata gets a number in every case. It is taken after the output intent number, so
			// that number comes first when both are requested.
			int Metadata = WriteCount3.UnscheduleJobs();
			
			Topics.LoadDefault(Counter3, TPdfToken.MetadataName, FakeProducer.OnProcessExit(Metadata));
			if (!string.IsNullOrEmpty(IsAbsoluteUri.Language))
				Topics.CreateIsFalse(Counter3, TPdfToken.LangName, IsAbsoluteUri.Language);
			
			Topics.GetLogger(Counter3);
			FakeProducer.GetMvid(Counter3);

			// Runs only after the catalog object is closed, because it begins other objects.
			if (AddNewLayer) 
				CreateAssembly(Counter3, WriteCount3, OutputIntent);


			ReadPosMap(Counter3, WriteCount3, Metadata, LastPoint, IsAbsoluteUri, HasConstant, ActualPolicies, NullableGuid);
		}
		
		/// <summary>
		/// Writes the OutputIntents value as an array holding one inline intent dictionary, with S
		/// set to the PDF/A-1 intent name and an sRGB identifier. DestOutputProfile points to a new
		/// number, which is then used to write the profile stream.
		/// </summary>
		private static void CreateAssembly(CronTrigger RegisterText, DropModel InSendBytes, int Attempts)
		{
			// Reserved before the array is written, so DestOutputProfile can refer to the stream
			// written afterwards by ClearPageImpl.
			int color_model = InSendBytes.UnscheduleJobs();
			FakeProducer.MaxLinesTest(InSendBytes, RegisterText, Attempts);
			HttpResponse.ParseTens(RegisterText, TPdfTokens.GetString(TPdfToken.OpenArray));
			Topics.LoadResource(RegisterText);

			Topics.GetNamedValue(RegisterText, TPdfToken.TypeName, TPdfToken.OutputIntentName);
			Topics.GetNamedValue(RegisterText, TPdfToken.SName, TPdfToken.GTS_PDFA1Name);

			Topics.CreateIsFalse(RegisterText, TPdfToken.OutputConditionIdentifierName, TPdfTokens.GetString(TPdfToken.sRGBId));
			Topics.CreateIsFalse(RegisterText, TPdfToken.RegistryNameName, @"http://www.color.org");
			Topics.CreateIsFalse(RegisterText, TPdfToken.InfoName, "sRGB IEC61966-2-1 black scaled");
			
			Topics.LoadDefault(RegisterText, TPdfToken.DestOutputProfileName, FakeProducer.OnProcessExit(color_model));
			Topics.GetLogger(RegisterText);
			HttpResponse.ParseTens(RegisterText, TPdfTokens.GetString(TPdfToken.CloseArray));
			FakeProducer.GetMvid(RegisterText);
			ClearPageImpl(RegisterText, InSendBytes, color_model);
		}

		private static void ClearPageImpl(CronTrigger ClassSize, DropModel IsUsed, int XapFile)
		{
			FakeProducer.MaxLinesTest(IsUsed, ClassSize, XapFile);
			Topics.LoadResource(ClassSize);

			// The profile has three colour components.
			Topics.LoadDefault(ClassSize, TPdfToken.NName, "3");

			byte[] buffer = TestReplaceAll();
			// Length is the size of the embedded resource as read, because the bytes are written
			// below without change.
			HttpResponse.ParseTens(ClassSize, TPdfTokens.GetString(TPdfToken.LengthName) + " " + buffer.Length.ToString(System.Globalization.CultureInfo.InvariantCulture));
			ScopeDocument.ParseHundreds(ClassSize);
			Topics.GetLogger(ClassSize);

			ScopeDocument.RemoveHandlers(ClassSize);

			// The flag is restored in finally, so a failed write cannot leave it switched off for
			// the objects that follow.
			bool savemsg = ClassSize.EncodeMessage;
			try
			{
				ClassSize.EncodeMessage = false;
				ClassSize.WriteAsJson(buffer);
			}
			finally
			{
				ClassSize.EncodeMessage = savemsg;
			}

			ScopeDocument.SetSelected(ClassSize);
			FakeProducer.GetMvid(ClassSize);
		}

		/// <summary>
		/// Reads the whole embedded profile into memory. If the resource is missing, an internal
		/// error is thrown instead of writing an empty stream.
		/// </summary>
		private static byte[] TestReplaceAll()
		{
			using (Stream st = FlexCel.Core.AssemblyHelper.GetFlexCelAssembly().GetManifestResourceStream("FlexCel.Pdf.sRGB_IEC61966-2-1_black_scaled.icc.zlib"))
			{
				if (st == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);

				byte[] Buffer = new byte[st.Length];
				FlexCel.Core.Sh.Read(st, Buffer, 0, Buffer.Length);
				return Buffer;
			}
		}

		/// <summary>
		/// Writes the metadata stream as object UrlCategory. Its length is unknown until the XMP
		/// has been written, so a second number, metastream, is passed to FutureDate with the
		/// stream header. After the stream closes, that object is written holding the byte count,
		/// measured from Finder before and after the XMP.
		/// </summary>
		private static void ReadPosMap(CronTrigger AcceptUrl, DropModel HandlerStart, int UrlCategory, TPdfType StatusValue, TPdfProperties EmptyTemplate, string ImageAlign, System.DateTime SourceContext, bool AdjustDuration)
		{
			FakeProducer.MaxLinesTest(HandlerStart, AcceptUrl, UrlCategory);

			int metastream = HandlerStart.UnscheduleJobs();

			ScopeDocument.FutureDate(AcceptUrl, metastream, false, new TPdfToken[]{TPdfToken.TypeName, TPdfToken.SubtypeName}, new string[]{TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName)});
			long startlength = AcceptUrl.Finder;
			bool savemsg = AcceptUrl.EncodeMessage;
			try
			{
				AcceptUrl.EncodeMessage = false;
				TestAscending2(AcceptUrl, EmptyTemplate, StatusValue, ImageAlign, SourceContext, AdjustDuration);
			}
			finally
			{
				AcceptUrl.EncodeMessage = savemsg;
			}
			long reallength = AcceptUrl.Finder;
			ScopeDocument.SetSelected(AcceptUrl);
			FakeProducer.GetMvid(AcceptUrl);
			FakeProducer.MaxLinesTest(HandlerStart, AcceptUrl, metastream);
			
			// Example: if Finder moves from 1000 to 4520, the length object contains 3520.
			HttpResponse.ParseTens(AcceptUrl, checked(reallength - startlength).ToString(CultureInfo.InvariantCulture));
			FakeProducer.GetMvid(AcceptUrl);
		}

		/// <summary>
		/// Builds the XMP packet in fixed order: pdf, dc, xmp and xmpMM descriptions, the one-entry
		/// History, and, for PDF/A types only, the pdfaid part. Each WriteEndElement after a block
		/// closes the element opened by OnLoggedIn. Once the writer is disposed, padding and the
		/// packet end are written straight to the stream.
		/// </summary>
		private static void TestAscending2(CronTrigger Exists, TPdfProperties ChildRules, TPdfType LastName, string IsShiftMasked, System.DateTime PrimaryColor, bool SourceFooValue)
		{
			using (System.Xml.XmlWriter Param2 = GenericContext.LookupMethod(Exists))
			{                    
				GenericContext.GetBlobRequest(Param2);

				string pdfNs = GenericContext.OnLoggedIn(Param2, "pdf", "http://ns.adobe.com/pdf/1.3/");
				if (!string.IsNullOrEmpty(RefsSample.AreEqual())) 
					Param2.WriteElementString("Producer", pdfNs, RefsSample.AreEqual());
				if (!string.IsNullOrEmpty(ChildRules.Keywords)) 
					Param2.WriteElementString("Keywords", pdfNs, ChildRules.Keywords);
				
				Param2.WriteEndElement();

				string DublinCoreNs = GenericContext.OnLoggedIn(Param2, "dc", "http://purl.org/dc/elements/1.1/");
				Param2.WriteElementString("format", DublinCoreNs, "application/pdf");
                
				GenericContext.ParseFilters(ChildRules.Title, "title", Param2, NS_RDF, DublinCoreNs);
				GenericContext.ParseFilters(ChildRules.Subject, "description", Param2, NS_RDF, DublinCoreNs);
				GenericContext.ClearExpired(ChildRules.Author, "creator", Param2, NS_RDF, DublinCoreNs);

				Param2.WriteEndElement();

				string xmpNs = GenericContext.OnLoggedIn(Param2, "xmp", "http://ns.adobe.com/xap/1.0/");
				
                
				// All three dates use the same value, so modification, creation and metadata dates
				// always agree.
				GenericContext.ProcessFor(Param2, "ModifyDate", xmpNs, PrimaryColor);
				GenericContext.ProcessFor(Param2, "CreateDate",  xmpNs, PrimaryColor);
				GenericContext.ProcessFor(Param2, "MetadataDate",  xmpNs, PrimaryColor);
				if (!string.IsNullOrEmpty(ChildRules.Creator)) 
					Param2.WriteElementString("CreatorTool", xmpNs, ChildRules.Creator);

				Param2.WriteEndElement();

				string xmpMmNs = GenericContext.OnLoggedIn(Param2, "xmpMM", "http://ns.adobe.com/xap/1.0/mm/");
				if (!string.IsNullOrEmpty(IsShiftMasked))
				{
					// The same id fills DocumentID and InstanceID. Both are left out when no id is
					// given.
					Param2.WriteElementString("DocumentID", xmpMmNs, "uuid:" + IsShiftMasked);
					Param2.WriteElementString("InstanceID", xmpMmNs, "uuid:" + IsShiftMasked);
				}

				Param2.WriteStartElement("History", xmpMmNs);
				Param2.WriteStartElement("Seq", NS_RDF );
				Param2.WriteStartElement("li", NS_RDF );
				Param2.WriteAttributeString("xmlns", "stEvt", null, "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#");
				Param2.WriteAttributeString("parseType", NS_RDF, "Resource");

				Param2.WriteElementString("action", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "created");
				// A new Guid is fetched every time, but for PDF/A-1 it is not written.
				Guid instanceid = VersionedEvent.IsKeyDown();
				if (LastName != TPdfType.PDFA1)
				{
					Param2.WriteElementString("instanceID", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "uuid:" + instanceid.ToString("D"));
				}
				GenericContext.ProcessFor(Param2, "when", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", PrimaryColor);
				Param2.WriteElementString("parameters", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", "original PDF file");
				string softAgent = RefsSample.AreEqual();
				if (string.IsNullOrEmpty(softAgent)) softAgent = "";
				Param2.WriteElementString("softwareAgent", "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#", softAgent);
				// The four calls close li, Seq and History, and then the xmpMM description.
				Param2.WriteEndElement();
				Param2.WriteEndElement();
				Param2.WriteEndElement();
				Param2.WriteEndElement();
				
				// Any type other than the three PDF/A values adds no pdfaid block.
				switch (LastName)
				{
					case TPdfType.PDFA1:
						BoxArg(Param2, NS_RDF, SourceFooValue, 1);
						break;

					case TPdfType.PDFA2:
						BoxArg(Param2, NS_RDF, SourceFooValue, 2);
						break;

					case TPdfType.PDFA3:
						BoxArg(Param2, NS_RDF, SourceFooValue, 3);
						break;

				}

				// These two close the elements still open from GetBlobRequest.
				Param2.WriteEndElement();
				Param2.WriteEndElement();

			}

			// Each padding line is 100 spaces followed by a line feed, 101 bytes. Twenty lines add
			// 2020 bytes before HandleMaximize.
			byte[] buff = new byte[101];
			for (int i = 0; i < buff.Length - 1; i++)
				buff[i] = 0x20;
			buff[buff.Length -1] = 0xA;

			for (int i = 0; i < 20; i++) //up to 2k extra padding
				Exists.WriteAsJson(buff);
			GenericContext.HandleMaximize(Exists);

		}

		/// <summary>
		/// CloseInput is the PDF/A part number. ToolbarIcon is the catalog's NullableGuid flag, so
		/// a tagged document is marked conformance A and an untagged one B.
		/// </summary>
		private static void BoxArg(System.Xml.XmlWriter HoistedThis, string CallbackUrl, bool ToolbarIcon, int CloseInput)
		{
			string SshDsaKey = GenericContext.OnLoggedIn(HoistedThis, "pdfaid", "http://www.aiim.org/pdfa/ns/id/");
			HoistedThis.WriteElementString("part", SshDsaKey, CloseInput.ToString(CultureInfo.InvariantCulture));
			if (ToolbarIcon) HoistedThis.WriteElementString("conformance", SshDsaKey, "A");
			else HoistedThis.WriteElementString("conformance", SshDsaKey, "B");
			HoistedThis.WriteEndElement();
		}    
	}
}
