/*
 * Adapts the renderer's drawing interface to a PdfWriter, which every call that does output is
 * sent to. Drawing, measuring, image, link and comment calls translate their arguments and pass
 * them on, and a null pen or brush usually means nothing is drawn. Clipping keeps two fields
 * through InvokeCallback: a flag saying a clip is active and the last rectangle clipped by
 * Percent1. To drop an active clip, the writer restores and then re-saves its graphics state. When
 * tagging is in Normal mode, marked-content tags are numbered from a counter that ExistsAsync
 * resets and SpaRoom1 reports.
 */
using System;
using System.IO;
using FlexCel.Pdf;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class CapturedScope : SourceRecorder
    {
        /// <summary>
        /// True once a clip has been applied and not yet removed; Percent1 and GetBlendOp read it
        /// to decide whether a restore/save pair is needed to drop that clip.
        /// </summary>
        private bool ForceLogLevel;

        /// <summary>
        /// The writer that receives all output. It comes from the constructor and is never created
        /// or disposed here.
        /// </summary>
        [Borrower]
        private readonly PdfWriter ExecutionDelay;
        /// <summary>
        /// Shared annotation look for every RemoveMapFor call: a square note with white and black
        /// colors.
        /// </summary>
        private static readonly TPdfCommentProperties RemoveButton  = new(TPdfCommentType.Square, TPdfCommentIcon.Note, 0, Colors.White, Colors.Black);

        //Taggedpdf
        private int TextboxResult;
        /// <summary>
        /// Tagging gate: MapFrom, IsAmbiguous and TestJoin emit nothing unless this is
        /// TTagMode.Normal.
        /// </summary>
        private readonly TTagMode Undefined;
        [Borrower]
        private readonly HostMetaProxy RelatedFinder;

        internal CapturedScope(PdfWriter GivenName, TTagMode Stateless, HostMetaProxy GlobalSettings)
        {
            ExecutionDelay = GivenName;
            Undefined = Stateless;
            RelatedFinder = GlobalSettings;
        }

        /// <summary>
        /// Both scale factors are 1, so the result is the paper size placed at the origin; for
        /// example, a 595 x 842 paper gives (0, 0, 595, 842).
        /// </summary>
        public static TUIRectangle AllChars1(TPaperDimensions Verify)
        {
            double ResourceLoader = 1;

            double RequestLog = ResourceLoader;

            return new TUIRectangle(0, 0, Verify.Width * ResourceLoader, Verify.Height * RequestLog);
        }

        /// <summary>
        /// Rectangle of the clip last set by Percent1. It is empty after any other clip or a reset,
        /// so only a repeated Percent1 call can be skipped.
        /// </summary>
        private TUIRectangle DummyNamespace = TUIRectangle.Empty;
        public override TUIRectangle DebuggerCore => DummyNamespace;

        public override void AllTaskGroups(double RunTrotterStep, double DataSubtypeId, double XrdElements)
        {
            ExecutionDelay.Rotate(RunTrotterStep, DataSubtypeId, XrdElements);
        }

        public override void GetHandler(double KeyName, double ResponseFlag)
        {
            ExecutionDelay.ScaleBy(KeyName, ResponseFlag);
        }

        public override void SerializeType(double Minimize, double SecurePassword, double FalseStatement, double AddDupTask)
        {
            ExecutionDelay.ScaleBy(Minimize, SecurePassword, FalseStatement, AddDupTask);
        }

        public override TPointF CreateJObject([DataBag] TPointF Expand)
        {
            return ExecutionDelay.Transform(Expand);
        }

        public override TPointF FetchDBRef(TPointF ToDoSynonym, double[] MediaPath)
        {
            return ExecutionDelay.Transform(ToDoSynonym, MediaPath);
        }

        public override double[] CreateIterator()
        {
            return ExecutionDelay.GetMatrix();
        }

        /// <summary>
        /// Draws the text at (ConsumerId, Sensitive). When NumJobsFired is set, ConsumerId moves
        /// right by the measured width so the next call continues the run; for example, x = 10 and
        /// width 25 leave x = 35.
        /// </summary>
        public override void AsToggleValue(HomeView TypeParameters, TUIFont MachineName, TUITextDecoration Flags64, TUIBrush ShowEventIndex, ref double ConsumerId, double Sensitive, bool NumJobsFired, double Minimum, SourceFoo IsProbingOnly)
        {
            ExecutionDelay.DrawString(TypeParameters.SEMICOLON, MachineName, Flags64, ShowEventIndex, ConsumerId, Sensitive);
            if (NumJobsFired) ConsumerId += TransformFor(TypeParameters, MachineName, new TPointF(ConsumerId, Sensitive), IsProbingOnly).Width;
        }
        public override void FindType(HomeView IsArbiter, TUIFont Domain, TUITextDecoration CanGet, TUIPen IdGenerator, TUIBrush IsCount, ref double LayoutName, double AttributeType, bool Writes, double OffLabel, SourceFoo RealMethodName)
        {
            ExecutionDelay.DrawString(IsArbiter.SEMICOLON, Domain, CanGet, IdGenerator, IsCount, LayoutName, AttributeType);
            if (Writes) LayoutName += TransformFor(IsArbiter, Domain, new TPointF(LayoutName, AttributeType), RealMethodName).Width;
        }

        /// <summary>
        /// Returns the width unchanged whatever the reading order.
        /// </summary>
        public override double ShowAuth(double NonceStore, TFlxReadingOrder SomeField2)
        {
            return NonceStore;
        }
        /// <summary>
        /// The point and the last argument are ignored; only the text and font decide the size.
        /// </summary>
        public override TUISize TransformFor(HomeView OptionValue, TUIFont SessionType, TPointF AddAccessor, SourceFoo AskForDetail)
        {
            return ExecutionDelay.MeasureString(OptionValue.SEMICOLON, SessionType);
        }

        /// <summary>
        /// Empty or null text still needs a line height, so HomeView.SZARRAY is measured instead
        /// and its width is forced to 0.
        /// </summary>
        public override TUISize ResolveBase(HomeView IsEditable, TUIFont PreviousNodes, SourceFoo HasGet)
        {
            if (IsEditable.SEMICOLON == null || IsEditable.SEMICOLON.Length == 0)
            {
                TUISize Sero  = SmartFormat(HomeView.SZARRAY, PreviousNodes, HasGet);
                Sero.Width = 0;
                return Sero;
            }
            return SmartFormat(IsEditable, PreviousNodes, HasGet);
        }
        public override TUISize SmartFormat(HomeView TryStart, TUIFont IsOneInteger, SourceFoo AsBsonNull)
        {
            return ExecutionDelay.MeasureString(TryStart.SEMICOLON, IsOneInteger);
        }
        public override double UpdateFoldings(TUIFont FireInstanceId)
        {
            return ExecutionDelay.FontDescent(FireInstanceId);
        }
        public override double AddUsing(TUIFont AInteger)
        {
            return ExecutionDelay.FontLinespacing(AInteger);
        }

        /// <summary>
        /// A null pen means no line is drawn and the call does nothing.
        /// </summary>
        public override void ModifyStack(TUIPen TypeUri, [DataBag] double SomeInt, [DataBag] double BehaviorTypes, [DataBag] double RequiredInput, [DataBag] double Overview)
        {
            if (TypeUri == null) return;
            ExecutionDelay.DrawLine(TypeUri, SomeInt, BehaviorTypes, RequiredInput, Overview);
        }

        public override void DatePartial(TUIPen CartIdReprompt, TPointF[] IsForwarder)
        {
            if (CartIdReprompt == null) return;
            ExecutionDelay.DrawLines(CartIdReprompt, IsForwarder);
        }

        public override void LengthIs2(TUIBrush AcceptTypes, [DataBag] TUIRectangle Dispatched)
        {
            if (AcceptTypes == null) return;
            ExecutionDelay.FillRectangle(AcceptTypes, Dispatched.X, Dispatched.Y, Dispatched.Width, Dispatched.Height);
        }

        /// <summary>
        /// With Normal style the rectangle is filled. Any other style clips it instead, and Exclude
        /// clips out the area rather than in. The clip is then marked active with an empty
        /// rectangle, so a later Percent1 cannot be skipped as a repeat.
        /// </summary>
        public override void SelectToken(TUIBrush IsAccepted, [DataBag] TUIRectangle RequireSsl, TClippingStyle StartTimeUtc)
        {
            if (IsAccepted == null) return;
            if (StartTimeUtc == TClippingStyle.Normal)
            {
                ExecutionDelay.FillRectangle(IsAccepted, RequireSsl.X, RequireSsl.Y, RequireSsl.Width, RequireSsl.Height);
                return;
            }
            else
            {
                ExecutionDelay.ClipRectangle(RequireSsl.X, RequireSsl.Y, RequireSsl.Width, RequireSsl.Height, StartTimeUtc == TClippingStyle.Exclude);
            }
            InvokeCallback(true, TUIRectangle.Empty);
        }
        public override void IDString(TUIBrush MasterKey, [DataBag] double Folders, [DataBag] double Permissions, [DataBag] double TextBox, [DataBag] double IsCool)
        {
            if (MasterKey == null) return;
            ExecutionDelay.FillRectangle(MasterKey, Folders, Permissions, TextBox, IsCool);
        }

        public override void GetArrayRank(TUIPen OverloadedData, [DataBag] double ReportedError, [DataBag] double DeclaringType, [DataBag] double ExcludedDates, [DataBag] double BaseUrl)
        {
            if (OverloadedData == null) return;
            ExecutionDelay.DrawRectangle(OverloadedData, ReportedError, DeclaringType, ExcludedDates, BaseUrl);
        }

        public override void CheckFindArgs(TUIPen EncodedName, TUIBrush MenuIcon, [DataBag] double PathInfo, [DataBag] double PrimaryMail, [DataBag] double ElementName, [DataBag] double VariableType)
        {
            ExecutionDelay.DrawAndFillRectangle(EncodedName, MenuIcon, PathInfo, PrimaryMail, ElementName, VariableType);
        }

        /// <summary>
        /// Normal style draws and fills the beziers. When clipping, a null brush skips the clip
        /// entirely, and an applied clip marks itself active.
        /// </summary>
        public override void TestRequired(TUIPen EventParsing, TUIBrush IsAccessor, TPointF[][] OrderItem, bool[] CorArrayValue, TClippingStyle IsDocumentType)
        {
            if (IsDocumentType == TClippingStyle.Normal)
            {
                ExecutionDelay.DrawAndFillMultiBeziers(EventParsing, IsAccessor, OrderItem, CorArrayValue);
                return;
            }
            else
            {
                if (IsAccessor == null) return;
                ExecutionDelay.ClipMultiBeziers(IsDocumentType == TClippingStyle.Exclude, OrderItem);
            }
            InvokeCallback(true, TUIRectangle.Empty);
        }

        /// <summary>
        /// Same as TestRequired but for one polygon: it draws in Normal style and otherwise clips
        /// only when the brush is not null.
        /// </summary>
        public override void AcquireToken(TUIPen IDoWork, TUIBrush InlineResults, TPointF[] ResolutionUsec, TClippingStyle IsRoot)
        {
            if (IsRoot == TClippingStyle.Normal)
            {
                ExecutionDelay.DrawAndFillPolygon(IDoWork, InlineResults, ResolutionUsec);
                return;
            }
            else
            {
                if (InlineResults == null) return;
                ExecutionDelay.ClipPolygon(ResolutionUsec, IsRoot == TClippingStyle.Exclude);
            }
            InvokeCallback(true, TUIRectangle.Empty);
        }

        public override void TestAlias(TUIImage DefaultTag, [DataBag] TUIRectangle SubProp, [DataBag] TUIRectangle UrlReferrer, long FollowUpDays, int AutoSort, int BlogDate, int INCREASING, TUIColor Details, Stream ConferenceCode, Stream TargetPort)
        {
            // The width and height are rounded to integers first, so a source area smaller than
            // half a unit on either side draws nothing.
            if (Convert.ToInt32(UrlReferrer.Width) <= 0 || Convert.ToInt32(UrlReferrer.Height) <= 0) return;
            
            // The image needs processing if any adjustment differs from its neutral value (0,
            // 65536, 0, empty color). It also needs it if a non-JPEG image is given a value other
            // than -1 for FollowUpDays.
            bool NeedsEdit = AutoSort != 0 || BlogDate != 65536 || INCREASING != 0 || Details != TUIColor.Empty; 
            NeedsEdit = NeedsEdit || (DefaultTag.RawFormat !=  TXlsImgType.Jpeg && FollowUpDays != -1);

            // Fast path: no edit is needed and the source area is the whole image, so the original
            // goes out with its stream and its JPEG flag.
            if (!NeedsEdit && UrlReferrer.Top == 0 && UrlReferrer.Left == 0 && UrlReferrer.Width == DefaultTag.Width && UrlReferrer.Height == DefaultTag.Height)
            {
                ExecutionDelay.DrawImage(DefaultTag, SubProp, ConferenceCode, FollowUpDays, DefaultTag.RawFormat == TXlsImgType.Jpeg);
                return;
            }

            using TUIImage im = DefaultTag.ApproxEquals(UrlReferrer, FollowUpDays, AutoSort, BlogDate, INCREASING, Details, NeedsEdit);
            // A null derived image falls back to drawing the original unchanged.
            if (im == null)
            {
                ExecutionDelay.DrawImage(DefaultTag, SubProp, ConferenceCode, FollowUpDays, DefaultTag.RawFormat == TXlsImgType.Jpeg);
                return;
            }

            // The derived image is sent without a stream and with -1. The JPEG flag still comes
            // from the original's format, and the using declaration disposes the derived image
            // after drawing.
            bool HasSource = DefaultTag.RawFormat == TXlsImgType.Jpeg;
            ExecutionDelay.DrawImage(im, SubProp, null, -1, HasSource);
        }

        /// <summary>
        /// Records whether a clip is active and which Percent1 rectangle it came from, or an empty
        /// rectangle if it came from elsewhere.
        /// </summary>
        private void InvokeCallback(bool NameTable, TUIRectangle ContainerName)
        {
            ForceLogLevel = NameTable;
            DummyNamespace = ContainerName;
        }

        /// <summary>
        /// Always intersects, even with a rectangle already clipped. It marks the clip active but
        /// leaves no rectangle, so the next Percent1 is never skipped.
        /// </summary>
        public override void ExitProcess([DataBag] TUIRectangle RequestGender)
        {
            ExecutionDelay.IntersectClipRegion(RequestGender);

            InvokeCallback(true, TUIRectangle.Empty);
        }

        /// <summary>
        /// A repeat of the same non-empty rectangle is skipped. Otherwise an active clip is dropped
        /// by restoring the saved state and saving it again, and only then is the new rectangle
        /// intersected. Swapping the restore and save would keep the old clip, and the pair relies
        /// on an earlier IsDeleted having saved a state.
        /// </summary>
        public override void Percent1([DataBag] TUIRectangle SelectionBrush)
        {
            if (DummyNamespace != TUIRectangle.Empty && DummyNamespace == SelectionBrush) return;
            if (ForceLogLevel)
            {
                ExecutionDelay.RestoreState();
                ExecutionDelay.SaveState();
            }
            ExecutionDelay.IntersectClipRegion(SelectionBrush);
            InvokeCallback(true, SelectionBrush);
        }

        /// <summary>
        /// Removes the active clip with the same restore/save pair and clears the flag and
        /// rectangle; with no active clip it does nothing.
        /// </summary>
        public override void GetBlendOp()
        {
            if (!ForceLogLevel) return;
            ExecutionDelay.RestoreState();
            ExecutionDelay.SaveState();
            InvokeCallback(false, TUIRectangle.Empty);
        }

        public override void IsDeleted()
        {
            ExecutionDelay.SaveState();
        }

        public override void PutContentType()
        {
            ExecutionDelay.RestoreState();
        }

        public override void LoadFromString(double ClassOrder, double IntegralSets, double IsComment, double NumberToTake, string ParentSpaceId, string LastRecord)
        {
            // The link target is passed as text. A FormatException is not thrown further: it is
            // reported through FlexCelTrace when IsLeaf is set and dropped otherwise.
            try
            {
                ExecutionDelay.Hyperlink(ClassOrder, IntegralSets, IsComment, NumberToTake, ParentSpaceId);
            }
            catch (FormatException ex)
            {
                if (FlexCelTrace.IsLeaf) FlexCelTrace.SetCursor(new TMalformedUrlError(ex.Message, ParentSpaceId));
            }
        }
        public override void GetComment(double IsRejected, double RogueProperty, double Columns, double Explain, int ABoolean, double HttpsRequired, double PropertyFunc)
        {
            ExecutionDelay.Hyperlink(IsRejected, RogueProperty, Columns, Explain, ABoolean, HttpsRequired, PropertyFunc);
        }

        public override void RemoveMapFor(double HandlePadding, double ResponseLength, double OnlyInC, double LessSource, string IsOpen)
        {
            ExecutionDelay.Comment(HandlePadding, ResponseLength, OnlyInC, LessSource, IsOpen, RemoveButton);
        }

        /// <summary>
        /// Begins a "P" tag with the current id and passes that same id to RelatedFinder. The
        /// increment afterwards gives each tag its own id.
        /// </summary>
        public override void MapFrom(int RelatedSymbols, int IncludeDeleted)
        {
            if (Undefined != TTagMode.Normal) return;
            ExecutionDelay.TagContentBegin("P", TextboxResult, null);
            RelatedFinder?.RefreshPad(RelatedSymbols, IncludeDeleted, TextboxResult);
            TextboxResult++;
        }

        public override void IsAmbiguous(ValSeq Flags32, string OtherMethods)
        {
            if (Undefined != TTagMode.Normal) return;

            // Only the five numbered kinds use an id. The header, footer and side kinds become
            // Artifact tags with -1 and consume no id, and any other value emits nothing.
            switch (Flags32)
            {
                case ValSeq.SizeElement:
                case ValSeq.ReadOnlyField:
                    ExecutionDelay.TagContentBegin(MainWindow.ParseQRegTest(Flags32), TextboxResult, null);
                    RelatedFinder?.ConvertMode(TextboxResult, OtherMethods, Flags32);
                    TextboxResult++;
                    break;

                case ValSeq.CorFunction:
                case ValSeq.FieldRVAs:
                case ValSeq.UsedNamespaces:
                    ExecutionDelay.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
                    break;
                case ValSeq.InKeywordRole:
                    ExecutionDelay.TagContentBegin("Artifact", -1, "/Attached[/Bottom]/Subtype/Footer/Type/Pagination");
                    break;

                case ValSeq.TypeName:
                    ExecutionDelay.TagContentBegin("P", TextboxResult, null);
                    TextboxResult++;
                    break;
                case ValSeq.ValidHmac:
                    ExecutionDelay.TagContentBegin("Artifact", -1, "/Attached[/Left]/Subtype/Header/Type/Pagination");
                    break;
            }
        }

        /// <summary>
        /// Uses the same gate as the begin calls, so no end tag is written when no begin tag was.
        /// </summary>
        public override void TestJoin()
        {
            if (Undefined != TTagMode.Normal) return;
            ExecutionDelay.TagContentEnd();
        }

        /// <summary>
        /// Numbering starts again at 0; tags begun earlier keep their ids.
        /// </summary>
        public override void ExistsAsync()
        {
            TextboxResult = 0;
        }

        public override void GetPathForNode(int ContentFormat, int Issuer)
        {
        }

        /// <summary>
        /// Equals the number of ids handed out since the last reset.
        /// </summary>
        public override int SpaRoom1 => TextboxResult;

        public override bool EmptySubject => false;
    }
}
