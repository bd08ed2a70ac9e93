/*
 * Writes the document catalog and the objects it points to: an optional output intent with its ICC
 * profile, and an XMP metadata stream. RestoreFile reserves object ids through Return.TryGet
 * before the catalog refers to them, then writes those objects after closing the catalog. The
 * metadata stream's length is only known after the XML is written, so it goes into its own object
 * that is written last. Two OrderDto subclasses in the same file write link annotations: Wrapper3
 * links to a page in the document and DestDto links to a separate action object.
 */
using System;
using System.IO;
using System.Globalization;
using System.Xml;

using FlexCel.Core;

namespace FlexCel.Pdf
{
	static class HoistedField
	{
		const string RdfNs = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
		const string ResourceEventNs = "http://ns.adobe.com/xap/1.0/sType/ResourceEvent#";

		/// <summary>
		/// Optional entries are left out when their object id is negative or their token is None.
		/// The structure root and MarkInfo are written only when DuplicateLayer is true, and an
		/// output intent only when FirstInWins is true.
		/// </summary>
		internal static void RestoreFile(AsyncAction DateEntered, Return Features,
			int Footer, int IpAddress, int LocalType, int EolMarker, int ExamplePrefix, int BaseUri, TPdfToken PreRequest, TPdfToken AsBsonSymbol, string RequestFormat, bool DuplicateLayer, bool FirstInWins, TPdfType ContainerPath, TPdfProperties EndColor, string NodeProvider, DateTime Backend, int Intent, int IfMatch)
		{
			FadeInFunction.Unprocessed(Features, DateEntered, Footer);
			DateAuto.GetUserState(DateEntered);
			DateAuto.WriteIntPtr(DateEntered, TPdfToken.TypeName, TPdfToken.CatalogName);
			DateAuto.Current(DateEntered, TPdfToken.PagesName, FadeInFunction.CommitChanges(IpAddress));

			if (LocalType >= 0) DateAuto.Current(DateEntered, TPdfToken.OutlinesName, FadeInFunction.CommitChanges(LocalType));
			if (PreRequest != TPdfToken.None) DateAuto.WriteIntPtr(DateEntered, TPdfToken.PageModeName, PreRequest);
			if (AsBsonSymbol != TPdfToken.None) DateAuto.WriteIntPtr(DateEntered, TPdfToken.PageLayoutName, AsBsonSymbol);
			if (RequestFormat != null) DateAuto.Current(DateEntered, TPdfToken.OpenActionName, RequestFormat);
			if (EolMarker >= 0) DateAuto.Current(DateEntered, TPdfToken.AcroFormName, FadeInFunction.CommitChanges(EolMarker));
			if (ExamplePrefix >=0) DateAuto.Current(DateEntered, TPdfToken.PermsName, FadeInFunction.CommitChanges(ExamplePrefix));
			if (Intent >=0) DateAuto.Current(DateEntered, TPdfToken.NamesName, FadeInFunction.CommitChanges(Intent));
			if (IfMatch >=0) DateAuto.Current(DateEntered, TPdfToken.AFName, FadeInFunction.CommitChanges(IfMatch));

			if (DuplicateLayer && BaseUri >= 0) DateAuto.Current(DateEntered, TPdfToken.StructTreeRootName, FadeInFunction.CommitChanges(BaseUri));

			// A tagged document also gets an inline MarkInfo dictionary whose Marked entry is
			// true.
			if (DuplicateLayer)
			{
				Detail.ParseAliasList(DateEntered, TPdfTokens.GetString(TPdfToken.MarkInfoName));
				DateAuto.GetUserState(DateEntered);
				DateAuto.Current(DateEntered, TPdfToken.MarkedName, "true");
				DateAuto.NestedGenerics(DateEntered);
			}

			int Iccstream = 0;
			// The intent's id is reserved before the metadata id, so when both are present the
			// intent has the lower number.
			if (FirstInWins)
			{
				Iccstream = Features.TryGet();
				DateAuto.Current(DateEntered, TPdfToken.OutputIntentsName, FadeInFunction.CommitChanges(Iccstream));
			}
			int MetadataId = Features.TryGet();
			DateAuto.Current(DateEntered, TPdfToken.MetadataName, FadeInFunction.CommitChanges(MetadataId));

			if (!string.IsNullOrEmpty(EndColor.Language)) DateAuto.ToAbsoluteUrl(DateEntered, TPdfToken.LangName, EndColor.Language);
			DateAuto.NestedGenerics(DateEntered);

			FadeInFunction.PutAsString(DateEntered);

			// Both of these are written only after the catalog object is closed, because each one
			// starts its own object.
			if (FirstInWins) WriteOutputIntent(DateEntered, Features, Iccstream);

			WriteMetadataStream(DateEntered, Features, MetadataId, ContainerPath, EndColor, NodeProvider, Backend,
				DuplicateLayer);
		}

		/// <summary>
		/// Writes a one-element OutputIntents array declaring an sRGB condition. Its
		/// DestOutputProfile refers to an id reserved here at the start, and WriteIccProfile then
		/// writes the profile into that object.
		/// </summary>
		static void WriteOutputIntent(AsyncAction PreRequestHook, Return Bookmarks, int MaxVersion)
		{
			int Outputintent = Bookmarks.TryGet();
			FadeInFunction.Unprocessed(Bookmarks, PreRequestHook, MaxVersion);
			Detail.Test3x1(PreRequestHook, TPdfTokens.GetString(TPdfToken.OpenArray));
			DateAuto.GetUserState(PreRequestHook);

			DateAuto.WriteIntPtr(PreRequestHook, TPdfToken.TypeName, TPdfToken.OutputIntentName);
			DateAuto.WriteIntPtr(PreRequestHook, TPdfToken.SName, TPdfToken.GTS_PDFA1Name);
			DateAuto.ToAbsoluteUrl(PreRequestHook, TPdfToken.OutputConditionIdentifierName, TPdfTokens.GetString(TPdfToken.sRGBId));
			DateAuto.ToAbsoluteUrl(PreRequestHook, TPdfToken.RegistryNameName, "http://www.color.org");
			DateAuto.ToAbsoluteUrl(PreRequestHook, TPdfToken.InfoName, "sRGB IEC61966-2-1 black scaled");
			DateAuto.Current(PreRequestHook, TPdfToken.DestOutputProfileName, FadeInFunction.CommitChanges(Outputintent));

			DateAuto.NestedGenerics(PreRequestHook);
			Detail.Test3x1(PreRequestHook, TPdfTokens.GetString(TPdfToken.CloseArray));

			FadeInFunction.PutAsString(PreRequestHook);

			WriteIccProfile(PreRequestHook, Bookmarks, Outputintent);
		}

		/// <summary>
		/// Writes the ICC profile as a stream object with N = 3 and a Length equal to the
		/// resource's byte count, placing the bytes exactly as they are read.
		/// </summary>
		static void WriteIccProfile(AsyncAction RootVisual, Return RedoStack, int StringProperty)
		{
			FadeInFunction.Unprocessed(RedoStack, RootVisual, StringProperty);
			DateAuto.GetUserState(RootVisual);
			DateAuto.Current(RootVisual, TPdfToken.NName, "3");

			byte[] SRGBICCProfileData = GetIccProfileData();
			Detail.Test3x1(RootVisual, TPdfTokens.GetString(TPdfToken.LengthName) + " " + SRGBICCProfileData.Length.ToString());
			ArrayComparer.OnTimerFired(RootVisual);
			DateAuto.NestedGenerics(RootVisual);
			ArrayComparer.ReportMatch(RootVisual);

			// The flag is cleared only while the raw bytes are written, and the finally block
			// restores the caller's setting even if the write throws.
			bool SSI = RootVisual.ParentHwnd;
			try
			{
				RootVisual.ParentHwnd = false;
				RootVisual.GetMagnitude(SRGBICCProfileData);
			}
			finally
			{
				RootVisual.ParentHwnd = SSI;
			}
			ArrayComparer.TestIsEmpty(RootVisual);
			FadeInFunction.PutAsString(RootVisual);
		}


		/// <summary>
		/// Reads the whole embedded resource into an array sized by the stream length; this depends
		/// on the resource being present in the assembly that OnSave returns.
		/// </summary>
		static byte[] GetIccProfileData()
		{
			using (Stream SRGB = ServiceFactory.OnSave().GetManifestResourceStream("FlexCel.Pdf.sRGB_IEC61966-2-1_black_scaled.icc.zlib"))
			{
				byte[] r = new byte[SRGB.Length];
				VBLanguage.OffsetToString(SRGB, r, 0, r.Length);
				return r;
			}
		}

		/// <summary>
		/// Writes the metadata stream, whose length is stored in a separate object. MdIndex is
		/// reserved before the stream starts, and the stream position is read before and after the
		/// XMP output. The difference is then written as that object's value; for example,
		/// positions 1200 and 3420 give 2220.
		/// </summary>
		static void WriteMetadataStream(AsyncAction FileSize, Return TokensList, int WebsiteUrl, TPdfType ReadEmailIndex, TPdfProperties AllModifiers, string SearchTerm, DateTime ContentMD5,
			bool EmptyTemplate)
		{
			FadeInFunction.Unprocessed(TokensList, FileSize, WebsiteUrl);
			int MdIndex = TokensList.TryGet();
			ArrayComparer.TestUnmap(FileSize, MdIndex, false,
				new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName },
				new string[] { TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName) });

			long OffsetBefore = FileSize.ClientSecret;

			// As for the ICC profile, the flag is off only while the XML is written and is always
			// restored.
			bool SAI = FileSize.ParentHwnd;
			try
			{
				FileSize.ParentHwnd = false;
				WriteXmpMetadata(FileSize, AllModifiers, ReadEmailIndex, SearchTerm, ContentMD5, EmptyTemplate);
			}
			finally
			{
				FileSize.ParentHwnd = SAI;
			}

			long OffsetAfter = FileSize.ClientSecret;
			ArrayComparer.TestIsEmpty(FileSize);
			FadeInFunction.PutAsString(FileSize);
			FadeInFunction.Unprocessed(TokensList, FileSize, MdIndex);
			Detail.Test3x1(FileSize, (OffsetAfter - OffsetBefore).ToString(CultureInfo.InvariantCulture));
			FadeInFunction.PutAsString(FileSize);
		}

		/// <summary>
		/// Builds the XMP packet. Each namespace group is opened by EvalNested and closed by its
		/// own WriteEndElement, covering document info, Dublin Core, dates, media management with
		/// one "created" history event, and, for PDF/A types, the part and conformance. Every date
		/// comes from CreateDate, and DocumentID and InstanceID share the same DocumentId.
		/// </summary>
		static void WriteXmpMetadata(AsyncAction DataStream, TPdfProperties Properties, TPdfType PdfType, string DocumentId, DateTime CreateDate, bool Tagged)
		{
			using (XmlWriter Xmp = BaseContext.FillDictionary(DataStream))
			{
				BaseContext.SerializeCore(Xmp);

				string PdfNs = BaseContext.EvalNested(Xmp, "pdf", "http://ns.adobe.com/pdf/1.3/");
				if (!string.IsNullOrEmpty(TMarkToBasePos.TestMySql10())) Xmp.WriteElementString("Producer", PdfNs, TMarkToBasePos.TestMySql10());
				if (!string.IsNullOrEmpty(Properties.Keywords)) Xmp.WriteElementString("Keywords", PdfNs, Properties.Keywords);
				Xmp.WriteEndElement();

				string DcNs = BaseContext.EvalNested(Xmp, "dc", "http://purl.org/dc/elements/1.1/");
				Xmp.WriteElementString("format", DcNs, "application/pdf");
				BaseContext.DuplicateToken(Properties.Title, "title", Xmp, RdfNs, DcNs);
				BaseContext.DuplicateToken(Properties.Subject, "description", Xmp, RdfNs, DcNs);
				BaseContext.CanShow(Properties.Author, "creator", Xmp, RdfNs, DcNs);
				Xmp.WriteEndElement();

				string XmpNs = BaseContext.EvalNested(Xmp, "xmp", "http://ns.adobe.com/xap/1.0/");
				BaseContext.GetFirstBatch(Xmp, "ModifyDate", XmpNs, CreateDate);
				BaseContext.GetFirstBatch(Xmp, "CreateDate", XmpNs, CreateDate);
				BaseContext.GetFirstBatch(Xmp, "MetadataDate", XmpNs, CreateDate);
				if (!string.IsNullOrEmpty(Properties.Creator)) Xmp.WriteElementString("CreatorTool", XmpNs, Properties.Creator);
				Xmp.WriteEndElement();

				string XmpMMNs = BaseContext.EvalNested(Xmp, "xmpMM", "http://ns.adobe.com/xap/1.0/mm/");
				if (!string.IsNullOrEmpty(DocumentId))
				{
					Xmp.WriteElementString("DocumentID", XmpMMNs, "uuid:" + DocumentId);
					Xmp.WriteElementString("InstanceID", XmpMMNs, "uuid:" + DocumentId);
				}

				Xmp.WriteStartElement("History", XmpMMNs);
				Xmp.WriteStartElement("Seq", RdfNs);
				Xmp.WriteStartElement("li", RdfNs);
				Xmp.WriteAttributeString("xmlns", "stEvt", null, ResourceEventNs);
				Xmp.WriteAttributeString("parseType", RdfNs, "Resource");
				Xmp.WriteElementString("action", ResourceEventNs, "created");
				Guid InstanceId = TypeParser.CtorNull();
				// The history event's instanceID is left out for PDFA1 only, and a new Guid is
				// produced for it each time.
				if (PdfType != TPdfType.PDFA1) Xmp.WriteElementString("instanceID", ResourceEventNs, "uuid:" + InstanceId.ToString("D"));
				BaseContext.GetFirstBatch(Xmp, "when", ResourceEventNs, CreateDate);
				Xmp.WriteElementString("parameters", ResourceEventNs, "original PDF file");
				string SoftwareAgent = TMarkToBasePos.TestMySql10();
				if (string.IsNullOrEmpty(SoftwareAgent)) SoftwareAgent = "";
				Xmp.WriteElementString("softwareAgent", ResourceEventNs, SoftwareAgent);
				// Closes li, Seq and History, then the xmpMM group.
				Xmp.WriteEndElement();
				Xmp.WriteEndElement();
				Xmp.WriteEndElement();
				Xmp.WriteEndElement();

				switch (PdfType)
				{
					case TPdfType.PDFA1:
						WritePdfAId(Xmp, RdfNs, Tagged, 1);
						break;
					case TPdfType.PDFA2:
						WritePdfAId(Xmp, RdfNs, Tagged, 2);
						break;
					case TPdfType.PDFA3:
						WritePdfAId(Xmp, RdfNs, Tagged, 3);
						break;
					case TPdfType.Standard:
						break;
				}

				// Closes the two outer elements that were still open before the first namespace
				// group.
				Xmp.WriteEndElement();
				Xmp.WriteEndElement();
			}

			// Fills the buffer with 100 bytes of 32 and a final byte of 10; written 20 times, this
			// adds 2020 bytes after the XML.
			byte[] Padding = new byte[101];
			for (int i = 0; i < Padding.Length - 1; i++)
			{
				Padding[i] = 32;
			}
			Padding[Padding.Length - 1] = 10;

			for (int i = 0; i < 20; i++)
			{
				DataStream.GetMagnitude(Padding);
			}

			BaseContext.MessageTest(DataStream);
		}

		/// <summary>
		/// Writes the PDF/A part number as given, with conformance "A" when the document is tagged
		/// and "B" otherwise.
		/// </summary>
		static void WritePdfAId(XmlWriter Xmp, string RdfNamespace, bool Tagged, int Part)
		{
			string PdfAIdNs = BaseContext.EvalNested(Xmp, "pdfaid", "http://www.aiim.org/pdfa/ns/id/");
			Xmp.WriteElementString("part", PdfAIdNs, Part.ToString(CultureInfo.InvariantCulture));
			if (Tagged)
			{
				Xmp.WriteElementString("conformance", PdfAIdNs, "A");
			}
			else
			{
				Xmp.WriteElementString("conformance", PdfAIdNs, "B");
			}
			Xmp.WriteEndElement();
		}
	}

	/// <summary>
	/// Link annotation that jumps to a page of the same document, given a 1-based page number and a
	/// left and top position.
	/// </summary>
	class Wrapper3 : OrderDto
	{
		readonly int PageNumber;
		readonly double Left;
		readonly double Top;

		internal Wrapper3(double DateTimeUtc, double ExitToken, double DropDatabase, double SchedulerName, int AllStreams, double PreviousLevel, double ChannelName) : base(DateTimeUtc, ExitToken, DropDatabase, SchedulerName)
		{
			PageNumber = AllStreams;
			Left = PreviousLevel;
			Top = ChannelName;
		}

		#region Overrides of OrderDto

		internal override void ReadTableHeap(AsyncAction TriggerFlags, Return MaxDepth, Heartbeat Mapped)
		{
			CreateBuffer(TriggerFlags, MaxDepth);

			// For a page number outside the document, the link entries are left out entirely, but
			// the header is still written.
			if (!Mapped.GetTimeBefore(PageNumber))
			{
				DateAuto.WriteIntPtr(TriggerFlags, TPdfToken.SubtypeName, TPdfToken.LinkName);
				DateAuto.Current(TriggerFlags, TPdfToken.DestName, GetDestination(Mapped));
				DateAuto.ToAbsoluteUrl(TriggerFlags, TPdfToken.ContentsName, "Page " + PageNumber.ToString(CultureInfo.InvariantCulture));
			}
			WriteHeader(TriggerFlags, MaxDepth);
		}
		#endregion

		/// <summary>
		/// Builds an array holding the target page's reference, the XYZ token, Left, Top and null;
		/// for example, page 2 with Left 10 and Top 20 refers to page 2's object id. Relies on the
		/// page number already being checked, since UseNLog throws for invalid numbers.
		/// </summary>
		string GetDestination(Heartbeat AutoSort)
		{
			string PageProcessingData1 = FadeInFunction.CommitChanges(AutoSort.UseNLog(PageNumber));
			return TPdfTokens.GetString(TPdfToken.OpenArray) + PageProcessingData1 + TPdfTokens.GetString(TPdfToken.XYZName) + " " + HmacAlgorithms.GetRank(Left) + " " + HmacAlgorithms.GetRank(Top) + " null" + TPdfTokens.GetString(TPdfToken.CloseArray);
		}
	}

	/// <summary>
	/// Link annotation whose action is written as a separate object, holding the text it was given.
	/// </summary>
	class DestDto : OrderDto
	{
		readonly string LinkDataText;
		readonly string Contents;
		int ActionObjId;

		internal DestDto(double LoadedScripts, double DefaultRadius, double HasCookies, double FixedLength, string SystemTitle)
			: base(LoadedScripts, DefaultRadius, HasCookies, FixedLength)
		{
			// The text is turned into bytes with the NameSnippet.Int64N encoding, passed through
			// CanvasPad.SomeMethod, turned back into a string and wrapped in string delimiters.
			// The unchanged text is kept for Contents.
			byte[] SecondStream = CanvasPad.SomeMethod(NameSnippet.Int64N.GetBytes(SystemTitle));
			LinkDataText = TPdfTokens.GetString(TPdfToken.OpenString) + NameSnippet.Int64N.GetString(SecondStream, 0, SecondStream.Length) + TPdfTokens.GetString(TPdfToken.CloseString);
			Contents = SystemTitle;
		}

		#region Overrides of OrderDto

		/// <summary>
		/// Reserves the action object's id here, so this must run before ReadTableHeap; otherwise A
		/// refers to id 0.
		/// </summary>
		internal override int IsContributing(Return StartIndex)
		{
			base.IsContributing(StartIndex);

			ActionObjId = StartIndex.TryGet();
			return Projections;
		}

		internal override void ReadTableHeap(AsyncAction ChangeSets, Return Amount, Heartbeat OutputCache)
		{
			CreateBuffer(ChangeSets, Amount);
			DateAuto.WriteIntPtr(ChangeSets, TPdfToken.SubtypeName, TPdfToken.LinkName);
			DateAuto.Current(ChangeSets, TPdfToken.AName, FadeInFunction.CommitChanges(ActionObjId));
			DateAuto.ToAbsoluteUrl(ChangeSets, TPdfToken.ContentsName, Contents);

			WriteHeader(ChangeSets, Amount);
			// The action object is written after the annotation is finished, under the id that the
			// annotation's A entry already refers to.
			WriteLinkAction(ChangeSets, Amount);
		}
		#endregion

		void WriteLinkAction(AsyncAction IsConstrained, Return ZoomCollection)
		{
			FadeInFunction.Unprocessed(ZoomCollection, IsConstrained, ActionObjId);
			DateAuto.GetUserState(IsConstrained);

			Detail.ParseAliasList(IsConstrained, string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.LinkData), LinkDataText));
			DateAuto.NestedGenerics(IsConstrained);
			FadeInFunction.PutAsString(IsConstrained);
		}
	}
}
