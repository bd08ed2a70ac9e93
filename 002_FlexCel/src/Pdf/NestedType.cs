/*
 * Writes the document-level parts of a PDF around the page content. NestedType takes object
 * numbers from a StringPair, opens and closes content streams on an AddNoiseEffect, and when
 * finishing writes the catalog, the outline tree, the embedded-file name tree with its file
 * specifications and streams, and an open-action destination string. GetPrevNode must run first:
 * it builds Envelope and the helper objects and opens the first stream. RemapStandard closes one
 * stream and opens the next, and ReducedFrom closes the last one and writes everything else. Each
 * stream length is written as its own object, filled in once the stream's end position is known,
 * and many other calls are passed straight to Envelope.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region PDF Helper types
	/// <summary>
	/// Holds the per-document writing state; the private helpers stay null until GetPrevNode runs,
	/// so only the members that use Envelope work after the static factory alone.
	/// </summary>
	internal class NestedType: SetValueReport
	{
		/// <summary>
		/// Object number reserved for the open content stream's length; it is set in
		/// SetPrivateUnique and filled in by TestCode.
		/// </summary>
		private int Invmask;
		/// <summary>
		/// Copied into the stream's Version2 flag while stream data is written, and passed to
		/// Envelope and to the stream start call.
		/// </summary>
		private readonly bool Bipart;
		/// <summary>
		/// Output position where the open stream's data begins, recorded after the stream header is
		/// written.
		/// </summary>
		private long ValidTypes;
		/// <summary>
		/// Output position where the open stream's data ends; minus ValidTypes it gives the length
		/// written into object Invmask.
		/// </summary>
		private long TheResult;
		private PartialInput Envelope;

		/// <summary>
		/// Top-level bookmark list; an outline root is written only when it holds at least one
		/// entry.
		/// </summary>
		internal TBookmarkList DefSym;
		/// <summary>
		/// Mapped to a token in ReducedFrom; any value without a case there leaves the token as
		/// None.
		/// </summary>
		internal TPageLayout InterfaceType;
		internal TPageLayoutDisplay FIsAggregated;
		/// <summary>
		/// Optional destination; when non-null, ReducedFrom turns it into a destination string with
		/// EvaluateNode and passes it to the catalog writer.
		/// </summary>
		internal TPdfDestination QueryProcess;
		/// <summary>
		/// First object number taken in GetPrevNode, later passed to the catalog writer.
		/// </summary>
		internal int RegisterSingle;

		private LeafOneMethod SecretType;
		private  SourceRecorder CompareWith;
		private  SocketProxy RootRole;
		private  WhenFooFilter Replayed;

		
		/// <summary>
		/// The flag is fixed here, but Envelope is left unset; callers go through QuoteWraps2 or
		/// GetPrevNode before using anything that touches it.
		/// </summary>
		internal NestedType(bool Partition)
		{ 
            Bipart = Partition;
			DefSym = new TBookmarkList();
		}

        /// <summary>
        /// Builds an instance with the flag off and an Envelope whose first argument is 0, without
        /// the other helpers, so members that use SecretType, Replayed, CompareWith or RootRole
        /// stay unusable on it.
        /// </summary>
        internal static NestedType QuoteWraps2(SCM_ACCESS Servers, TcpDispatcher NoMatches)
		{
			return new NestedType(false) 
		    {Envelope = new PartialInput(0, Servers, false, NoMatches)};
		}

		/// <summary>
		/// Reads from SecretType, which exists only after GetPrevNode.
		/// </summary>
		internal int DefaultToken { get { return SecretType.IEnumerableOfT; } }

        /// <summary>
        /// Starts a document: takes two object numbers, keeping the first in RegisterSingle and
        /// giving the second to the new Envelope, creates the helpers, then opens the first content
        /// stream through SetPrivateUnique.
        /// </summary>
        internal void GetPrevNode(AddNoiseEffect LowerCase, StringPair Description, FlexCel.Core.TPaperDimensions SubNarf, 
			TPdfSignature ReplayFrom, SCM_ACCESS MaximumItems, TcpDispatcher AlsoInPath, IPdfTagActions Subtract)
		{
			RegisterSingle = Description.ConvertTime();
			int MinArraySize = Description.ConvertTime();
			Envelope = new PartialInput(MinArraySize, MaximumItems, Bipart, AlsoInPath);
			SecretType = new LeafOneMethod();
			Replayed = new WhenFooFilter(ReplayFrom);
			CompareWith = new SourceRecorder();
			RootRole = new SocketProxy();

			SetPrivateUnique(LowerCase, Description, SubNarf);
		}

        /// <summary>
        /// Finishes a document, and the order matters. The open content stream is closed first,
        /// then the catalog is written with object numbers that are reserved here, and only after
        /// that are the objects it points to written: pages, outlines, info, the two helper
        /// outputs, and tag data when present.
        /// </summary>
        internal void ReducedFrom(AddNoiseEffect IndexLocals, StringPair CommitCalled, TPdfProperties OhlohProject,
            TPdfSignature Documentation, bool DateType, TPdfType ZipCode, string DBPassword, IPdfTagActions HasNext, 
			ObjNameSym AutoCrop)
		{
			// Closes the last content stream so its length object is written before anything else.
			TestCode(IndexLocals, CommitCalled, HasNext);

			if (HasNext != null)
			{
				RunInThread(IndexLocals, CommitCalled, HasNext);
			}

			// Tokens stay None for enum values that have no case, such as a default display mode.
			TPdfToken PageLayoutToken = TPdfToken.None;
			switch (InterfaceType)
			{
				case TPageLayout.Outlines:
					PageLayoutToken = TPdfToken.UseOutlinesName;
					break;
				case TPageLayout.Thumbs:
					PageLayoutToken = TPdfToken.UseThumbsName;
					break;
				case TPageLayout.FullScreen:
					PageLayoutToken = TPdfToken.FullScreenName;
					break;
				case TPageLayout.OptionalContent:
					PageLayoutToken = TPdfToken.UseOCName;
					break;
				case TPageLayout.AttachmentPanel:
					PageLayoutToken = TPdfToken.UseAttachmentsName;
					break;
			}

			TPdfToken PageLayoutDisplayToken = TPdfToken.None;
			switch (FIsAggregated)
			{
				case TPageLayoutDisplay.SinglePage:
					PageLayoutDisplayToken = TPdfToken.SinglePageName;
					break;
				case TPageLayoutDisplay.OneColumnContinuous:
					PageLayoutDisplayToken = TPdfToken.OneColumnName;
					break;
				case TPageLayoutDisplay.TwoColumnContinuousLeft:
					PageLayoutDisplayToken = TPdfToken.TwoColumnLeftName;
					break;
				case TPageLayoutDisplay.TwoColumnContinuousRight:
					PageLayoutDisplayToken = TPdfToken.TwoColumnRightName;
					break;
				case TPageLayoutDisplay.TwoPageLeft:
					PageLayoutDisplayToken = TPdfToken.TwoPageLeftName;
					break;
				case TPageLayoutDisplay.TwoPageRight:
					PageLayoutDisplayToken = TPdfToken.TwoPageRightName;
					break;
			}

			string dest = null;
			if (QueryProcess != null)
			{
				dest = EvaluateNode(QueryProcess);
			}

			// -1 tells both the catalog writer and Projected that there is no outline; a number is
			// reserved only when bookmarks exist.
			int BookmarkOffset = -1;
			if (DefSym.Count > 0) BookmarkOffset = CommitCalled.ConvertTime();

			int AttCatalogOffset;
			int AttTreeOffset = GetSection(IndexLocals, CommitCalled, AutoCrop, ZipCode, out AttCatalogOffset);

			// The array of file specifications is written only when the name tree was produced and
			// there is at least one attachment.
			int AttachmentsOffset = -1;
			if (AttCatalogOffset > 0 && AutoCrop.OpCounters > 0)
			{
				AttachmentsOffset = ColumnString(IndexLocals, CommitCalled, AttCatalogOffset, AutoCrop.OpCounters);
			}

			// Whether tag actions were supplied decides the metadata object reservation and the
			// final RootRole.UpdateTag call.
			bool Encrypted = HasNext != null;

			// Read once so that the catalog call and the info written by SecretType.ReadLineInfo
			// get the same timestamp.
			DateTime creationDateTime = Router1.EnumToString();
			int MetadataOffset = Encrypted ? RootRole.ParseJoin(CommitCalled) : -1;
			NaiveUriRouter.IListCount(IndexLocals, CommitCalled, RegisterSingle, Envelope.TreeNodes, BookmarkOffset, Replayed.MarkLine(CommitCalled), CompareWith.AddModule(IndexLocals, CommitCalled, Replayed.InsertComments(IndexLocals, CommitCalled)), MetadataOffset, PageLayoutToken, 
				PageLayoutDisplayToken, dest, Encrypted, DateType, ZipCode, OhlohProject, DBPassword, creationDateTime, AttTreeOffset, AttachmentsOffset);

			Envelope.VerifyState(IndexLocals, CommitCalled, Replayed);
			Projected(IndexLocals, CommitCalled, BookmarkOffset);
			SecretType.ReadLineInfo(IndexLocals, CommitCalled, OhlohProject, creationDateTime);
			CompareWith.Restart(IndexLocals, CommitCalled, Replayed.InsertComments(IndexLocals, CommitCalled));

			if (Encrypted)
			{
				RootRole.UpdateTag(IndexLocals, CommitCalled, Envelope, HasNext);
			}

			Replayed.SimpleCast(IndexLocals, CommitCalled, Envelope.FindNode(Documentation));
		}

        /// <summary>
        /// Writes an array object listing references to QueryUrl consecutive objects starting at
        /// Trigger, and returns the new object's number. For example, Trigger 20 and QueryUrl 3
        /// give references to objects 20, 21 and 22.
        /// </summary>
        private int ColumnString(AddNoiseEffect Layout, StringPair BodyExpression, int Trigger, int QueryUrl)
		{
			int AttachmentsObject = BodyExpression.ConvertTime();
			MvxTraceLevel.FindAnyProject(BodyExpression, Layout, AttachmentsObject);
		    DatabaseSchema.IsJsonType(Layout, SizeOf.CreateMiniNode(TPdfToken.OpenArray));
			for (int i = 0; i < QueryUrl; i++)
			{
				DatabaseSchema.TestRgba(Layout, MvxTraceLevel.FromMember(Trigger + i));
			}
			DatabaseSchema.TestRgba(Layout, SizeOf.CreateMiniNode(TPdfToken.CloseArray));
			MvxTraceLevel.TestDivideInt(Layout);

			return AttachmentsObject;
		}

        /// <summary>
        /// Writes the attachment name tree and returns its object number, or -1 with IndentChars -1
        /// when there are no attachments. IndentChars receives the first of a block of consecutive
        /// numbers, one for each file specification, which TestElemMatch and ColumnString then use
        /// as base plus index.
        /// </summary>
        private int GetSection(AddNoiseEffect Packages, StringPair ExcludedDates, ObjNameSym ImportAction, TPdfType ChildRules, out int IndentChars)
		{
			IndentChars = -1;
			if (ImportAction.OpCounters == 0) return -1;

            // Attachments are refused for the PDF/A-1 and PDF/A-2 types before any output is
            // written.
            if (ChildRules == TPdfType.PDFA1 || ChildRules == TPdfType.PDFA2) PdfMessages.ThrowException(PdfErr.CannotAttachFilesInPDFA1OrA2);

			// The outer object holds only the EmbeddedFiles entry, which refers to the AttCatalog
			// object reserved next.
			int AttTree = ExcludedDates.ConvertTime();
			MvxTraceLevel.FindAnyProject(ExcludedDates, Packages, AttTree);
		    ForceParse.SetVisible(Packages);
			int AttCatalog = ExcludedDates.ConvertTime();
		    ForceParse.IsNumericType(Packages, TPdfToken.EmbeddedFilesName, MvxTraceLevel.FromMember(AttCatalog));
			ForceParse.GetTargetName(Packages);
			MvxTraceLevel.TestDivideInt(Packages);

			// AttCatalog holds a Kids array with one inline dictionary that carries both the Names
			// pairs and the Limits.
			MvxTraceLevel.FindAnyProject(ExcludedDates, Packages, AttCatalog);
		    ForceParse.SetVisible(Packages);
			Palette[] AttachmentList = ImportAction.TestExclude();

			//Names
		    DatabaseSchema.IsJsonType(Packages, SizeOf.CreateMiniNode(TPdfToken.KidsName) + SizeOf.CreateMiniNode(TPdfToken.OpenArray));
		    ForceParse.SetVisible(Packages);
			// Reserves one number for each attachment in a single call, so specification i is
			// IndentChars + i.
			IndentChars = ExcludedDates.ParseSingle(AttachmentList.Length);
		    DatabaseSchema.IsJsonType(Packages, SizeOf.CreateMiniNode(TPdfToken.NamesName));
		    DatabaseSchema.IsJsonType(Packages, SizeOf.CreateMiniNode(TPdfToken.OpenArray));

			for (int i = 0; i < AttachmentList.Length; i++)
			{
				Packages.SetEnabled(AttachmentList[i].AreaName);
				// Each name is followed by a reference to its own file specification object, in
				// list order.
				DatabaseSchema.TestRgba(Packages, " " + MvxTraceLevel.FromMember(IndentChars + i));
			}
			DatabaseSchema.TestRgba(Packages, SizeOf.CreateMiniNode(TPdfToken.CloseArray));

			// Limits
		    DatabaseSchema.IsJsonType(Packages, SizeOf.CreateMiniNode(TPdfToken.LimitsName));
		    DatabaseSchema.IsJsonType(Packages, SizeOf.CreateMiniNode(TPdfToken.OpenArray));
			// Limits takes the first and last entries by position; names are not compared here.
			// Reaching this line requires a non-empty list, because an attachment count of 0
			// returns early.
			Packages.SetEnabled(AttachmentList[0].AreaName);
		    DatabaseSchema.IsJsonType(Packages, " ");
			Packages.SetEnabled(AttachmentList[AttachmentList.Length - 1].AreaName);
		    DatabaseSchema.TestRgba(Packages, SizeOf.CreateMiniNode(TPdfToken.CloseArray));
			ForceParse.GetTargetName(Packages);

			// The first closing token ends the Kids array and the dictionary closes AttCatalog;
			// without both, the tree object stays open.
			DatabaseSchema.TestRgba(Packages, SizeOf.CreateMiniNode(TPdfToken.CloseArray));
			ForceParse.GetTargetName(Packages);
			MvxTraceLevel.TestDivideInt(Packages);

			TestElemMatch(Packages, ExcludedDates, IndentChars, AttachmentList, ImportAction);

			return AttTree;
		}

        /// <summary>
        /// Writes one file specification object for each attachment at WebRootUrl + i, then its
        /// embedded file stream through RuleFor. The same name is used for the F and UF entries,
        /// and it is also the key used to look up the attachment's data.
        /// </summary>
        private void TestElemMatch(AddNoiseEffect CursorID, StringPair SortFly, int WebRootUrl, Palette[] RememberMeText, ObjNameSym PingWindow)
		{
			for (int i = 0; i < RememberMeText.Length; i++)
			{
				int FilespecOffset = WebRootUrl + i;

				MvxTraceLevel.FindAnyProject(SortFly, CursorID, FilespecOffset);
			    ForceParse.SetVisible(CursorID);
				ForceParse.MarkAsInvalid(CursorID, TPdfToken.TypeName, TPdfToken.FilespecName);
				ForceParse.WriteYaml(CursorID, TPdfToken.FName, RememberMeText[i].FireOnceNow);
			    DatabaseSchema.IsJsonType(CursorID, SizeOf.CreateMiniNode(TPdfToken.UFName) + " ");
				CursorID.SetEnabled(RememberMeText[i].AreaName);

				TAnchor Att = PingWindow[RememberMeText[i].FireOnceNow];
				// Desc is written only when the description is non-empty.
				if (!string.IsNullOrEmpty(Att.AskForAction))
				{
					ForceParse.WriteYaml(CursorID, TPdfToken.DescName, Att.AskForAction);
				}

				// The embedded file object number is taken while the specification is being
				// written, so the EF entry can refer to an object that RuleFor writes later.
				int EmbeddedFileOffset = SortFly.ConvertTime();
				DatabaseSchema.IsJsonType(CursorID, SizeOf.CreateMiniNode(TPdfToken.EFName));
				ForceParse.SetVisible(CursorID);
				ForceParse.IsNumericType(CursorID, TPdfToken.FName, MvxTraceLevel.FromMember(EmbeddedFileOffset));
				ForceParse.GetTargetName(CursorID);
				// A kind with no case here writes no AFRelationship entry.
				switch (Att.PayloadIndex)
				{
					case TPdfAttachmentKind.Source:
						ForceParse.MarkAsInvalid(CursorID, TPdfToken.AFRelationshipName, TPdfToken.SourceName);
						break;
					case TPdfAttachmentKind.Data:
						ForceParse.MarkAsInvalid(CursorID, TPdfToken.AFRelationshipName, TPdfToken.DataName);
						break;
					case TPdfAttachmentKind.Alternative:
						ForceParse.MarkAsInvalid(CursorID, TPdfToken.AFRelationshipName, TPdfToken.AlternativeName);
						break;
					case TPdfAttachmentKind.Supplement:
						ForceParse.MarkAsInvalid(CursorID, TPdfToken.AFRelationshipName, TPdfToken.SupplementName);
						break;
					case TPdfAttachmentKind.Unspecified:
						ForceParse.MarkAsInvalid(CursorID, TPdfToken.AFRelationshipName, TPdfToken.UnspecifiedName);
						break;
				}
				ForceParse.GetTargetName(CursorID);
				MvxTraceLevel.TestDivideInt(CursorID);

				RuleFor(CursorID, SortFly, EmbeddedFileOffset, RememberMeText[i].FireOnceNow, Att);
			}
		}

        /// <summary>
        /// Writes the embedded file stream object ShippingCode. Two more numbers are taken:
        /// StreamObject later receives the stream's byte count in the output, and StreamLength
        /// holds the Params dictionary with the size reported by the writer.
        /// </summary>
        private void RuleFor(AddNoiseEffect ColumnNumber, StringPair Original, int ShippingCode, string IsAtLineBegin, TAnchor Canvas)
		{
			MvxTraceLevel.FindAnyProject(Original, ColumnNumber, ShippingCode);

			int StreamObject = Original.ConvertTime();
			int StreamLength = Original.ConvertTime();

			List<TPdfToken> tokens = new List<TPdfToken>();
			List<string> values = new List<string>();

			tokens.Add(TPdfToken.TypeName); values.Add(SizeOf.CreateMiniNode(TPdfToken.EmbeddedFileName));
			// Subtype is added only when a target is set, after conversion through
			// WithSym32.GoToNextTab.
			if (!string.IsNullOrEmpty(Canvas.Target))
			{
				tokens.Add(TPdfToken.SubtypeName); values.Add("/" + WithSym32.GoToNextTab(Canvas.Target));
			}
			tokens.Add(TPdfToken.ParamsName); values.Add(MvxTraceLevel.FromMember(StreamLength));

			Parsers.NewDocument(ColumnNumber, StreamObject, Bipart, tokens.ToArray(), values.ToArray());
			
			long StreamDataInit = ColumnNumber.Objects;
			// The stream's Version2 flag is switched to Bipart only while the callback writes
			// data, and the finally block restores it even if the callback throws, so later writes
			// keep the previous setting.
			bool OldVersion2 = ColumnNumber.Version2;
			long StreamLen;
			long StreamDataEnd;
			try
			{
				ColumnNumber.Version2 = Bipart;
				TPdfAttachmentWriter writer = new TPdfAttachmentWriter(IsAtLineBegin, ColumnNumber);
				Canvas.DefaultHost.Invoke(writer);
				// This count comes from the attachment writer and goes into Params as the Size;
				// the output position difference written below can differ from it, for example if
				// the stream bytes are transformed.
				StreamLen = writer.BytesWritten;
			}
			finally
			{
				ColumnNumber.Version2 = OldVersion2;
			}
			StreamDataEnd = ColumnNumber.Objects;
			Parsers.StartRPC(ColumnNumber);
			MvxTraceLevel.TestDivideInt(ColumnNumber);

			MvxTraceLevel.FindAnyProject(Original, ColumnNumber, StreamObject);
			// The byte count stored in StreamObject is the growth of the output position during
			// the write. For example, positions 1000 to 6016 give 5016.
			DatabaseSchema.TestRgba(ColumnNumber, (StreamDataEnd - StreamDataInit).ToString(CultureInfo.InvariantCulture));
			MvxTraceLevel.TestDivideInt(ColumnNumber);

			IsDeleteRight(ColumnNumber, Original, StreamLength, Canvas, StreamLen);
		}

        /// <summary>
        /// Writes the Params dictionary as object IsSorted: Size is always written, and ModDate
        /// only when the attachment has a date later than DateTime.MinValue.
        /// </summary>
        private void IsDeleteRight(AddNoiseEffect QuotedValue, StringPair FileSize, int IsSorted, TAnchor BirthDate, long IsSized)
		{
			MvxTraceLevel.FindAnyProject(FileSize, QuotedValue, IsSorted);

		    ForceParse.SetVisible(QuotedValue);
			ForceParse.IsNumericType(QuotedValue, TPdfToken.SizeName, EventModel.ClusterRecover(IsSized));

			if (BirthDate.PatchRequest > DateTime.MinValue)
			{
				ForceParse.IsNumericType(QuotedValue, TPdfToken.ModDateName, Router1.BuildFactory(BirthDate.PatchRequest));
			}
		    ForceParse.GetTargetName(QuotedValue);

			MvxTraceLevel.TestDivideInt(QuotedValue);
		}

		internal void BlockAndBail(AddNoiseEffect ModelResult)
		{
			Replayed.RemoveItemAt(ModelResult);
		}


        /// <summary>
        /// Closes the open content stream and then writes its length object. Encryption is turned
        /// off before the end position is taken, TheResult minus ValidTypes is written into object
        /// Invmask, for example 1450 minus 1000 gives 450, and then the tag actions for the page
        /// run when present.
        /// </summary>
        internal void TestCode(AddNoiseEffect IsGeneric, StringPair SQLite, IPdfTagActions ButtonToolTip)
		{
			IsGeneric.HasProperties();

			IsGeneric.Version2 = false; //disable encryption.
			TheResult = IsGeneric.Objects;
			Parsers.StartRPC(IsGeneric);
			MvxTraceLevel.TestDivideInt(IsGeneric);

		    MvxTraceLevel.FindAnyProject(SQLite, IsGeneric, Invmask);
			DatabaseSchema.TestRgba(IsGeneric, (TheResult - ValidTypes).ToString(CultureInfo.InvariantCulture));
			MvxTraceLevel.TestDivideInt(IsGeneric);
			if (ButtonToolTip != null)
			{
				Reconnect(IsGeneric, SQLite, ButtonToolTip);
			}
		}

        /// <summary>
        /// Between ProcessOptions and ParseKeyword, runs the page's tag actions with a SafeMode
        /// built for the current page, then passes the returned offset back to Envelope.
        /// </summary>
        private void Reconnect(AddNoiseEffect LastIntent, StringPair SectionType, IPdfTagActions NotAvailable)
		{
			LastIntent.ProcessOptions(SectionType);

			SafeMode m = new SafeMode(LastIntent, SectionType, RootRole, Envelope.ReadFileLines(Envelope.SpaRoom10));
			NotAvailable.TagsInPage(Envelope.SpaRoom10, m);

			int offset = m.GetCaretLine();
			Envelope.ReadIdent(offset);

			LastIntent.ParseKeyword(SectionType);
		}

        /// <summary>
        /// Runs the closing tag actions with a ParentDto, bracketed by the same ProcessOptions and
        /// ParseKeyword pair as Reconnect.
        /// </summary>
        private void RunInThread(AddNoiseEffect CreationTime, StringPair HttpForbidden, IPdfTagActions PropertyValue)
		{
			CreationTime.ProcessOptions(HttpForbidden);

			ParentDto d = new ParentDto(CreationTime, HttpForbidden, RootRole);
			PropertyValue.TagsTeardown(d);

			CreationTime.ParseKeyword(HttpForbidden);
		}


        /// <summary>
        /// Opens a new content stream. It takes two numbers for Envelope.StartBlock, starts object
        /// PagesNo, reserves Invmask for the length, writes the stream header, sets the encryption
        /// flag from Bipart, and records the data start position in ValidTypes.
        /// </summary>
        private void SetPrivateUnique(AddNoiseEffect IsApproved, StringPair ModulePath, FlexCel.Core.TPaperDimensions IsInReplace)
		{
			int ObjectsNo = ModulePath.ConvertTime();
			int PagesNo = ModulePath.ConvertTime();
			Envelope.StartBlock(ObjectsNo, PagesNo, IsInReplace);

		    MvxTraceLevel.FindAnyProject(ModulePath, IsApproved, PagesNo);
			Invmask = ModulePath.ConvertTime();
			Parsers.OptionalQuery(IsApproved, Invmask, Bipart);

			IsApproved.Version2 = Bipart;
			ValidTypes = IsApproved.Objects;
		}

        /// <summary>
        /// Moves to the next page by closing the current stream and opening a new one; calling it
        /// in the other order would mismatch ValidTypes and Invmask.
        /// </summary>
        internal void RemapStandard(AddNoiseEffect OtherId, StringPair TargetPort, FlexCel.Core.TPaperDimensions AverageRating,
            IPdfTagActions TooltipText)
		{
			TestCode(OtherId, TargetPort, TooltipText);
			SetPrivateUnique(OtherId, TargetPort, AverageRating);
		}

		/// <summary>
		/// Builds a destination array string from the page object number supplied by Envelope. FitH
		/// and FitV get a null coordinate, Zoom writes X, Y and Zoom, and any other option falls
		/// back to XYZ with three nulls.
		/// </summary>
		internal string EvaluateNode(TPdfDestination Remaining)
		{
            string p = MvxTraceLevel.FromMember(Envelope.ReadFileLines(Remaining.PageNumber));
			switch (Remaining.ZoomOptions)
			{
				case TZoomOptions.Fit:
					return SizeOf.CreateMiniNode(TPdfToken.OpenArray) + p + SizeOf.CreateMiniNode(TPdfToken.FitName) + SizeOf.CreateMiniNode(TPdfToken.CloseArray);
				case TZoomOptions.FitH:
					return SizeOf.CreateMiniNode(TPdfToken.OpenArray) + p + SizeOf.CreateMiniNode(TPdfToken.FitHName) + " null" + SizeOf.CreateMiniNode(TPdfToken.CloseArray);
				case TZoomOptions.FitV:
					return SizeOf.CreateMiniNode(TPdfToken.OpenArray) + p + SizeOf.CreateMiniNode(TPdfToken.FitVName) + " null" + SizeOf.CreateMiniNode(TPdfToken.CloseArray);
				case TZoomOptions.Zoom:
					return SizeOf.CreateMiniNode(TPdfToken.OpenArray) + p +
						SizeOf.CreateMiniNode(TPdfToken.XYZName) + 
						" " + EmitScanField(Remaining.X) + 
						" " + EmitScanField(Remaining.Y) + 
						" " + EmitScanField(Remaining.Zoom) +
						SizeOf.CreateMiniNode(TPdfToken.CloseArray);
				default:
					return SizeOf.CreateMiniNode(TPdfToken.OpenArray) + p + SizeOf.CreateMiniNode(TPdfToken.XYZName) + " null null null" + SizeOf.CreateMiniNode(TPdfToken.CloseArray);
			}
		}

        /// <summary>
        /// Negative values become null, which leaves that coordinate or zoom unchanged. For
        /// example, X = -1 writes null in the X slot.
        /// </summary>
        private string EmitScanField(double RunCount)
        {
            if (RunCount < 0) return "null";
            return EventModel.TestEmptyArray(RunCount);
        }

        /// <summary>
        /// Writes one level of outline items recursively. Localization is the pre-reserved number
        /// of the first item and OpenDocuments is the parent. MessageList and XrdsAutoAnswer return
        /// the first and last item numbers, and CanToggle counts the items plus the descendants of
        /// open items.
        /// </summary>
        internal void EnsureIndex(AddNoiseEffect LogOutput, StringPair CurrentObject, TBookmarkList AmountChanged, int OpenDocuments, 
		    int Localization, ref int MessageList, ref int XrdsAutoAnswer, ref int CanToggle)
		{
			int prev = -1;
			for (int i = 0; i < AmountChanged.Count; i++)
			{
				TBookmark b = AmountChanged[i];
				
				CanToggle++;
				int next = -1;
				// The next sibling's number is reserved before this item is written so its Next
				// entry can refer to it; the last item gets none and ends the chain.
				if (i < AmountChanged.Count - 1) next = CurrentObject.ConvertTime();
				XrdsAutoAnswer = Localization;
				// Only the first item sets this. The recursive call receives the same ref, but it
				// is already set then, so the children cannot overwrite it.
				if (MessageList == -1) MessageList = Localization;

				int First = -1;
				int Last = -1;
				int CountChildren = 0;
				if (b.ChunkEndNumber.Count > 0)
				{
					First = CurrentObject.ConvertTime();
					int dummy = -1;
					// The children's total is added to this item's count only when it is open. For
					// example, 3 children, one with 2 open children, give CountChildren 5, and an
					// open parent adds 5 plus 1 for itself.
					EnsureIndex(LogOutput, CurrentObject, b.ChunkEndNumber, Localization, First, ref MessageList, ref dummy, ref CountChildren);
					if (!b.ChildrenCollapsed) CanToggle += CountChildren;
					Last = dummy;
				}

			    MvxTraceLevel.FindAnyProject(CurrentObject, LogOutput, Localization);
			    ForceParse.SetVisible(LogOutput);
				ForceParse.WriteYaml(LogOutput, TPdfToken.TitleName, b.Title);
				ForceParse.IsNumericType(LogOutput, TPdfToken.ParentName, MvxTraceLevel.FromMember(OpenDocuments));
				if (prev >= 0) ForceParse.IsNumericType(LogOutput, TPdfToken.PrevName, MvxTraceLevel.FromMember(prev));
				if (next >= 0) ForceParse.IsNumericType(LogOutput, TPdfToken.NextName, MvxTraceLevel.FromMember(next));
				if (First >= 0) ForceParse.IsNumericType(LogOutput, TPdfToken.FirstName, MvxTraceLevel.FromMember(First));
				if (Last >= 0) ForceParse.IsNumericType(LogOutput, TPdfToken.LastName, MvxTraceLevel.FromMember(Last));

				if (CountChildren > 0)
				{
					// A collapsed item stores its count as a negative number, for example -5
					// instead of 5.
					if (b.ChildrenCollapsed)
						ForceParse.IsMetastream(LogOutput, TPdfToken.CountName, -CountChildren);
					else
						ForceParse.IsMetastream(LogOutput, TPdfToken.CountName, CountChildren);
				}
				if (b.Destination != null) ForceParse.IsNumericType(LogOutput, TPdfToken.DestName, EvaluateNode(b.Destination));
				// The color entry is written only when it is not black (0,0,0).
				if (b.TextColor.R != 0 || b.TextColor.G != 0 || b.TextColor.B != 0) ForceParse.IsNumericType(LogOutput, TPdfToken.CName, SizeOf.CreateMiniNode(TPdfToken.OpenArray) + EventModel.MatchArguments(b.TextColor) + SizeOf.CreateMiniNode(TPdfToken.CloseArray));
				if (b.TextStyle != TBookmarkStyle.None)
				{
					// Italic sets bit 1 and Bold sets bit 2, so Bold|Italic writes 3.
					int style = 0;
					if ((b.TextStyle & TBookmarkStyle.Italic) != 0) style |= 1;
					if ((b.TextStyle & TBookmarkStyle.Bold) != 0) style |= 2;
					ForceParse.IsMetastream(LogOutput, TPdfToken.FName, style);
				}
				
				ForceParse.GetTargetName(LogOutput);
				MvxTraceLevel.TestDivideInt(LogOutput);

				// Moves to the sibling reserved above; this object becomes the next item's Prev.
				prev = Localization;
				Localization = next;
			}
		}

        /// <summary>
        /// Writes the outline root as object AsBoolean, returning at once when it is negative. It
        /// reserves a number for the first top-level item and lets EnsureIndex write the items with
        /// the root as parent, then records First, Last and the open count.
        /// </summary>
        internal void Projected(AddNoiseEffect DrawFrame, StringPair AuthorAge, int AsBoolean)
		{			
			if (AsBoolean < 0) return;
			int First = -1;
			int Last = -1;
			int CurrentObject = AuthorAge.ConvertTime();
			int CountChildren = 0;
			
			EnsureIndex(DrawFrame, AuthorAge, DefSym, AsBoolean, CurrentObject, ref First, ref Last, ref CountChildren);

		    MvxTraceLevel.FindAnyProject(AuthorAge, DrawFrame, AsBoolean);
		    ForceParse.SetVisible(DrawFrame);
			if (First >= 0)
			{
				ForceParse.IsNumericType(DrawFrame, TPdfToken.FirstName, MvxTraceLevel.FromMember(First));
				ForceParse.IsNumericType(DrawFrame, TPdfToken.LastName, MvxTraceLevel.FromMember(Last));
			}

			if (CountChildren > 0) ForceParse.IsMetastream(DrawFrame, TPdfToken.CountName, CountChildren);

			ForceParse.GetTargetName(DrawFrame);
			MvxTraceLevel.TestDivideInt(DrawFrame);
		}

        /// <summary>
        /// The font, image, brush, comment and text calls from here to the end of the class are
        /// passed to Envelope unchanged, so they need the Envelope that QuoteWraps2 or GetPrevNode
        /// creates.
        /// </summary>
        internal ReadEventsBody SetHeader(AddNoiseEffect Decorator, TFontMapping NewLine, FlexCel.Core.TUIFont Protected, 
			bool ProgressSpeed, TFontEmbed CompletedTask, TFontSubset Default, bool NamedProperty, TPdfType CustomProperty, 
			SubSubSubDest CompensationId, ref CFLAGSYM_FLAGS UtcIssued, bool VolumeInfo, out double Resident)
		{
		    return Envelope.ShowWidget(Decorator, NewLine, Protected, ProgressSpeed, CompletedTask, Default, NamedProperty,
                CustomProperty, CompensationId, ref UtcIssued, VolumeInfo, out Resident);
        }

        internal ReadEventsBody EndChange(TFontMapping Buttons, FlexCel.Core.TUIFont SiteUrl, bool OutputFiles, TFontEmbed CloseAll,
            TFontSubset EventNumber, bool Nester, TPdfType AnIEnumerable, SubSubSubDest TypExpression)
		{
		    return Envelope.ErrorInImport2(Buttons, SiteUrl, OutputFiles, CloseAll, EventNumber, Nester, AnIEnumerable,
                TypExpression);
		}

        internal void SkipIf(AddNoiseEffect EscapedValue, FlexCel.Core.TUIImage Brightness, System.IO.Stream AnotherThing, 
			long Political, bool ListItemText, TUIRectangle DBUserName)
        {
		    Envelope.TestWhereBIsC(EscapedValue, Brightness, AnotherThing, Political, ListItemText, DBUserName);
		}

        internal void Remember(AddNoiseEffect Assemblies, FlexCel.Core.TUIHatchBrush HasFields)
        {
		    Envelope.ProcessPost(Assemblies, HasFields);
		}

        internal void DoCheckin(AddNoiseEffect ILStart, FlexCel.Core.TUITextureBrush LockTime, double[] HasPath)
        {
		    Envelope.CloseContainer(ILStart, LockTime, HasPath);
		}

        internal void TestParseDates(AddNoiseEffect RuntimeValue, FlexCel.Core.TUILinearGradientBrush TestClient,
            FlexCel.Core.TUIRectangle HasOverloads, FlexCel.Core.TUIRectangle StartColor, string ZOrder)
		{
		    Envelope.TestDivRem(RuntimeValue, TestClient, HasOverloads, StartColor, ZOrder);
		}

        internal void ReadTestData(AddNoiseEffect IsComment, FlexCel.Core.TUIPathGradientBrush SASToken,
            FlexCel.Core.TUIRectangle Quantity, FlexCel.Core.TUIRectangle SymbolStream, FlexCel.Core.TPointF BlobString, 
			string StartMode)
		{
		    Envelope.StepInto(IsComment, SASToken, Quantity, SymbolStream, BlobString, StartMode);
		}

        private void GetServices(AddNoiseEffect Sources, int OnFound, TPdfToken UrlData, ReliefData NotRequired,
            string ConstantValue)
        {
		    Envelope.AddEntry(Sources, OnFound, UrlData, NotRequired, ConstantValue);
		}

        internal void ResetValues(AddNoiseEffect SwitchListType, int RemovedItems, TPdfToken Negate)
        {
		    // Passes an empty ReliefData and a null string to the private forwarder.
		    GetServices(SwitchListType, RemovedItems, Negate, new ReliefData(null, null), null);
		}

        internal void Autofac(double Usings, double OpenWindows, double WriterType, double NotNullOne, string MaximumAge)
        {
		    Envelope.TryHandleUndo(Usings, OpenWindows, WriterType, NotNullOne, MaximumAge);
		}

        internal void IsEmptyColor(double CanThrow, double ActionMethod, double ObjectId, double OAuthConsumers, int CanGet,
            double IsOriginalFile, double LoadedScripts)
        {
		    Envelope.SkipTakeSource(CanThrow, ActionMethod, ObjectId, OAuthConsumers, CanGet, IsOriginalFile, LoadedScripts);
		}

        internal void RegisterType(double TypeLoadHelper, double ExpiresColumn, double IsExtracted, double IsGeneral, 
            string ParentId, TPdfCommentProperties MetaReadRole)
        {
		    Envelope.TestInstance(TypeLoadHelper, ExpiresColumn, IsExtracted, IsGeneral, ParentId, MetaReadRole);
		}

        internal void CreateLogEvent()
        {
		    Envelope.GrabChunk();
		}
	}

	/// <summary>
	/// Pairs a long with an optional byte; CommitId records whether the byte was supplied.
	/// </summary>
	internal struct PropertyHelper
	{
        public readonly long OutputMode;
		public readonly byte Inaccessible;
	    public bool CommitId;

        /// <summary>
        /// Without a byte, Inaccessible is 0 and CommitId is false, which distinguishes this from a
        /// supplied byte of 0.
        /// </summary>
        public PropertyHelper(long Logging)
		{
			this.OutputMode = Logging;
			this.Inaccessible = 0;
			CommitId = false;
		}
        public PropertyHelper(long EndTimeOfDay, byte SourceCodeLine)
		{
			this.OutputMode = EndTimeOfDay;
			this.Inaccessible = SourceCodeLine;
			CommitId = true;
		}
	}
	#endregion
}
