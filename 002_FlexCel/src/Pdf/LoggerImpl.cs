/*
 * Writes the document-level parts of a PDF: page content streams, the catalog, outlines
 * (bookmarks) and embedded file attachments, with object numbers taken from RemapMany on the
 * DifferentItem2. StartEditing must run first, because it creates the helper objects the other
 * members use. OnLoggingIn starts a page stream and ShouldBeNull closes it, and HeaderMotion calls
 * both to move to the next page. CreateWithName then closes the last page, reserves numbers for
 * the outline root and the attachment objects, writes the catalog that refers to them, and writes
 * those objects afterwards. The drawing members only pass their arguments on to IsAdded.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class LoggerImpl : CommandHandler
	{
		#region Variables
		/// <summary>
		/// Object number that receives the byte length of the current page content stream; set in
		/// OnLoggingIn and filled in by ShouldBeNull.
		/// </summary>
		private int IssueWrite;
		/// <summary>
		/// Copied into Widget1.PortType while a stream body is written, and passed to the
		/// stream-header writers; fixed at construction.
		/// </summary>
		private readonly bool AssetReference;
		
		/// <summary>
		/// Widget1.BooleanValue read just after a page stream starts; subtracted from
		/// NewSizeRequest to get the stream length.
		/// </summary>
		private long ConnProto;
		private long NewSizeRequest;
		
		
		/// <summary>
		/// Receives most of the work; created with page 0 by Equality2 and again, from the second
		/// number reserved, by StartEditing.
		/// </summary>
		private TCoverageFormat1 IsAdded;
		/// <summary>
		/// Top-level bookmarks. An outline tree is written only when this list is not empty.
		/// </summary>
		internal TBookmarkList PathComparer;
		
		
		/// <summary>
		/// Chooses the catalog page mode in CreateWithName; values that are not listed leave it as
		/// TPdfToken.None.
		/// </summary>
		internal TPageLayout Connecting;
		internal TPageLayoutDisplay IconRect;
		/// <summary>
		/// When set, Except turns it into a destination string that is passed to the catalog as the
		/// open action.
		/// </summary>
		internal TPdfDestination TrueStatement;

		/// <summary>
		/// First object number reserved by StartEditing; later passed to the catalog writer.
		/// </summary>
		internal int ControlCTrap;
		private SharpTreeView Descendants;
		private MyEndpoints IsDateTime;
		private VariableInfo Second;
		private ErrorCodeProc UNCHECKED;

		#endregion
		
		/// <summary>
		/// Only sets the flag and the bookmark list. The page helpers stay null until StartEditing
		/// runs.
		/// </summary>
		internal LoggerImpl(bool EnumProperty)
		{
			AssetReference = EnumProperty;
			PathComparer = new TBookmarkList();
		}

		/// <summary>
		/// Builds an instance with AssetReference false and IsAdded made for page 0, without the
		/// page helpers, so members that use Descendants, UNCHECKED, IsDateTime or Second need
		/// StartEditing first.
		/// </summary>
		internal static LoggerImpl Equality2(ResultValue RequestedUrl, ChildClass OutputCache)
		{
			var Result = new LoggerImpl(false);
			Result.IsAdded = new TCoverageFormat1(0, RequestedUrl, false, OutputCache);

			return Result;
		}

		#region Pages

		#region Private
		/// <summary>
		/// Reads Descendants, which is null until StartEditing has run.
		/// </summary>
		internal int HasChildren
		{
			get 
			{
				return Descendants.Disposed;
			}
		}

		/// <summary>
		/// Order matters: two numbers are taken from RemapMany, the first kept in ControlCTrap and
		/// the second given to the new IsAdded. The helpers are then created fresh and OnLoggingIn
		/// opens the first page stream, so this must come before any page content.
		/// </summary>
		internal void StartEditing(Widget1 Battery, DifferentItem2 VersionMinor, TPaperDimensions Representation, TPdfSignature NotRequired, ResultValue EventSourcing, ChildClass TargetProperty, IPdfTagActions CommitID)
		{
			ControlCTrap = VersionMinor.RemapMany();
			int CurrentUtf16 = VersionMinor.RemapMany();
			IsAdded = new TCoverageFormat1(CurrentUtf16, EventSourcing, AssetReference, TargetProperty);
			Descendants = new SharpTreeView();
			UNCHECKED = new ErrorCodeProc(NotRequired);
			IsDateTime = new MyEndpoints();

			Second = new VariableInfo();
			OnLoggingIn(Battery, VersionMinor, Representation);
		}

		#region Catalog
			/// <summary>
			/// Closes the last page, then writes the catalog and every object it points to. Numbers
			/// for the outline root and the attachment objects are reserved before the catalog is
			/// written, so it can refer to objects that are only written afterwards.
			/// </summary>
			internal void CreateWithName(Widget1 AddressExample, DifferentItem2 HasSecurity, TPdfProperties Values1, TPdfSignature IsSorted, bool ThrowToken, TPdfType CorAppDomain2, string BuildingEngine, IPdfTagActions ErrorReporting, PInvoke ExitFlag)
			{
				// Closes the open page stream (and runs page tagging when ErrorReporting is set)
				// before anything else is written.
				ShouldBeNull(AddressExample, HasSecurity, ErrorReporting);
				if (ErrorReporting != null) CheckFloat(AddressExample, HasSecurity, ErrorReporting);

				TPdfToken PageMode = TPdfToken.None;
				switch (Connecting)
				{
					case TPageLayout.Outlines:
						PageMode = TPdfToken.UseOutlinesName;
						break;
					case TPageLayout.Thumbs:
						PageMode = TPdfToken.UseThumbsName;
						break;
					case TPageLayout.FullScreen:
						PageMode = TPdfToken.FullScreenName;
						break;
					case TPageLayout.OptionalContent:
						PageMode = TPdfToken.UseOCName;
						break;
					case TPageLayout.AttachmentPanel:
						PageMode = TPdfToken.UseAttachmentsName;
						break;
					default:
						break;
				}

				TPdfToken PageLayout = TPdfToken.None;
				// Maps the page layout the same way; unlisted values leave it as None.
				switch (IconRect)
				{
					case TPageLayoutDisplay.SinglePage:
						PageLayout = TPdfToken.SinglePageName;
						break;
					case TPageLayoutDisplay.OneColumnContinuous:
						PageLayout = TPdfToken.OneColumnName;
						break;
					case TPageLayoutDisplay.TwoColumnContinuousLeft:
						PageLayout = TPdfToken.TwoColumnLeftName;
						break;
					case TPageLayoutDisplay.TwoColumnContinuousRight:
						PageLayout = TPdfToken.TwoColumnRightName;
						break;
					case TPageLayoutDisplay.TwoPageLeft:
						PageLayout = TPdfToken.TwoPageLeftName;
						break;
					case TPageLayoutDisplay.TwoPageRight:
						PageLayout = TPdfToken.TwoPageRightName;
						break;
					default:
						break;
				}

				string OpenActions = null;
				if (TrueStatement != null) OpenActions = this.Except(TrueStatement);

				int MarshalType = -1;
				// The outline root number is reserved only when bookmarks exist. It stays -1
				// otherwise, which makes DefineMethods return at once.
				if (PathComparer.Count > 0) MarshalType = HasSecurity.RemapMany();
				int EmbeddedRef;
				// Writes the attachment name tree and gives back, through EmbeddedRef, the first
				// number of the file-spec block; both results are -1 when there are no
				// attachments.
				int FileList = SetOutput(AddressExample, HasSecurity, ExitFlag, CorAppDomain2, out EmbeddedRef);
				int First = -1;
				// An extra array of the same file-spec references is written only when attachments
				// exist. For example, with EmbeddedRef 40 and 3 files it holds 40, 41 and 42.
				if (EmbeddedRef > 0 && ExitFlag.Browser > 0) First = Described(AddressExample, HasSecurity, EmbeddedRef, ExitFlag.Browser);

				bool WriteXfa = ErrorReporting != null;

				//Catalog
				DateTime BeginTime = GatesSample.AddCollection();

				// The number for the tagging structure is taken only when ErrorReporting is set;
				// otherwise -1 is passed to the catalog.
				int Last = WriteXfa ? Second.UnclosedTest(HasSecurity) : -1;
				MyTarget.LayerPush(AddressExample, HasSecurity, ControlCTrap, IsAdded.ReceivedTotal, MarshalType, UNCHECKED.PerformSearch(HasSecurity), IsDateTime.ShowArticles(AddressExample, HasSecurity, UNCHECKED.Iterate(AddressExample, HasSecurity)), Last
					, PageMode, PageLayout, OpenActions, WriteXfa, ThrowToken, CorAppDomain2, Values1, BuildingEngine, BeginTime, FileList, First);
				// Objects whose numbers the catalog already refers to are written after it:
				// IsAdded data, the outline tree, the Descendants data stamped with the same
				// BeginTime, and the IsDateTime and tagging objects.
				IsAdded.Refresh(AddressExample, HasSecurity, UNCHECKED);
				DefineMethods(AddressExample, HasSecurity, MarshalType);
				Descendants.GetEndToken(AddressExample, HasSecurity, Values1, BeginTime);

				IsDateTime.SetServiceName(AddressExample, HasSecurity, UNCHECKED.Iterate(AddressExample, HasSecurity));

				if (WriteXfa) Second.ParseAstType(AddressExample, HasSecurity, IsAdded, ErrorReporting);

				// Runs last, with the result of IsAdded.ParseNextToken for the signature.
				UNCHECKED.HandleGrouping(AddressExample, HasSecurity, IsAdded.ParseNextToken(IsSorted));
			}

				/// <summary>
				/// Writes one new object holding an array of Existing references, numbered
				/// IsEmptyChanged to IsEmptyChanged+Existing-1, and returns that object's number.
				/// </summary>
				private int Described(Widget1 InitLocals, DifferentItem2 GitCommitId, int IsEmptyChanged, int Existing)
				{
					int Result = GitCommitId.RemapMany();
					IconCache.GoNext(GitCommitId, InitLocals, Result);

					LeafEnumerate.TestUsername(InitLocals, TPdfTokens.GetString(TPdfToken.OpenArray));
					for (int i = 0; i < Existing; i++)
					{
						LeafEnumerate.VisitChoice(InitLocals, IconCache.MapWithRemap2(IsEmptyChanged + i));
					}
					LeafEnumerate.VisitChoice(InitLocals, TPdfTokens.GetString(TPdfToken.CloseArray));
					IconCache.TestFalse(InitLocals);

					return Result;
				}

				/// <summary>
				/// Returns -1 and leaves DataSubtypeId at -1 when there are no attachments. It
				/// throws for PDF/A-1 and PDF/A-2 targets, which do not allow embedded files.
				/// Otherwise it writes a dictionary whose EmbeddedFiles entry points to a names
				/// object, then fills that names object.
				/// </summary>
				private int SetOutput(Widget1 TargetUri, DifferentItem2 LineCount, PInvoke NullTwo, TPdfType IsShiftMasked, out int DataSubtypeId)
				{
					DataSubtypeId = -1;
					if (NullTwo.Browser == 0) return -1;
					if (IsShiftMasked == TPdfType.PDFA1 || IsShiftMasked == TPdfType.PDFA2) PdfMessages.ThrowException(PdfErr.CannotAttachFilesInPDFA1OrA2);

					
					int Result = LineCount.RemapMany();
					IconCache.GoNext(LineCount, TargetUri, Result);
					OAuthChannel.UpdatePosition(TargetUri);
						// Reserved here but written after the dictionary that refers to it is
						// closed.
						int EmbeddedFilesDict = LineCount.RemapMany();   //FileList
						OAuthChannel.EditSeat(TargetUri, TPdfToken.EmbeddedFilesName, IconCache.MapWithRemap2(EmbeddedFilesDict));
						OAuthChannel.ShiftByte(TargetUri);
					IconCache.TestFalse(TargetUri);

					IconCache.GoNext(LineCount, TargetUri, EmbeddedFilesDict);
					var EmbeddedFiles = NullTwo.IListAdd();

					OAuthChannel.UpdatePosition(TargetUri);
						// The references below use DataSubtypeId + i, so the numbers from
						// Parenthesized are treated as a run in a row; with 2 files and a base of
						// 50, the entries point to 50 and 51.
						DataSubtypeId = LineCount.Parenthesized(EmbeddedFiles.Length);
						LeafEnumerate.TestUsername(TargetUri, TPdfTokens.GetString(TPdfToken.NamesName));
						LeafEnumerate.TestUsername(TargetUri, TPdfTokens.GetString(TPdfToken.OpenArray));
						for (int i = 0; i < EmbeddedFiles.Length; i++)
						{
							// Each name is written just before its reference, giving the
							// name/reference pairs of the Names array.
							TargetUri.GetNames(EmbeddedFiles[i].CanceledText);
							LeafEnumerate.VisitChoice(TargetUri, " " + IconCache.MapWithRemap2(DataSubtypeId + i));
						}
						LeafEnumerate.VisitChoice(TargetUri, TPdfTokens.GetString(TPdfToken.CloseArray));
						OAuthChannel.ShiftByte(TargetUri);
					IconCache.TestFalse(TargetUri);

					// The file-spec objects are written only after the names array that refers to
					// them is done.
					AssertOutput(TargetUri, LineCount, DataSubtypeId, EmbeddedFiles, NullTwo);
					return Result;
				}
				/// <summary>
				/// Writes one file-spec dictionary per attachment at number FullLength + i,
				/// matching the references in the names array. Each one points to a newly reserved
				/// embedded-file object, which PerformPaste then writes.
				/// </summary>
				private void AssertOutput(Widget1 TargetFolder, DifferentItem2 VersionMajor, int FullLength, JsonBuffer[] InstructFile, PInvoke ModifierType)
				{
					for (int i = 0; i < InstructFile.Length; i++)
					{
						int EmbeddedFileWrapped = FullLength + i;
						IconCache.GoNext(VersionMajor, TargetFolder, EmbeddedFileWrapped);
						OAuthChannel.UpdatePosition(TargetFolder);
							OAuthChannel.LoadSettings(TargetFolder, TPdfToken.TypeName, TPdfToken.FilespecName);
							OAuthChannel.LogonUser(TargetFolder, TPdfToken.FName, InstructFile[i].Errors);
							LeafEnumerate.TestUsername(TargetFolder, TPdfTokens.GetString(TPdfToken.UFName) + " ");
							TargetFolder.GetNames(InstructFile[i].CanceledText);

						// The attachment data is looked up by the same name that was written as F.
						OptionInfo eia = ModifierType[InstructFile[i].Errors];
						// A description is written only when the text is not null or empty.
						if (!string.IsNullOrEmpty(eia.RecOEM)) OAuthChannel.LogonUser(TargetFolder, TPdfToken.DescName, eia.RecOEM);

							//EmbeddedFile
							int EmbeddedFile = VersionMajor.RemapMany();
							LeafEnumerate.TestUsername(TargetFolder, TPdfTokens.GetString(TPdfToken.EFName));

							OAuthChannel.UpdatePosition(TargetFolder);
								OAuthChannel.EditSeat(TargetFolder, TPdfToken.FName, IconCache.MapWithRemap2(EmbeddedFile));
								OAuthChannel.ShiftByte(TargetFolder);
							// An attachment kind not listed here writes no AFRelationship entry.
							switch (eia.SourceFile)
							{
								case TPdfAttachmentKind.Source:
									OAuthChannel.LoadSettings(TargetFolder, TPdfToken.AFRelationshipName, TPdfToken.SourceName);
									break;
								case TPdfAttachmentKind.Data:
									OAuthChannel.LoadSettings(TargetFolder, TPdfToken.AFRelationshipName, TPdfToken.DataName);
									break;
								case TPdfAttachmentKind.Alternative:
									OAuthChannel.LoadSettings(TargetFolder, TPdfToken.AFRelationshipName, TPdfToken.AlternativeName);
									break;
								case TPdfAttachmentKind.Supplement:
									OAuthChannel.LoadSettings(TargetFolder, TPdfToken.AFRelationshipName, TPdfToken.SupplementName);
									break;
								case TPdfAttachmentKind.Unspecified:
									OAuthChannel.LoadSettings(TargetFolder, TPdfToken.AFRelationshipName, TPdfToken.UnspecifiedName);
									break;
							}
							OAuthChannel.ShiftByte(TargetFolder);
						IconCache.TestFalse(TargetFolder);

						PerformPaste(TargetFolder, VersionMajor, EmbeddedFile, InstructFile[i].Errors, eia);
					}

				}
				/// <summary>
				/// Writes the stream object CamelCased with its header, and reserves two numbers.
				/// One, EmbeddedFileParams, later holds the stream's written byte count; the other,
				/// EmbeddedFileStream, is the Params entry and gets its Size and ModDate from
				/// Define.
				/// </summary>
				private void PerformPaste(Widget1 Operands, DifferentItem2 Configure, int CamelCased, string DateEntered, OptionInfo TabsToSpaces)
				{
					IconCache.GoNext(Configure, Operands, CamelCased);
					int EmbeddedFileParams = Configure.RemapMany();
					int EmbeddedFileStream = Configure.RemapMany();
					var Pairs = new List<TPdfToken>();
					var Values = new List<string>();

					Pairs.Add(TPdfToken.TypeName);
					Values.Add(TPdfTokens.GetString(TPdfToken.EmbeddedFileName));
					// Subtype is added only when the text is not null or empty, and it is escaped
					// by RelocateSymURL after a leading slash.
					if (!string.IsNullOrEmpty(TabsToSpaces.DropData))
					{
						Pairs.Add(TPdfToken.SubtypeName);
						Values.Add("/" + RemoveAssembly.RelocateSymURL(TabsToSpaces.DropData));
					}
					Pairs.Add(TPdfToken.ParamsName);
					Values.Add(IconCache.MapWithRemap2(EmbeddedFileStream));
					XmlMockAdapter.ResolveMember(Operands, EmbeddedFileParams, AssetReference, Pairs.ToArray(), Values.ToArray());

					// BooleanValue is read before and after the body; the difference is the number
					// of bytes actually written to the stream.
					long stPre = Operands.BooleanValue;
					bool WasEncrypting = Operands.PortType;
					long BytesWritten;
					// PortType is set to AssetReference only while the attachment body is written.
					// The finally block puts back the earlier value even if writing throws, so
					// later output is not affected.
					try
					{
						Operands.PortType = AssetReference;
						TPdfAttachmentWriter tpaw = new TPdfAttachmentWriter(DateEntered, Operands);
						TabsToSpaces.NotIntercepted(tpaw);
						// The byte count reported by the attachment writer, which can differ from
						// the stream length stPost - stPre; it is later written as Size.
						BytesWritten = tpaw.BytesWritten;
					}
					finally
					{
						Operands.PortType = WasEncrypting;
					}

					long stPost = Operands.BooleanValue;
					XmlMockAdapter.RowSeparator(Operands);

					IconCache.TestFalse(Operands);

					IconCache.GoNext(Configure, Operands, EmbeddedFileParams);
					// Fills the number reserved for the stream length, formatted with the
					// invariant culture so no locale separators get in.
					LeafEnumerate.VisitChoice(Operands, (stPost - stPre).ToString(System.Globalization.CultureInfo.InvariantCulture));
					IconCache.TestFalse(Operands);

					Define(Operands, Configure, EmbeddedFileStream, TabsToSpaces, BytesWritten);
				}
				/// <summary>
				/// Writes the params dictionary: Size from the writer's byte count, and ModDate
				/// only when the date is later than DateTime.MinValue.
				/// </summary>
				private void Define(Widget1 AutoPostBack, DifferentItem2 OldNode, int ChunksCount, OptionInfo StickyVisible, long SomeBoolean)
				{
					IconCache.GoNext(OldNode, AutoPostBack, ChunksCount);
					OAuthChannel.UpdatePosition(AutoPostBack);
					OAuthChannel.EditSeat(AutoPostBack, TPdfToken.SizeName, LeafSkip.ReadSize(SomeBoolean));
					if (StickyVisible.EchoInput > DateTime.MinValue) OAuthChannel.EditSeat(AutoPostBack, TPdfToken.ModDateName, GatesSample.InvocableRule(StickyVisible.EchoInput));

					OAuthChannel.ShiftByte(AutoPostBack);
					IconCache.TestFalse(AutoPostBack);
				}
			#endregion

			internal void TestOneInt32(Widget1 IdConvention)
			{
				UNCHECKED.TestAddRange(IdConvention);
			}
		#endregion

		#region Common
		/// <summary>
		/// Closes the page stream that OnLoggingIn opened: NewCoClass runs, PortType is cleared,
		/// the end position is read, and the stream is closed. The length NewSizeRequest -
		/// ConnProto is then written into object IssueWrite; for example, a start of 1200 and an
		/// end of 1650 gives 450. Tagging runs only when IsOverride is not null.
		/// </summary>
		internal void ShouldBeNull(Widget1 InnerRule, DifferentItem2 EndColor, IPdfTagActions IsOverride)
		{
			InnerRule.NewCoClass();
			InnerRule.PortType = false;
			NewSizeRequest = InnerRule.BooleanValue;
			XmlMockAdapter.RowSeparator(InnerRule);
			IconCache.TestFalse(InnerRule);

			IconCache.GoNext(EndColor, InnerRule, IssueWrite);
			LeafEnumerate.VisitChoice(InnerRule, (NewSizeRequest - ConnProto).ToString(System.Globalization.CultureInfo.InvariantCulture));
			IconCache.TestFalse(InnerRule);
		
			if (IsOverride != null) WaitAsync(InnerRule, EndColor, IsOverride);
		}

		/// <summary>
		/// Wraps the tag pass between OpenText and UnDeleteFolder. The value from Ctx.TryHandleUndo
		/// is handed back to IsAdded after TagsInPage has run.
		/// </summary>
		private void WaitAsync(Widget1 HomePath, DifferentItem2 Variance, IPdfTagActions Schedules)
		{
			HomePath.OpenText(Variance);
			var Ctx = new SkillEvent(HomePath, Variance, Second, IsAdded.GetEventProps(IsAdded.ReaderStrategy));

			Schedules.TagsInPage(IsAdded.ReaderStrategy, Ctx);

			int AeUpsid = Ctx.TryHandleUndo();
			IsAdded.HasValues(AeUpsid);

			HomePath.UnDeleteFolder(Variance);
		}


		/// <summary>
		/// Same bracket as WaitAsync, but runs the document-level TagsTeardown on a TextAlignment
		/// that shares Second.
		/// </summary>
		private void CheckFloat(Widget1 Descrption, DifferentItem2 Clippy, IPdfTagActions Hasher)
		{
			Descrption.OpenText(Clippy);

			TextAlignment DifferentItem = new TextAlignment(Descrption, Clippy, Second);
			Hasher.TagsTeardown(DifferentItem);

			Descrption.UnDeleteFolder(Clippy);
		}


		/// <summary>
		/// Reserves two numbers that go to IsAdded.Logical2 with the paper size, then opens object
		/// PageContainer as a stream. The stream's header refers to a newly reserved IssueWrite,
		/// because the length is known only at ShouldBeNull. ConnProto is read after PortType is
		/// set, so the length counts only the body.
		/// </summary>
		private void OnLoggingIn(Widget1 FooterView, DifferentItem2 ReadEmailIndex, TPaperDimensions AccountKey)
		{
			int PageList = ReadEmailIndex.RemapMany();
			int PageContainer = ReadEmailIndex.RemapMany();
			IsAdded.Logical2(PageList, PageContainer, AccountKey);

			IconCache.GoNext(ReadEmailIndex, FooterView, PageContainer);
			IssueWrite = ReadEmailIndex.RemapMany();

			XmlMockAdapter.EvaluateAsInt(FooterView, IssueWrite, AssetReference);

			FooterView.PortType = AssetReference;
			ConnProto = FooterView.BooleanValue;

		}

		/// <summary>
		/// Ends the current page and starts the next one, in that order, because both use the same
		/// IssueWrite and ConnProto fields.
		/// </summary>
		internal void HeaderMotion(Widget1 TryEnd, DifferentItem2 ConnectionType, TPaperDimensions TargetPort, IPdfTagActions NamespaceURI)
		{
			ShouldBeNull(TryEnd, ConnectionType, NamespaceURI);
			this.OnLoggingIn(TryEnd, ConnectionType, TargetPort);
		}

		/// <summary>
		/// Builds a destination array string from a reference to the target page. Fit has no
		/// parameters, FitH and FitV get null, and Zoom writes X, Y and zoom. Any other option
		/// gives XYZ with three nulls.
		/// </summary>
		internal string Except(TPdfDestination IsNestedPublic)
		{
			var PageRef = IconCache.MapWithRemap2(IsAdded.GetEventProps(IsNestedPublic.PageNumber));

			switch (IsNestedPublic.ZoomOptions)
			{
				case TZoomOptions.Fit:
					return TPdfTokens.GetString(TPdfToken.OpenArray) + PageRef + TPdfTokens.GetString(TPdfToken.FitName) + TPdfTokens.GetString(TPdfToken.CloseArray);
					
				case TZoomOptions.FitH:
					return TPdfTokens.GetString(TPdfToken.OpenArray) + PageRef + TPdfTokens.GetString(TPdfToken.FitHName) + " null" + TPdfTokens.GetString(TPdfToken.CloseArray);
					
				case TZoomOptions.FitV:
					return TPdfTokens.GetString(TPdfToken.OpenArray) + PageRef + TPdfTokens.GetString(TPdfToken.FitVName) + " null" + TPdfTokens.GetString(TPdfToken.CloseArray);
					
				case TZoomOptions.Zoom:
					return TPdfTokens.GetString(TPdfToken.OpenArray) + PageRef + TPdfTokens.GetString(TPdfToken.XYZName) + " "
						+ this.CheckNode(IsNestedPublic.X) + " "
						+ this.CheckNode(IsNestedPublic.Y) + " "
						+ this.CheckNode(IsNestedPublic.Zoom) + TPdfTokens.GetString(TPdfToken.CloseArray);
						
				default:
					return TPdfTokens.GetString(TPdfToken.OpenArray) + PageRef + TPdfTokens.GetString(TPdfToken.XYZName) + " null null null" + TPdfTokens.GetString(TPdfToken.CloseArray);
			}
		}

		/// <summary>
		/// A negative value becomes the token null, so X = -1 with Y = 700 is written as "null
		/// 700".
		/// </summary>
		private string CheckNode(double TabSize)
		{
			if (TabSize < 0) return "null";

			return LeafSkip.TranslateEvent(TabSize);

		}
		#endregion

		#region Bookmarks
			/// <summary>
			/// Writes one level of outline items and recurses into children. MaxLength is the
			/// current item's number, and it is moved to the Next number reserved for the following
			/// sibling, so siblings link through Prev and Next. Localization keeps the first item
			/// written, TableMappings ends as the last item's number, and FlipHorizontal counts the
			/// items.
			/// </summary>
			internal void SetNewModifier(Widget1 SummaryEvents, DifferentItem2 ILRange, TBookmarkList MojePrezime, int AskForAttendee, int MaxLength, ref int Localization, ref int TableMappings, ref int FlipHorizontal)
			{
				int Prev = -1;
				for (int i = 0; i < MojePrezime.Count; i++)
				{
					TBookmark Bookmark = MojePrezime[i];
					// Each item counts once. Open children are added after the recursive call;
					// with 2 items and the second having 3 open children, the count is 5.
					FlipHorizontal++;

					int Next = -1;
					// The next sibling's number is reserved before the children, so it is known
					// when this item's Next entry is written.
					if (i < MojePrezime.Count - 1) Next = ILRange.RemapMany();

					int Last;
					int First = -1;
					int Children = 0;
					TableMappings = MaxLength;
					// Set only once, the first time through, so the parent's First entry points to
					// the first item.
					if (Localization == -1) Localization = MaxLength;

					if (Bookmark.Heads.Count > 0)
					{
						First = ILRange.RemapMany();

						Last = -1;
						// The child list is written with this item as parent and First as the
						// child's starting number; Last and Children come back through ref.
						this.SetNewModifier(SummaryEvents, ILRange, Bookmark.Heads, MaxLength, First, ref Localization, ref Last, ref Children);
						if (!Bookmark.ChildrenCollapsed) FlipHorizontal += Children;
					}
					else Last = -1;


					//BookmarkDictionary
					IconCache.GoNext(ILRange, SummaryEvents, MaxLength);
					OAuthChannel.UpdatePosition(SummaryEvents);
					OAuthChannel.LogonUser(SummaryEvents, TPdfToken.TitleName, Bookmark.Title);
					OAuthChannel.EditSeat(SummaryEvents, TPdfToken.ParentName, IconCache.MapWithRemap2(AskForAttendee));
					
					if (Prev >= 0) OAuthChannel.EditSeat(SummaryEvents, TPdfToken.PrevName, IconCache.MapWithRemap2(Prev));
					if (Next >= 0) OAuthChannel.EditSeat(SummaryEvents, TPdfToken.NextName, IconCache.MapWithRemap2(Next));
					if (First >= 0) OAuthChannel.EditSeat(SummaryEvents, TPdfToken.FirstName, IconCache.MapWithRemap2(First));
					if (Last >= 0) OAuthChannel.EditSeat(SummaryEvents, TPdfToken.LastName, IconCache.MapWithRemap2(Last));
					if (Children > 0) 
					{
						// A collapsed item stores a negative Count, which marks it as closed in
						// PDF outlines; its children are then left out of the parent's count.
						if (Bookmark.ChildrenCollapsed) OAuthChannel.ExistingEvent(SummaryEvents, TPdfToken.CountName, 0 - Children);
						else OAuthChannel.ExistingEvent(SummaryEvents, TPdfToken.CountName, Children);
					}
					if (Bookmark.Destination != null) OAuthChannel.EditSeat(SummaryEvents, TPdfToken.DestName, this.Except(Bookmark.Destination));
					// A color is written only when it is not black (all three parts 0).
					if (Bookmark.TextColor.R != 0 || Bookmark.TextColor.G != 0 || Bookmark.TextColor.B != 0) OAuthChannel.EditSeat(SummaryEvents, TPdfToken.CName, TPdfTokens.GetString(TPdfToken.OpenArray) + LeafSkip.InitializeAll(Bookmark.TextColor) + TPdfTokens.GetString(TPdfToken.CloseArray));

					if (Bookmark.TextStyle != TBookmarkStyle.Normal) 
					{
						var Flags = 0;
						// Flag bits of the outline F entry: 1 for italic and 2 for bold, so bold
						// italic gives 3.
						if ((Bookmark.TextStyle & TBookmarkStyle.Italic) != 0) Flags |= 0x1;
						if ((Bookmark.TextStyle & TBookmarkStyle.Bold) != 0) Flags |= 0x2;

						OAuthChannel.ExistingEvent(SummaryEvents, TPdfToken.FName, Flags);
					}

					OAuthChannel.ShiftByte(SummaryEvents);
					IconCache.TestFalse(SummaryEvents);
					
					// Moves on; after the last item MaxLength becomes -1, which the loop never
					// uses.
					Prev = MaxLength;
					MaxLength = Next;
				}
			}

			/// <summary>
			/// Does nothing when CloseOutput is negative, meaning no outline root was reserved.
			/// Otherwise it writes every item first and then the root object, whose First, Last and
			/// Count come from the ref values the recursion filled in.
			/// </summary>
			internal void DefineMethods(Widget1 TiltFactor, DifferentItem2 Member3, int CloseOutput)
			{
				if (CloseOutput < 0) return;

				int First = -1;
				int Last = -1;
				int MyWriterGenCaller = Member3.RemapMany();
				int OutlineCount = 0;
				// The root number is passed as the parent of the top-level items, and a newly
				// reserved number is given to the first item.
				this.SetNewModifier(TiltFactor, Member3, PathComparer, CloseOutput, MyWriterGenCaller, ref First, ref Last, ref OutlineCount);

				//Outlines
				IconCache.GoNext(Member3, TiltFactor, CloseOutput);
				OAuthChannel.UpdatePosition(TiltFactor);

				// First is at or above 0 only when at least one item was written.
				if (First >= 0)
				{
					OAuthChannel.EditSeat(TiltFactor, TPdfToken.FirstName, IconCache.MapWithRemap2(First));
					OAuthChannel.EditSeat(TiltFactor, TPdfToken.LastName, IconCache.MapWithRemap2(Last));
				}

				if (OutlineCount > 0)
				{
					OAuthChannel.ExistingEvent(TiltFactor, TPdfToken.CountName, OutlineCount);
				}

				OAuthChannel.ShiftByte(TiltFactor);
				IconCache.TestFalse(TiltFactor);
			}
		#endregion

		#endregion

		#region Graphics

			#region Visitor

				/// <summary>
				/// Passes its arguments on to IsAdded and returns its result, including the ref and
				/// out values.
				/// </summary>
				internal IdMap4 DoVisiting(Widget1 Search, TFontMapping Weight, TUIFont Updated, bool Previous, TFontEmbed PassedModules, TFontSubset RotateZoom, bool RequestedSeats, TPdfType MarkerType, SiblingType IsNoMangle, ref LogWriterUtils IncludeDeleted, bool EscapeChar, out double Modulo)
				{
					return IsAdded.GenShiftMask(Search, Weight, Updated, Previous, PassedModules, RotateZoom, RequestedSeats, MarkerType, IsNoMangle, ref IncludeDeleted, EscapeChar, out Modulo);
				}

				internal IdMap4 ClassNameTest(TFontMapping PauseRequested, TUIFont MatchCaseText, bool ResizeWithGrip, TFontEmbed EntireSurface, TFontSubset ColumnTemplate, bool SelectedItem, TPdfType ApiVersion, SiblingType NewLineType)
				{
					return IsAdded.UpdateUser(PauseRequested, MatchCaseText, ResizeWithGrip, EntireSurface, ColumnTemplate, SelectedItem, ApiVersion, NewLineType);
				}

				internal void Sequence(Widget1 CurrentPC, TUIImage TestStream, Stream CssRule, long MatchLength, bool ReferenceCount, TUIRectangle CurrentUser)
				{
					IsAdded.FocusItem(CurrentPC, TestStream, CssRule, MatchLength, ReferenceCount, CurrentUser);
				}

				internal void SetCurrentTool(Widget1 CanGet, TUIHatchBrush String1)
				{
					IsAdded.EvalAssign(CanGet, String1);
				}

				internal void DoSomeBigTests(Widget1 IsInMemory, TUITextureBrush CompileUnits, double[] MaxPageSize)
				{
					IsAdded.AddAsDetail(IsInMemory, CompileUnits, MaxPageSize);
				}

				internal void LoadChunk(Widget1 Selected, TUILinearGradientBrush ReferenceList, TUIRectangle DocumentLength, TUIRectangle XrdElements, string LookAhead)
				{
					IsAdded.ExitAppDomain(Selected, ReferenceList, DocumentLength, XrdElements, LookAhead);
				}

				internal void OnDeleted(Widget1 NonceStrength, TUIPathGradientBrush TranslationKey, TUIRectangle SelectionEnd, TUIRectangle IsFromFile, TPointF FooValueBar, string DataType)
				{
					IsAdded.CreateString(NonceStrength, TranslationKey, SelectionEnd, IsFromFile, FooValueBar, DataType);
				}

				private void SetFields
					(Widget1 Layers,
					int SpaRoom1,
					TPdfToken LineEnding,
					BsonUtils Allocation,
					string LogEvent)
				{
					IsAdded.SaveAs(Layers, SpaRoom1, LineEnding, Allocation, LogEvent);
				}
			#endregion

			#region Graphic State
				internal void ShowPreview(Widget1 CanonicalName, int Translator, TPdfToken IsUnknownBang)
				{
					// Passes an empty BsonUtils and a null string to SetFields, which hands them
					// on to IsAdded.SaveAs.
					this.SetFields(CanonicalName, Translator, IsUnknownBang, new BsonUtils(null, null), null);
				}

				internal void DisplaySetting(double ReplyEmails, double NumberTwo, double RoomType, double Precedence, string EndTag)
				{
					IsAdded.GetOperation(ReplyEmails, NumberTwo, RoomType, Precedence, EndTag);
				}

				internal void HomeIs(double Int64Value, double MaxQueueSize, double CanSplit, double Envelope, int BeginRegex, double ClientName, double ParseUseMaster)
				{
					IsAdded.PeekByte(Int64Value, MaxQueueSize, CanSplit, Envelope, BeginRegex, ClientName, ParseUseMaster);
				}

				internal void AddImport(double ImageFormats, double IsLiteral, double CurrentManager, double ExcludePaths, string AnimalProperty, TPdfCommentProperties OptAttributes)
				{
					IsAdded.SelectOverload(ImageFormats, IsLiteral, CurrentManager, ExcludePaths, AnimalProperty, OptAttributes);
				}
			#endregion

			internal void CloseNamespace()
			{
				// Passes the call on to IsAdded.
				IsAdded.AllLogs();
			}
		#endregion
	}
}
