/*
 * Writes the document-level parts of a PDF file and forwards drawing, font and form calls to the
 * Subscriber held in EXPLICIT. TestSlaveOk runs first: it reserves object numbers, builds the
 * helper writers and opens the first page content stream through IsUnsigned. FixObjectType then
 * closes one page stream and opens the next. MixinImportant closes the last page stream and writes
 * the catalog, the embedded-file name tree, the outline tree and the helpers' closing objects.
 * Object numbers come from the InputKind argument through GetAdapter, and indirect objects are
 * opened with DeniedToHandle.OnConnected and closed with ResetColor.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using FlexCel.Render;

namespace FlexCel.Pdf
{
    #region OrderLine
    /// <summary>
    /// Holds the writer state for one document. The helper writers stay null until TestSlaveOk
    /// creates them.
    /// </summary>
    internal class OrderLine: Resizer
	{
        /// <summary>
        /// Object number that receives the current page stream's length; reserved in IsUnsigned and
        /// filled in by SelectAll.
        /// </summary>
        private int StartIndex;
        /// <summary>
        /// Flag from the constructor. It is copied into Scanline.ErrorText while stream data is
        /// written, and it is passed to ScheduleTimer, ReadBlob and the Subscriber.
        /// </summary>
        private bool TestType;

		/// <summary>
		/// Stream position just after the page stream starts, recorded in IsUnsigned.
		/// </summary>
		private long PopReceipt;
		/// <summary>
		/// Stream position where the page stream ends, taken in SelectAll.
		/// </summary>
		private long SubLoaders;

        /// <summary>
        /// Receives most drawing, font and form calls, and supplies page object numbers to
        /// TestPassword and tag data to Route4.
        /// </summary>
        private Subscriber EXPLICIT;

        /// <summary>
        /// Top-level bookmark list written by ToArraySegment; MixinImportant reserves an outline
        /// root number only when this list is non-empty.
        /// </summary>
        internal TBookmarkList Loaders;
        /// <summary>
        /// Selects the page mode token in MixinImportant; values other than Outlines, Thumbs and
        /// FullScreen leave the token as TPdfToken.None.
        /// </summary>
        internal TPageLayout ExtraData;
        /// <summary>
        /// First number reserved in TestSlaveOk, handed later to AcceptJson.GetCaption.
        /// </summary>
        internal int PrettyPrinter;


		private SecurityBuffer AlphaLower = null;
		private HostInstaller Chain2 = null;
        private PintaCanvas Globals = null;

        private RegisterModel SqlInsertLock = null;

        internal OrderLine(bool LowerCase)
		{
            TestType = LowerCase;
            Loaders = new TBookmarkList();
        }

        /// <summary>
        /// Builds an instance whose Subscriber gets 0 as its number and which has no helper
        /// writers, so only members that forward to EXPLICIT can be used on it.
        /// </summary>
        internal static OrderLine NormalIf3(string IsChecked, LessCompiler CartSuppliers)
        {
            OrderLine Result = new OrderLine(false);
            Result.EXPLICIT = new Subscriber(0, IsChecked, false, CartSuppliers);
            return Result;
        }

        /// <summary>
        /// Reads through AlphaLower, so it throws a NullReferenceException until TestSlaveOk has
        /// run.
        /// </summary>
        internal int MainBundlePath {get {return AlphaLower.LeftOperand;}}

        internal void TestSlaveOk(Scanline OperatorToken, InputKind RunCount, FlexCel.Core.TPaperDimensions VisualElement,
            TPdfSignature MinRange, string GridFSSettings, LessCompiler RootNamespaces, IPdfTagActions IsUnix)
        {
            // The first reserved number goes to PrettyPrinter and the next one to the Subscriber;
            // swapping the two calls swaps the numbers.
            PrettyPrinter = RunCount.GetAdapter();
            int JavaScriptCallback = RunCount.GetAdapter();
            EXPLICIT = new Subscriber(JavaScriptCallback, GridFSSettings, TestType, RootNamespaces);

			AlphaLower = new SecurityBuffer();
            SqlInsertLock = new RegisterModel(MinRange);
            Chain2 = new HostInstaller();
            Globals = new PintaCanvas();

            // Opens the first page content stream; FixObjectType and MixinImportant later close it
            // through SelectAll.
            IsUnsigned(OperatorToken, RunCount, VisualElement);
        }

        /// <summary>
        /// Finishes the document. The last page stream is closed first because everything after it
        /// is written as new objects outside that stream.
        /// </summary>
        internal void MixinImportant(Scanline PublicKeyToken, InputKind OptionKeyword, TPdfProperties DatabasePath, TPdfSignature JustADouble,
            bool IsFolded, TPdfType WarningAssert, string LongPrimitiveN, IPdfTagActions LabelText, PdbSlot Value3)
        {
            SelectAll(PublicKeyToken, OptionKeyword, LabelText);
        	// Tag output runs only when a tag action object is given; the same null test sets
        	// FoundBookmarks below.
        	if (LabelText != null) ThenContains(PublicKeyToken, OptionKeyword, LabelText);

            TPdfToken PageLayoutName = TPdfToken.None;
            switch (ExtraData)
            {
                case TPageLayout.Outlines:
                    PageLayoutName = TPdfToken.UseOutlinesName;
                    break;

                case TPageLayout.Thumbs:
                    PageLayoutName = TPdfToken.UseThumbsName;
                    break;

                case TPageLayout.FullScreen:
                    PageLayoutName = TPdfToken.FullScreenName;
                    break;
            }

            // The outline root number stays -1 when there are no bookmarks, which makes
            // ToArraySegment return without writing anything.
            int EventId = -1;
            if (Loaders.Count > 0) EventId = OptionKeyword.GetAdapter();

            int AttachmentReferences;
            // Returns the number of the names object that holds the embedded-file tree, or -1 when
            // there are no attachments. AttachmentReferences receives the first filespec number.
            int EmbeddedFilesReference = GetStackFrame(PublicKeyToken, OptionKeyword, Value3, WarningAssert, out AttachmentReferences);

            int Reference = -1;
            // The filespec reference array is written only when attachments exist; otherwise
            // Reference stays -1. With a first filespec of 20 and three attachments, the array is
            // 20 0 R, 21 0 R and 22 0 R.
            if (AttachmentReferences > 0 && Value3.ErrorContext > 0) Reference = CleanUpName(PublicKeyToken, OptionKeyword, AttachmentReferences, Value3.ErrorContext);


            bool FoundBookmarks = (LabelText != null);
            // Taken once so that the catalog call and AlphaLower.GetImageSource get the same date.
            DateTime CreationDate = ChainPredicate.FindView();

            // -1 is passed to the catalog when there is no tag action object.
            int TicksPerUnit = FoundBookmarks ? Globals.TicksPerUnit(OptionKeyword) : -1;

            // Writes the catalog with the numbers gathered above; the -1 values for EventId,
            // EmbeddedFilesReference or Reference mark parts that were not written.
            AcceptJson.GetCaption(PublicKeyToken, OptionKeyword, PrettyPrinter, EXPLICIT.ClusterDnsJson, EventId, SqlInsertLock.GetVariables(OptionKeyword),
                Chain2.MergeOrigins(PublicKeyToken, OptionKeyword, SqlInsertLock.UseLog4Net(PublicKeyToken, OptionKeyword)), TicksPerUnit,
                PageLayoutName, FoundBookmarks, IsFolded, WarningAssert, DatabasePath, LongPrimitiveN, CreationDate, EmbeddedFilesReference, Reference);

            EXPLICIT.OpenReadAsync(PublicKeyToken, OptionKeyword, SqlInsertLock);

            // Outline objects are written after the catalog, under the root number EventId that
            // the catalog was given.
            ToArraySegment(PublicKeyToken, OptionKeyword, EventId);

            AlphaLower.GetImageSource(PublicKeyToken, OptionKeyword, DatabasePath, CreationDate);
            Chain2.SubClassesAre(PublicKeyToken, OptionKeyword, SqlInsertLock.UseLog4Net(PublicKeyToken, OptionKeyword));
            // Runs only with tag actions, matching the ThenContains call above.
            if (FoundBookmarks) Globals.TestEqual(PublicKeyToken, OptionKeyword, EXPLICIT, LabelText);

            SqlInsertLock.MixinWithArgs(PublicKeyToken, OptionKeyword, EXPLICIT.DoesNotMatch(JustADouble));
        }

        /// <summary>
        /// Writes a new object holding an array of SubName consecutive references that start at
        /// ProfileName, and returns that object's number; when SubName is 0 the array is empty.
        /// </summary>
        private int CleanUpName(Scanline Synthesized, InputKind Reason, int ProfileName, int SubName)
        {
			//>>/Kids [ x 0 R x 0 R ]
            int CollectionAddr = Reason.GetAdapter();
            DeniedToHandle.OnConnected(Reason, Synthesized, CollectionAddr);
            GuidList.Custom(Synthesized, SepCodSym.AssignSetting(TPdfToken.OpenArray));
            for (int i = 0; i < SubName; i++)
            {
                GuidList.RShiftSByte(Synthesized, DeniedToHandle.AsyncNewObject(ProfileName + i));
            }
            GuidList.RShiftSByte(Synthesized, SepCodSym.AssignSetting(TPdfToken.CloseArray));
            DeniedToHandle.ResetColor(Synthesized);
            return CollectionAddr;
        }

        /// <summary>
        /// Writes the embedded-file name tree for the attachments in MachineName. It returns the
        /// number of the names dictionary object, or -1 with TokenGenerator set to -1 when there
        /// are no attachments.
        /// </summary>
        private int GetStackFrame(Scanline Member6, InputKind IsConditional, PdbSlot MachineName, TPdfType FrameworkName, out int TokenGenerator)
        {
            TokenGenerator = -1;
            if (MachineName.ErrorContext == 0) return -1;
            // Attachments are rejected for PDFA1 and PDFA2 output by throwing before any object is
            // written.
            if (FrameworkName == TPdfType.PDFA1 || FrameworkName == TPdfType.PDFA2) PdfMessages.ThrowException(PdfErr.CannotAttachFilesInPDFA1OrA2, new object[0]);

            //>>x 0 obj
            int DocumentsInSubdirs = IsConditional.GetAdapter();
            DeniedToHandle.OnConnected(IsConditional, Member6, DocumentsInSubdirs);
            LeafEndPreComp.DoDeactivated(Member6);

            //>>/Names <</EmbeddedFiles << /Names [..attachments..] /Kids [x 0 R] >> >>>>
            int ResultValue = IsConditional.GetAdapter();
            LeafEndPreComp.RemoveAllLinks(Member6, TPdfToken.EmbeddedFilesName, DeniedToHandle.AsyncNewObject(ResultValue));
            LeafEndPreComp.DoResolveName(Member6);
            DeniedToHandle.ResetColor(Member6);

            //>> {Reference Tree Object}
            DeniedToHandle.OnConnected(IsConditional, Member6, ResultValue);
            LeafEndPreComp.DoDeactivated(Member6);

            // The tree root holds a Kids array with a single inline dictionary that carries all
            // the names and the limits.
            CanvasPad[] References = MachineName.JoinStrings();
            GuidList.Custom(Member6, SepCodSym.AssignSetting(TPdfToken.KidsName) + SepCodSym.AssignSetting(TPdfToken.OpenArray));
            LeafEndPreComp.DoDeactivated(Member6);

            // Reserves a number for each attachment. Filespec i then uses TokenGenerator + i, so a
            // result of 5 with three attachments gives 5, 6 and 7.
            TokenGenerator = IsConditional.MouseDown(References.Length);

            GuidList.Custom(Member6, SepCodSym.AssignSetting(TPdfToken.NamesName));
            GuidList.Custom(Member6, SepCodSym.AssignSetting(TPdfToken.OpenArray));
            for (int i = 0; i < References.Length; i++)
            {
                // Each name is followed by the reference to its filespec, which makes name and
                // reference pairs.
                Member6.MakeNewVersion(References[i].IsTypeBuilder);
                GuidList.RShiftSByte(Member6, " " + DeniedToHandle.AsyncNewObject(TokenGenerator + i));
            }

            GuidList.RShiftSByte(Member6, SepCodSym.AssignSetting(TPdfToken.CloseArray));
            GuidList.Custom(Member6, SepCodSym.AssignSetting(TPdfToken.LimitsName));
            GuidList.Custom(Member6, SepCodSym.AssignSetting(TPdfToken.OpenArray));

            // Limits take the first and last entries of References in the order JoinStrings
            // returned them.
            Member6.MakeNewVersion(References[0].IsTypeBuilder);
            GuidList.Custom(Member6, " ");
            Member6.MakeNewVersion(References[References.Length - 1].IsTypeBuilder);

            GuidList.RShiftSByte(Member6, SepCodSym.AssignSetting(TPdfToken.CloseArray));
            LeafEndPreComp.DoResolveName(Member6);
            // The first close ends the Kids array and the second ends the outer dictionary.
            GuidList.RShiftSByte(Member6, SepCodSym.AssignSetting(TPdfToken.CloseArray));
            LeafEndPreComp.DoResolveName(Member6);
            DeniedToHandle.ResetColor(Member6);

            // Filespec objects are written after the tree, at the same numbers the tree
            // references.
            GetModel(Member6, IsConditional, TokenGenerator, References, MachineName);
            return DocumentsInSubdirs;
        }

        /// <summary>
        /// Writes one filespec object for each attachment at IsEndTag + i, and then, through
        /// SetElement, the embedded stream that the filespec points to.
        /// </summary>
        private void GetModel(Scanline BaseIdentifier, InputKind MaxColor, int IsEndTag, CanvasPad[] GitVersion, PdbSlot SourceFile)
        {
            for (int i = 0; i < GitVersion.Length; i++)
            {
                int Reference = IsEndTag + i;

                DeniedToHandle.OnConnected(MaxColor, BaseIdentifier, Reference);
                LeafEndPreComp.DoDeactivated(BaseIdentifier);

                LeafEndPreComp.GetSpan(BaseIdentifier, TPdfToken.TypeName, TPdfToken.FilespecName);
                LeafEndPreComp.GetMapping(BaseIdentifier, TPdfToken.FName, GitVersion[i].UsingString);
                GuidList.Custom(BaseIdentifier, SepCodSym.AssignSetting(TPdfToken.UFName) + " ");
                BaseIdentifier.MakeNewVersion(GitVersion[i].IsTypeBuilder);

                // Looks up the attachment details by name; Desc is written only when
                // InvokeAccessor is non-empty.
                TextLocation Info = SourceFile[GitVersion[i].UsingString];

                if (!String.IsNullOrEmpty(Info.InvokeAccessor)) LeafEndPreComp.GetMapping(BaseIdentifier, TPdfToken.DescName, Info.InvokeAccessor);

                // The stream number is reserved here so the EF dictionary can reference it before
                // the stream is written.
                int EfReference = MaxColor.GetAdapter();
                GuidList.Custom(BaseIdentifier, SepCodSym.AssignSetting(TPdfToken.EFName));
                LeafEndPreComp.DoDeactivated(BaseIdentifier);
                LeafEndPreComp.RemoveAllLinks(BaseIdentifier, TPdfToken.FName, DeniedToHandle.AsyncNewObject(EfReference));
                LeafEndPreComp.DoResolveName(BaseIdentifier);

                // Kinds that are not listed add no AFRelationship entry.
                switch (Info.ScheduleJobs)
                {
                    case TPdfAttachmentKind.Source:
                        LeafEndPreComp.GetSpan(BaseIdentifier, TPdfToken.AFRelationshipName, TPdfToken.SourceName);
                        break;

                    case TPdfAttachmentKind.Data:
                        LeafEndPreComp.GetSpan(BaseIdentifier, TPdfToken.AFRelationshipName, TPdfToken.DataName);
                        break;

                    case TPdfAttachmentKind.Alternative:
                        LeafEndPreComp.GetSpan(BaseIdentifier, TPdfToken.AFRelationshipName, TPdfToken.AlternativeName);
                        break;

                    case TPdfAttachmentKind.Supplement:
                        LeafEndPreComp.GetSpan(BaseIdentifier, TPdfToken.AFRelationshipName, TPdfToken.SupplementName);
                        break;

                    case TPdfAttachmentKind.Unspecified:
                        LeafEndPreComp.GetSpan(BaseIdentifier, TPdfToken.AFRelationshipName, TPdfToken.UnspecifiedName);
                        break;
                }
                LeafEndPreComp.DoResolveName(BaseIdentifier);
                DeniedToHandle.ResetColor(BaseIdentifier);

                SetElement(BaseIdentifier, MaxColor, EfReference, GitVersion[i].UsingString, Info);
            }
        }

        /// <summary>
        /// Writes the embedded-file stream at Prepend, then its length object, then its params
        /// object.
        /// </summary>
        private void SetElement(Scanline IsConstant, InputKind Values4, int Prepend, string MyProperty, TextLocation MoveLayerUp)
        {
            DeniedToHandle.OnConnected(Values4, IsConstant, Prepend);

            // LocalRef later receives the stream length, and ParamsRef receives the params
            // dictionary.
            int LocalRef = Values4.GetAdapter();
            int ParamsRef = Values4.GetAdapter();

            List<TPdfToken> Dic = new List<TPdfToken>();
            List<string> Values = new List<string>();

            Dic.Add(TPdfToken.TypeName);
			Values.Add(SepCodSym.AssignSetting(TPdfToken.EmbeddedFileName));

            if (!String.IsNullOrEmpty(MoveLayerUp.WithoutSuffix))
            {
                Dic.Add(TPdfToken.SubtypeName);
                // The subtype text is passed through RtlPlugin.ComputeSum and written as a name.
                Values.Add("/" + RtlPlugin.ComputeSum(MoveLayerUp.WithoutSuffix));
            }


            Dic.Add(TPdfToken.ParamsName);
            Values.Add(DeniedToHandle.AsyncNewObject(ParamsRef));

            ArraySeq_int.ReadBlob(IsConstant, LocalRef, TestType, Dic.ToArray(), Values.ToArray());
            // Position at the start of the stream data; the length is the difference from the
            // position after the callback.
            long LocalLength = IsConstant.IsEndOfStream;
            bool PrevText = IsConstant.ErrorText;
            long BytesWritten;
            TPdfAttachmentWriter AttWriter;
            // The callback writes the attachment data. The finally block restores ErrorText even
            // if the callback throws, so later output keeps the earlier setting.
            try
            {
                IsConstant.ErrorText = TestType;
                AttWriter = new TPdfAttachmentWriter(MyProperty, IsConstant);
                MoveLayerUp.AttrRe.Invoke(AttWriter);
                BytesWritten = AttWriter.BytesWritten;
            }
            finally
            {
                IsConstant.ErrorText = PrevText;
            }

            long TotalLength = IsConstant.IsEndOfStream;
            ArraySeq_int.Orders(IsConstant);
            DeniedToHandle.ResetColor(IsConstant);

            DeniedToHandle.OnConnected(Values4, IsConstant, LocalRef);
            // For example, data that starts at 2000 and ends at 2350 writes 350 into the length
            // object.
            GuidList.RShiftSByte(IsConstant, (TotalLength - LocalLength).ToString(CultureInfo.InvariantCulture));
            DeniedToHandle.ResetColor(IsConstant);


            // The Size entry uses the writer's own BytesWritten count, not the stream position
            // difference.
            TryParse(IsConstant, Values4, ParamsRef, MoveLayerUp, BytesWritten);
        }

        /// <summary>
        /// Writes the params dictionary: Size every time, and ModDate only when NotMapped1 is later
        /// than DateTime.MinValue.
        /// </summary>
        private void TryParse(Scanline AssetLinks, InputKind RepeatInterval, int BookPrice, TextLocation ExcludePaths, long SymDocuments)
        {
            DeniedToHandle.OnConnected(RepeatInterval, AssetLinks, BookPrice);
            LeafEndPreComp.DoDeactivated(AssetLinks);
            LeafEndPreComp.RemoveAllLinks(AssetLinks, TPdfToken.SizeName, SparkleDelay.Test2x2(SymDocuments));
            if (ExcludePaths.NotMapped1 > DateTime.MinValue) LeafEndPreComp.RemoveAllLinks(AssetLinks, TPdfToken.ModDateName, ChainPredicate.SelectCreator(ExcludePaths.NotMapped1));
            LeafEndPreComp.DoResolveName(AssetLinks);
            DeniedToHandle.ResetColor(AssetLinks);
        }

        /// <summary>
        /// Forwards to the RegisterModel created in TestSlaveOk.
        /// </summary>
        internal void RewindStream(Scanline PreviewLink)
        {
            SqlInsertLock.TestOutReplace(PreviewLink);
        }

        #region Bookmarks

        /// <summary>
        /// Closes the current page content stream, writes its length into the object reserved as
        /// StartIndex and, when tag actions are given, writes the page's tag dictionary. It relies
        /// on IsUnsigned having set StartIndex and PopReceipt.
        /// </summary>
        internal void SelectAll(Scanline HasFiles, InputKind ObjectType, IPdfTagActions EventId)
		{
            HasFiles.GetBlogDate();
            // ErrorText is set to false here; IsUnsigned sets it to TestType for the stream body.
            HasFiles.ErrorText = false;

            SubLoaders = HasFiles.IsEndOfStream;
            ArraySeq_int.Orders(HasFiles);
            DeniedToHandle.ResetColor(HasFiles);

			DeniedToHandle.OnConnected(ObjectType, HasFiles, StartIndex); //x 0 obj
			// The length is the end position minus the start position: with PopReceipt at 1000 and
			// SubLoaders at 1500, this writes 500.
			GuidList.RShiftSByte(HasFiles, (SubLoaders - PopReceipt).ToString(CultureInfo.InvariantCulture));
			DeniedToHandle.ResetColor(HasFiles);

            if (EventId != null) Route4(HasFiles, ObjectType, EventId);
		}

		
        /// <summary>
        /// Lets the tag actions write the page's tags through a SchemaHelper bound to the current
        /// page, then passes the returned links number to the Subscriber.
        /// </summary>
        private void Route4(Scanline OpenDocuments, InputKind IsSprite, IPdfTagActions Translator)
		{
			OpenDocuments.GetTaskType(IsSprite); //<<
			SchemaHelper HelperWriter = new SchemaHelper(OpenDocuments, IsSprite, Globals, EXPLICIT.ReadByName(EXPLICIT.BindableWidth));
			Translator.TagsInPage(EXPLICIT.BindableWidth, HelperWriter);
			int LinksRef = HelperWriter.ShowErrorImage();
			EXPLICIT.SendLocation(LinksRef);
			OpenDocuments.StopWatching(IsSprite); //<< dictionary
        }


		/// <summary>
		/// Passes a FLOAT10 writer to the tag actions' TagsTeardown, inside a dictionary.
		/// </summary>
		private void ThenContains(Scanline BaseText, InputKind Orderer, IPdfTagActions CatchBlocks)
		{
			BaseText.GetTaskType(Orderer); //<<
			FLOAT10 BookmarkCatalog = new FLOAT10(BaseText, Orderer, Globals); // >>
			CatchBlocks.TagsTeardown(BookmarkCatalog);
			BaseText.StopWatching(Orderer); //<< dictionary
		}

		/// <summary>
		/// Opens a new page. It reserves two numbers for the Subscriber's page setup and starts the
		/// content object at the second one. It also reserves StartIndex for the length and records
		/// the stream start in PopReceipt.
		/// </summary>
		private void IsUnsigned(Scanline Substring, InputKind SomeProperty, FlexCel.Core.TPaperDimensions ContextColumn)
		{
			int NameTree = SomeProperty.GetAdapter();
			int FreeImageType = SomeProperty.GetAdapter();
            EXPLICIT.FromHsv(NameTree, FreeImageType, ContextColumn);
            
            // FreeImageType serves both as FromHsv's argument and as the content object number.
            DeniedToHandle.OnConnected(SomeProperty, Substring, FreeImageType);
            StartIndex = SomeProperty.GetAdapter();
            ArraySeq_int.ScheduleTimer(Substring, StartIndex, TestType);
            Substring.ErrorText = TestType;
            PopReceipt = Substring.IsEndOfStream;
		}
		#endregion

        #region Fixing areas
        /// <summary>
        /// Closes the current page stream and opens the next. The order matters because IsUnsigned
        /// overwrites StartIndex and PopReceipt, which SelectAll reads.
        /// </summary>
        internal void FixObjectType(Scanline LeafChildren, InputKind StatusLine, FlexCel.Core.TPaperDimensions Updateable, IPdfTagActions Issued)
        {
            SelectAll(LeafChildren, StatusLine, Issued);
            IsUnsigned(LeafChildren, StatusLine, Updateable);
        }
        #endregion

        #region Named Destinations
        /// <summary>
        /// Builds a destination array from the page's object number and zoom mode. FitH and FitV
        /// add one null; any other mode uses XYZ with three nulls.
        /// </summary>
        internal String TestPassword(TPdfDestination IsNLogPresent)
        {
            int PageIndArray = EXPLICIT.ReadByName(IsNLogPresent.PageNumber);
            string PageIndirect = DeniedToHandle.AsyncNewObject(PageIndArray);
            switch (IsNLogPresent.ZoomOptions)
            {
                case TZoomOptions.Fit:
                    return SepCodSym.AssignSetting(TPdfToken.OpenArray) + PageIndirect + SepCodSym.AssignSetting(TPdfToken.FitName) + SepCodSym.AssignSetting(TPdfToken.CloseArray);

                case TZoomOptions.FitH:
                    return SepCodSym.AssignSetting(TPdfToken.OpenArray) + PageIndirect + SepCodSym.AssignSetting(TPdfToken.FitHName) + " null" + SepCodSym.AssignSetting(TPdfToken.CloseArray);

                case TZoomOptions.FitV:
                    return SepCodSym.AssignSetting(TPdfToken.OpenArray) + PageIndirect + SepCodSym.AssignSetting(TPdfToken.FitVName) + " null" + SepCodSym.AssignSetting(TPdfToken.CloseArray);

                default:
                    return SepCodSym.AssignSetting(TPdfToken.OpenArray) + PageIndirect + SepCodSym.AssignSetting(TPdfToken.XYZName) + " null null null" + SepCodSym.AssignSetting(TPdfToken.CloseArray);

            }
        }
        #endregion

        #region Bookmarks
        /// <summary>
        /// Writes one level of outline items and recurses into children. StartsWithAny is the
        /// current item's number and moves on to the next sibling; DrawChart is the parent.
        /// ParameterTypes gets the first item number, Boolean1 the last, and Heading counts the
        /// items plus the descendants of expanded items.
        /// </summary>
        internal void Test2x0(Scanline LessSource, InputKind RotateCCW, TBookmarkList SkipDbVerify, int DrawChart, int StartsWithAny, ref int ParameterTypes, ref int Boolean1, ref int Heading)
        {
            int PrevRef = -1;
            for (int i = 0; i < SkipDbVerify.Count; i++)
            {
                TBookmark Bookmark = SkipDbVerify[i];
                Heading++;
                int NextRef = -1;

                // Only items that are not last get a next-sibling number, so the last item has no
                // Next entry.
                if (i < SkipDbVerify.Count - 1) NextRef = RotateCCW.GetAdapter();
                Boolean1 = StartsWithAny;
                // Set only while still -1. Recursive calls receive a value that is already set, so
                // the top-level first item is kept.
                if (ParameterTypes == -1)
                {
                    ParameterTypes = StartsWithAny;
                }

                int FirstRef = -1;
                int LastRef = -1;
                int NumChildren = 0;

                if (Bookmark.MovableWidth.Count > 0)
                {
                    // This is the first child's number. The recursion puts the last child's number
                    // into LastLocalRef and the count into NumChildren.
                    FirstRef = RotateCCW.GetAdapter();
                    int LastLocalRef = -1;
                    Test2x0(LessSource, RotateCCW, Bookmark.MovableWidth, StartsWithAny, FirstRef, ref ParameterTypes, ref LastLocalRef, ref NumChildren);
                    // For example, an expanded item with two leaf children adds 1 + 2 = 3 to
                    // Heading, while a collapsed one adds only 1.
                    if (!Bookmark.ChildrenCollapsed) Heading += NumChildren;

                    LastRef = LastLocalRef;
                }


                DeniedToHandle.OnConnected(RotateCCW, LessSource, StartsWithAny);
                LeafEndPreComp.DoDeactivated(LessSource);
                LeafEndPreComp.GetMapping(LessSource, TPdfToken.TitleName, Bookmark.Title);
                LeafEndPreComp.RemoveAllLinks(LessSource, TPdfToken.ParentName, DeniedToHandle.AsyncNewObject(DrawChart));
                if (PrevRef >= 0) LeafEndPreComp.RemoveAllLinks(LessSource, TPdfToken.PrevName, DeniedToHandle.AsyncNewObject(PrevRef));
                if (NextRef >= 0) LeafEndPreComp.RemoveAllLinks(LessSource, TPdfToken.NextName, DeniedToHandle.AsyncNewObject(NextRef));
                if (FirstRef >= 0) LeafEndPreComp.RemoveAllLinks(LessSource, TPdfToken.FirstName, DeniedToHandle.AsyncNewObject(FirstRef));
                if (LastRef >= 0) LeafEndPreComp.RemoveAllLinks(LessSource, TPdfToken.LastName, DeniedToHandle.AsyncNewObject(LastRef));
                if (NumChildren > 0)
                {
                    // Collapsed items write a negative count, for example -2 for two hidden
                    // children.
                    if (Bookmark.ChildrenCollapsed) LeafEndPreComp.TestFile(LessSource, TPdfToken.CountName, -NumChildren);
                    else LeafEndPreComp.TestFile(LessSource, TPdfToken.CountName, NumChildren);
                }

                if (Bookmark.Destination != null) LeafEndPreComp.RemoveAllLinks(LessSource, TPdfToken.DestName, TestPassword(Bookmark.Destination));

                // Black text writes no C entry.
                if (Bookmark.TextColor.R != 0 || Bookmark.TextColor.G != 0 || Bookmark.TextColor.B != 0) LeafEndPreComp.RemoveAllLinks(LessSource, TPdfToken.CName, SepCodSym.AssignSetting(TPdfToken.OpenArray) + SparkleDelay.PagedQuery(Bookmark.TextColor) + SepCodSym.AssignSetting(TPdfToken.CloseArray));
                if (Bookmark.TextStyle != TBookmarkStyle.None)
                {
                    int style = 0;
                    // Italic sets bit 1 and Bold sets bit 2, so both together give 3.
                    if ((Bookmark.TextStyle & TBookmarkStyle.Italic) != 0) style |= 1;
                    if ((Bookmark.TextStyle & TBookmarkStyle.Bold) != 0) style |= 2;
                    LeafEndPreComp.TestFile(LessSource, TPdfToken.FName, style);
                }

                LeafEndPreComp.DoResolveName(LessSource);
                DeniedToHandle.ResetColor(LessSource);

                // This item becomes the previous sibling of the next item.
                PrevRef = StartsWithAny;
                StartsWithAny = NextRef;
            }
        }

        /// <summary>
        /// Writes all outline items and then the outline root at LogOnType; returns without output
        /// when LogOnType is negative.
        /// </summary>
        internal void ToArraySegment(Scanline WrappedNode, InputKind ShowLines, int LogOnType)
        {
            if (LogOnType < 0) return;

            int FirstRef = -1;
            int LastRef = -1;

            // Number for the first top-level item.
            int OutlinesRef = ShowLines.GetAdapter();
            int NumChildren = 0;

            Test2x0(WrappedNode, ShowLines, Loaders, LogOnType, OutlinesRef, ref FirstRef, ref LastRef, ref NumChildren);

            DeniedToHandle.OnConnected(ShowLines, WrappedNode, LogOnType);
            LeafEndPreComp.DoDeactivated(WrappedNode);

            // First and Last are written only when at least one item was written.
            if (FirstRef >= 0)
            {
                LeafEndPreComp.RemoveAllLinks(WrappedNode, TPdfToken.FirstName, DeniedToHandle.AsyncNewObject(FirstRef));
                LeafEndPreComp.RemoveAllLinks(WrappedNode, TPdfToken.LastName, DeniedToHandle.AsyncNewObject(LastRef));
            }

            if (NumChildren > 0)
            {
                LeafEndPreComp.TestFile(WrappedNode, TPdfToken.CountName, NumChildren);
            }

            LeafEndPreComp.DoResolveName(WrappedNode);
            DeniedToHandle.ResetColor(WrappedNode);
        }
        #endregion

        #region InteractiveForms
        internal WhereChildC HasChild(Scanline HttpConflict, TFontMapping ExecutingJobs, FlexCel.Core.TUIFont UsingToken, string TargetName,
            TFontEmbed TryEnd, TFontSubset NoWildcardUri, bool RightMost, TPdfType PointerAddress, ViewProcessor Iterators, ref string ThreadPoolSize)
        {
            // ThreadPoolSize is passed by ref, so EXPLICIT can change the caller's string.
            return EXPLICIT.PushToken(HttpConflict, ExecutingJobs, UsingToken, TargetName, TryEnd, NoWildcardUri, RightMost, PointerAddress, Iterators, ref ThreadPoolSize);
        }


        internal WhereChildC WithNode(TFontMapping ContentToShow, FlexCel.Core.TUIFont Namespace, string MetadataName,
            TFontEmbed IntValue, TFontSubset SomeOtherParam, bool IsExplicit, TPdfType BuildingEngine, ViewProcessor Comments)
        {
            return EXPLICIT.MatchStFld(ContentToShow, Namespace, MetadataName, IntValue, SomeOtherParam, IsExplicit, BuildingEngine, Comments);
        }
        #endregion


        #region TUI
        internal void GetRegister(Scanline IsShiftMasked, FlexCel.Core.TUIImage LockOnInsert, Stream Metrics, long MaxRecursions, bool IndexSize)
		{
			EXPLICIT.ToUInt32LE(IsShiftMasked, LockOnInsert, Metrics, MaxRecursions, IndexSize);
        }

        internal void RemoveByName(Scanline AddNewLayer, FlexCel.Core.TUIHatchBrush MyCollection)
		{
			EXPLICIT.GetColor(AddNewLayer, MyCollection);
        }

        internal void VkKeyScanEx(Scanline LocalName, FlexCel.Core.TUITextureBrush ReceiveCalls, double[] Mobile)
		{
			EXPLICIT.ToType(LocalName, ReceiveCalls, Mobile);
        }
        internal void TestBookmark(Scanline SavePalette, FlexCel.Core.TUILinearGradientBrush ParentGroup, FlexCel.Core.TUIRectangle IsSslRequired, FlexCel.Core.TUIRectangle EndRegexType, string BrushWidth)
		{
			EXPLICIT.ThenOutputIs(SavePalette, ParentGroup, IsSslRequired, EndRegexType, BrushWidth);
        }
        internal void RemoveLeft(Scanline ChunkFooter, FlexCel.Core.TUIPathGradientBrush CustomProperty, FlexCel.Core.TUIRectangle AutoHideDelay, FlexCel.Core.TUIRectangle LocalIndex, FlexCel.Core.TPointF GlobalReadLock, string Param1)
		{
			EXPLICIT.TestArbiters(ChunkFooter, CustomProperty, AutoHideDelay, LocalIndex, GlobalReadLock, Param1);
        }

        private void AnimateShow(Scanline ReplaceMode, int Command2, TPdfToken PhotoId, XrdsStrings Values5, string StartPosition)
        {
			EXPLICIT.Separator3(ReplaceMode, Command2, PhotoId, Values5, StartPosition);
        }

        internal void CreateMarker(Scanline FileName, int TokenIssuer, TPdfToken HtmlAttributes)
		{
            // Forwards with an XrdsStrings built from two nulls and a null string.
            AnimateShow(FileName, TokenIssuer, HtmlAttributes, new XrdsStrings(null, null), null);
        }

        internal void ValidateCopier(double AreaUrl, double UserFlags, double ViewEngines, double Counter8, string LocalEndPoint)
		{
			EXPLICIT.Operations(AreaUrl, UserFlags, ViewEngines, Counter8, LocalEndPoint);
        }

        internal void SetSkip(double XapFile, double RandomBytes, double CreatedForm, double HasArglist, int HmacProvider, double TypeCount, double OperationId)
		{
			EXPLICIT.OnEnter(XapFile, RandomBytes, CreatedForm, HasArglist, HmacProvider, TypeCount, OperationId);
        }

        internal void CreateCaret(double AsBsonDateTime, double FieldName, double CurrentEntries, double CultureName, string MaxBatchSize, TPdfCommentProperties CompareTo)
		{
			EXPLICIT.Activate(AsBsonDateTime, FieldName, CurrentEntries, CultureName, MaxBatchSize, CompareTo);
        }

        internal void IsUTF8()
		{
			EXPLICIT.MakeRequest();
        }
        #endregion
    }

    /// <summary>
    /// Holds a long and a byte. Flickr is true only when the two-argument constructor supplies the
    /// byte.
    /// </summary>
    internal struct ArraySeq_uint
    {
        public readonly long CodeTypeMask;
        public readonly byte Version1MD5;
        /// <summary>
        /// Unlike the other fields this one is not readonly, so it can change after construction.
        /// </summary>
        public bool Flickr;

        public ArraySeq_uint(long DisposingField)
        {
            CodeTypeMask = DisposingField;
            Version1MD5 = 0;
            Flickr = false;
        }

        public ArraySeq_uint(long OrderType, byte ChildObject)
        {
            CodeTypeMask = OrderType;
            Version1MD5 = ChildObject;
            Flickr = true;
        }
    }
    #endregion
}
