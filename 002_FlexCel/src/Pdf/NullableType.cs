/*
 * Writes the document-level parts of a PDF: the stream opened around the start of each section,
 * the trailer-side objects, the outline (bookmark) tree, embedded-file attachments, the
 * open-action destination, and the objects the catalog points to. StateFormatter must run first.
 * It reserves object numbers, builds Connector and the helper objects, and calls BuildPath, which
 * opens a stream whose length is measured later. GetAllCommits runs at the end. It closes that
 * stream through EmitExit and reserves references before CookieValue.LogProc writes the catalog,
 * then writes each referenced object. Most drawing and font members simply forward to Connector.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;
using System.Globalization;


namespace FlexCel.Pdf
{
    internal class NullableType : Convention
    {
        #region Variables
        /// <summary>
        /// Object number reserved in BuildPath to hold the length of the stream opened there;
        /// EmitExit writes that object once the length is known.
        /// </summary>
        private int IsAspxSource;
        /// <summary>
        /// Flag fixed at construction. It is passed to Connector and to the stream headers, and is
        /// copied into AbstractParser.Wrapper while stream bodies are written.
        /// </summary>
        private readonly bool ContentLength;
        /// <summary>
        /// Parser position (OnFailure) just after BuildPath starts its stream body; EmitExit
        /// subtracts it from BackwardReader to get the stream length.
        /// </summary>
        private long WcfName;
        /// <summary>
        /// Parser position when EmitExit ends the stream. For example, WcfName 500 and
        /// BackwardReader 2300 give a written length of 1800.
        /// </summary>
        private long BackwardReader;
        /// <summary>
        /// Created by StateFormatter or ReadToEnd. Every member from ReadIdent downwards, plus
        /// ValidateUrl, depends on it being set.
        /// </summary>
        private UInt32Enum Connector;

        /// <summary>
        /// Bookmark tree; a non-empty list makes GetAllCommits reserve and write an Outlines
        /// object.
        /// </summary>
        internal TBookmarkList Vbaseoff;
        /// <summary>
        /// Mapped to a catalog page-mode name in GetAllCommits; values without a case there map to
        /// TPdfToken.None.
        /// </summary>
        internal TPageLayout Int64N;
        internal TPageLayoutDisplay RPRealmUri;
        /// <summary>
        /// Destination used as the open action; null means no open action is produced.
        /// </summary>
        internal TPdfDestination CountLocals;

        /// <summary>
        /// First object number reserved in StateFormatter, later handed to CookieValue.LogProc when
        /// the catalog is written.
        /// </summary>
        internal int TrackerRaw;

        //This is used to write the PDF/A-1 XMP string
        private FindByTask EventCalls;
        /// <summary>
        /// Helpers created in StateFormatter; until then they are null, so GetAllCommits and
        /// GetExpression need StateFormatter to have run.
        /// </summary>
        private ParameterUtils Histogram;
        private KeyMapping Filters;
        private Lifted OldBinary;
        #endregion

        #region Properties
        /// <summary>
        /// Reads through EventCalls, so accessing it before StateFormatter throws a
        /// NullReferenceException.
        /// </summary>
        internal int Predicate
        {
            get
            {
                return EventCalls.AllOperations;
            }
        }

        #endregion

        /// <summary>
        /// Creates the bookmark list up front so GetAllCommits can test Vbaseoff.Count without a
        /// null check; Connector and the helpers stay unset.
        /// </summary>
        internal NullableType(bool InnerScheduler) :base()
        {
            ContentLength = InnerScheduler;

            Vbaseoff = new TBookmarkList();
        }

        /// <summary>
        /// Builds a minimal instance with the flag off and Connector given 0 instead of a reserved
        /// object number. EventCalls, OldBinary, Histogram and Filters are not created, so only
        /// members that forward to Connector can be used on it.
        /// </summary>
        internal static NullableType ReadToEnd(PopOperation ProxyFormat, VariableSlot FooterView)
        {
            return new NullableType(false)
            {
                Connector = new UInt32Enum(0, ProxyFormat, false, FooterView),
            };
        }

        /// <summary>
        /// Order matters: TrackerRaw is reserved before pagesRef, and both come before BuildPath
        /// reserves its own three numbers. Connector must exist before BuildPath, because BuildPath
        /// calls Connector.BeforeRollback.
        /// </summary>
        internal void StateFormatter(AbstractParser EscChar, LayerActions ReplaceBanner, FlexCel.Core.TPaperDimensions SharedSet, TPdfSignature Logout, PopOperation ColonToken, VariableSlot LastKey, IPdfTagActions NodeView)
        {
            TrackerRaw = ReplaceBanner.JValueEquals();

            int pagesRef = ReplaceBanner.JValueEquals();
            Connector = new UInt32Enum(pagesRef, ColonToken, ContentLength, LastKey);
            EventCalls = new FindByTask();
            OldBinary = new Lifted(Logout);
            Histogram = new ParameterUtils();
            Filters = new KeyMapping();
            BuildPath(EscChar, ReplaceBanner, SharedSet);
        }

        /// <summary>
        /// Finishes the document. The open stream is closed first, then references for outlines,
        /// attachments and tag data are reserved so the catalog can name them. The catalog is
        /// written through CookieValue.LogProc, and afterwards each object it refers to is written
        /// with the matching reserved number.
        /// </summary>
        internal void GetAllCommits(AbstractParser FastDecode, LayerActions DbTransaction, TPdfProperties LanguageParser, TPdfSignature SeatType,
                                    bool GoToFileReturn,
                                    TPdfType DeleteEmails, string Processes,
                                    IPdfTagActions Jobgroup,  SignInStrings HttpNotFound)
        {
            // Must run before any other object is written, because the stream from BuildPath is
            // still open.
            EmitExit(FastDecode, DbTransaction, Jobgroup);
            if (Jobgroup != null) Constantify(FastDecode, DbTransaction, Jobgroup);

            TPdfToken pdfPageLayout = TPdfToken.None;
            // Page layouts without a case leave pdfPageLayout as None.
            switch (Int64N)
            {
                case TPageLayout.Outlines:
                    pdfPageLayout = TPdfToken.UseOutlinesName;
                    break;

                case TPageLayout.Thumbs:
                    pdfPageLayout = TPdfToken.UseThumbsName;
                    break;

                case TPageLayout.FullScreen:
                    pdfPageLayout = TPdfToken.FullScreenName;
                    break;

                case TPageLayout.OptionalContent:
                    pdfPageLayout = TPdfToken.UseOCName;
                    break;

                case TPageLayout.AttachmentPanel:
                    pdfPageLayout = TPdfToken.UseAttachmentsName;
                    break;
            }

            TPdfToken pdfPageLayoutDisplay = TPdfToken.None;
            // Display modes without a case leave pdfPageLayoutDisplay as None.
            switch (RPRealmUri)
            {
                case TPageLayoutDisplay.SinglePage:
                    pdfPageLayoutDisplay = TPdfToken.SinglePageName;
                    break;

                case TPageLayoutDisplay.OneColumnContinuous:
                    pdfPageLayoutDisplay = TPdfToken.OneColumnName;
                    break;

                case TPageLayoutDisplay.TwoColumnContinuousLeft:
                    pdfPageLayoutDisplay = TPdfToken.TwoColumnLeftName;
                    break;

                case TPageLayoutDisplay.TwoColumnContinuousRight:
                    pdfPageLayoutDisplay = TPdfToken.TwoColumnRightName;
                    break;

                case TPageLayoutDisplay.TwoPageLeft:
                    pdfPageLayoutDisplay = TPdfToken.TwoPageLeftName;
                    break;

                case TPageLayoutDisplay.TwoPageRight:
                    pdfPageLayoutDisplay = TPdfToken.TwoPageRightName;
                    break;
            }

            string openAction = null;
            if (CountLocals != null)
            {
                openAction = ValidateUrl(CountLocals);
            }

            // A value of -1 tells PreProcessName to write nothing, so an empty bookmark list
            // produces no Outlines object.
            int bookmarkRef = -1;
            if (Vbaseoff.Count > 0)
            {
                 bookmarkRef = DbTransaction.JValueEquals();
            }

            int embeddedFilesRef;
            // Returns -1, and sets embeddedFilesRef to -1, when there are no attachments.
            int loadelementsRequest = Defiddler(FastDecode, DbTransaction, HttpNotFound, DeleteEmails, out embeddedFilesRef);

            int afRef = -1;
            // The AF array lists the filespec objects, which Defiddler numbered consecutively from
            // embeddedFilesRef.
            if (embeddedFilesRef > 0 && HttpNotFound.VisualLength > 0)
            {
                afRef = CreateValue(FastDecode, DbTransaction, embeddedFilesRef, HttpNotFound.VisualLength);
            }

            bool assetsUsed = Jobgroup != null;
            // One timestamp is shared by the catalog call and EventCalls.AssertSingle so both
            // carry the same creation date.
            DateTime creationDate = TPdfDate.Now();

            // The number is reserved only when tagging actions exist; otherwise -1 is passed to
            // the catalog.
            int remotingContactRef = assetsUsed ? Filters.ReadAcl(DbTransaction) : -1;
            CookieValue.LogProc(FastDecode, DbTransaction, TrackerRaw, Connector.SourceStep, bookmarkRef, OldBinary.WordBoundary2(DbTransaction), Histogram.FetchDBRefAs(FastDecode, DbTransaction, OldBinary.PushMode(FastDecode, DbTransaction)), remotingContactRef, pdfPageLayout, pdfPageLayoutDisplay, openAction, assetsUsed, GoToFileReturn, DeleteEmails, LanguageParser, Processes, creationDate, loadelementsRequest, afRef);

            // Objects referenced from the catalog are written from here on, each under the number
            // reserved for it above.
            Connector.CheckIn(FastDecode, DbTransaction, OldBinary);

            PreProcessName(FastDecode, DbTransaction, bookmarkRef);
            EventCalls.AssertSingle(FastDecode, DbTransaction, LanguageParser, creationDate);
            Histogram.Separator1(FastDecode, DbTransaction, OldBinary.PushMode(FastDecode, DbTransaction));
            if (assetsUsed) Filters.WithAnnotation(FastDecode, DbTransaction, Connector, Jobgroup);
            OldBinary.DerefWraps2(FastDecode, DbTransaction, Connector.ImportRegex(SeatType));
        }

        /// <summary>
        /// Writes a standalone array object of Sessions references to consecutive objects. For
        /// example, RequestTraces 20 with Sessions 3 lists objects 20, 21 and 22.
        /// </summary>
        private int CreateValue(AbstractParser EnumBraceStyle, LayerActions SchedName, int RequestTraces, int Sessions)
        {
            //AF Obj
            int afRef = SchedName.JValueEquals();
            Refund.EndBreakLease(SchedName, EnumBraceStyle, afRef);
            ChaserCaughtUp.CreateKeyInput(EnumBraceStyle, CommandBinder.GetAccessToken(TPdfToken.OpenArray));

            for (int i = 0; i < Sessions; i++)
            {
                ChaserCaughtUp.EmitDispose(EnumBraceStyle, Refund.Selector(RequestTraces + i));
            }
            ChaserCaughtUp.EmitDispose(EnumBraceStyle, CommandBinder.GetAccessToken(TPdfToken.CloseArray));
            Refund.SpeedTest(EnumBraceStyle);
            return afRef;
        }


        /// <summary>
        /// Writes the embedded-files name tree and returns the number of its names dictionary. With
        /// no attachments it returns -1 and writes nothing. The tree has one inline Kids entry
        /// holding a single leaf with Names and Limits, and the filespec objects are written
        /// afterwards by FromBgra.
        /// </summary>
        private int Defiddler(AbstractParser Offset, LayerActions OuterSelector, SignInStrings IsFull, TPdfType SubtypeId, out int SelectColumns)
        {
            SelectColumns = -1;
            if (IsFull.VisualLength == 0) return -1;

            // PDF/A-1 and PDF/A-2 do not allow embedded files, so the call fails before any object
            // number is reserved.
            if (SubtypeId == TPdfType.PDFA1 || SubtypeId == TPdfType.PDFA2) PdfMessages.ThrowException(PdfErr.CannotAttachFilesInPDFA1OrA2);

            int loadelementsRequest = OuterSelector.JValueEquals(); //embedded files.

            Refund.EndBreakLease(OuterSelector, Offset, loadelementsRequest);
            NamingStyle.GetPort(Offset);
            // Reserved while the names dictionary is open so /EmbeddedFiles can point to it; that
            // object is written right after this one closes.
            int devisingRequest = OuterSelector.JValueEquals();
            NamingStyle.WriteName(Offset, TPdfToken.EmbeddedFilesName, Refund.Selector(devisingRequest));
            NamingStyle.AddParameter(Offset);
            Refund.SpeedTest(Offset);

            Refund.EndBreakLease(OuterSelector, Offset, devisingRequest);
            NamingStyle.GetPort(Offset);

            //Needs to be sorted.
            SimpleFunction[] SortedArgs = IsFull.ReadNewLines();
            // The single kid is written inline as a dictionary inside the Kids array instead of as
            // a separate object.
            ChaserCaughtUp.CreateKeyInput(Offset, CommandBinder.GetAccessToken(TPdfToken.KidsName) + CommandBinder.GetAccessToken(TPdfToken.OpenArray));
            NamingStyle.GetPort(Offset);
            // Reserves a block of numbers, one per attachment; the code relies on them being
            // consecutive, since entry i uses SelectColumns + i.
            SelectColumns = OuterSelector.TDivEx(SortedArgs.Length);
            ChaserCaughtUp.CreateKeyInput(Offset, CommandBinder.GetAccessToken(TPdfToken.NamesName));
            ChaserCaughtUp.CreateKeyInput(Offset, CommandBinder.GetAccessToken(TPdfToken.OpenArray));
            for (int i = 0; i < SortedArgs.Length; i++)
            {
                // Each Names pair is the key string followed by a reference to that attachment's
                // filespec.
                Offset.GetPredicate(SortedArgs[i].TimerService);
                ChaserCaughtUp.EmitDispose(Offset, " " + Refund.Selector(SelectColumns+i));
            }
            ChaserCaughtUp.EmitDispose(Offset, CommandBinder.GetAccessToken(TPdfToken.CloseArray));
            ChaserCaughtUp.CreateKeyInput(Offset, CommandBinder.GetAccessToken(TPdfToken.LimitsName));
            ChaserCaughtUp.CreateKeyInput(Offset, CommandBinder.GetAccessToken(TPdfToken.OpenArray));
            // Limits hold the first and last keys, which is only correct because SortedArgs is
            // sorted.
            Offset.GetPredicate(SortedArgs[0].TimerService);
            ChaserCaughtUp.CreateKeyInput(Offset, " ");
            Offset.GetPredicate(SortedArgs[SortedArgs.Length - 1].TimerService);
            ChaserCaughtUp.EmitDispose(Offset, CommandBinder.GetAccessToken(TPdfToken.CloseArray));
            NamingStyle.AddParameter(Offset);
            ChaserCaughtUp.EmitDispose(Offset, CommandBinder.GetAccessToken(TPdfToken.CloseArray));
            NamingStyle.AddParameter(Offset);
            Refund.SpeedTest(Offset);

            // Writes the filespec objects under the numbers the Names array already referenced.
            FromBgra(Offset, OuterSelector, SelectColumns, SortedArgs, IsFull);

            return loadelementsRequest;
        }

        /// <summary>
        /// Writes one filespec object per attachment, numbered LogOnText + i to match Defiddler's
        /// Names entries. Each filespec holds /Type, /F, /UF, an optional /Desc, an /EF dictionary
        /// and an /AFRelationship, then StatusMessage2 writes the embedded stream it refers to.
        /// </summary>
        private void FromBgra(AbstractParser Question, LayerActions BaseAddTask, int LogOnText, SimpleFunction[] CuisinesIndian, SignInStrings AllMemberMaps)
        {
            for (int i = 0; i < CuisinesIndian.Length; i++)
            {
                int newListRequest = LogOnText + i;
                Refund.EndBreakLease(BaseAddTask, Question, newListRequest);

                NamingStyle.GetPort(Question);

                NamingStyle.GetBlobStorage(Question, TPdfToken.TypeName, TPdfToken.FilespecName);
                NamingStyle.GetProxy(Question, TPdfToken.FName, CuisinesIndian[i].Lookup);

                ChaserCaughtUp.CreateKeyInput(Question, CommandBinder.GetAccessToken(TPdfToken.UFName) + " ");
                Question.GetPredicate(CuisinesIndian[i].TimerService);
                // Looks up the attachment data by the same Lookup key used for /F.
                FLOAT10 item = AllMemberMaps[CuisinesIndian[i].Lookup];
                // /Desc is written only when a description is present.
                if (!string.IsNullOrEmpty(item.UnaryAddress)) NamingStyle.GetProxy(Question, TPdfToken.DescName, item.UnaryAddress);
                // Reserved while the filespec is still open so /EF can reference the embedded
                // stream written later.
                int setRequest = BaseAddTask.JValueEquals();
                ChaserCaughtUp.CreateKeyInput(Question, CommandBinder.GetAccessToken(TPdfToken.EFName));
                NamingStyle.GetPort(Question);
                NamingStyle.WriteName(Question, TPdfToken.FName, Refund.Selector(setRequest));
                NamingStyle.AddParameter(Question);

                // Attachment kinds without a case write no /AFRelationship entry.
                switch (item.ThrowOnStop)
                {
                    case TPdfAttachmentKind.Source:
                        NamingStyle.GetBlobStorage(Question, TPdfToken.AFRelationshipName, TPdfToken.SourceName);
                        break;

                    case TPdfAttachmentKind.Data:
                        NamingStyle.GetBlobStorage(Question, TPdfToken.AFRelationshipName, TPdfToken.DataName);
                        break;

                    case TPdfAttachmentKind.Alternative:
                        NamingStyle.GetBlobStorage(Question, TPdfToken.AFRelationshipName, TPdfToken.AlternativeName);
                        break;

                    case TPdfAttachmentKind.Supplement:
                        NamingStyle.GetBlobStorage(Question, TPdfToken.AFRelationshipName, TPdfToken.SupplementName);
                        break;

                    case TPdfAttachmentKind.Unspecified:
                        NamingStyle.GetBlobStorage(Question, TPdfToken.AFRelationshipName, TPdfToken.UnspecifiedName);
                        break;
                }

                NamingStyle.AddParameter(Question);

                Refund.SpeedTest(Question);


                StatusMessage2(Question, BaseAddTask, setRequest, CuisinesIndian[i].Lookup, item);
            }
        }

        /// <summary>
        /// Writes the embedded file stream as object FontWeight. Its header has /Type
        /// /EmbeddedFile, an optional /Subtype and a /Params reference. The length is not known
        /// until the data is written, so the header refers to object streamRef, which is filled
        /// afterwards. The parameters object, paramsRef, is written last by GetPoint.
        /// </summary>
        private void StatusMessage2(AbstractParser FileExtension, LayerActions TypeArgument, int FontWeight, string ButtonWidget, FLOAT10 DownloadPath)
        {
            //Embedded File Stream Dictionary
            Refund.EndBreakLease(TypeArgument, FileExtension, FontWeight);
            int streamRef = TypeArgument.JValueEquals();
            int paramsRef = TypeArgument.JValueEquals();

            List<TPdfToken> FontId = new List<TPdfToken>();
            List<string> lanemode = new List<string>();


            FontId.Add(TPdfToken.TypeName);
            lanemode.Add(CommandBinder.GetAccessToken(TPdfToken.EmbeddedFileName));
            // /Subtype is added only when ZoomIn is non-empty.
            if (!string.IsNullOrEmpty(DownloadPath.ZoomIn))
            {
                FontId.Add(TPdfToken.SubtypeName);
                lanemode.Add("/" + PropertyKey.LoadClass(DownloadPath.ZoomIn));
            }

            FontId.Add(TPdfToken.ParamsName);
            lanemode.Add(Refund.Selector(paramsRef));
            TwitterStream.ScanSetter(FileExtension, streamRef, ContentLength, FontId.ToArray(), lanemode.ToArray());
            // Positions taken before and after the data give the /Length value. For example, 1000
            // and 1350 make the length object contain 350.
            long SwitchTimer = FileExtension.OnFailure;
            long LosAngelesTrip;
            bool CitiesType = FileExtension.Wrapper;
            try
            {
                // Wrapper is switched to the instance flag only while the attachment bytes are
                // written; the finally block restores it even if BadOtp throws.
                FileExtension.Wrapper = ContentLength;

                TPdfAttachmentWriter AttachmentWriter = new TPdfAttachmentWriter(ButtonWidget, FileExtension);
                DownloadPath.BadOtp(AttachmentWriter);

                // BytesWritten, not the file-position difference, is what GetPoint records as
                // /Size.
                LosAngelesTrip = AttachmentWriter.BytesWritten;
            }
            finally
            {
                FileExtension.Wrapper = CitiesType;
            }
            long nPosition = FileExtension.OnFailure;
            TwitterStream.SetFullName(FileExtension);
            Refund.SpeedTest(FileExtension);

            //Stream Dictionary.
            Refund.EndBreakLease(TypeArgument, FileExtension, streamRef);
            // Written as a bare number object because the stream header referenced streamRef
            // before the length was known.
            ChaserCaughtUp.EmitDispose(FileExtension, (nPosition - SwitchTimer).ToString(System.Globalization.CultureInfo.InvariantCulture));
            Refund.SpeedTest(FileExtension);

            GetPoint(FileExtension, TypeArgument, paramsRef, DownloadPath, LosAngelesTrip);
        }

        /// <summary>
        /// Writes the embedded file parameters dictionary with /Size. /ModDate is added only when a
        /// date later than DateTime.MinValue is set, so a default DateTime gives no date.
        /// </summary>
        private void GetPoint(AbstractParser OptionValues, LayerActions IsProtected, int FavoriteTeams, FLOAT10 Precedence, long ProjectionId)
        {
            Refund.EndBreakLease(IsProtected, OptionValues, FavoriteTeams);
            NamingStyle.GetPort(OptionValues);

            NamingStyle.WriteName(OptionValues, TPdfToken.SizeName, PInvoke.AddSupportedIn(ProjectionId));
            if (Precedence.LpszName > DateTime.MinValue) NamingStyle.WriteName(OptionValues, TPdfToken.ModDateName, TPdfDate.FormatDate(Precedence.LpszName));

            NamingStyle.AddParameter(OptionValues);

            Refund.SpeedTest(OptionValues);
        }

        /// <summary>
        /// Forwards to OldBinary, which exists only after StateFormatter.
        /// </summary>
        internal void GetExpression(AbstractParser DarkColor)
        {
            OldBinary.NewBrowser(DarkColor);
        }

        /// <summary>
        /// Ends the stream that BuildPath opened and writes its length object. After this, Wrapper
        /// is left false for the objects that follow. When tagging actions are given, ReadImageFrom
        /// runs next.
        /// </summary>
        internal void EmitExit(AbstractParser RawString, LayerActions Fullscreen, IPdfTagActions MenuIcon)
        {
            //Print Trailer.
            RawString.ShiftOverwrite();
            RawString.Wrapper = false;

            // Taken after ShiftOverwrite and before SetFullName, so the measured span matches the
            // one started at WcfName.
            BackwardReader = RawString.OnFailure;
            TwitterStream.SetFullName(RawString);
            Refund.SpeedTest(RawString);

            //prints the trailer dictionary.
            Refund.EndBreakLease(Fullscreen, RawString, IsAspxSource);
            // Written as object IsAspxSource, the number BuildPath reserved for this length.
            ChaserCaughtUp.EmitDispose(RawString, (BackwardReader - WcfName).ToString(CultureInfo.InvariantCulture));
            Refund.SpeedTest(RawString);
            if (MenuIcon != null) ReadImageFrom(RawString, Fullscreen, MenuIcon);
        }

        /// <summary>
        /// Runs tagging for the current page between GenerateKind and SetupBase, then gives the
        /// number returned by Create2DArray to Connector.LimitedQuery.
        /// </summary>
        private void ReadImageFrom(AbstractParser SafePaths, LayerActions IsSerializable, IPdfTagActions LightColor)
        {
            SafePaths.GenerateKind(IsSerializable);

            QueryClause StrContent = new QueryClause(SafePaths, IsSerializable, Filters, Connector.AddUIElement(Connector.CanAccept));
            LightColor.TagsInPage(Connector.CanAccept, StrContent);
            int sigValRef = StrContent.Create2DArray();   

            Connector.LimitedQuery(sigValRef);
            SafePaths.SetupBase(IsSerializable);
        }

        /// <summary>
        /// Runs the tag teardown between the same GenerateKind and SetupBase bracket, sharing
        /// Filters with the catalog-side tag writer.
        /// </summary>
        private void Constantify(AbstractParser AssertUser, LayerActions Resident, IPdfTagActions MagicDate)
        {
            AssertUser.GenerateKind(Resident);

            TSinglePosFormat1 OritageRefiner = new TSinglePosFormat1(AssertUser, Resident, Filters);
            MagicDate.TagsTeardown(OritageRefiner);

            AssertUser.SetupBase(Resident);
        }


        /// <summary>
        /// Reserves two numbers for Connector together with the paper size, then opens object
        /// rootObj as a stream. The stream's length goes into the separately reserved IsAspxSource.
        /// WcfName is recorded last, after Wrapper is set, so only body bytes are counted.
        /// </summary>
        private void BuildPath(AbstractParser ImageSource, LayerActions SecondaryMail, FlexCel.Core.TPaperDimensions SelectedThread) //PrintHeader, converted to PDF.
        {
            int startxref = SecondaryMail.JValueEquals();
            int rootObj = SecondaryMail.JValueEquals();

            Connector.BeforeRollback(startxref, rootObj, SelectedThread);

            Refund.EndBreakLease(SecondaryMail, ImageSource, rootObj);
            IsAspxSource = SecondaryMail.JValueEquals();
            TwitterStream.MakeSingular(ImageSource, IsAspxSource, ContentLength);   //use objStm
            ImageSource.Wrapper = ContentLength;
            WcfName = ImageSource.OnFailure;
        }

        /// <summary>
        /// Closes the current stream through EmitExit before BuildPath starts a new one. The order
        /// matters because BuildPath overwrites IsAspxSource and WcfName, which EmitExit needs.
        /// </summary>
        internal void IsLabel(AbstractParser CatchBlocks, LayerActions ResultType, FlexCel.Core.TPaperDimensions PrimaryColor, IPdfTagActions DownVotes)
        {
            EmitExit(CatchBlocks, ResultType, DownVotes);
            BuildPath(CatchBlocks, ResultType, PrimaryColor);
        }

        /// <summary>
        /// Builds a destination array starting with a reference to the page object that Connector
        /// maps from PageNumber. Fit gives /Fit with no coordinates, and FitH and FitV give one
        /// null coordinate. Zoom writes /XYZ with x, y and zoom, and any other value writes /XYZ
        /// with three nulls.
        /// </summary>
        internal string ValidateUrl(TPdfDestination NewSaltLength)
        {
            string openAction = Refund.Selector(Connector.AddUIElement(NewSaltLength.PageNumber));

            switch (NewSaltLength.ZoomOptions)
            {
                case TZoomOptions.Fit:
                    return CommandBinder.GetAccessToken(TPdfToken.OpenArray) + openAction + CommandBinder.GetAccessToken(TPdfToken.FitName) + CommandBinder.GetAccessToken(TPdfToken.CloseArray);

                case TZoomOptions.FitH:
                    return CommandBinder.GetAccessToken(TPdfToken.OpenArray) + openAction + CommandBinder.GetAccessToken(TPdfToken.FitHName) + " null" + CommandBinder.GetAccessToken(TPdfToken.CloseArray);

                case TZoomOptions.FitV:
                    return CommandBinder.GetAccessToken(TPdfToken.OpenArray) + openAction + CommandBinder.GetAccessToken(TPdfToken.FitVName) + " null" + CommandBinder.GetAccessToken(TPdfToken.CloseArray);

                case TZoomOptions.Zoom:
                    return CommandBinder.GetAccessToken(TPdfToken.OpenArray) + openAction + CommandBinder.GetAccessToken(TPdfToken.XYZName) + " " + ReadFixedArg(NewSaltLength.X) + " " + ReadFixedArg(NewSaltLength.Y) + " " + ReadFixedArg(NewSaltLength.Zoom) + CommandBinder.GetAccessToken(TPdfToken.CloseArray);

                default:
                    return CommandBinder.GetAccessToken(TPdfToken.OpenArray) + openAction + CommandBinder.GetAccessToken(TPdfToken.XYZName) + " null null null" + CommandBinder.GetAccessToken(TPdfToken.CloseArray);
            }
        }

        /// <summary>
        /// Negative values become null. For example, X of -1 writes null, while 0 is formatted as a
        /// number.
        /// </summary>
        private string ReadFixedArg(double InMainThread)
        {
            if (InMainThread < 0) return "null";
            return PInvoke.GetMethodInfo(InMainThread);
        }

        /// <summary>
        /// Recursively writes one level of the outline tree as a linked list. Reviews is the
        /// current item's number and AuthType is the parent's. Append receives the first item's
        /// number once, and CanSeek ends as the last item's. IListProperty accumulates the count of
        /// visible items, adding children only when they are expanded.
        /// </summary>
        internal void Operations(AbstractParser VisualElement, LayerActions RenderThreads, TBookmarkList StatusLine, int AuthType, int Reviews, ref int Append, ref int CanSeek, ref int IListProperty)
        {
            int prevRef = -1;
            int bmCnt = StatusLine.Count;

            for (int i = 0; i < bmCnt; i++)
            {
                TBookmark Litem = StatusLine[i];

                IListProperty = IListProperty + 1;

                int nextRef = -1;
                // The next sibling's number is reserved before this item is written so /Next can
                // point to it; the last sibling keeps -1.
                if (i < bmCnt - 1) nextRef = RenderThreads.JValueEquals();

                CanSeek = Reviews;
                // Append is set only by the first item, so it keeps the first sibling's number.
                if (Append == -1) Append = Reviews;
                int firstRef = -1;
                int lastRef = -1;
                int TIORequest = 0;
                if (Litem.CurSize.Count > 0)
                {
                    firstRef = RenderThreads.JValueEquals();
                    int lastTemp = -1;
                    // Children use this item as parent and firstRef as their first number.
                    // lastTemp returns the last child, and TIORequest returns the children's
                    // visible count.
                    Operations(VisualElement, RenderThreads, Litem.CurSize, Reviews, firstRef, ref Append, ref lastTemp, ref TIORequest);

                    // A collapsed item adds only itself to the parent's count. For example, an
                    // item with 3 leaf children adds 1 when collapsed and 4 when expanded.
                    if (!Litem.ChildrenCollapsed) IListProperty = IListProperty + TIORequest;

                    lastRef = lastTemp;
                }

                Refund.EndBreakLease(RenderThreads, VisualElement, Reviews);
                NamingStyle.GetPort(VisualElement);

                NamingStyle.GetProxy(VisualElement, TPdfToken.TitleName, Litem.Title);
                NamingStyle.WriteName(VisualElement, TPdfToken.ParentName,Refund.Selector(AuthType));
                if (prevRef >= 0) NamingStyle.WriteName(VisualElement, TPdfToken.PrevName, Refund.Selector(prevRef));
                if (nextRef >= 0) NamingStyle.WriteName(VisualElement, TPdfToken.NextName, Refund.Selector(nextRef));
                if (firstRef >= 0) NamingStyle.WriteName(VisualElement, TPdfToken.FirstName, Refund.Selector(firstRef));
                if (lastRef >= 0) NamingStyle.WriteName(VisualElement, TPdfToken.LastName, Refund.Selector(lastRef));
                if (TIORequest > 0)
                {
                    // PDF uses a negative /Count to mark a collapsed item, so 3 hidden children
                    // are written as -3.
                    if (Litem.ChildrenCollapsed) NamingStyle.CreateTypeface(VisualElement, TPdfToken.CountName, -TIORequest); else NamingStyle.CreateTypeface(VisualElement, TPdfToken.CountName, TIORequest);
                }
                if (Litem.Destination != null) NamingStyle.WriteName(VisualElement, TPdfToken.DestName, ValidateUrl(Litem.Destination));
                // /C is written only for a non-black color, since black is the outline default.
                if (Litem.TextColor.R != 0 || Litem.TextColor.G != 0 || Litem.TextColor.B != 0) NamingStyle.WriteName(VisualElement, TPdfToken.CName, CommandBinder.GetAccessToken(TPdfToken.OpenArray) + PInvoke.AssertGlobal(Litem.TextColor) + CommandBinder.GetAccessToken(TPdfToken.CloseArray));
                if (Litem.TextStyle != TBookmarkStyle.Normal)
                {
                    int fontFlags = 0;
                    // Italic sets bit 1 and bold sets bit 2, so bold italic writes 3.
                    if ((Litem.TextStyle & TBookmarkStyle.Italic) != 0) fontFlags |= 1;
                    if ((Litem.TextStyle & TBookmarkStyle.Bold) != 0) fontFlags |= 2;
                    NamingStyle.CreateTypeface(VisualElement, TPdfToken.FName, fontFlags);
                }

                NamingStyle.AddParameter(VisualElement);
                Refund.SpeedTest(VisualElement);

                // Moves along the list: the current item becomes the previous one and the reserved
                // next becomes the current one.
                prevRef = Reviews;
                Reviews = nextRef;
            }
        }

        /// <summary>
        /// Writes the Outlines root as object Lastname, or nothing when it is negative. The number
        /// reserved here becomes the first top-level item. /First and /Last are written only when
        /// Operations reported items, and /Count only when some are visible.
        /// </summary>
        internal void PreProcessName(AbstractParser Company, LayerActions RawDocuments, int Lastname)
        {
            if (Lastname < 0) return;
            int first = -1;
            int last = -1;

            int prevRef = RawDocuments.JValueEquals();
            int Count = 0;
            Operations(Company, RawDocuments, Vbaseoff, Lastname, prevRef, ref first, ref last, ref Count);

            Refund.EndBreakLease(RawDocuments, Company, Lastname);
            NamingStyle.GetPort(Company);
            if (first >= 0)
            {
                NamingStyle.WriteName(Company, TPdfToken.FirstName, Refund.Selector(first));
                NamingStyle.WriteName(Company, TPdfToken.LastName, Refund.Selector(last));
            }
            if (Count > 0) NamingStyle.CreateTypeface(Company, TPdfToken.CountName, Count);

            NamingStyle.AddParameter(Company);
            Refund.SpeedTest(Company);
        }

        /// <summary>
        /// This member and those below forward to Connector without other work, so they need an
        /// instance created by StateFormatter or ReadToEnd.
        /// </summary>
        internal AffectedEntity ReadIdent(AbstractParser GroupType, TFontMapping AlphaBlending, FlexCel.Core.TUIFont LogToConsole, bool ActiveDocument, TFontEmbed DatabasePath, TFontSubset Shortened, bool UseProperties, TPdfType NavigateToData, OwinConstants BarValue2, ref ArrayBuilder SettingName, bool ResponseNonce, out double ClientApp)
        {
            return Connector.OnPaused(GroupType, AlphaBlending, LogToConsole, ActiveDocument, DatabasePath, Shortened, UseProperties, NavigateToData, BarValue2, ref SettingName, ResponseNonce, out ClientApp);
        }

        internal AffectedEntity ExitThread(TFontMapping MainBus, FlexCel.Core.TUIFont RequestCodec, bool MapPath, TFontEmbed CustomerÆøå, TFontSubset Steppers, bool HasArglist, TPdfType GroupBy, OwinConstants MovementType)
        {
            return Connector.WrapQuery(MainBus, RequestCodec, MapPath, CustomerÆøå, Steppers, HasArglist, GroupBy, MovementType);
        }

        internal void HasClaim(AbstractParser ThirdItem, FlexCel.Core.TUIImage HourlyWage, Stream ShopContent, long Mirror, bool SecretColumn, FlexCel.Core.TUIRectangle CaseSensitive)
        {
            Connector.TestHours(ThirdItem, HourlyWage, ShopContent, Mirror, SecretColumn, CaseSensitive);
        }

        internal void FormatInteger(AbstractParser PropertyValue, FlexCel.Core.TUIHatchBrush UseInlinePath)
        {
            Connector.UseNamespace(PropertyValue, UseInlinePath);
        }

        internal void ForceSpace(AbstractParser NullableEnum, FlexCel.Core.TUITextureBrush SavePalette, double[] Geography)
        {
            Connector.Modify(NullableEnum, SavePalette, Geography);
        }

        internal void SearchForTab(AbstractParser InternalHttpIp, FlexCel.Core.TUILinearGradientBrush LeaseStatus, FlexCel.Core.TUIRectangle BlockStack, FlexCel.Core.TUIRectangle VirtualMember, string FullName)
        {
            Connector.AddOrOverwrite(InternalHttpIp,LeaseStatus, BlockStack, VirtualMember, FullName);
        }

        internal void FileUpdated(AbstractParser ParentProperty, FlexCel.Core.TUIPathGradientBrush FileID, FlexCel.Core.TUIRectangle WindowCommands, FlexCel.Core.TUIRectangle IsElevated, FlexCel.Core.TPointF GivenName, string AcceptCharset)
        {
            Connector.EnqueueEvents(ParentProperty, FileID, WindowCommands, IsElevated, GivenName, AcceptCharset);
        }

        private void NestedParens(AbstractParser UsedNamespaces, int CopiedFiles, TPdfToken ContextKey, ChainSearch TypeSpec, string ConfigLock)
        {
            Connector.ButtonClick(UsedNamespaces, CopiedFiles, ContextKey, TypeSpec, ConfigLock);
        }

        internal void InnerRun(AbstractParser ActiveRoute, int Relevant, TPdfToken SpaRoom4)
        {
            // Passes a ChainSearch built from two nulls and a null string, leaving no extra data
            // for Connector.ButtonClick.
            NestedParens(ActiveRoute, Relevant, SpaRoom4, new ChainSearch(null, null), null);
        }

        internal void UpdatePosition(double CurrentPalette, double Writable, double Favorited, double AdjustDuration, string AuthorName)
        {
            Connector.DispatchAction(CurrentPalette,  Writable, Favorited, AdjustDuration, AuthorName);
        }

        internal void GetRequestNull(double Member4, double ShowExpander, double IsNullable, double ResponseLength, int MergePolicy, double MessageVersion, double ShowMinButton)
        {
            Connector.TestMapSByte(Member4,  ShowExpander, IsNullable, ResponseLength,MergePolicy, MessageVersion, ShowMinButton);
        }

        internal void InitMocks(double DateTime1, double MeetingLink, double ExcludedDates, double InnerException, string ReturnLabel, TPdfCommentProperties NoEncryption)
        {
            Connector.Adjust(DateTime1, MeetingLink, ExcludedDates, InnerException,  ReturnLabel, NoEncryption);
        }

        internal void GetSemantics()
        {
            // Forwards to Connector with no state kept in this class.
            Connector.CleanUpName();
        }
    }
}
