/*
 * Builds the document-level PDF structures around content that is written through the PathIsSlash
 * held in IntervalUnit, and keeps the bookkeeping for each content section in its own fields.
 * HandleError creates the helper objects and opens the first section through Replace6.
 * ConfirmNumber closes one section and opens the next. AsRedirect closes the last section, then
 * writes the outline tree from MetaData, the embedded-file name tree with its file specifications
 * and streams, and the catalog values it passes to SetOperation.CheckFullName. Each int from
 * CV_Line_Flags.BrokenMethod is taken before the object that uses it is written, so earlier
 * objects can already refer to it; the object's body is later written between
 * HeapBuffer.GetSizeInBytes with that int and HeapBuffer.ProcessChange.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Holds per-document state between section writes. Apart from IntervalUnit and MetaData, the
    /// helper fields stay null until HandleError runs, so members that use them need HandleError
    /// first.
    /// </summary>
    internal class _Child : HiResTimer
    {
        /// <summary>
        /// Int taken in Replace6 for the object that receives the current section's length;
        /// GenCodeUnboxed writes that object.
        /// </summary>
        private int IsFrozen;
        /// <summary>
        /// Constructor flag, copied into OptionType.IsReadOnly while section content and attachment
        /// streams are written.
        /// </summary>
        private readonly bool NeedsAction;
        /// <summary>
        /// OptionType.FilterString read when Replace6 opens a section; GenCodeUnboxed subtracts it
        /// from JsonSerializer to get the length it writes.
        /// </summary>
        private long Remote;
        /// <summary>
        /// OptionType.FilterString read when GenCodeUnboxed closes a section.
        /// </summary>
        private long JsonSerializer;
        private PathIsSlash IntervalUnit;
        /// <summary>
        /// Top-level bookmarks. When it is empty, AsRedirect takes no outline number and writes no
        /// outline tree.
        /// </summary>
        internal TBookmarkList MetaData;
        /// <summary>
        /// Mapped in AsRedirect to a PDF page-mode name; a value outside the five mapped cases
        /// leaves TPdfToken.None.
        /// </summary>
        internal TPageLayout Defaulto;
        /// <summary>
        /// Mapped in AsRedirect to a PDF page-layout name, with the same TPdfToken.None fallback.
        /// </summary>
        internal TPageLayoutDisplay LongPrimitive;
        /// <summary>
        /// Optional open destination. When it is null, AsRedirect passes a null OpenAction string.
        /// </summary>
        internal TPdfDestination ClsCompliant;
        /// <summary>
        /// Int taken first in HandleError and passed as the first number to
        /// SetOperation.CheckFullName.
        /// </summary>
        internal int UrlTemplate;
        private FakePolicy2 TopLeftOffset;
        private Model8 GetterMethod;
        private OptsHelper HscalespinRed;
        private SqlObservable TableLocks;

        internal _Child(bool Performers)
        {
            NeedsAction = Performers;
            MetaData = new TBookmarkList();
        }

        /// <summary>
        /// Builds an instance with the flag off and a PathIsSlash created with 0 in place of the
        /// int that HandleError takes from CV_Line_Flags. No section is opened and the other
        /// helpers stay null.
        /// </summary>
        internal static _Child CancelDragDrop(PropertyBase CurrentLocale, FeedPage AspectRatio)
        {
            return new _Child(false) {IntervalUnit = new PathIsSlash(0, CurrentLocale, false, AspectRatio)};
        }

        internal int UnsafeToken => TopLeftOffset.IconProperty;

        /// <summary>
        /// The order of the BrokenMethod calls matters. UrlTemplate is taken first, then the int
        /// handed to PathIsSlash, and Replace6 takes three more. All helpers must exist before
        /// Replace6 opens the first section.
        /// </summary>
        internal void HandleError(OptionType Uptime, CV_Line_Flags TimeAcquiring,
            FlexCel.Core.TPaperDimensions OutlineWidth, TPdfSignature BusyTimeout, PropertyBase MasterStatus,
            FeedPage AskForDuration,
            IPdfTagActions SmtpServer)
        {
            UrlTemplate = TimeAcquiring.BrokenMethod();
            int maxDepth = TimeAcquiring.BrokenMethod();
            IntervalUnit = new PathIsSlash(maxDepth, MasterStatus, NeedsAction, AskForDuration);
            TopLeftOffset = new FakePolicy2();
            TableLocks = new SqlObservable(BusyTimeout);
            GetterMethod = new Model8();
            HscalespinRed = new OptsHelper();
            Replace6(Uptime, TimeAcquiring, OutlineWidth);
        }

        /// <summary>
        /// Must run after HandleError, because it closes the open section through GenCodeUnboxed.
        /// Tag output from SqlType comes next and only when DataUri is given. After that it
        /// collects the catalog values, writes outlines, embedded files and the other helpers'
        /// objects, and leaves TableLocks.OnEnter for last.
        /// </summary>
        internal void AsRedirect(OptionType StartDate, CV_Line_Flags LookupIndex, TPdfProperties Immediate,
            TPdfSignature IterationCount, bool CONFUSED, TPdfType BundleInit, string Ancestors, IPdfTagActions DataUri,
            BinderHelper MaxStackSize)
        {
            GenCodeUnboxed(StartDate, LookupIndex, DataUri);

            if (DataUri != null)
                SqlType(StartDate, LookupIndex, DataUri);

            // Page mode names follow the PDF catalog's PageMode entry. TPageLayout values not
            // listed here, such as a plain default, produce TPdfToken.None.
            TPdfToken CommandNames = TPdfToken.None;
            switch (Defaulto)
            {
                case TPageLayout.Outlines:
                    CommandNames = TPdfToken.UseOutlinesName;
                    break;
                case TPageLayout.Thumbs:
                    CommandNames = TPdfToken.UseThumbsName;
                    break;
                case TPageLayout.FullScreen:
                    CommandNames = TPdfToken.FullScreenName;
                    break;
                case TPageLayout.OptionalContent:
                    CommandNames = TPdfToken.UseOCName;
                    break;
                case TPageLayout.AttachmentPanel:
                    CommandNames = TPdfToken.UseAttachmentsName;
                    break;
            }

            TPdfToken LayoutToken = TPdfToken.None;
            switch (LongPrimitive)
            {
                case TPageLayoutDisplay.SinglePage:
                    LayoutToken = TPdfToken.SinglePageName;
                    break;
                case TPageLayoutDisplay.OneColumnContinuous:
                    LayoutToken = TPdfToken.OneColumnName;
                    break;
                case TPageLayoutDisplay.TwoColumnContinuousLeft:
                    LayoutToken = TPdfToken.TwoColumnLeftName;
                    break;
                case TPageLayoutDisplay.TwoColumnContinuousRight:
                    LayoutToken = TPdfToken.TwoColumnRightName;
                    break;
                case TPageLayoutDisplay.TwoPageLeft:
                    LayoutToken = TPdfToken.TwoPageLeftName;
                    break;
                case TPageLayoutDisplay.TwoPageRight:
                    LayoutToken = TPdfToken.TwoPageRightName;
                    break;
            }

            // The destination is turned into an array string here and passed as text, not as an
            // object number.
            string OpenAction = null;
            if (ClsCompliant != null) OpenAction = AppendRecordTo(ClsCompliant);

            // The outline root number stays -1 when there are no bookmarks, and BuildBehavior then
            // returns at once.
            int c_Outlines = -1;
            if (MetaData.Count > 0)
            {
                c_Outlines = LookupIndex.BrokenMethod();
            }

            int c_EmbeddedFilesNameTree;
            int c_EmbeddedFilesNameArray = GetBaseMember(StartDate, LookupIndex, MaxStackSize, BundleInit,
                out c_EmbeddedFilesNameTree);

            // The array object listing the file specifications is written only when a name tree
            // was written and the BinderHelper reports a nonzero WithException count. For example,
            // with specs numbered 40 to 42 and a count of 3, TestConversion writes an array
            // referring to 40, 41 and 42.
            int c_EmbeddedFile = -1;
            if (c_EmbeddedFilesNameTree > 0 && MaxStackSize.WithException > 0)
            {
                c_EmbeddedFile = TestConversion(StartDate, LookupIndex, c_EmbeddedFilesNameTree, MaxStackSize.WithException);
            }

            bool IndexEntryCount = DataUri != null;

            // One timestamp is taken and passed to both SetOperation.CheckFullName and
            // TopLeftOffset.GetStorageKey, so both receive the same value.
            DateTime DriverToken = ActionToken.AssignTypes();
            
            // Taken only when tag actions are present; otherwise -1 is passed on.
            int HeartVariable = IndexEntryCount ? HscalespinRed.StringAndNull(LookupIndex) : -1;
            
            SetOperation.CheckFullName(StartDate, LookupIndex, UrlTemplate, IntervalUnit.FnDo10, c_Outlines,
                TableLocks.ClearBit(LookupIndex),
                GetterMethod.VisitAttribute(StartDate, LookupIndex,
                    TableLocks.GetRecipients(StartDate, LookupIndex)),
                HeartVariable,
                CommandNames, LayoutToken, OpenAction, IndexEntryCount, CONFUSED, BundleInit, Immediate, Ancestors, DriverToken,
                c_EmbeddedFilesNameArray, c_EmbeddedFile);

            // Written after the catalog call. The objects it needs (IntervalUnit's numbers and
            // TableLocks) are set up by HandleError.
            IntervalUnit.SetBufferBlock(StartDate, LookupIndex, TableLocks);

            BuildBehavior(StartDate, LookupIndex, c_Outlines);
            TopLeftOffset.GetStorageKey(StartDate, LookupIndex, Immediate,
                DriverToken);
            GetterMethod.OutputXml(StartDate, LookupIndex,
                TableLocks.GetRecipients(StartDate, LookupIndex));

            // Runs only when DataUri was given, matching the SqlType call at the top of this
            // method.
            if (IndexEntryCount) HscalespinRed.CreateHardLink(StartDate, LookupIndex, IntervalUnit, DataUri);

            TableLocks.OnEnter(StartDate, LookupIndex,
                IntervalUnit.RescheduleJob(IterationCount));
        }

        /// <summary>
        /// Writes one object holding an array of SearchTerm consecutive references that start at
        /// EnableSsl, and returns the number of that object. With SearchTerm 0 the array is empty.
        /// </summary>
        private int TestConversion(OptionType TypeResolver, CV_Line_Flags AuthorName, int EnableSsl, int SearchTerm)
        {
            int BuildPayload = AuthorName.BrokenMethod();

            HeapBuffer.GetSizeInBytes(AuthorName, TypeResolver, BuildPayload);
            HostControl.EncodeTypeName(TypeResolver, TPdfTokens.GetString(TPdfToken.OpenArray));

            for (int I = 0; I < SearchTerm; I++)
                HostControl.ReadToken(TypeResolver, HeapBuffer.DataTypesTest(EnableSsl + I));

            HostControl.ReadToken(TypeResolver, TPdfTokens.GetString(TPdfToken.CloseArray));

            HeapBuffer.ProcessChange(TypeResolver);

            return BuildPayload;
        }

        /// <summary>
        /// Writes the embedded-files part of the PDF name tree and returns the number of the outer
        /// object, or -1 when there are no files. Through IsConstructor it reports the first of the
        /// consecutive numbers given to the file specifications; it stays -1 on the early return.
        /// It then calls BindSkip to write those specifications.
        /// </summary>
        private int GetBaseMember(OptionType LargeImage, CV_Line_Flags Authenticate, BinderHelper RequestFormat,
            TPdfType Flatten, out int IsConstructor)
        {
            IsConstructor = -1;
            if (RequestFormat.WithException == 0) return -1;

            // Document types PDFA1 and PDFA2 reject attachments by throwing, before any number is
            // taken.
            if (Flatten == TPdfType.PDFA1 || Flatten == TPdfType.PDFA2)
                PdfMessages.ThrowException(PdfErr.CannotAttachFilesInPDFA1OrA2);


            // Madge is the outer object, whose EmbeddedFiles entry refers to ListTrait. ListTrait
            // holds a Kids array with a single inline node.
            int Madge = Authenticate.BrokenMethod();

            HeapBuffer.GetSizeInBytes(Authenticate, LargeImage, Madge);
            HashedSet.ComposeEmail(LargeImage);

            int ListTrait = Authenticate.BrokenMethod();
            HashedSet.ScalePoint(LargeImage, TPdfToken.EmbeddedFilesName,
                HeapBuffer.DataTypesTest(ListTrait));
            HashedSet.SetFieldProps(LargeImage);
            HeapBuffer.ProcessChange(LargeImage);

            HeapBuffer.GetSizeInBytes(Authenticate, LargeImage, ListTrait);
            HashedSet.ComposeEmail(LargeImage);

            TextUtilities[] Files = RequestFormat.VerifyBlobMD5();

            HostControl.EncodeTypeName(LargeImage,
                TPdfTokens.GetString(TPdfToken.KidsName) + TPdfTokens.GetString(TPdfToken.OpenArray));
            HashedSet.ComposeEmail(LargeImage);
            IsConstructor = Authenticate.TestKeepTemp(Files.Length);

            HostControl.EncodeTypeName(LargeImage, TPdfTokens.GetString(TPdfToken.NamesName));
            HostControl.EncodeTypeName(LargeImage, TPdfTokens.GetString(TPdfToken.OpenArray));

            // Each Names pair is the file's AlphaOnly string followed by a reference to its
            // specification.
            for (int I = 0; I < Files.Length; I++)
            {
                LargeImage.InsertNull(Files[I].AlphaOnly);
                HostControl.ReadToken(LargeImage, " " + HeapBuffer.DataTypesTest(IsConstructor + I));
            }

            HostControl.ReadToken(LargeImage, TPdfTokens.GetString(TPdfToken.CloseArray));

            // The Limits entry takes the AlphaOnly strings of the first and last entries in the
            // order VerifyBlobMD5 returned them.
            HostControl.EncodeTypeName(LargeImage, TPdfTokens.GetString(TPdfToken.LimitsName));
            HostControl.EncodeTypeName(LargeImage, TPdfTokens.GetString(TPdfToken.OpenArray));
            LargeImage.InsertNull(Files[0].AlphaOnly);
            HostControl.EncodeTypeName(LargeImage, @" ");
            LargeImage.InsertNull(Files[Files.Length - 1].AlphaOnly);
            HostControl.ReadToken(LargeImage, TPdfTokens.GetString(TPdfToken.CloseArray));


            // The first close ends the inline kid dictionary, the array close ends Kids, and the
            // second close ends the ListTrait dictionary.
            HashedSet.SetFieldProps(LargeImage);
            HostControl.ReadToken(LargeImage, TPdfTokens.GetString(TPdfToken.CloseArray));

            HashedSet.SetFieldProps(LargeImage);
            HeapBuffer.ProcessChange(LargeImage);

            BindSkip(LargeImage, Authenticate, IsConstructor, Files, RequestFormat);

            return Madge;
        }

        /// <summary>
        /// For each file, writes a Filespec dictionary under number CurrentContent + I. It holds
        /// the F and UF names, an optional Desc, an EF entry that refers to a newly taken stream
        /// number, and the AFRelationship name. TestManyPoints then writes the stream itself.
        /// </summary>
        private void BindSkip(OptionType CanonicalName, CV_Line_Flags VersionMajor, int CurrentContent,
            TextUtilities[] Messaging,
            BinderHelper OhlohUser)
        {
            for (int I = 0; I < Messaging.Length; I++)
            {
                int Record = CurrentContent + I;

                HeapBuffer.GetSizeInBytes(VersionMajor, CanonicalName, Record);
                HashedSet.ComposeEmail(CanonicalName);
                HashedSet.DownloadItem(CanonicalName, TPdfToken.TypeName, TPdfToken.FilespecName);
                HashedSet.ParseGuid(CanonicalName, TPdfToken.FName, Messaging[I].Comparisons);

                HostControl.EncodeTypeName(CanonicalName, TPdfTokens.GetString(TPdfToken.UFName) + " ");
                CanonicalName.InsertNull(Messaging[I].AlphaOnly);

                // Metadata is looked up by the file's Comparisons string, the same value written
                // as F and later passed on to TPdfAttachmentWriter.
                ReflectBlendOp CommunityVersions = OhlohUser[Messaging[I].Comparisons];

                // Desc is left out when AwaitRole is null or empty.
                if (!string.IsNullOrEmpty(CommunityVersions.AwaitRole))
                    HashedSet.ParseGuid(CanonicalName, TPdfToken.DescName, CommunityVersions.AwaitRole);

                int ManagingDate = VersionMajor.BrokenMethod();
                HostControl.EncodeTypeName(CanonicalName, TPdfTokens.GetString(TPdfToken.EFName));
                HashedSet.ComposeEmail(CanonicalName);

                HashedSet.ScalePoint(CanonicalName, TPdfToken.FName, HeapBuffer.DataTypesTest(ManagingDate));
                HashedSet.SetFieldProps(CanonicalName);

                // A StatCount value outside the five listed kinds writes no AFRelationship entry.
                switch (CommunityVersions.StatCount)
                {
                    case TPdfAttachmentKind.Source:
                        HashedSet.DownloadItem(CanonicalName, TPdfToken.AFRelationshipName, TPdfToken.SourceName);
                        break;
                    case TPdfAttachmentKind.Data:
                        HashedSet.DownloadItem(CanonicalName, TPdfToken.AFRelationshipName, TPdfToken.DataName);
                        break;
                    case TPdfAttachmentKind.Alternative:
                        HashedSet.DownloadItem(CanonicalName, TPdfToken.AFRelationshipName, TPdfToken.AlternativeName);
                        break;
                    case TPdfAttachmentKind.Supplement:
                        HashedSet.DownloadItem(CanonicalName, TPdfToken.AFRelationshipName,
                            TPdfToken.SupplementName);
                        break;
                    case TPdfAttachmentKind.Unspecified:
                        HashedSet.DownloadItem(CanonicalName, TPdfToken.AFRelationshipName,
                            TPdfToken.UnspecifiedName);
                        break;
                }

                HashedSet.SetFieldProps(CanonicalName);

                HeapBuffer.ProcessChange(CanonicalName);

                TestManyPoints(CanonicalName, VersionMajor, ManagingDate, Messaging[I].Comparisons, CommunityVersions);
            }
        }

        /// <summary>
        /// Writes the embedded file stream under UtcInstance and takes two more numbers:
        /// UpdateQuery for its indirect length and LocalPort for its Params dictionary. The length
        /// is only known after the content is written.
        /// </summary>
        private void TestManyPoints(OptionType DialogState, CV_Line_Flags ServerVersion, int UtcInstance,
            string PaddingFactor, ReflectBlendOp RegistrantName)
        {
            HeapBuffer.GetSizeInBytes(ServerVersion, DialogState, UtcInstance);

            int UpdateQuery = ServerVersion.BrokenMethod();
            int LocalPort = ServerVersion.BrokenMethod();

            List<TPdfToken> ExecutionContext = new List<TPdfToken>();
            List<string> SearchText = new List<string>();

            ExecutionContext.Add(TPdfToken.TypeName);
            SearchText.Add(TPdfTokens.GetString(TPdfToken.EmbeddedFileName));

            // Subtype is added only for a non-empty IsDecrement, which is passed through
            // AXmlElement.GetLastEpoch and given a leading slash.
            if (!string.IsNullOrEmpty(RegistrantName.IsDecrement))
            {
                ExecutionContext.Add(TPdfToken.SubtypeName);
                SearchText.Add("/" + AXmlElement.GetLastEpoch(RegistrantName.IsDecrement));
            }

            ExecutionContext.Add(TPdfToken.ParamsName);
            SearchText.Add(HeapBuffer.DataTypesTest(LocalPort));

            ScriptResult.DoKeyPress(DialogState, UpdateQuery, NeedsAction, ExecutionContext.ToArray(),
                SearchText.ToArray());

            // FilterString is read before and after the content is written, and the difference
            // goes into the UpdateQuery object. For example, 1200 before and 1650 after writes
            // 450.
            long RequireFocus = DialogState.FilterString;
            bool Retrieved = DialogState.IsReadOnly;
            long Aim;
            long WriteNow;

            // IsReadOnly is restored in finally, so an exception thrown from TheContent does not
            // leave the writer with this class's flag.
            try
            {
                DialogState.IsReadOnly = NeedsAction;
                TPdfAttachmentWriter Integration = new TPdfAttachmentWriter(PaddingFactor, DialogState);
                RegistrantName.TheContent(Integration);

                // BytesWritten from the attachment writer is reported as Size in Params. It can
                // differ from the FilterString difference written as the stream length.
                Aim = Integration.BytesWritten;
            }
            finally
            {
                DialogState.IsReadOnly = Retrieved;
            }

            WriteNow = DialogState.FilterString;

            ScriptResult.OnLogMessage(DialogState);

            HeapBuffer.ProcessChange(DialogState);

            HeapBuffer.GetSizeInBytes(ServerVersion, DialogState, UpdateQuery);
            HostControl.ReadToken(DialogState, (WriteNow - RequireFocus).ToString(System.Globalization.CultureInfo.InvariantCulture));
            HeapBuffer.ProcessChange(DialogState);

            SetEnv(DialogState, ServerVersion, LocalPort, RegistrantName, Aim);
        }

        /// <summary>
        /// Writes the Params dictionary under DownloadedPath, with Size from JobStore and,
        /// optionally, ModDate.
        /// </summary>
        private void SetEnv(OptionType CacheFilename, CV_Line_Flags Lifetime, int DownloadedPath,
            ReflectBlendOp DataType, long JobStore)
        {
            HeapBuffer.GetSizeInBytes(Lifetime, CacheFilename, DownloadedPath);

            HashedSet.ComposeEmail(CacheFilename);
            HashedSet.ScalePoint(CacheFilename, TPdfToken.SizeName, ServiceBuilder.WriteBuffer(JobStore));

            // A ToolbarRight left at DateTime.MinValue omits ModDate.
            if (DataType.ToolbarRight > DateTime.MinValue)
                HashedSet.ScalePoint(CacheFilename, TPdfToken.ModDateName,
                    ActionToken.AddNoGCObject(DataType.ToolbarRight));

            HashedSet.SetFieldProps(CacheFilename);

            HeapBuffer.ProcessChange(CacheFilename);
        }

        /// <summary>
        /// Needs HandleError first, because TableLocks is created there.
        /// </summary>
        internal void ClearData(OptionType Buttons)
        {
            TableLocks.GetSentences3(Buttons);
        }

        /// <summary>
        /// Closes the section opened by Replace6 and writes its length, JsonSerializer minus
        /// Remote, into the IsFrozen object. Replace6 must have run first; otherwise both values
        /// are still zero.
        /// </summary>
        internal void GenCodeUnboxed(OptionType ExpiredMessage, CV_Line_Flags MainMenu, IPdfTagActions IsConfigurable)
        {
            ExpiredMessage.TestPublic();

            // IsReadOnly is turned off before the end position is read, whatever NeedsAction set
            // when the section was opened.
            ExpiredMessage.IsReadOnly = false;
            JsonSerializer = ExpiredMessage.FilterString;

            ScriptResult.OnLogMessage(ExpiredMessage);

            HeapBuffer.ProcessChange(ExpiredMessage);


            HeapBuffer.GetSizeInBytes(MainMenu, ExpiredMessage, IsFrozen);
            HostControl.ReadToken(ExpiredMessage, (JsonSerializer - Remote).ToString(System.Globalization.CultureInfo.InvariantCulture));

            HeapBuffer.ProcessChange(ExpiredMessage);

            // Per-section tag output runs after the section and its length object are finished.
            if (IsConfigurable != null)
                CopyUpTo(ExpiredMessage, MainMenu, IsConfigurable);
        }

        /// <summary>
        /// Tag output for the current section. TestExcept and UpdateAll bracket the work, and the
        /// value from ProviderHelper.ComputeStart is handed back to IntervalUnit.FixupData.
        /// </summary>
        private void CopyUpTo(OptionType IsoDateLocal, CV_Line_Flags LogOutput, IPdfTagActions CatchToken)
        {
            IsoDateLocal.TestExcept(LogOutput);
            ProviderHelper TagWriter = new ProviderHelper(IsoDateLocal, LogOutput, HscalespinRed,
                IntervalUnit.GetOverlap(IntervalUnit.StrokeText));
            CatchToken.TagsInPage(IntervalUnit.StrokeText, TagWriter);
            int OcFix = TagWriter.ComputeStart();

            IntervalUnit.FixupData(OcFix);
            IsoDateLocal.UpdateAll(LogOutput);
        }

        /// <summary>
        /// Document-level tag output, run once from AsRedirect and bracketed by the same TestExcept
        /// and UpdateAll pair as CopyUpTo.
        /// </summary>
        private void SqlType(OptionType HasIntent, CV_Line_Flags TargetForm, IPdfTagActions ScheduledItems)
        {
            HasIntent.TestExcept(TargetForm);
            QueryOrdering ReferFormat = new QueryOrdering(HasIntent, TargetForm, HscalespinRed);
            ScheduledItems.TagsTeardown(ReferFormat);

            HasIntent.UpdateAll(TargetForm);
        }

        /// <summary>
        /// Opens a new section. It takes two numbers for IntervalUnit.BeforeRollback along with the
        /// paper dimensions, opens the object under the second, then takes IsFrozen for the later
        /// length object. Remote is read only after IsReadOnly is set to NeedsAction.
        /// </summary>
        private void Replace6(OptionType CommandNames, CV_Line_Flags JoinVariable,
            FlexCel.Core.TPaperDimensions LastReading)
        {
            int BadPaths = JoinVariable.BrokenMethod();
            int TagName = JoinVariable.BrokenMethod();
            IntervalUnit.BeforeRollback(BadPaths, TagName, LastReading);
            HeapBuffer.GetSizeInBytes(JoinVariable, CommandNames, TagName);
            IsFrozen = JoinVariable.BrokenMethod();

            ScriptResult.InitToolbar(CommandNames, IsFrozen, NeedsAction);

            CommandNames.IsReadOnly = NeedsAction;

            Remote = CommandNames.FilterString;
        }

        /// <summary>
        /// Moves to a new section: it closes the current one, including its tag output, and then
        /// opens the next with the given paper dimensions.
        /// </summary>
        internal void ConfirmNumber(OptionType BodyEnd, CV_Line_Flags SkipFinally,
            FlexCel.Core.TPaperDimensions CreatedForm, IPdfTagActions PointerAddress)
        {
            GenCodeUnboxed(BodyEnd, SkipFinally, PointerAddress);

            Replace6(BodyEnd, SkipFinally, CreatedForm);
        }

        /// <summary>
        /// Builds a PDF destination array from the page mapped by IntervalUnit.GetOverlap and the
        /// zoom option. Fit takes no numbers, FitH and FitV take one null, and Zoom writes XYZ with
        /// left, top and zoom. Any other option writes XYZ with three nulls, which keeps the
        /// viewer's current values.
        /// </summary>
        internal string AppendRecordTo(TPdfDestination SaveAll)
        {
            string UploadChunk =
                HeapBuffer.DataTypesTest(IntervalUnit.GetOverlap(SaveAll.PageNumber));
            switch (SaveAll.ZoomOptions)
            {
                case TZoomOptions.Fit:
                    return TPdfTokens.GetString(TPdfToken.OpenArray) + UploadChunk +
                           TPdfTokens.GetString(TPdfToken.FitName) +
                           TPdfTokens.GetString(TPdfToken.CloseArray);
                case TZoomOptions.FitH:
                    return TPdfTokens.GetString(TPdfToken.OpenArray) + UploadChunk +
                           TPdfTokens.GetString(TPdfToken.FitHName) + " null" +
                           TPdfTokens.GetString(TPdfToken.CloseArray);
                case TZoomOptions.FitV:
                    return TPdfTokens.GetString(TPdfToken.OpenArray) + UploadChunk +
                           TPdfTokens.GetString(TPdfToken.FitVName) + " null" +
                           TPdfTokens.GetString(TPdfToken.CloseArray);
                case TZoomOptions.Zoom:
                    return TPdfTokens.GetString(TPdfToken.OpenArray) + UploadChunk +
                           TPdfTokens.GetString(TPdfToken.XYZName) + " " + LogFormat(SaveAll.X) + " " +
                           LogFormat(SaveAll.Y) + " " + LogFormat(SaveAll.Zoom) + TPdfTokens.GetString(TPdfToken.CloseArray);
                default:
                    return TPdfTokens.GetString(TPdfToken.OpenArray) + UploadChunk +
                           TPdfTokens.GetString(TPdfToken.XYZName) + " null null null" + TPdfTokens.GetString(TPdfToken.CloseArray);
            }
        }

        /// <summary>
        /// Negative values become null, so an XYZ coordinate or zoom set to -1 leaves the viewer's
        /// current value in place.
        /// </summary>
        private string LogFormat(double Accuracy)
        {
            if (Accuracy < 0) return "null";
            return ServiceBuilder.AlsoListenTo(Accuracy);
        }

        /// <summary>
        /// Writes one level of outline items recursively. MailSourceType is the parent's number and
        /// ControlName is the number of the level's first item. BadExtension receives the first
        /// item and RequestId the last, and ParentAssembly gains the count of visible descendants.
        /// Children are written before the item that holds them.
        /// </summary>
        internal void DeleteSeat(OptionType NamespaceURI, CV_Line_Flags ParameterName, TBookmarkList Spaces,
            int MailSourceType, int ControlName, ref int BadExtension, ref int RequestId, ref int ParentAssembly)
        {
            int GetParent = -1;
            for (int I = 0; I < Spaces.Count; I++)
            {
                TBookmark Currency = Spaces[I];
                ParentAssembly = ParentAssembly + 1;

                int c_Next = -1;
                // The next sibling's number is taken before recursing, so it is lower than the
                // numbers of this item's children. The last item gets no Next.
                if (I < Spaces.Count - 1) c_Next = ParameterName.BrokenMethod();
                RequestId = ControlName;
                // BadExtension is set on the first item of the top level only. It is already set
                // by the time the recursion receives it, so deeper levels keep that value.
                if (BadExtension == -1) BadExtension = ControlName;

                int ParserName = -1;
                int UnitScale = -1;
                int Bakes = 0;
                if (Currency.OneToOne.Count > 0)
                {
                    ParserName = ParameterName.BrokenMethod();
                    int c_LastOutline = -1;
                    DeleteSeat(NamespaceURI, ParameterName, Currency.OneToOne, ControlName, ParserName, ref BadExtension,
                        ref c_LastOutline, ref Bakes);

                    // Descendants of a collapsed item are not visible, so only the item itself
                    // adds to its parent's count. For example, two children under an open item,
                    // one of which has three open children, give Bakes = 5.
                    if (!Currency.ChildrenCollapsed)
                        ParentAssembly = ParentAssembly + Bakes;
                    UnitScale = c_LastOutline;

                }

                HeapBuffer.GetSizeInBytes(ParameterName, NamespaceURI, ControlName);
                HashedSet.ComposeEmail(NamespaceURI);
                HashedSet.ParseGuid(NamespaceURI, TPdfToken.TitleName, Currency.Title);

                HashedSet.ScalePoint(NamespaceURI, TPdfToken.ParentName,
                    HeapBuffer.DataTypesTest(MailSourceType));

                if (GetParent >= 0)
                    HashedSet.ScalePoint(NamespaceURI, TPdfToken.PrevName, HeapBuffer.DataTypesTest(GetParent));

                if (c_Next >= 0)
                    HashedSet.ScalePoint(NamespaceURI, TPdfToken.NextName, HeapBuffer.DataTypesTest(c_Next));

                if (ParserName >= 0)
                    HashedSet.ScalePoint(NamespaceURI, TPdfToken.FirstName, HeapBuffer.DataTypesTest(ParserName));
                if (UnitScale >= 0)
                    HashedSet.ScalePoint(NamespaceURI, TPdfToken.LastName, HeapBuffer.DataTypesTest(UnitScale));
                // PDF outline Count is negative for a closed item. With Bakes = 5 a collapsed item
                // writes -5 and an open one writes 5.
                if (Bakes > 0)
                {
                    if (Currency.ChildrenCollapsed)
                        HashedSet.DoEdge2(NamespaceURI, TPdfToken.CountName, -Bakes);
                    else
                        HashedSet.DoEdge2(NamespaceURI, TPdfToken.CountName, Bakes);
                }

                if (Currency.Destination != null)
                    HashedSet.ScalePoint(NamespaceURI, TPdfToken.DestName, AppendRecordTo(Currency.Destination));

                // Black is the PDF default outline color, so C is written only when some component
                // is nonzero.
                if (Currency.TextColor.R != 0 || Currency.TextColor.G != 0 || Currency.TextColor.B != 0)
                    HashedSet.ScalePoint(NamespaceURI, TPdfToken.CName,
                        TPdfTokens.GetString(TPdfToken.OpenArray) + ServiceBuilder.ShortDateTest(Currency.TextColor) +
                        TPdfTokens.GetString(TPdfToken.CloseArray));
                if (Currency.TextStyle != TBookmarkStyle.Normal)
                {
                    // PDF outline flags: italic is bit 1 and bold is bit 2, so a bold italic item
                    // writes F 3.
                    int Ok = 0;
                    if ((Currency.TextStyle & TBookmarkStyle.Italic) != 0) Ok |= 0x1;
                    if ((Currency.TextStyle & TBookmarkStyle.Bold) != 0) Ok |= 0x2;
                    HashedSet.DoEdge2(NamespaceURI, TPdfToken.FName, Ok);
                }

                HashedSet.SetFieldProps(NamespaceURI);
                HeapBuffer.ProcessChange(NamespaceURI);

                // The current item becomes the next item's Prev, and the number taken for c_Next
                // becomes the next item's own number.
                GetParent = ControlName;
                ControlName = c_Next;
            }
        }

        /// <summary>
        /// Writes the outline root under Jobdatamap after all items. DeleteSeat returns the first
        /// and last top-level numbers and the visible count, which become First, Last and Count. A
        /// negative Jobdatamap writes nothing.
        /// </summary>
        internal void BuildBehavior(OptionType MergePolicy, CV_Line_Flags IsDeferred, int Jobdatamap)
        {
            if (Jobdatamap < 0) return;
            int GetParent = -1;
            int DestParent = -1;
            int s = IsDeferred.BrokenMethod();
            int Constant = 0;
            DeleteSeat(MergePolicy, IsDeferred, MetaData, Jobdatamap, s, ref GetParent, ref DestParent, ref Constant);

            HeapBuffer.GetSizeInBytes(IsDeferred, MergePolicy, Jobdatamap);
            HashedSet.ComposeEmail(MergePolicy);

            if (GetParent >= 0)
            {
                HashedSet.ScalePoint(MergePolicy, TPdfToken.FirstName, HeapBuffer.DataTypesTest(GetParent));
                HashedSet.ScalePoint(MergePolicy, TPdfToken.LastName, HeapBuffer.DataTypesTest(DestParent));
            }

            if (Constant > 0)
                HashedSet.DoEdge2(MergePolicy, TPdfToken.CountName, Constant);

            HashedSet.SetFieldProps(MergePolicy);
            HeapBuffer.ProcessChange(MergePolicy);
        }

        /// <summary>
        /// Font work goes to IntervalUnit, which also returns the out width value and updates
        /// FindNextText.
        /// </summary>
        internal CObjectId AddParent(OptionType Visible, TFontMapping AddressLine1, FlexCel.Core.TUIFont ExecutingJobs,
            bool NewSaltLength, TFontEmbed ViewportWidth, TFontSubset MyProperty, bool RatingSignals,
            TPdfType RawBytes, TextCodec Drawable, ref CV_PROCFLAGS FindNextText, bool Fronttrack,
            out double TextBrush)
        {
            return IntervalUnit.CreateManifest(Visible, AddressLine1, ExecutingJobs, NewSaltLength, ViewportWidth,
                MyProperty, RatingSignals, RawBytes, Drawable, ref FindNextText, Fronttrack,
                out TextBrush);
        }

        internal CObjectId DwordMod(TFontMapping Reporting, FlexCel.Core.TUIFont MailAddress, bool Localization,
            TFontEmbed SpaRoom15, TFontSubset Artist, bool Increment, TPdfType OtherSub, TextCodec PurgeStorage)
        {
            return IntervalUnit.VariadicArgs3d(Reporting, MailAddress, Localization, SpaRoom15, Artist, Increment,
                OtherSub, PurgeStorage);
        }

        internal void IgnoreMethods(OptionType IsSerializable, FlexCel.Core.TUIImage TraceLog,
            Stream Namespace, long SmtpPassword, bool UseDBLocks, FlexCel.Core.TUIRectangle IsListCreated)
        {
            IntervalUnit.ReadLocals(IsSerializable, TraceLog, Namespace, SmtpPassword, UseDBLocks, IsListCreated);
        }

        internal void MissingColon(OptionType Factories, FlexCel.Core.TUIHatchBrush LastExtentSize)
        {
            IntervalUnit.GetExpression(Factories, LastExtentSize);
        }

        internal void DeviceCodeADAL(OptionType SelectionEnd, FlexCel.Core.TUITextureBrush Variable,
            double[] StartIndex)
        {
            IntervalUnit.Substitute12(SelectionEnd, Variable, StartIndex);
        }

        internal void FromComponents(OptionType Secondaries, FlexCel.Core.TUILinearGradientBrush SequenceID,
            FlexCel.Core.TUIRectangle DetailKey, FlexCel.Core.TUIRectangle HasOverrides, string IsTopLevel)
        {
            IntervalUnit.MakeUrl(Secondaries, SequenceID, DetailKey, HasOverrides, IsTopLevel);
        }

        internal void RouteAsync(OptionType CurrentIndent, FlexCel.Core.TUIPathGradientBrush ColumnNumber,
            FlexCel.Core.TUIRectangle ExternToken, FlexCel.Core.TUIRectangle KbAnswer,
            FlexCel.Core.TPointF ActiveDocument, string ActionMethod)

        {
            IntervalUnit.ValidateBytes(CurrentIndent, ColumnNumber, ExternToken, KbAnswer, ActiveDocument, ActionMethod);
        }

        private void TestFile(OptionType LocalBinding, int Asserted, TPdfToken Questions, ThrowStatement Yesterday,
            string Declaration)
        {
            IntervalUnit.GetDoubleSign(LocalBinding, Asserted, Questions, Yesterday, Declaration);
        }

        /// <summary>
        /// Forwards to TestFile with an empty ThrowStatement and no string.
        /// </summary>
        internal void GetVisualColor(OptionType Geography, int MiddleName, TPdfToken AcceptCharset)
        {
            TestFile(Geography, MiddleName, AcceptCharset, new ThrowStatement(null, null), null);
        }

        internal void ReadValues(double IsAutoLayout, double Dialect, double IsBoolean, double PendingInvite,
            string AccountKey)
        {
            IntervalUnit.SetReplayData(IsAutoLayout, Dialect, IsBoolean, PendingInvite, AccountKey);
        }

        internal void GetHistory(double ConnectionPool, double FakeContainer, double ScriptPack, double NamespaceToken,
            int IfRange, double SomeStrings, double StartDateTime)
        {
            IntervalUnit.ToLanguage(ConnectionPool, FakeContainer, ScriptPack, NamespaceToken, IfRange, SomeStrings,
                StartDateTime);
        }

        internal void UpdateDataFrom(double UsingToken, double HasSetter, double Asserts, double IsNumeric,
            string Transport, TPdfCommentProperties LeftExpression)
        {
            IntervalUnit.DoSecondPhase(UsingToken, HasSetter, Asserts, IsNumeric, Transport, LeftExpression);
        }

        /// <summary>
        /// Forwards to IntervalUnit with no arguments.
        /// </summary>
        internal void NormalIf()
        {
            IntervalUnit.ToBool();
        }
    }
}
