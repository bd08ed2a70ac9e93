/*
 * Writes the document-level PDF objects around the page content. IsEntryPoint takes ids and
 * creates the helper objects (TimerType, BoundInfo, CV_Line, TableRequest, VolumeInfo), then
 * DoMouseDown begins the first stream. CredFree later writes the catalog with page mode, layout,
 * open action, outline tree, embedded-file name tree and form reference, and then lets each helper
 * write its own objects. Each object is framed by ListItemData.ParseTo and GetNextBatch, and each
 * dictionary by BrowserFixture.ResumeTriggers and ApplyDefaults. DoMouseDown stores a writer
 * position that TablesHeap turns into a stream length, so each DoMouseDown must be closed by
 * TablesHeap before the next one. Most of the remaining members forward drawing calls to
 * Responding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal class ActionHandlers : RouteBuilder
    {
        /// <summary>
        /// Id of the object that receives the byte length of the stream begun in DoMouseDown; it is
        /// set there and written by TablesHeap.
        /// </summary>
        private int FlagStatic;
        /// <summary>
        /// Set at construction and never changed; AddMatcher passes false. It is given to TimerType
        /// and is applied to the writer's TypeSpec while stream bodies are written.
        /// </summary>
        private readonly bool WindowBounds;
        /// <summary>
        /// Writer position (AfterMap) read at the end of DoMouseDown, so the stream length counts
        /// only bytes written after the stream starts.
        /// </summary>
        private long NewAlias;
        /// <summary>
        /// Writer position taken in TablesHeap once the stream ends; DbPathJson - NewAlias is the
        /// length written into object FlagStatic.
        /// </summary>
        private long DbPathJson;

        private TimerType Responding;
        private BoundInfo ResourceName;

        /// <summary>
        /// Top-level bookmarks. When the list is non-empty, CredFree takes an outline root id and
        /// AssetElement writes the tree.
        /// </summary>
        internal TBookmarkList GetOnly;
        /// <summary>
        /// Mapped to a catalog page mode name in CredFree; a value with no case there leaves
        /// TPdfToken.None.
        /// </summary>
        internal TPageLayout GeneratorLock;
        internal TPageLayoutDisplay ExceptionInfo;
        /// <summary>
        /// Open destination for the catalog; when not null, KeyDown6 turns it into a destination
        /// array.
        /// </summary>
        internal TPdfDestination ItemChanged;
        /// <summary>
        /// First id taken in IsEntryPoint; CredFree later passes it to LockQueueInfo.ReadLocals.
        /// </summary>
        internal int Energy;
        private TableRequest CurrentEncoder;
        private VolumeInfo IsLocalTarget;
        private CV_Line SecretUri;

        internal ActionHandlers(bool IsGenericType)
        {
            WindowBounds = IsGenericType;
            GetOnly = new TBookmarkList();
        }


        /// <summary>
        /// Only Responding is set here, with 0 where IsEntryPoint would pass an id taken from the
        /// registry. The other helper fields stay null until IsEntryPoint runs.
        /// </summary>
        internal static ActionHandlers AddMatcher(IndexOption MoveTimeSpan, ServerThread NewEventStatus)
        {
            ActionHandlers Result = new ActionHandlers(false);
            Result.Responding = new TimerType(0, MoveTimeSpan, false, NewEventStatus);
            return Result;
        }

        /// <summary>
        /// Reads ResourceName, which is null until IsEntryPoint creates it.
        /// </summary>
        internal int MyChild { get { return ResourceName.CompileContext; } }

        /// <summary>
        /// Must run before any page output. The order of the two BindWhere calls decides which id
        /// goes to Energy and which goes to TimerType. DoMouseDown runs last so that the helpers
        /// exist when the first stream begins.
        /// </summary>
        internal void IsEntryPoint(RefundStatus CaseLabels, TokenRegistry SelectedIndex, FlexCel.Core.TPaperDimensions ResourceId, TPdfSignature Hometown, IndexOption ArrayLength, ServerThread IsImplicit, IPdfTagActions LogsDir)
        {
            Energy = SelectedIndex.BindWhere();
            int mainObject = SelectedIndex.BindWhere();

            Responding = new TimerType(mainObject, ArrayLength, WindowBounds, IsImplicit);
            ResourceName = new BoundInfo();
            SecretUri = new CV_Line(Hometown);
            CurrentEncoder = new TableRequest();
            IsLocalTarget = new VolumeInfo();

            DoMouseDown(CaseLabels, SelectedIndex, ResourceId);
        }

        /// <summary>
        /// Finishes the document. TablesHeap first closes the stream left open by DoMouseDown. The
        /// outline root and AcroForm ids are taken before LockQueueInfo.ReadLocals writes the
        /// catalog that refers to them. Their objects are written afterwards by the helper calls at
        /// the end, while the embedded-file objects are written before the catalog.
        /// </summary>
        internal void CredFree(RefundStatus TimeFormatDay, TokenRegistry ConnectionName, TPdfProperties MergePolicy, TPdfSignature Iteration, bool RatingCount, TPdfType SavePalette, string Operations, IPdfTagActions Coolness, HttpFile Counter6)
        {
            TablesHeap(TimeFormatDay, ConnectionName, Coolness);

            if (Coolness != null)
            {
                AssignTypes(TimeFormatDay, ConnectionName, Coolness);
            }

            TPdfToken PageMode = TPdfToken.None;
            switch (GeneratorLock)
            {
                case TPageLayout.Outlines: PageMode = TPdfToken.UseOutlinesName; break;
                case TPageLayout.Thumbs: PageMode = TPdfToken.UseThumbsName; break;
                case TPageLayout.FullScreen: PageMode = TPdfToken.FullScreenName; break;
                case TPageLayout.OptionalContent: PageMode = TPdfToken.UseOCName; break;
                case TPageLayout.AttachmentPanel: PageMode = TPdfToken.UseAttachmentsName; break;
            }


            TPdfToken PageLayout = TPdfToken.None;
            switch (ExceptionInfo)
            {
                case TPageLayoutDisplay.SinglePage: PageLayout = TPdfToken.SinglePageName; break;
                case TPageLayoutDisplay.OneColumnContinuous: PageLayout = TPdfToken.OneColumnName; break;
                case TPageLayoutDisplay.TwoColumnContinuousLeft: PageLayout = TPdfToken.TwoColumnLeftName; break;
                case TPageLayoutDisplay.TwoColumnContinuousRight: PageLayout = TPdfToken.TwoColumnRightName; break;
                case TPageLayoutDisplay.TwoPageLeft: PageLayout = TPdfToken.TwoPageLeftName; break;
                case TPageLayoutDisplay.TwoPageRight: PageLayout = TPdfToken.TwoPageRightName; break;
            }

            string OpenAction = null;
            if (ItemChanged != null)
            {
                OpenAction = KeyDown6(ItemChanged);
            }

            // -1 means no outlines: the catalog gets -1 and AssetElement returns at once on a
            // negative id.
            int bookmarks = -1;
            if (GetOnly.Count > 0)
                bookmarks = ConnectionName.BindWhere();

            int embeddedFilesCatalog;

            // Returns -1 and sets embeddedFilesCatalog to -1 when Counter6 has no files; otherwise
            // the embedded-file objects are written now.
            int EmbeddedFiles = LocateCommand(TimeFormatDay, ConnectionName, Counter6, SavePalette, out embeddedFilesCatalog);

            int dummyNamesTree = -1;

            // Writes an array of references to consecutive file-spec ids starting at
            // embeddedFilesCatalog. For example, start 40 with 3 files refers to 40, 41 and 42.
            if (embeddedFilesCatalog > 0 && Counter6.ShowWarnings > 0)
                dummyNamesTree = HasWildcards(TimeFormatDay, ConnectionName, embeddedFilesCatalog, Counter6.ShowWarnings);

            bool hasForms = Coolness != null;

            // A single timestamp is shared by the catalog call and ResourceName.StartDelayed, so
            // both write the same date.
            DateTime mod = MachineKeyUtil.SetHeader();

            // An AcroForm id is taken only when tag actions exist; otherwise -1 is passed.
            int acroForm = hasForms ? IsLocalTarget.IsMatch(ConnectionName) : -1;

         
            // C# evaluates arguments left to right, so SecretUri.ConnectAsync runs before
            // TestEventFlow and AddGlobalValue. TestEventFlow is called again for
            // CurrentEncoder.DrawGradient below.
            LockQueueInfo.ReadLocals(TimeFormatDay, ConnectionName, Energy, Responding.MapRaw, bookmarks, SecretUri.ConnectAsync(ConnectionName), CurrentEncoder.AddGlobalValue(TimeFormatDay, ConnectionName, SecretUri.TestEventFlow(TimeFormatDay, ConnectionName)), acroForm, PageMode, PageLayout, OpenAction, 
                hasForms, RatingCount, SavePalette, MergePolicy, Operations, mod, EmbeddedFiles, dummyNamesTree);

            // Each helper now writes the objects whose ids it gave out for the catalog.
            // Responding.MinLength(Iteration) is computed before SecretUri writes its part.
            Responding.GetCastType(TimeFormatDay, ConnectionName, SecretUri);
            AssetElement(TimeFormatDay, ConnectionName, bookmarks);
            ResourceName.StartDelayed(TimeFormatDay, ConnectionName, MergePolicy, mod);
            CurrentEncoder.DrawGradient(TimeFormatDay, ConnectionName, SecretUri.TestEventFlow(TimeFormatDay, ConnectionName));
            if (hasForms) IsLocalTarget.TransformCall(TimeFormatDay, ConnectionName, Responding, Coolness);
            SecretUri.GetLocalVarSig(TimeFormatDay, ConnectionName, Responding.MinLength(Iteration));

        }

        /// <summary>
        /// Writes a new object holding an array of ViewModelType references to consecutive ids from
        /// InReceive, and returns the new object's id. With ViewModelType 0 the array is empty.
        /// </summary>
        private int HasWildcards(RefundStatus SkillEvents, TokenRegistry NewEndDate, int InReceive, int ViewModelType)
        {
            int EmbeddedFiles = NewEndDate.BindWhere();
            ListItemData.ParseTo(NewEndDate, SkillEvents, EmbeddedFiles);

            MisfireJob.EscapesQuotes(SkillEvents, TPdfTokens.GetString(TPdfToken.OpenArray));

            for (int i = 0; i < ViewModelType; i++)
            {
                MisfireJob.AddJobListener(SkillEvents, ListItemData.NestedArray(InReceive + i));
            }
            MisfireJob.AddJobListener(SkillEvents, TPdfTokens.GetString(TPdfToken.CloseArray));

            ListItemData.GetNextBatch(SkillEvents);
            return EmbeddedFiles;
        }

        /// <summary>
        /// Returns -1 with IndexHint -1 when there are no files, and throws for the PDFA1 and PDFA2
        /// types. Otherwise it writes a dictionary whose EmbeddedFiles entry points at a name-tree
        /// node. That node holds one inline leaf in Kids with the Names and Limits arrays.
        /// StartReaders then writes the file objects.
        /// </summary>
        private int LocateCommand(RefundStatus PropertyValue, TokenRegistry MappedId, HttpFile ConnectTimeout, TPdfType EndDate, out int IndexHint)
        {
            IndexHint = -1;
            if (ConnectTimeout.ShowWarnings == 0) return -1;

            if (EndDate == TPdfType.PDFA1 || EndDate == TPdfType.PDFA2)
                PdfMessages.ThrowException(PdfErr.CannotAttachFilesInPDFA1OrA2);


            int EmbeddedFiles = MappedId.BindWhere();
            ListItemData.ParseTo(MappedId, PropertyValue, EmbeddedFiles);

            BrowserFixture.ResumeTriggers(PropertyValue);

            int embeddedFilesCatalog = MappedId.BindWhere();
            BrowserFixture.Grouping4(PropertyValue, TPdfToken.EmbeddedFilesName, ListItemData.NestedArray(embeddedFilesCatalog));
            BrowserFixture.ApplyDefaults(PropertyValue);

            ListItemData.GetNextBatch(PropertyValue);

            //Embedded names dict
            ListItemData.ParseTo(MappedId, PropertyValue, embeddedFilesCatalog);

            BrowserFixture.ResumeTriggers(PropertyValue);
            OwinConstants[] FilesToEmbed = ConnectTimeout.Resize();

            // The Kids array contains a single inline leaf dictionary, not references to separate
            // objects.
            MisfireJob.EscapesQuotes(PropertyValue, TPdfTokens.GetString(TPdfToken.KidsName) + TPdfTokens.GetString(TPdfToken.OpenArray));
            BrowserFixture.ResumeTriggers(PropertyValue);

            // Takes FilesToEmbed.Length consecutive ids starting at IndexHint. File i gets
            // IndexHint + i here, in HasWildcards and in StartReaders, so all three must walk the
            // files in the same order.
            IndexHint = MappedId.AddBreakOrigin(FilesToEmbed.Length);
            MisfireJob.EscapesQuotes(PropertyValue, TPdfTokens.GetString(TPdfToken.NamesName));
            MisfireJob.EscapesQuotes(PropertyValue, TPdfTokens.GetString(TPdfToken.OpenArray));
            // Names pairs each file name string with the reference to its file specification.
            for (int i = 0; i < FilesToEmbed.Length; i++)
            {
                PropertyValue.WordBoundary5(FilesToEmbed[i].ImplAttributes);
                MisfireJob.AddJobListener(PropertyValue, @" " + ListItemData.NestedArray(IndexHint + i));
            }
            MisfireJob.AddJobListener(PropertyValue, TPdfTokens.GetString(TPdfToken.CloseArray));


            // Limits uses the names of the first and last entries in array order.
            MisfireJob.EscapesQuotes(PropertyValue, TPdfTokens.GetString(TPdfToken.LimitsName));
            MisfireJob.EscapesQuotes(PropertyValue, TPdfTokens.GetString(TPdfToken.OpenArray));
            PropertyValue.WordBoundary5(FilesToEmbed[0].ImplAttributes);
            MisfireJob.EscapesQuotes(PropertyValue, @" ");
            PropertyValue.WordBoundary5(FilesToEmbed[FilesToEmbed.Length - 1].ImplAttributes);
            MisfireJob.AddJobListener(PropertyValue, TPdfTokens.GetString(TPdfToken.CloseArray));

            // Closes the leaf dictionary, then the Kids array, then the node dictionary.
            BrowserFixture.ApplyDefaults(PropertyValue);

            MisfireJob.AddJobListener(PropertyValue, TPdfTokens.GetString(TPdfToken.CloseArray));

            BrowserFixture.ApplyDefaults(PropertyValue);
            ListItemData.GetNextBatch(PropertyValue);

            StartReaders(PropertyValue, MappedId, IndexHint, FilesToEmbed, ConnectTimeout);

            return EmbeddedFiles;
        }

        /// <summary>
        /// For each file, writes the file specification at ConnectionPool + i. It holds F from
        /// Bracket, UF from ImplAttributes, Desc when MockModule3 is set, an EF entry pointing to a
        /// new id, and AFRelationship by kind; a kind with no case writes no AFRelationship.
        /// IsShiftPressed then writes the stream under the EF id.
        /// </summary>
        private void StartReaders(RefundStatus ReadAs, TokenRegistry LastFinished, int ConnectionPool, OwinConstants[] IsSpecialName, HttpFile InsertBanner)
        {
            for (int i = 0; i < IsSpecialName.Length; i++)
            {
                int RefItem = ConnectionPool + i;

                ListItemData.ParseTo(LastFinished, ReadAs, RefItem);

                BrowserFixture.ResumeTriggers(ReadAs);
                BrowserFixture.DeleteCore(ReadAs, TPdfToken.TypeName, TPdfToken.FilespecName);

                BrowserFixture.GetWikiById(ReadAs, TPdfToken.FName, IsSpecialName[i].Bracket);
                MisfireJob.EscapesQuotes(ReadAs, TPdfTokens.GetString(TPdfToken.UFName) + @" ");
                ReadAs.WordBoundary5(IsSpecialName[i].ImplAttributes);

                // The attachment is looked up in InsertBanner with the same Bracket key that was
                // written as F.
                TPlacedGlyphsList FileToEmbed = InsertBanner[IsSpecialName[i].Bracket];


                if (!string.IsNullOrEmpty(FileToEmbed.MockModule3))
                    BrowserFixture.GetWikiById(ReadAs, TPdfToken.DescName, FileToEmbed.MockModule3);


                // Taken while the spec is open so that EF can refer to it; that object is written
                // only after the spec ends.
                int pDict = LastFinished.BindWhere();

                MisfireJob.EscapesQuotes(ReadAs, TPdfTokens.GetString(TPdfToken.EFName));
                BrowserFixture.ResumeTriggers(ReadAs);

                BrowserFixture.Grouping4(ReadAs, TPdfToken.FName, ListItemData.NestedArray(pDict));
                BrowserFixture.ApplyDefaults(ReadAs);

                switch (FileToEmbed.Actual)
                {
                    case TPdfAttachmentKind.Source: BrowserFixture.DeleteCore(ReadAs, TPdfToken.AFRelationshipName, TPdfToken.SourceName); break;
                    case TPdfAttachmentKind.Data: BrowserFixture.DeleteCore(ReadAs, TPdfToken.AFRelationshipName, TPdfToken.DataName); break;
                    case TPdfAttachmentKind.Alternative: BrowserFixture.DeleteCore(ReadAs, TPdfToken.AFRelationshipName, TPdfToken.AlternativeName); break;
                    case TPdfAttachmentKind.Supplement: BrowserFixture.DeleteCore(ReadAs, TPdfToken.AFRelationshipName, TPdfToken.SupplementName); break;
                    case TPdfAttachmentKind.Unspecified: BrowserFixture.DeleteCore(ReadAs, TPdfToken.AFRelationshipName, TPdfToken.UnspecifiedName); break;
                }

                BrowserFixture.ApplyDefaults(ReadAs);

                ListItemData.GetNextBatch(ReadAs);

                IsShiftPressed(ReadAs, LastFinished, pDict, IsSpecialName[i].Bracket, FileToEmbed);

            }
        }

        /// <summary>
        /// Writes the embedded-file stream as object ReverseOrder, then its length as object
        /// streamObj and its params as object paramsDict. Both ids are taken before the header so
        /// the header can refer to them, since sizes are known only after the body is written.
        /// </summary>
        private void IsShiftPressed(RefundStatus SpaSwedish, TokenRegistry FixedToken, int ReverseOrder, string HomePath, TPlacedGlyphsList RootDirectory)
        {
            ListItemData.ParseTo(FixedToken, SpaSwedish, ReverseOrder);
            int streamObj = FixedToken.BindWhere();
            int paramsDict = FixedToken.BindWhere();

            List<TPdfToken> paramsArray = new List<TPdfToken>();
            List<string> paramsArrayValue = new List<string>();

            paramsArray.Add(TPdfToken.TypeName);
            paramsArrayValue.Add(TPdfTokens.GetString(TPdfToken.EmbeddedFileName));
            // Subtype is added only when Contains is set; its value is given a leading "/" after
            // ProjectedList.IsSimpleEvent.
            if (!string.IsNullOrEmpty(RootDirectory.Contains))
            {
                paramsArray.Add(TPdfToken.SubtypeName);
                paramsArrayValue.Add(@"/" + ProjectedList.IsSimpleEvent(RootDirectory.Contains));
            }
            paramsArray.Add(TPdfToken.ParamsName);
            paramsArrayValue.Add(ListItemData.NestedArray(paramsDict));

            DocumentScript.GetLog(SpaSwedish, streamObj, WindowBounds, paramsArray.ToArray(), paramsArrayValue.ToArray());

            // The written length is endPos - startPos, for example 5296 - 1200 = 4096. The Size in
            // the params dictionary comes from the attachment writer's BytesWritten instead.
            long startPos = SpaSwedish.AfterMap;
            bool prevInFile = SpaSwedish.TypeSpec;
            long embeddedSize;
            // TypeSpec is set to WindowBounds only while the attachment is written, and finally
            // restores it even if writing throws.
            try
            {
                SpaSwedish.TypeSpec = WindowBounds;
                TPdfAttachmentWriter attachmentWriter = new TPdfAttachmentWriter(HomePath, SpaSwedish);
                RootDirectory.ToolbarTop(attachmentWriter);
                embeddedSize = attachmentWriter.BytesWritten;
            }
            finally
            {
                SpaSwedish.TypeSpec = prevInFile;
            }
            long endPos = SpaSwedish.AfterMap;

            DocumentScript.TestQuartz558(SpaSwedish);
            ListItemData.GetNextBatch(SpaSwedish);

            ListItemData.ParseTo(FixedToken, SpaSwedish, streamObj);
            // The length object's body is the bare number in invariant culture.
            MisfireJob.AddJobListener(SpaSwedish, (endPos - startPos).ToString(CultureInfo.InvariantCulture));
            ListItemData.GetNextBatch(SpaSwedish);

            TranslateCount(SpaSwedish, FixedToken, paramsDict, RootDirectory, embeddedSize);
        }

        /// <summary>
        /// Writes the params dictionary with Size from the writer's byte count. ModDate is written
        /// only when JsonPath is later than DateTime.MinValue.
        /// </summary>
        private void TranslateCount(RefundStatus FindAppData, TokenRegistry Finallyblock, int EndTag, TPlacedGlyphsList SubscriptionId, long AssertUser)
        {
            ListItemData.ParseTo(Finallyblock, FindAppData, EndTag);
            BrowserFixture.ResumeTriggers(FindAppData);
            BrowserFixture.Grouping4(FindAppData, TPdfToken.SizeName, SourceMethod.IsClosureType(AssertUser));

            if (SubscriptionId.JsonPath > DateTime.MinValue)
                BrowserFixture.Grouping4(FindAppData, TPdfToken.ModDateName, MachineKeyUtil.SetJMCStatus(SubscriptionId.JsonPath));

            BrowserFixture.ApplyDefaults(FindAppData);
            ListItemData.GetNextBatch(FindAppData);
        }

        internal void PrependToUrl(RefundStatus Called)
        {
            SecretUri.GetOptions(Called);
        }

        /// <summary>
        /// Ends the stream begun by DoMouseDown. TypeSpec is cleared before the end position is
        /// read, and then DbPathJson - NewAlias is written into object FlagStatic; for example,
        /// 10250 - 10000 writes 250. Tags for the finished page follow when tag actions are given.
        /// </summary>
        internal void TablesHeap(RefundStatus Hamiltonian, TokenRegistry FullPath, IPdfTagActions FixedValue)
        {
            Hamiltonian.CreateScanner();
            Hamiltonian.TypeSpec = false;
            DbPathJson = Hamiltonian.AfterMap;
            DocumentScript.TestQuartz558(Hamiltonian);
            ListItemData.GetNextBatch(Hamiltonian);

           
            ListItemData.ParseTo(FullPath, Hamiltonian, FlagStatic);
            MisfireJob.AddJobListener(Hamiltonian, (DbPathJson - NewAlias).ToString(CultureInfo.InvariantCulture));
            ListItemData.GetNextBatch(Hamiltonian);

            if (FixedValue != null)
            {
                SetBuiltinType(Hamiltonian, FullPath, FixedValue);
            }

        }

        /// <summary>
        /// Between IsBetween and GetSymReader, the tag actions get a NameMatcher for page
        /// Responding.TheInt1. The id returned by SetFields is then passed to Responding.
        /// </summary>
        private void SetBuiltinType(RefundStatus Tagline, TokenRegistry Converters, IPdfTagActions CanRedo)
        {
            Tagline.IsBetween(Converters);
            NameMatcher DefaultAppearancesDictObj = new NameMatcher(Tagline, Converters, IsLocalTarget, Responding.GetField(Responding.TheInt1));

            CanRedo.TagsInPage(Responding.TheInt1, DefaultAppearancesDictObj);

            int DefaultAppDictObj = DefaultAppearancesDictObj.SetFields();
            Responding.GetDataForSpan(DefaultAppDictObj);

            Tagline.GetSymReader(Converters);
        }

        /// <summary>
        /// Same bracketing as SetBuiltinType, but the tag actions receive an AsymmetricJson for the
        /// document teardown.
        /// </summary>
        private void AssignTypes(RefundStatus SetupState, TokenRegistry SourceColumn, IPdfTagActions ShellVersion)
        {
            SetupState.IsBetween(SourceColumn);
            AsymmetricJson Validator = new AsymmetricJson(SetupState, SourceColumn, IsLocalTarget);

            ShellVersion.TagsTeardown(Validator);
            SetupState.GetSymReader(SourceColumn);

        }

        /// <summary>
        /// Takes two ids and registers them with the paper size on Responding, then begins object
        /// outlinesObj. FlagStatic is taken after ParseTo so that TestGenerate can start the stream
        /// with its length id, and NewAlias is read last.
        /// </summary>
        private void DoMouseDown(RefundStatus HasNamed, TokenRegistry HasUsers, FlexCel.Core.TPaperDimensions GenerationId)
        {
            int OutlinesDict = HasUsers.BindWhere();
            int outlinesObj = HasUsers.BindWhere();

            Responding.AddSnapshot(OutlinesDict, outlinesObj, GenerationId);

            ListItemData.ParseTo(HasUsers, HasNamed, outlinesObj);

            FlagStatic = HasUsers.BindWhere();

            DocumentScript.TestGenerate(HasNamed, FlagStatic, WindowBounds);
            HasNamed.TypeSpec = WindowBounds;
            NewAlias = HasNamed.AfterMap;
            
        }

        /// <summary>
        /// Closes the current stream and begins the next. Calling DoMouseDown alone would overwrite
        /// FlagStatic and NewAlias before the length is written.
        /// </summary>
        internal void AllHeaderKeys(RefundStatus RefireCount, TokenRegistry NumberOne, FlexCel.Core.TPaperDimensions Original, IPdfTagActions StreetName)
        {
            TablesHeap(RefireCount, NumberOne, StreetName);
            DoMouseDown(RefireCount, NumberOne, Original);
        }

        /// <summary>
        /// Builds a destination array as text: the page reference from Responding.GetField, then
        /// the fit name. FitH and FitV carry null as their coordinate, and Zoom writes X, Y and
        /// Zoom through MatchStringXml. Any other option writes XYZ with three nulls.
        /// </summary>
        internal string KeyDown6(TPdfDestination VerticalRuler)
        {
            string page = ListItemData.NestedArray(Responding.GetField(VerticalRuler.PageNumber));
            switch (VerticalRuler.ZoomOptions)
            {
                case TZoomOptions.Fit:
                    return TPdfTokens.GetString(TPdfToken.OpenArray) + page + TPdfTokens.GetString(TPdfToken.FitName) + TPdfTokens.GetString(TPdfToken.CloseArray);

                case TZoomOptions.FitH:
                    return TPdfTokens.GetString(TPdfToken.OpenArray) + page + TPdfTokens.GetString(TPdfToken.FitHName) + @" null" + TPdfTokens.GetString(TPdfToken.CloseArray);

                case TZoomOptions.FitV:
                    return TPdfTokens.GetString(TPdfToken.OpenArray) + page + TPdfTokens.GetString(TPdfToken.FitVName) + @" null" + TPdfTokens.GetString(TPdfToken.CloseArray);

                case TZoomOptions.Zoom:
                    return TPdfTokens.GetString(TPdfToken.OpenArray) + page + TPdfTokens.GetString(TPdfToken.XYZName)
                        + @" " + MatchStringXml(VerticalRuler.X) + @" " + MatchStringXml(VerticalRuler.Y) + @" " + MatchStringXml(VerticalRuler.Zoom) + TPdfTokens.GetString(TPdfToken.CloseArray);

                default:
                    return TPdfTokens.GetString(TPdfToken.OpenArray) + page + TPdfTokens.GetString(TPdfToken.XYZName) + @" null null null" + TPdfTokens.GetString(TPdfToken.CloseArray);
            }
        }

        /// <summary>
        /// A negative value becomes null, for example X -1 in a Zoom destination; other values go
        /// through SourceMethod.TestForeignKey.
        /// </summary>
        private string MatchStringXml(double HasContent)
        {
            if (HasContent < 0) return @"null";
            return SourceMethod.TestForeignKey(HasContent);
        }

        /// <summary>
        /// Writes one level of bookmarks, recursing into children. Utilities is the current item's
        /// id. The next sibling's id is taken first so Next can refer to it, and it then becomes
        /// Utilities. JobName ends as the first id at this level and Services as the last, while
        /// FirstItem counts items visible under Counter8.
        /// </summary>
        internal void StartAsync(RefundStatus Evaluating, TokenRegistry Select, TBookmarkList IntValue, int Counter8, int Utilities, ref int JobName, ref int Services, ref int FirstItem)
        {
            int prev = -1;
            for (int i = 0; i < IntValue.Count; i++)
            {
                TBookmark e = IntValue[i];
                // Every item counts as visible in its parent, whether or not its own children are
                // collapsed.
                FirstItem = FirstItem + 1;

                int next = -1;
                if (i < IntValue.Count - 1)
                    next = Select.BindWhere();

                Services = Utilities; //So when we are done with all the bookmarks, last will contain the number of the last one.
                if (JobName == -1) JobName = Utilities;

                //Children
                int first = -1;
                int last = -1;
                int openCount = 0;
                if (e.DevFabric.Count > 0)
                {
                    first = Select.BindWhere();
                    int FirstItemId = -1;
                    // Children are written before this item, with its id as parent and first as
                    // their starting id. FirstItemId ends as the last child, and openCount counts
                    // the visible descendants.
                    StartAsync(Evaluating, Select, e.DevFabric, Utilities, first, ref JobName, ref FirstItemId, ref openCount);
                    if (!e.ChildrenCollapsed)
                        FirstItem = FirstItem + openCount;
                    last = FirstItemId;
                }

                ListItemData.ParseTo(Select, Evaluating, Utilities);

                BrowserFixture.ResumeTriggers(Evaluating);
                BrowserFixture.GetWikiById(Evaluating, TPdfToken.TitleName, e.Title);
                BrowserFixture.Grouping4(Evaluating, TPdfToken.ParentName, ListItemData.NestedArray(Counter8));
                if (prev >= 0)
                    BrowserFixture.Grouping4(Evaluating, TPdfToken.PrevName, ListItemData.NestedArray(prev));

                if (next >= 0)
                    BrowserFixture.Grouping4(Evaluating, TPdfToken.NextName, ListItemData.NestedArray(next));

                if (first >= 0)
                    BrowserFixture.Grouping4(Evaluating, TPdfToken.FirstName, ListItemData.NestedArray(first));

                if (last >= 0)
                    BrowserFixture.Grouping4(Evaluating, TPdfToken.LastName, ListItemData.NestedArray(last));

                // Count is positive when children are expanded and negated when collapsed; for
                // example, 3 collapsed descendants write -3. Count is omitted when the value is
                // zero.
                if (openCount > 0)
                {
                    if (e.ChildrenCollapsed)
                        BrowserFixture.ClearBit(Evaluating,TPdfToken.CountName, -openCount);
                    else
                        BrowserFixture.ClearBit(Evaluating, TPdfToken.CountName, openCount);
                }

                if (e.Destination != null)
                {
                    BrowserFixture.Grouping4(Evaluating, TPdfToken.DestName, KeyDown6(e.Destination));
                }

                // C is written only when the color is not black.
                if (e.TextColor.R != 0 || e.TextColor.G != 0 || e.TextColor.B != 0)
                {
                    BrowserFixture.Grouping4(Evaluating, TPdfToken.CName, TPdfTokens.GetString(TPdfToken.OpenArray) + SourceMethod.AllWord(e.TextColor) + TPdfTokens.GetString(TPdfToken.CloseArray));
                }

                // Flag bits: italic is 1 and bold is 2, so bold italic writes 3.
                if (e.TextStyle != 0)
                {
                    int result = 0;
                    if ((e.TextStyle & TBookmarkStyle.Italic) != 0) result |= 1;
                    if ((e.TextStyle & TBookmarkStyle.Bold) != 0) result |= 2;

                    BrowserFixture.ClearBit(Evaluating, TPdfToken.FName, result);
                }

                BrowserFixture.ApplyDefaults(Evaluating);
                ListItemData.GetNextBatch(Evaluating);

                // This item becomes Prev for the next sibling, whose id was taken above; after the
                // last item Utilities is -1.
                prev = Utilities;
                Utilities = next;
            }

        }

        /// <summary>
        /// Writes the outline root at ParamType after all items, because First, Last and Count are
        /// known only then. Openchildren is the id of the first top-level item.
        /// </summary>
        internal void AssetElement(RefundStatus Expanded, TokenRegistry Keyboard, int ParamType)
        {
            if (ParamType < 0) return;

            int first = -1;
            int last = -1;
            int Openchildren = Keyboard.BindWhere();
            int openCount = 0;

            StartAsync(Expanded, Keyboard, GetOnly, ParamType, Openchildren, ref first, ref last, ref openCount);

            ListItemData.ParseTo(Keyboard, Expanded, ParamType);
            BrowserFixture.ResumeTriggers(Expanded);

            // First and Last are written only if at least one item was written.
            if (first >= 0)
            {
                BrowserFixture.Grouping4(Expanded, TPdfToken.FirstName, ListItemData.NestedArray(first));
                BrowserFixture.Grouping4(Expanded, TPdfToken.LastName, ListItemData.NestedArray(last));
            }
            if (openCount > 0)
                BrowserFixture.ClearBit(Expanded, TPdfToken.CountName, openCount);

            BrowserFixture.ApplyDefaults(Expanded);
            ListItemData.GetNextBatch(Expanded);
        }

        /// <summary>
        /// This and the following members forward their arguments unchanged to Responding.
        /// </summary>
        internal DockingManager GetErrmsg(RefundStatus Library, TFontMapping IsFreeOfCharge, FlexCel.Core.TUIFont RankCodeKey, bool AvatarUrl, TFontEmbed Schedules, TFontSubset IsMacro, bool Visitor, TPdfType ReferencedType, LeafVFTPath CompletedTask, ref TargetWithISet TargetResult, bool CanShutdown, out double ElementName)
        {
            return Responding.JTokenToString(Library, IsFreeOfCharge, RankCodeKey, AvatarUrl, Schedules, IsMacro, Visitor, ReferencedType, CompletedTask, ref TargetResult, CanShutdown, out ElementName);
        }

        internal DockingManager RemoveTail(TFontMapping DummyProp, FlexCel.Core.TUIFont SecretLength, bool CurrentLayer, TFontEmbed SomeBoolean, TFontSubset MaxDistance, bool DataTokens, TPdfType ClassName, LeafVFTPath Member1)
        {
            return Responding.GetDirective(DummyProp, SecretLength, CurrentLayer, SomeBoolean, MaxDistance, DataTokens, ClassName, Member1);
        }

        internal void MatchEvent(RefundStatus IsOverride, FlexCel.Core.TUIImage SpaRoom7, Stream WebRootUrl, long Nickname, bool UsingAliases, FlexCel.Core.TUIRectangle DataType)
        {
            Responding.OverrideMethod(IsOverride, SpaRoom7, WebRootUrl, Nickname, UsingAliases, DataType);

        }
        internal void UniqueImports(RefundStatus Mechanism, FlexCel.Core.TUIHatchBrush TryEnd)
        {
            Responding.GetChain(Mechanism, TryEnd);
        }

        internal void CloseLayout(RefundStatus StatsPeriodSec, FlexCel.Core.TUITextureBrush ArgumentCount, double[] IsGenericTask)
        {
            Responding.ArrayConstant(StatsPeriodSec, ArgumentCount, IsGenericTask);
        }

        internal void AddRef(RefundStatus SessionMode, FlexCel.Core.TUILinearGradientBrush AppliesTo, FlexCel.Core.TUIRectangle Octoface, FlexCel.Core.TUIRectangle CatchClauses, string CanPage)
        {
            Responding.GetActionName(SessionMode, AppliesTo, Octoface, CatchClauses, CanPage);
        }

        internal void AccessibleRule(RefundStatus TravelMode, FlexCel.Core.TUIPathGradientBrush Thumbsup, FlexCel.Core.TUIRectangle VisibilityMask, FlexCel.Core.TUIRectangle ShowEmailIndex, FlexCel.Core.TPointF AreChanged, string AFloat)
        {
            Responding.RaiseEvents(TravelMode, Thumbsup, VisibilityMask, ShowEmailIndex, AreChanged, AFloat);

        }
        private void ExecuteBatch(RefundStatus IsSkip, int Param1, TPdfToken IsPInvokeImpl, BigDecimalOps TotalTime, string RightOperand)
        {
            Responding.IsSassOrScss(IsSkip, Param1, IsPInvokeImpl, TotalTime, RightOperand);
        }



        /// <summary>
        /// Calls ExecuteBatch with a BigDecimalOps built from two nulls and a null string.
        /// </summary>
        internal void TryParse(RefundStatus LogOnText, int AboutMe, TPdfToken ForceLogLevel)
        {
            ExecuteBatch(LogOnText, AboutMe, ForceLogLevel, new BigDecimalOps(null, null), null);
        }

        internal void ConsWorks(double ReadMore, double OhlohProject, double OptionTwo, double DelegateType, string AggregateType)
        {
            Responding.WriteInt64(ReadMore, OhlohProject, OptionTwo, DelegateType, AggregateType);
        }

        internal void QueueSASTest(double DrawChart, double OtherValue, double FoundAsset, double InfoLink, int XOffset, double SortFly, double IsInReplace)
        {
            Responding.IsKnownPath(DrawChart, OtherValue, FoundAsset, InfoLink, XOffset, SortFly, IsInReplace);
        }

        internal void GetMessage(double IsNullableType, double EpochNumber, double SpaPackage1, double DefaultWidth, string FullJobName, TPdfCommentProperties MaxDocuments)
        {
            Responding.OnBeginClose(IsNullableType, EpochNumber, SpaPackage1, DefaultWidth, FullJobName, MaxDocuments);
        }


        internal void GetHTMLLog()
        {
            Responding.DoBigTest();
        }
    }
}
