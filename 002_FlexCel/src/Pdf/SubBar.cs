/*
 * Writes the document-level parts of a PDF output and forwards drawing calls to the ManualEncoding
 * held in ArrowRole. GetError allocates object numbers, creates the helper objects and opens the
 * first stream. TestRound closes the open stream and opens the next one, and OnDetaching closes
 * the last stream before writing the document settings, outline tree, embedded attachments and the
 * helpers' own objects. Object numbers come from SimpleMessage.GitLocalConfig, and each object is
 * bracketed by ZoomTool.CreateAsync and ZoomTool.TestFindModulo. Between WebChat and AsHtml the
 * fields hold the open stream's start position and the number of its length object.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;
using System.IO;

namespace FlexCel.Pdf
{
	internal class SubBar: ErrorStatus
	{
		/// <summary>
		/// Number of the object that receives the open stream's length; it is allocated in WebChat
		/// and filled in by AsHtml.
		/// </summary>
		private int FakePublisher;
		/// <summary>
		/// Compression setting fixed at construction. It is applied to every stream this class
		/// opens and to attachment data, and it is handed to ManualEncoding.
		/// </summary>
		private readonly bool Applicables;
		/// <summary>
		/// Output position at which the open stream's data begins, recorded in WebChat.
		/// </summary>
		private long OutVar;
		/// <summary>
		/// Output position at which the stream ended, recorded in AsHtml; Resource4 - OutVar is the
		/// length that gets written.
		/// </summary>
		private long Resource4;

		/// <summary>
		/// Receives most forwarded calls; it is set by AppendToString or replaced in GetError.
		/// </summary>
		private ManualEncoding ArrowRole;
		/// <summary>
		/// Bookmarks written as the outline tree by OnDetaching; while the list is empty no outline
		/// object number is allocated.
		/// </summary>
		internal TBookmarkList InvalidAclType;
		internal TPageLayout TheCache;
		internal TPageLayoutDisplay Culture;
		internal TPdfDestination ArgNamesCache;
		/// <summary>
		/// Object number allocated first in GetError and later passed to
		/// EventSourced.CreateDatabase.
		/// </summary>
		internal int ResourceUrlBox;

		/// <summary>
		/// These four helpers are created only in GetError and are null before it runs, so
		/// OnDetaching, TestRound, AddRouteInput and LineEnding need GetError to have been called
		/// first.
		/// </summary>
		private RopeTextReader CommitSettings;
		private EmittedStream RxBool;
		private CachedResponse StateHandler;
		private VimUtil Conditionals;

		/// <summary>
		/// Starts with an empty bookmark list. Every other helper is left unset until GetError or
		/// AppendToString runs.
		/// </summary>
		internal SubBar(bool RememberMe)
		{
			Applicables = RememberMe;
			InvalidAclType = new TBookmarkList();
		}

		/// <summary>
		/// Builds an instance with compression off that has only ArrowRole set, so only the methods
		/// that forward to ArrowRole can be used on it.
		/// </summary>
		internal static SubBar AppendToString(RotateZoomData ModuleCompiled, RareFields ParentNode)
		{
			return new SubBar(false){ArrowRole = new ManualEncoding(0, ModuleCompiled, false, ParentNode)};
		}

		internal int LineEnding
		{
			// Throws NullReferenceException if read before GetError, because CommitSettings is
			// still null.
			get { return CommitSettings.Dictionary; }
		}

		/// <summary>
		/// The two numbers are allocated in order, so ResourceUrlBox is always one allocation ahead
		/// of the number given to ManualEncoding. WebChat then opens the first stream, which leaves
		/// the writer inside an open stream when this method returns.
		/// </summary>
		internal void GetError(PortFinder OptionalInput, SimpleMessage SelectColumns, TPaperDimensions EnableSsl, TPdfSignature XrdElements, RotateZoomData Attendee, RareFields BaseDate, IPdfTagActions ListStore)
		{
			ResourceUrlBox = SelectColumns.GitLocalConfig();

			int objCount = SelectColumns.GitLocalConfig();

			ArrowRole = new ManualEncoding(objCount, Attendee, Applicables, BaseDate);

			CommitSettings = new RopeTextReader();
			Conditionals = new VimUtil(XrdElements);
			RxBool = new EmittedStream();
			StateHandler = new CachedResponse();

			WebChat(OptionalInput, SelectColumns, EnableSsl);
		}

		/// <summary>
		/// Finishes the document. The open stream is closed first, then tag teardown runs, then
		/// settings are mapped to tokens, attachments are written and CreateDatabase is called, and
		/// finally the outline, the helpers' objects and the signature data follow.
		/// </summary>
		internal void OnDetaching(PortFinder SourceFiles, SimpleMessage IsExpando, TPdfProperties Surname, TPdfSignature DatabaseName, bool AddDevices, TPdfType HasBeenStopped, string Notnull,
			IPdfTagActions InputBindings, ConvertUtils ActiveEvals)
		{

			// Closing the stream here writes its length object before any of the document-level
			// objects are written.
			AsHtml(SourceFiles, IsExpando, InputBindings);

			if (InputBindings != null)
				GetActiveChain(SourceFiles, IsExpando, InputBindings);

			// Layouts not matched below leave the token as None; the same applies to the display
			// switch.
			TPdfToken pageLayout = TPdfToken.None;
			switch (TheCache)
			{
				case TPageLayout.Outlines:
					pageLayout = TPdfToken.UseOutlinesName;
					break;

				case TPageLayout.Thumbs:
					pageLayout = TPdfToken.UseThumbsName;
					break;

				case TPageLayout.FullScreen:
					pageLayout = TPdfToken.FullScreenName;
					break;

				case TPageLayout.OptionalContent:
					pageLayout = TPdfToken.UseOCName;
					break;

				case TPageLayout.AttachmentPanel:
					pageLayout = TPdfToken.UseAttachmentsName;
					break;
			}

			TPdfToken layoutDisplay = TPdfToken.None;
			switch (Culture)
			{
				case TPageLayoutDisplay.SinglePage:
					layoutDisplay = TPdfToken.SinglePageName;
					break;
				case TPageLayoutDisplay.OneColumnContinuous:
					layoutDisplay = TPdfToken.OneColumnName;
					break;
				case TPageLayoutDisplay.TwoColumnContinuousLeft:
					layoutDisplay = TPdfToken.TwoColumnLeftName;
					break;
				case TPageLayoutDisplay.TwoColumnContinuousRight:
					layoutDisplay = TPdfToken.TwoColumnRightName;
					break;
				case TPageLayoutDisplay.TwoPageLeft:
					layoutDisplay = TPdfToken.TwoPageLeftName;
					break;
				case TPageLayoutDisplay.TwoPageRight:
					layoutDisplay = TPdfToken.TwoPageRightName;
					break;
			}

			// Stays null when no destination is set. Otherwise it holds the array string built by
			// GetPixelSize.
			string initialZoom = null;
			if (ArgNamesCache != null)
				initialZoom = GetPixelSize(ArgNamesCache);

			// -1 means there are no bookmarks, and GivenForm then returns without writing
			// anything.
			int outlines = -1;
			if (InvalidAclType.Count > 0)
				outlines = IsExpando.GitLocalConfig();
				
			int namesDictionary;
			// Returns -1, and sets namesDictionary to -1, when there are no attachments. Otherwise
			// it returns the dictionary object that links to the embedded-files list, and
			// namesDictionary is the first of the reserved file-spec numbers.
			int namesDictionaryPos = CheckLiteral(SourceFiles, IsExpando, ActiveEvals, HasBeenStopped, out namesDictionary);

			int embeddedFilesBranch = -1;
			// Writes an array that references every file-spec object, but only when attachments
			// were written.
			if (namesDictionary > 0 && ActiveEvals.References > 0) 
				embeddedFilesBranch = TestBadUpdate(SourceFiles, IsExpando, namesDictionary, ActiveEvals.References);

			bool optionalContent = (InputBindings != null);

			// Taken once so that CreateDatabase and CommitSettings.GetBaseAddress record the same
			// timestamp.
			DateTime createdTime = CircularBuffer.ConstructedBy();
			int optionalContentPos = optionalContent ? StateHandler.GetDictionary(IsExpando) : -1;

			// The arguments are evaluated left to right, so TestFlow, RotateImage and CreateTagger
			// all run on the helpers before CreateDatabase writes.
			EventSourced.CreateDatabase(SourceFiles, IsExpando, ResourceUrlBox, ArrowRole.BytesReceived, outlines, Conditionals.TestFlow(IsExpando), RxBool.CreateTagger(SourceFiles, IsExpando, Conditionals.RotateImage(SourceFiles, IsExpando)),
											optionalContentPos, pageLayout, layoutDisplay, initialZoom, optionalContent, AddDevices, HasBeenStopped, Surname, Notnull, 
											createdTime, namesDictionaryPos, embeddedFilesBranch);

			ArrowRole.GetTypeIcon(SourceFiles, IsExpando, Conditionals);

			// The outline object number passed here is the one allocated above, so the outline
			// root is written with that number.
			GivenForm(SourceFiles, IsExpando, outlines);

			CommitSettings.GetBaseAddress(SourceFiles, IsExpando, Surname, createdTime);
			RxBool.CalcNewSizes(SourceFiles, IsExpando, Conditionals.RotateImage(SourceFiles, IsExpando));

			if (optionalContent) 
				StateHandler.AddBeforeSelf(SourceFiles, IsExpando, ArrowRole, InputBindings);

			// Runs last, after every other object has been written.
			Conditionals.ClampToByte(SourceFiles, IsExpando, ArrowRole.WriteSpecials(DatabaseName));
		}

		/// <summary>
		/// Writes a single array object. For example, TestMode 10 and SpecialsBag 3 give an array
		/// of references to objects 10, 11 and 12. The method returns the array's own number.
		/// </summary>
		private int TestBadUpdate(PortFinder GuidProperty, SimpleMessage LightColor, int TestMode, int SpecialsBag)
		{
			int embeddedFilesBranchObj = LightColor.GitLocalConfig();
			ZoomTool.CreateAsync(LightColor, GuidProperty, embeddedFilesBranchObj);

			_FILETIME.CharNoCast(GuidProperty, TPdfTokens.GetString(TPdfToken.OpenArray));
			for (int i = 0; i < SpecialsBag; i++)
				_FILETIME.FromExpression(GuidProperty, ZoomTool.TriggerFired(TestMode + i));

			_FILETIME.FromExpression(GuidProperty, TPdfTokens.GetString(TPdfToken.CloseArray));
			ZoomTool.TestFindModulo(GuidProperty);
			return embeddedFilesBranchObj;
		}

		private int CheckLiteral(PortFinder EmptyGuid, SimpleMessage CustomKeys, ConvertUtils Weather, TPdfType OptionOne, out int Instagram)
		{
			Instagram = -1;
			// With no attachments nothing is written and no numbers are allocated.
			if (Weather.References == 0) return -1;

			// PDF/A-1 and PDF/A-2 output rejects attachments. The exception is thrown before any
			// object number is taken.
			if (OptionOne == TPdfType.PDFA1 || OptionOne == TPdfType.PDFA2)
				PdfMessages.ThrowException(PdfErr.CannotAttachFilesInPDFA1OrA2);

			// The first object is a dictionary whose EmbeddedFiles entry references the second
			// object, which is allocated just below.
			int extensionsDictionaryObj = CustomKeys.GitLocalConfig();

			ZoomTool.CreateAsync(CustomKeys, EmptyGuid, extensionsDictionaryObj);
			CaseStatement.ResumeJob(EmptyGuid);

			int namesDictionaryObj = CustomKeys.GitLocalConfig();
			CaseStatement.EnumTest(EmptyGuid, TPdfToken.EmbeddedFilesName, ZoomTool.TriggerFired(namesDictionaryObj));

			CaseStatement.ChooseNextTest(EmptyGuid);

			ZoomTool.TestFindModulo(EmptyGuid);

			ZoomTool.CreateAsync(CustomKeys, EmptyGuid, namesDictionaryObj);

			// The attachments are taken once here, and the same array drives both the list of
			// names and the file-spec objects.
			XmlBamlText[] attachmentArray = Weather.DirectoryCopy();

			CaseStatement.ResumeJob(EmptyGuid);
			// Reserves a block of numbers, one per attachment. Attachment i uses Instagram + i, so
			// with Instagram 20 and three files the numbers are 20, 21 and 22.
			Instagram = CustomKeys.RecognizeAlias(attachmentArray.Length);
			_FILETIME.CharNoCast(EmptyGuid, TPdfTokens.GetString(TPdfToken.NamesName));
			_FILETIME.CharNoCast(EmptyGuid, TPdfTokens.GetString(TPdfToken.OpenArray));
			// Each entry pairs the attachment's HighestSeqNo value with a reference to its
			// file-spec object.
			for (int i = 0; i < attachmentArray.Length; i++)
			{
				EmptyGuid.Generate(attachmentArray[i].HighestSeqNo);
				_FILETIME.FromExpression(EmptyGuid, " " + ZoomTool.TriggerFired(Instagram + i));
			}
			_FILETIME.FromExpression(EmptyGuid, TPdfTokens.GetString(TPdfToken.CloseArray));
			CaseStatement.ChooseNextTest(EmptyGuid);


			ZoomTool.TestFindModulo(EmptyGuid);
			
			// Writes the file-spec objects under the reserved numbers, after the list that
			// references them.
			ResponseRead(EmptyGuid, CustomKeys, Instagram, attachmentArray, Weather);

			return extensionsDictionaryObj;
		}

		/// <summary>
		/// Writes one file-spec object per attachment, numbered UniqueKey + i, then calls ReadFloat
		/// to write that attachment's embedded stream.
		/// </summary>
		private void ResponseRead(PortFinder CCFormat, SimpleMessage HasContent, int UniqueKey, XmlBamlText[] Arbiters, ConvertUtils XriResolver)
		{
			for (int i = 0; i < Arbiters.Length; i++)
			{
				int fileSpecObj = UniqueKey + i;
				ZoomTool.CreateAsync(HasContent, CCFormat, fileSpecObj);

				CaseStatement.ResumeJob(CCFormat);
				CaseStatement.JsonInput3(CCFormat, TPdfToken.TypeName, TPdfToken.FilespecName);
				// OtherCount is written as the F string and is also the key used to look up the
				// attachment's details below.
				CaseStatement.InState(CCFormat, TPdfToken.FName, Arbiters[i].OtherCount);

				_FILETIME.CharNoCast(CCFormat, TPdfTokens.GetString(TPdfToken.UFName) + " ");
				CCFormat.Generate(Arbiters[i].HighestSeqNo);

				ComplexEntity fileSpec = XriResolver[Arbiters[i].OtherCount];
				// An empty or null description is omitted rather than written as an empty string.
				if (!String.IsNullOrEmpty(fileSpec.LeaseIdMissing))
					CaseStatement.InState(CCFormat, TPdfToken.DescName, fileSpec.LeaseIdMissing);

				// A fresh number is allocated for each attachment's data stream. It is referenced
				// from the EF dictionary and then written by ReadFloat.
				int efObj = HasContent.GitLocalConfig();
				_FILETIME.CharNoCast(CCFormat, TPdfTokens.GetString(TPdfToken.EFName)); 
				CaseStatement.ResumeJob(CCFormat);
				CaseStatement.EnumTest(CCFormat, TPdfToken.FName, ZoomTool.TriggerFired(efObj));
				CaseStatement.ChooseNextTest(CCFormat);

				// Attachment kinds that are not listed below write no AFRelationship entry.
				switch (fileSpec.SendingLock)
				{
					case TPdfAttachmentKind.Source:
						CaseStatement.JsonInput3(CCFormat, TPdfToken.AFRelationshipName, TPdfToken.SourceName);
						break;
					case TPdfAttachmentKind.Data:
						CaseStatement.JsonInput3(CCFormat, TPdfToken.AFRelationshipName, TPdfToken.DataName);
						break;
					case TPdfAttachmentKind.Alternative:
						CaseStatement.JsonInput3(CCFormat, TPdfToken.AFRelationshipName, TPdfToken.AlternativeName);
						break;
					case TPdfAttachmentKind.Supplement:
						CaseStatement.JsonInput3(CCFormat, TPdfToken.AFRelationshipName, TPdfToken.SupplementName);
						break;
					case TPdfAttachmentKind.Unspecified:
						CaseStatement.JsonInput3(CCFormat, TPdfToken.AFRelationshipName, TPdfToken.UnspecifiedName);
						break;
				}

				CaseStatement.ChooseNextTest(CCFormat);
				ZoomTool.TestFindModulo(CCFormat);

				ReadFloat(CCFormat, HasContent, efObj, Arbiters[i].OtherCount, fileSpec);
			}
		}

		/// <summary>
		/// Writes the embedded-file stream under object Ethnicity. Its length goes into a separate
		/// object, and its Params dictionary (Size and ModDate) goes into another, because the
		/// length is only known after the data has been written.
		/// </summary>
		private void ReadFloat(PortFinder AddReferences, SimpleMessage SpeechRegion, int Ethnicity, string AtTime, ComplexEntity FalseStatement)
		{
			ZoomTool.CreateAsync(SpeechRegion, AddReferences, Ethnicity);

			int lengthObj = SpeechRegion.GitLocalConfig();
			int streamObj = SpeechRegion.GitLocalConfig();
			List<TPdfToken> vartoks = new List<TPdfToken>();
			List<string> varnames = new List<string>();
			vartoks.Add(TPdfToken.TypeName);
			varnames.Add(TPdfTokens.GetString(TPdfToken.EmbeddedFileName));

			// The Subtype entry is written only when a value is present. It is formed as "/"
			// followed by the converted value.
			if (!string.IsNullOrEmpty(FalseStatement.InNSVar))
			{
				vartoks.Add(TPdfToken.SubtypeName);
				varnames.Add("/"+HttpHelpers.IsUriAllowable(FalseStatement.InNSVar));
			}

			vartoks.Add(TPdfToken.ParamsName);
			varnames.Add(ZoomTool.TriggerFired(streamObj));
			
			GoodDest.EndInvoke(AddReferences, lengthObj, Applicables, vartoks.ToArray(), varnames.ToArray());

			long streamStart = AddReferences.IsStarted;
			bool flateCompression = AddReferences.CurrentType;
			long streamLength;
			// The writer's compression flag is switched to this class's setting only while the
			// attachment data is written. The finally block restores it even if writing throws.
			try
			{
				AddReferences.CurrentType = Applicables;
				TPdfAttachmentWriter sbs = new TPdfAttachmentWriter(AtTime, AddReferences);
				FalseStatement.Ldexception(sbs);
				// Size comes from the attachment writer's own count. The Length below comes from
				// output positions, so the two figures are measured separately.
				streamLength = sbs.BytesWritten;
			}
			finally
			{
				AddReferences.CurrentType = flateCompression;
			}
			long streamEnd = AddReferences.IsStarted;
			GoodDest.GenerateClass(AddReferences);

			ZoomTool.TestFindModulo(AddReferences);

			ZoomTool.CreateAsync(SpeechRegion, AddReferences, lengthObj);
			// The checked subtraction throws OverflowException rather than writing a wrapped
			// length.
			_FILETIME.FromExpression(AddReferences, checked(streamEnd - streamStart).ToString(CultureInfo.InvariantCulture));
			ZoomTool.TestFindModulo(AddReferences);

			SetBuiltinType(AddReferences, SpeechRegion, streamObj, FalseStatement, streamLength);
		}

		private void SetBuiltinType(PortFinder SomeString, SimpleMessage Statements, int FooBar, ComplexEntity FakeEvents, long TimeFormatHour)
		{
			ZoomTool.CreateAsync(Statements, SomeString, FooBar);
			CaseStatement.ResumeJob(SomeString);

			CaseStatement.EnumTest(SomeString, TPdfToken.SizeName, ParameterData.LoadModules(TimeFormatHour));

			// A ModDate entry is written only when the date is later than DateTime.MinValue, so an
			// unset date leaves the entry out.
			if (FakeEvents.AttributeUsage > DateTime.MinValue)
				CaseStatement.EnumTest(SomeString, TPdfToken.ModDateName, CircularBuffer.AddChildUnsafe(FakeEvents.AttributeUsage));
			CaseStatement.ChooseNextTest(SomeString);

			ZoomTool.TestFindModulo(SomeString);
		}
		
		/// <summary>
		/// Requires GetError to have created Conditionals.
		/// </summary>
		internal void AddRouteInput(PortFinder MoreBlarg)
		{
			Conditionals.ConnectSslTo(MoreBlarg);
		}

		/// <summary>
		/// Closes the stream opened by WebChat. Its length is then written into object
		/// FakePublisher, and tag data is processed afterwards if tag actions are given.
		/// </summary>
		internal void AsHtml(PortFinder MessageBuilder, SimpleMessage RealMethodName, IPdfTagActions DbMetadata)
		{
			// The writer is flushed and compression switched off before the position is read, so
			// that the end position includes all pending data.
			MessageBuilder.WaitForFlush();
			MessageBuilder.CurrentType = false;
			Resource4 = MessageBuilder.IsStarted;

			GoodDest.GenerateClass(MessageBuilder);

			ZoomTool.TestFindModulo(MessageBuilder);

			ZoomTool.CreateAsync(RealMethodName, MessageBuilder, FakePublisher);
			// The stream length is the end position minus the start position. For example, OutVar
			// 2048 and Resource4 5120 give 3072.
			_FILETIME.FromExpression(MessageBuilder, checked(Resource4 - OutVar).ToString(CultureInfo.InvariantCulture));
			ZoomTool.TestFindModulo(MessageBuilder);
			
			if (DbMetadata != null)
				ProcessAlpha(MessageBuilder, RealMethodName, DbMetadata);
		}

		/// <summary>
		/// ParseVersion and GoForward bracket the tagging work. The count returned by the tag
		/// builder is passed to ArrowRole.PullWrapped.
		/// </summary>
		private void ProcessAlpha(PortFinder UpdatedTime, SimpleMessage GitRepoRoot, IPdfTagActions RequestQueue)
		{
			UpdatedTime.ParseVersion(GitRepoRoot);

			RequestMessage takings = new RequestMessage(UpdatedTime, GitRepoRoot, StateHandler, ArrowRole.ToOwinApp(ArrowRole.Variables));
			RequestQueue.TagsInPage(ArrowRole.Variables, takings);

			int builtKeys = takings.GetPrecision();

			ArrowRole.PullWrapped(builtKeys);

			UpdatedTime.GoForward(GitRepoRoot);
		}

		/// <summary>
		/// Uses the same ParseVersion/GoForward bracket as ProcessAlpha, but runs the tag teardown
		/// callback once at document end.
		/// </summary>
		private void GetActiveChain(PortFinder TableMappings, SimpleMessage Address2, IPdfTagActions Params)
		{
			TableMappings.ParseVersion(Address2);

			MySmtpClient fw = new MySmtpClient(TableMappings, Address2, StateHandler);
			Params.TagsTeardown(fw);
			
			TableMappings.GoForward(Address2);
		}

		/// <summary>
		/// Allocates three numbers, registers the first two with ArrowRole, and opens an object and
		/// stream under the second. The third number is reserved for the stream's length object,
		/// which AsHtml fills in.
		/// </summary>
		private void WebChat(PortFinder LookAhead, SimpleMessage KeepTemp, TPaperDimensions StatsPeriodSec)
		{
			int catalogObj = KeepTemp.GitLocalConfig();
			int pagesObj = KeepTemp.GitLocalConfig();
			ArrowRole.OnGotFocus(catalogObj, pagesObj, StatsPeriodSec);

			ZoomTool.CreateAsync(KeepTemp, LookAhead, pagesObj);

			FakePublisher = KeepTemp.GitLocalConfig();
			
			GoodDest.FromJsonBytes(LookAhead, FakePublisher, Applicables);
			// The compression setting is applied only after the stream is opened. The start
			// position is recorded after that, so the length counts stream data only.
			LookAhead.CurrentType = Applicables;
			OutVar = LookAhead.IsStarted;
		}

		/// <summary>
		/// Closes the current stream and opens the next one. Each call allocates three more object
		/// numbers.
		/// </summary>
		internal void TestRound(PortFinder FullSystemPath, SimpleMessage SecondaryMail, TPaperDimensions AreaName, IPdfTagActions SecureTcpPort)
		{
			AsHtml(FullSystemPath, SecondaryMail, SecureTcpPort);
			WebChat(FullSystemPath, SecondaryMail, AreaName);
		}

		/// <summary>
		/// Builds a destination array from the page's object number and the zoom mode. For example,
		/// Fit gives the open-array token, the page reference, the Fit token and the close-array
		/// token.
		/// </summary>
		internal string GetPixelSize(TPdfDestination MachineName)
		{
			string pageObjStr = ZoomTool.TriggerFired(ArrowRole.ToOwinApp(MachineName.PageNumber));
			switch (MachineName.ZoomOptions)
			{ 
				case TZoomOptions.Fit:
					return TPdfTokens.GetString(TPdfToken.OpenArray) + pageObjStr + TPdfTokens.GetString(TPdfToken.FitName) + TPdfTokens.GetString(TPdfToken.CloseArray);
				case TZoomOptions.FitH:
					// FitH and FitV leave their single coordinate as null.
					return TPdfTokens.GetString(TPdfToken.OpenArray) + pageObjStr + TPdfTokens.GetString(TPdfToken.FitHName) + " null" + TPdfTokens.GetString(TPdfToken.CloseArray);
				case TZoomOptions.FitV:
					return TPdfTokens.GetString(TPdfToken.OpenArray) + pageObjStr + TPdfTokens.GetString(TPdfToken.FitVName) + " null" + TPdfTokens.GetString(TPdfToken.CloseArray);
				case TZoomOptions.Zoom:
					// Each of X, Y and Zoom becomes null when it is negative; see RenameArea.
					return TPdfTokens.GetString(TPdfToken.OpenArray) + pageObjStr + TPdfTokens.GetString(TPdfToken.XYZName) + " " + RenameArea(MachineName.X) + " " + 
					  RenameArea(MachineName.Y) + " " +   RenameArea(MachineName.Zoom) + TPdfTokens.GetString(TPdfToken.CloseArray);
				default:
					// Any other zoom option falls back to XYZ with all three values null.
					return TPdfTokens.GetString(TPdfToken.OpenArray) + pageObjStr + TPdfTokens.GetString(TPdfToken.XYZName) + " null null null" + TPdfTokens.GetString(TPdfToken.CloseArray);

			}
		}

		/// <summary>
		/// A negative value becomes null; zero and positive values are formatted as numbers.
		/// </summary>
		private string RenameArea(double NewItems)
		{
			if (NewItems < 0) return "null";

			return ParameterData.ProblemsFor(NewItems);
		}

		/// <summary>
		/// Recursively writes one outline level. ShouldRefresh is the number pre-allocated for the
		/// first item, Fronttrack is the parent's number, and CounterName and PagePos return the
		/// first and last item numbers. IgnoreProxy accumulates the count of visible items.
		/// Children are written before the item that owns them.
		/// </summary>
		internal void GetAreaUrl(PortFinder IsBsonSymbol, SimpleMessage ExtentHeight, TBookmarkList BaseCodec, int Fronttrack, int ShouldRefresh,
			ref int CounterName, ref int PagePos, ref int IgnoreProxy)
		{
			int prev = -1;

			for (int i = 0; i < BaseCodec.Count; i++)
			{
				TBookmark crtBm = BaseCodec[i];
				// Every item at this level counts as visible to its parent.
				IgnoreProxy = checked(IgnoreProxy + 1);

				int next = -1;
				// The sibling's number is allocated before any child numbers, and the last item
				// gets no Next entry.
				if (i < BaseCodec.Count - 1) next = ExtentHeight.GitLocalConfig();

				PagePos = ShouldRefresh;

				// Only the first item of the top-level call sets this. In recursive calls it is
				// already set, so it keeps the first top-level item.
				if (CounterName == -1) CounterName = ShouldRefresh;

				int first = -1;
				int last = -1;

				int subCount = 0;
				if (crtBm.ContentLength.Count > 0)
				{
					first = ExtentHeight.GitLocalConfig();

					int subLast = -1;
					// The current item becomes the children's parent. subCount returns how many of
					// the children's descendants are visible.
					GetAreaUrl(IsBsonSymbol, ExtentHeight, crtBm.ContentLength, ShouldRefresh, first, ref CounterName, ref subLast, ref subCount);
					// A collapsed item hides its descendants from its ancestors' counts. For
					// example, three leaf children add 3 when expanded and 0 when collapsed.
					if (!crtBm.ChildrenCollapsed) IgnoreProxy = checked(IgnoreProxy + subCount);

					last = subLast;
				}

				ZoomTool.CreateAsync(ExtentHeight, IsBsonSymbol, ShouldRefresh);
				CaseStatement.ResumeJob(IsBsonSymbol);
				CaseStatement.InState(IsBsonSymbol, TPdfToken.TitleName, crtBm.Title);
				CaseStatement.EnumTest(IsBsonSymbol, TPdfToken.ParentName, ZoomTool.TriggerFired(Fronttrack));
				if (prev >= 0)
					CaseStatement.EnumTest(IsBsonSymbol, TPdfToken.PrevName, ZoomTool.TriggerFired(prev));
				if (next >= 0)
					CaseStatement.EnumTest(IsBsonSymbol, TPdfToken.NextName, ZoomTool.TriggerFired(next));
				if (first >= 0)
					CaseStatement.EnumTest(IsBsonSymbol, TPdfToken.FirstName, ZoomTool.TriggerFired(first));
				if (last >= 0)
					CaseStatement.EnumTest(IsBsonSymbol, TPdfToken.LastName, ZoomTool.TriggerFired(last));
				if (subCount > 0)
				{
					if (crtBm.ChildrenCollapsed)
						CaseStatement.EnterRunning(IsBsonSymbol, TPdfToken.CountName, checked(0 - subCount));
					else
						CaseStatement.EnterRunning(IsBsonSymbol, TPdfToken.CountName, subCount);
				}
				if (crtBm.Destination != null)
					CaseStatement.EnumTest(IsBsonSymbol, TPdfToken.DestName, GetPixelSize(crtBm.Destination));
				// Pure black is omitted, since any nonzero channel is required for the C entry to
				// be written.
				if (crtBm.TextColor.R != 0 || crtBm.TextColor.G != 0 || crtBm.TextColor.B != 0)
					CaseStatement.EnumTest(IsBsonSymbol, TPdfToken.CName, TPdfTokens.GetString(TPdfToken.OpenArray) + ParameterData.InsertAsRight(crtBm.TextColor) + TPdfTokens.GetString(TPdfToken.CloseArray));
				if (crtBm.TextStyle != TBookmarkStyle.Normal)
				{
					// The style flags combine so that italic is 1, bold is 2 and bold italic is 3.
					int flags = 0;
					if ((crtBm.TextStyle & TBookmarkStyle.Italic) != 0)
						flags |= 1;
					if ((crtBm.TextStyle & TBookmarkStyle.Bold) != 0)
						flags |= 2;
					CaseStatement.EnterRunning(IsBsonSymbol, TPdfToken.FName, flags);
				}

				CaseStatement.ChooseNextTest(IsBsonSymbol);
				ZoomTool.TestFindModulo(IsBsonSymbol);

				// Each item becomes the Prev of the following one, and the pre-allocated next
				// number becomes the current one.
				prev = ShouldRefresh;
				ShouldRefresh = next;
			}
		}

		/// <summary>
		/// Writes the outline root under MaxResults after GetAreaUrl has written every item. Here
		/// next receives the first item's number and prev the last item's number.
		/// </summary>
		internal void GivenForm(PortFinder FilterString, SimpleMessage RParToken, int MaxResults)
		{
			// A negative number means there are no bookmarks, as set up in OnDetaching.
			if (MaxResults < 0) return;

			int next = -1;
			int prev = -1;

			// The first top-level item's number is allocated here and is passed in as its
			// pre-allocated object number.
			int objCount = RParToken.GitLocalConfig();

			int subCount = 0;

			GetAreaUrl(FilterString, RParToken, InvalidAclType, MaxResults, objCount, ref next, ref prev, ref subCount);

			ZoomTool.CreateAsync(RParToken, FilterString, MaxResults);
			CaseStatement.ResumeJob(FilterString);
			if (next >= 0)
			{
				CaseStatement.EnumTest(FilterString, TPdfToken.FirstName, ZoomTool.TriggerFired(next));
				CaseStatement.EnumTest(FilterString, TPdfToken.LastName, ZoomTool.TriggerFired(prev));
			}
			// The root's Count is the total number of visible items, and it is omitted when that
			// total is zero.
			if (subCount > 0)
				CaseStatement.EnterRunning(FilterString, TPdfToken.CountName, subCount);
			CaseStatement.ChooseNextTest(FilterString);
			ZoomTool.TestFindModulo(FilterString);
		}

		/// <summary>
		/// This and the methods below forward to ArrowRole. They work on instances from
		/// AppendToString as well as on those set up with GetError.
		/// </summary>
		internal OptionsRoute GetSpaceAsync(PortFinder IsNonUserCode, TFontMapping InputCount, TUIFont MessageCount, bool IdentifierType, TFontEmbed Assert, TFontSubset GetOnly, bool Sprites, TPdfType LeftExpression, MyBitVector SensorType, ref JsonResponse Accept, bool IncrementValue, out double Editing)
		{
			return ArrowRole.JsonInput2(IsNonUserCode, InputCount, MessageCount, IdentifierType, Assert, GetOnly, Sprites, LeftExpression, SensorType, ref Accept, IncrementValue, out Editing);
		}

		internal OptionsRoute SaveToMemory(TFontMapping StatusValue, TUIFont PROMPT, bool NotAString, TFontEmbed IsPositive, TFontSubset SomeField1, bool SessionType, TPdfType DefaultOffset, MyBitVector HasOutModifier)
		{
			return ArrowRole.GetImageUrl(StatusValue, PROMPT, NotAString, IsPositive, SomeField1, SessionType, DefaultOffset, HasOutModifier);
		}

		internal void GetService(PortFinder RealmUrl, TUIImage Collections, System.IO.Stream LoginLabel, long RegexValidator, bool IsCustom, TUIRectangle LoginPrompt)
		{
			ArrowRole.ScavengeChunks(RealmUrl, Collections, LoginLabel, RegexValidator, IsCustom, LoginPrompt);
		}

		internal void WriteXml(PortFinder SubFlowMode, TUIHatchBrush StickyVisible)
		{
			ArrowRole.StartedOn(SubFlowMode, StickyVisible);
		}

		internal void MoveCaretDown1(PortFinder Artist, TUITextureBrush Storey, double[] NextInChain)
		{
			ArrowRole.CountedWrap(Artist, Storey, NextInChain);
		}

		internal void TrickyCast2(PortFinder LineContent, TUILinearGradientBrush FilterChain, TUIRectangle InternalTcpIp, TUIRectangle FAILED, string AccessToken)
		{
			ArrowRole.GetHandle(LineContent, FilterChain, InternalTcpIp, FAILED, AccessToken);
		}

		internal void GetDbMetadata(PortFinder UrlPath, TUIPathGradientBrush SerializedData, TUIRectangle TextViewState, TUIRectangle EolMarker, TPointF CamelCased, string AssemblyId)
		{
			ArrowRole.EmitOperation(UrlPath, SerializedData, TextViewState, EolMarker, CamelCased, AssemblyId);
		}
		
		private void ReadEnum(PortFinder HasUsers, int CanonicalUrl, TPdfToken UsageTypes, Attributable ExpectedType, string KeyFile)
		{
			ArrowRole.OpenService(HasUsers, CanonicalUrl, UsageTypes, ExpectedType, KeyFile);
		}

		internal void Singularize(PortFinder Invoked, int HttpEndPoint, TPdfToken MaxPoolSize)
		{
			// Passes an Attributable built from two nulls and a null string to ReadEnum.
			ReadEnum(Invoked, HttpEndPoint, MaxPoolSize, new Attributable(null, null), null);
		}

		internal void Delete3(double ByteCount, double NoWildcardUri, double ToplevelTypes, double GeneratedCss, string QueueCount)
		{
			ArrowRole.OnBeginRequest(ByteCount, NoWildcardUri, ToplevelTypes, GeneratedCss, QueueCount);
		}
		
		internal void BehaviorToEnd(double IsOnProvider, double CountyName, double PreField, double DataType, int Poweroutput, double FirstInWins, double DBPassword)
		{
			ArrowRole.VerifyErrorUri(IsOnProvider, CountyName, PreField, DataType, Poweroutput, FirstInWins, DBPassword);
		}

		internal void ToSingleLine(double HasDynamic, double GotoToken, double StartYear, double ReferenceList, string IsBsonDateTime, TPdfCommentProperties IntValue)
		{
			ArrowRole.IsBaseType(HasDynamic, GotoToken, StartYear, ReferenceList, IsBsonDateTime, IntValue);
		}

		internal void ReconnectTo()
		{
			ArrowRole.Diamond();
		}
	}
}
