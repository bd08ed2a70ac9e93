/*
 * Writes the document-level parts of a PDF. It opens and closes streams whose length is written
 * afterwards as a separate object. In a final pass it writes the bookmark outline tree, the
 * embedded-file name tree with its file specifications and streams, and a forms array, and passes
 * their references to LazyLogger.GetLineRange. EventsModule holds the object numbers and stream
 * positions that link these steps. CharSpecBasics must run first to build the helpers and open the
 * first stream, Remember closes one stream and opens the next, and SerializeId closes the last one
 * and writes the rest. Object numbers come from ReadOnlySet.BeforeStart, each object is bracketed
 * by CaptureProxy.IanaToWindows and CaptureProxy.TestSave, and many members simply forward to the
 * UsersSample in Volatiles.
 */
using System;
//START NETSTANDARD

using System.Xml.Schema;
using System.Xml.Serialization;
using FlexCel.XlsAdapter;
//END NETSTANDARD
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Holds the object numbers, stream positions and helper objects shared across the write, and
    /// calls them in the order the output needs.
    /// </summary>
    internal class EventsModule : ModelDto2
    {
        /// <summary>
        /// Object number reserved in LookAhead for the open stream's length; ResetDatabase writes
        /// that length into this object after the stream ends.
        /// </summary>
        private int SpinInHigh;

        /// <summary>
        /// Fixed at construction and reused every time BeginColumn is set for a stream, and also
        /// passed to UsersSample, GetFields and GetContexts.
        /// </summary>
        private readonly bool DefaultValues;

        /// <summary>
        /// Writer position recorded by LookAhead at the start of the open stream's data;
        /// ResetDatabase subtracts it from the end position to get the length.
        /// </summary>
        private long QueryOrLambda;

        /// <summary>
        /// Writer position read by ResetDatabase once the stream's data is finished.
        /// </summary>
        private long TypeOfPattern;

        /// <summary>
        /// Created by CharSpecBasics, or by CreateBinding with 0 in place of a reserved number;
        /// most forwarding members below depend on it.
        /// </summary>
        private UsersSample Volatiles;

        /// <summary>
        /// Top-level bookmarks; SerializeId reserves an outline root only when this list is
        /// non-empty, and SetMaxDistance writes the tree from it.
        /// </summary>
        internal TBookmarkList OpenCursorId;

        /// <summary>
        /// Mapped to a page-mode token in SerializeId; values without a case leave TPdfToken.None.
        /// </summary>
        internal TPageLayout TokenSecret;

        /// <summary>
        /// Mapped to a page-layout token in SerializeId; values without a case leave
        /// TPdfToken.None.
        /// </summary>
        internal TPageLayoutDisplay NameOfDay;

        /// <summary>
        /// When not null, SerializeId turns it into a destination array with HeaderMotion and
        /// passes that string on as the open action.
        /// </summary>
        internal TPdfDestination WcfAccessToken;

        /// <summary>
        /// First number reserved by CharSpecBasics; SerializeId passes it to GetLineRange ahead of
        /// every other reference.
        /// </summary>
        internal int InlineNone;



        /// <summary>
        /// This field and the three after it stay null until CharSpecBasics runs, so Following,
        /// EvenHourDate and SerializeId depend on that call.
        /// </summary>
        private CommandB OriginalName;

        private JValue Branch;

        private FakeModel AssetElement;

        private SomeViewModel LazyCollection;

        /// <summary>
        /// Only creates the bookmark list; Volatiles and the other helpers are built later, in
        /// CharSpecBasics or CreateBinding.
        /// </summary>
        internal EventsModule(bool VirtualMember)
            : base()
        {
            DefaultValues = VirtualMember;
            OpenCursorId = new TBookmarkList();
        }

        /// <summary>
        /// Builds an instance whose Volatiles gets 0 instead of a reserved number and whose
        /// stream-related helpers are left null.
        /// </summary>
        internal static EventsModule CreateBinding(SomeResource Information, ErrorContext WaitQueueSize)
        {
            return new EventsModule(false) { Volatiles = new UsersSample(0, Information, false, WaitQueueSize) };
        }

        /// <summary>
        /// Reads OriginalName, so this throws if CharSpecBasics has not run yet.
        /// </summary>
        internal int Following
        {
            get
            {
                return OriginalName.AChain;
            }
        }

        /// <summary>
        /// Reserves two numbers, the first kept in InlineNone and the second handed to UsersSample,
        /// then builds the helpers and opens the first stream through LookAhead. It must be called
        /// before Remember or SerializeId.
        /// </summary>
        internal void CharSpecBasics(Int32JsonToken BinaryNull, ReadOnlySet LoginPrompt, FlexCel.Core.TPaperDimensions FileSummaries, TPdfSignature Handled, SomeResource MsDateLocal, ErrorContext ViewName, IPdfTagActions WhenExpression)
        {
            InlineNone = LoginPrompt.BeforeStart();
            int PagesRef = LoginPrompt.BeforeStart();
            Volatiles = new UsersSample(PagesRef, MsDateLocal, DefaultValues, ViewName);
            OriginalName = new CommandB();
            
            LazyCollection = new SomeViewModel(Handled);
            Branch = new JValue();
            AssetElement = new FakeModel();
            LookAhead(BinaryNull, LoginPrompt, FileSummaries);
        }

        /// <summary>
        /// Final pass. It closes the open stream and writes the tag scopes, then gathers every
        /// reference needed by GetLineRange, then writes the objects those references point to.
        /// Numbers for the outline root and the attachments are reserved before GetLineRange so it
        /// can refer to them, and the objects themselves follow.
        /// </summary>
        internal void SerializeId(Int32JsonToken CanToggle, ReadOnlySet ExampleText, TPdfProperties IsPreserveSig, TPdfSignature PhotoId, bool BufferState, TPdfType Processes, string Website, IPdfTagActions SomeSource, EmptyList ThreadName)
        {
            ResetDatabase(CanToggle, ExampleText, SomeSource);
            if (SomeSource != null) WriteScopeTags(CanToggle, ExampleText, SomeSource);

            // Page modes without a case here, and the default, leave None.
            TPdfToken PageLayout = TPdfToken.None;
            switch (TokenSecret)
            {
                case TPageLayout.Outlines:
                    PageLayout = TPdfToken.UseOutlinesName;
                    break;
                case TPageLayout.Thumbs:
                    PageLayout = TPdfToken.UseThumbsName;
                    break;
                case TPageLayout.FullScreen:
                    PageLayout = TPdfToken.FullScreenName;
                    break;
                case TPageLayout.OptionalContent:
                    PageLayout = TPdfToken.UseOCName;
                    break;
                case TPageLayout.AttachmentPanel:
                    PageLayout = TPdfToken.UseAttachmentsName;
                    break;
                default:
                    break;
            }

            TPdfToken PageLayoutDisplay = TPdfToken.None;
            switch (NameOfDay)
            {
                case TPageLayoutDisplay.SinglePage:
                    PageLayoutDisplay = TPdfToken.SinglePageName;
                    break;
                case TPageLayoutDisplay.OneColumnContinuous:
                    PageLayoutDisplay = TPdfToken.OneColumnName;
                    break;
                case TPageLayoutDisplay.TwoColumnContinuousLeft:
                    PageLayoutDisplay = TPdfToken.TwoColumnLeftName;
                    break;
                case TPageLayoutDisplay.TwoColumnContinuousRight:
                    PageLayoutDisplay = TPdfToken.TwoColumnRightName;
                    break;
                case TPageLayoutDisplay.TwoPageLeft:
                    PageLayoutDisplay = TPdfToken.TwoPageLeftName;
                    break;
                case TPageLayoutDisplay.TwoPageRight:
                    PageLayoutDisplay = TPdfToken.TwoPageRightName;
                    break;
                default:
                    break;
            }

            string OpenActionRef = null;
            if (WcfAccessToken != null)
            {
                OpenActionRef = HeaderMotion(WcfAccessToken);
            }

            // -1 means no outline; SetMaxDistance returns at once for a negative number, so no
            // outline objects are written.
            int OutlinesRef = -1;
            if (OpenCursorId.Count > 0) //outline
            {
                OutlinesRef = ExampleText.BeforeStart();
            }

            // FileSpecsRef is the first of the consecutive file-specification numbers, or -1 when
            // nothing is attached; PrecisionCoords is the embedded-files dictionary number or -1.
            int FileSpecsRef;
            int PrecisionCoords = WriteEmbeddedFiles(CanToggle, ExampleText, ThreadName, Processes, out FileSpecsRef);

            int FormRef = -1;
            // The forms array is written only when attachments exist, and it lists the same
            // file-specification objects.
            if (FileSpecsRef > 0 && ThreadName.IsSslRequired > 0) //Forms
            {
                FormRef = ShowErrorImage(CanToggle, ExampleText, FileSpecsRef, ThreadName.IsSslRequired);
            }

            bool HasTags = SomeSource != null; 
            DateTime CreationDate = QueryScript.MyTestCleanup();
            // The annotations offset comes from AssetElement only when tags are present; otherwise
            // -1 is passed.
            int AnnotsOffset = HasTags ? AssetElement.TraceMessage(ExampleText) : -1;

            // GetStreamCount is called here and again in Branch.TestParam with the same arguments,
            // so both see the same count.
            LazyLogger.GetLineRange(CanToggle, ExampleText, InlineNone, Volatiles.Select, OutlinesRef, LazyCollection.CancelDragDrop(ExampleText), Branch.IsApplicable(CanToggle, ExampleText, LazyCollection.GetStreamCount(CanToggle, ExampleText)), AnnotsOffset, PageLayout, PageLayoutDisplay, OpenActionRef, HasTags, BufferState, Processes, IsPreserveSig, Website, CreationDate, PrecisionCoords, FormRef);

            // These writes run after GetLineRange because it needs the reserved numbers
            // (OutlinesRef and others) before the objects carrying those numbers are written.
            Volatiles.OnPoolDisposed(CanToggle, ExampleText, LazyCollection);
            SetMaxDistance(CanToggle, ExampleText, OutlinesRef);
            OriginalName.CommitMany(CanToggle, ExampleText, IsPreserveSig, CreationDate);
            Branch.TestParam(CanToggle, ExampleText, LazyCollection.GetStreamCount(CanToggle, ExampleText));
            if (HasTags) AssetElement.GetByInput(CanToggle, ExampleText, Volatiles, SomeSource);
            LazyCollection.PropertyValues(CanToggle, ExampleText, Volatiles.GetEvenNumbers(PhotoId));
        }

        /// <summary>
        /// Writes one object holding an array of references to ItemsAdded consecutive numbers
        /// starting at CanSetText. For example, CanSetText 40 and ItemsAdded 3 give references to
        /// 40, 41 and 42, so the file specifications must have been numbered in one contiguous
        /// block.
        /// </summary>
        private int ShowErrorImage(Int32JsonToken TestDatabase, ReadOnlySet AggregateType, int CanSetText, int ItemsAdded)
        {
            int ResultRef = AggregateType.BeforeStart();
            CaptureProxy.IanaToWindows(AggregateType, TestDatabase, ResultRef);
            CurrentChain.TryGetMethod(TestDatabase, TPdfTokens.GetString(TPdfToken.OpenArray));
            for (int i = 0; i < ItemsAdded; i++)
            {
                CurrentChain.TestSelectMany(TestDatabase, CaptureProxy.OnDeleteLine(CanSetText + i));
            }
            CurrentChain.TestSelectMany(TestDatabase, TPdfTokens.GetString(TPdfToken.CloseArray));
            CaptureProxy.TestSave(TestDatabase);
            return ResultRef;
        }


        /// <summary>
        /// Writes the embedded-files entry and a name tree that maps each attachment's name to its
        /// file specification, then writes those specifications. When there are no attachments it
        /// returns -1 and sets IsDesktopWin32 to -1. PDF/A-1 and PDF/A-2 output raise an error
        /// instead, because attachments are not allowed there.
        /// </summary>
        private int WriteEmbeddedFiles(Int32JsonToken Emptyweight, ReadOnlySet IsShiftMasked, EmptyList HasConstant, TPdfType DateTime2, out int IsDesktopWin32)
        {
            IsDesktopWin32 = -1;
            if (HasConstant.IsSslRequired == 0) return -1;
            
            if (DateTime2 == TPdfType.PDFA1 || DateTime2 == TPdfType.PDFA2)
            {
                PdfMessages.ThrowException(PdfErr.CannotAttachFilesInPDFA1OrA2);
            }

            // The first object holds only the EmbeddedFiles key, pointing to WhereValue, which is
            // reserved here and written next.
            int ResultRef = IsShiftMasked.BeforeStart();
            CaptureProxy.IanaToWindows(IsShiftMasked, Emptyweight, ResultRef);
            TypePair.GetMethodProps(Emptyweight);
            int WhereValue = IsShiftMasked.BeforeStart();
            TypePair.GetModuleList(Emptyweight, TPdfToken.EmbeddedFilesName, CaptureProxy.OnDeleteLine(WhereValue));
            TypePair.SetMaxScan(Emptyweight);
            CaptureProxy.TestSave(Emptyweight);

            CaptureProxy.IanaToWindows(IsShiftMasked, Emptyweight, WhereValue);
            TypePair.GetMethodProps(Emptyweight);

            // Arr is assumed non-empty, since Arr[0] and Arr[Arr.Length - 1] are read below; the
            // zero-count check above returns before this point.
            GcStats[] Arr = HasConstant.AddRule();
            CurrentChain.TryGetMethod(Emptyweight, TPdfTokens.GetString(TPdfToken.KidsName) + TPdfTokens.GetString(TPdfToken.OpenArray));
            TypePair.GetMethodProps(Emptyweight);

            
            // Reserves one number per attachment, so specification i gets IsDesktopWin32 + i.
            // KillCursor and ShowErrorImage rely on that same arithmetic.
            IsDesktopWin32 = IsShiftMasked.IsArray(Arr.Length);
            CurrentChain.TryGetMethod(Emptyweight, TPdfTokens.GetString(TPdfToken.NamesName));
            CurrentChain.TryGetMethod(Emptyweight, TPdfTokens.GetString(TPdfToken.OpenArray));
            for (int i = 0; i < Arr.Length; i++)
            {
                // Each Names entry is the attachment's name followed by a space and a reference to
                // its file specification.
                Emptyweight.SetKeyColumns(Arr[i].ShortValue);
                CurrentChain.TestSelectMany(Emptyweight, " " + CaptureProxy.OnDeleteLine(IsDesktopWin32 + i));
            }

            CurrentChain.TestSelectMany(Emptyweight, TPdfTokens.GetString(TPdfToken.CloseArray));
            // Limits is filled from the first and last elements of Arr, in the order AddRule
            // returned them.
            CurrentChain.TryGetMethod(Emptyweight, TPdfTokens.GetString(TPdfToken.LimitsName));
            CurrentChain.TryGetMethod(Emptyweight, TPdfTokens.GetString(TPdfToken.OpenArray));
            Emptyweight.SetKeyColumns(Arr[0].ShortValue);
            CurrentChain.TryGetMethod(Emptyweight, " ");
            Emptyweight.SetKeyColumns(Arr[Arr.Length - 1].ShortValue);
            CurrentChain.TestSelectMany(Emptyweight, TPdfTokens.GetString(TPdfToken.CloseArray));
            TypePair.SetMaxScan(Emptyweight);

            CurrentChain.TestSelectMany(Emptyweight, TPdfTokens.GetString(TPdfToken.CloseArray));
            TypePair.SetMaxScan(Emptyweight);
            CaptureProxy.TestSave(Emptyweight);



            // The specification objects are written after the tree object that refers to them,
            // using the numbers reserved above.
            KillCursor(Emptyweight, IsShiftMasked, IsDesktopWin32, Arr, HasConstant);

            return ResultRef;
        }

        /// <summary>
        /// For each attachment, writes a file-specification object numbered OkCommand + i. It holds
        /// the file name under F and UF, an optional description, and an EF entry pointing to a
        /// stream numbered right here. The attachment's details are looked up in BuildingEngine by
        /// its TypeTable name.
        /// </summary>
        private void KillCursor(Int32JsonToken LogOnText, ReadOnlySet Values5, int OkCommand, GcStats[] ProxyType, EmptyList BuildingEngine)
        {
            for (int i = 0; i < ProxyType.Length; i++)
            {
                int NewOT = OkCommand + i;

                CaptureProxy.IanaToWindows(Values5, LogOnText, NewOT);

                TypePair.GetMethodProps(LogOnText);
                TypePair.DoFind(LogOnText, TPdfToken.TypeName, TPdfToken.FilespecName);
                TypePair.OnRowDeleting(LogOnText, TPdfToken.FName, ProxyType[i].TypeTable);
                CurrentChain.TryGetMethod(LogOnText, TPdfTokens.GetString(TPdfToken.UFName) + @" ");
                LogOnText.SetKeyColumns(ProxyType[i].ShortValue);

                Entity3 Attachment = BuildingEngine[ProxyType[i].TypeTable];
                // Desc is written only for a non-empty description; null and empty both skip it.
                if (!string.IsNullOrEmpty(Attachment.IsWarnEnabled))
                {
                    TypePair.OnRowDeleting(LogOnText, TPdfToken.DescName, Attachment.IsWarnEnabled);
                }
                // The embedded stream's number is reserved here so the EF dictionary can refer to
                // it before CreateMarker writes the stream.
                int WhereValue = Values5.BeforeStart();

                CurrentChain.TryGetMethod(LogOnText, TPdfTokens.GetString(TPdfToken.EFName));
                TypePair.GetMethodProps(LogOnText);
                TypePair.GetModuleList(LogOnText, TPdfToken.FName, CaptureProxy.OnDeleteLine(WhereValue));
                TypePair.SetMaxScan(LogOnText);

                // Kinds without a case here get no AFRelationship entry.
                switch (Attachment.ColumnWidths)
                {
                    case TPdfAttachmentKind.Source:
                        TypePair.DoFind(LogOnText, TPdfToken.AFRelationshipName, TPdfToken.SourceName);
                        break;
                    case TPdfAttachmentKind.Data:
                        TypePair.DoFind(LogOnText, TPdfToken.AFRelationshipName, TPdfToken.DataName);
                        break;
                    case TPdfAttachmentKind.Alternative:
                        TypePair.DoFind(LogOnText, TPdfToken.AFRelationshipName, TPdfToken.AlternativeName);
                        break;
                    case TPdfAttachmentKind.Supplement:
                        TypePair.DoFind(LogOnText, TPdfToken.AFRelationshipName, TPdfToken.SupplementName);
                        break;
                    case TPdfAttachmentKind.Unspecified:
                        TypePair.DoFind(LogOnText, TPdfToken.AFRelationshipName, TPdfToken.UnspecifiedName);
                        break;
                    default:
                        break;
                }
                TypePair.SetMaxScan(LogOnText);
                CaptureProxy.TestSave(LogOnText);

                CreateMarker(LogOnText, Values5, WhereValue, ProxyType[i].TypeTable, Attachment);
            }
        }

        /// <summary>
        /// Writes the embedded-file stream as object Tolerance, with an indirect length object and
        /// a params object numbered here. The length is known only after the data is written, so
        /// the length object is written after the stream.
        /// </summary>
        private void CreateMarker(Int32JsonToken IsInNativeCode, ReadOnlySet LocalInfo, int Tolerance, string SelectColumns, Entity3 OtherMethods)
        {
            CaptureProxy.IanaToWindows(LocalInfo, IsInNativeCode, Tolerance);
            int WhereValue = LocalInfo.BeforeStart();
            int WhileSupport = LocalInfo.BeforeStart();

            System.Collections.Generic.List<TPdfToken> names = new System.Collections.Generic.List<TPdfToken>();
            System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
            names.Add(TPdfToken.TypeName);
            values.Add(TPdfTokens.GetString(TPdfToken.EmbeddedFileName));

            // Subtype is added only for a non-empty value, as a name that starts with "/".
            if (!string.IsNullOrEmpty(OtherMethods.UrlModifier))
            {
                names.Add(TPdfToken.SubtypeName);
                values.Add("/" + FastSerializer.WrapMessage(OtherMethods.UrlModifier));
            }
            names.Add(TPdfToken.ParamsName);
            values.Add(CaptureProxy.OnDeleteLine(WhileSupport));
            RemoveAssembly.GetContexts(IsInNativeCode, WhereValue, DefaultValues, names.ToArray(), values.ToArray());


            // The writer's current BeginColumn is saved and set to DefaultValues only while the
            // attachment data is written; the finally block restores it even if ToExpression
            // throws.
            long StartPosition = IsInNativeCode.IsAccessor;
            bool RuntimeVersion = IsInNativeCode.BeginColumn;
            long RealLength;
            try
            {
                IsInNativeCode.BeginColumn = DefaultValues;
                TPdfAttachmentWriter Writer = new TPdfAttachmentWriter(SelectColumns, IsInNativeCode);
                OtherMethods.ToExpression(Writer);
                // BytesWritten is the count the attachment writer reports, and it goes to Size in
                // TestAllTypes. The stream length below is measured from writer positions instead,
                // so the two values are kept separate.
                RealLength = Writer.BytesWritten;

            }
            finally
            {
                IsInNativeCode.BeginColumn = RuntimeVersion;
            }
            long EndPosition = IsInNativeCode.IsAccessor;

            RemoveAssembly.IsHtmlResponse(IsInNativeCode);
            CaptureProxy.TestSave(IsInNativeCode);


            CaptureProxy.IanaToWindows(LocalInfo, IsInNativeCode, WhereValue);
            // The checked subtraction throws OverflowException rather than writing a wrapped
            // length.
            CurrentChain.TestSelectMany(IsInNativeCode, checked(EndPosition - StartPosition).ToString(System.Globalization.CultureInfo.InvariantCulture));
            CaptureProxy.TestSave(IsInNativeCode);

            TestAllTypes(IsInNativeCode, LocalInfo, WhileSupport, OtherMethods, RealLength);
        }

        /// <summary>
        /// Writes the params dictionary with Size and, if set, ModDate. A DateTime left at MinValue
        /// counts as unset and writes no ModDate.
        /// </summary>
        private void TestAllTypes(Int32JsonToken CanSplit, ReadOnlySet VenuePage, int SmtpServer, Entity3 OverloadedData, long NumberOfHits)
        {
            CaptureProxy.IanaToWindows(VenuePage, CanSplit, SmtpServer);
            TypePair.GetMethodProps(CanSplit);
            TypePair.GetModuleList(CanSplit, TPdfToken.SizeName, ConsoleMain.TestReset(NumberOfHits));
            if (OverloadedData.ErrorOutput > DateTime.MinValue)
            {
                TypePair.GetModuleList(CanSplit, TPdfToken.ModDateName, QueryScript.WriteAsync(OverloadedData.ErrorOutput));
            }
            TypePair.SetMaxScan(CanSplit);
            CaptureProxy.TestSave(CanSplit);
        }

        /// <summary>
        /// Forwards to LazyCollection, so CharSpecBasics must have run first.
        /// </summary>
        internal void EvenHourDate(Int32JsonToken NotAvailable)
        {
            LazyCollection.OnDragLeave(NotAvailable);
        }

        /// <summary>
        /// Ends the stream opened by LookAhead and writes its length object. Example: if LookAhead
        /// recorded QueryOrLambda as 1000 and the position here is 1450, object SpinInHigh receives
        /// 450. When tag actions are given, the page's tags are written afterwards.
        /// </summary>
        internal void ResetDatabase(Int32JsonToken IntProperty3, ReadOnlySet DirectionToken, IPdfTagActions FieldDirection)
        {
            IntProperty3.AssignAliases();
            // BeginColumn is turned off before the end position is read and the stream is closed,
            // so the closing bytes and the length object are written with it off.
            IntProperty3.BeginColumn = false;

            TypeOfPattern = IntProperty3.IsAccessor;
            RemoveAssembly.IsHtmlResponse(IntProperty3);
            CaptureProxy.TestSave(IntProperty3);

            CaptureProxy.IanaToWindows(DirectionToken, IntProperty3, SpinInHigh);
            CurrentChain.TestSelectMany(IntProperty3, checked(TypeOfPattern - QueryOrLambda).ToString(System.Globalization.CultureInfo.InvariantCulture));
            CaptureProxy.TestSave(IntProperty3);

            if (FieldDirection != null)
            {
                FreeCachedData(IntProperty3, DirectionToken, FieldDirection);
            }
        }

        /// <summary>
        /// Writes the page's tags between NotExists and GetJsonText, using Volatiles.FacebookName
        /// both to look up a value through StartSearch and as the page passed to TagsInPage. The
        /// result of UpdateAnchors is handed back to Volatiles.
        /// </summary>
        private void FreeCachedData(Int32JsonToken IsDefaultValue, ReadOnlySet SemicolonToken, IPdfTagActions WordNavigator)
        {
            IsDefaultValue.NotExists(SemicolonToken);
            LazySeq TagWriter = new LazySeq(IsDefaultValue, SemicolonToken, AssetElement, Volatiles.StartSearch(Volatiles.FacebookName));
            WordNavigator.TagsInPage(Volatiles.FacebookName, TagWriter);

            int TagResult = TagWriter.UpdateAnchors();
            Volatiles.InsertNull(TagResult);
            IsDefaultValue.GetJsonText(SemicolonToken);
        }

        /// <summary>
        /// Writes the tag scopes between the same NotExists and GetJsonText calls; SerializeId
        /// calls it once, only when tag actions exist.
        /// </summary>
        private void WriteScopeTags(Int32JsonToken BlobContext, ReadOnlySet CurrentTokens, IPdfTagActions MapPathsToWeb)
        {
            BlobContext.NotExists(CurrentTokens);
            ScopeWrapper ScopeWriter = new ScopeWrapper(BlobContext, CurrentTokens, AssetElement);
            MapPathsToWeb.TagsTeardown(ScopeWriter);
            BlobContext.GetJsonText(CurrentTokens);
        }

        /// <summary>
        /// Opens a new stream. It reserves two numbers for Volatiles.GetPushDelta along with the
        /// paper dimensions, starts object SecondRef, and reserves SpinInHigh for the length before
        /// writing the stream header. BeginColumn and the start position are set last, so
        /// QueryOrLambda marks where the data begins.
        /// </summary>
        private void LookAhead(Int32JsonToken ChildProperty, ReadOnlySet SnapshotTime, FlexCel.Core.TPaperDimensions Publisher)
        {
            int FirstRef = SnapshotTime.BeforeStart();
            int SecondRef = SnapshotTime.BeforeStart();
            Volatiles.GetPushDelta(FirstRef, SecondRef, Publisher);

            
            CaptureProxy.IanaToWindows(SnapshotTime, ChildProperty, SecondRef);
            SpinInHigh = SnapshotTime.BeforeStart();
            RemoveAssembly.GetFields(ChildProperty, SpinInHigh, DefaultValues);
            
            ChildProperty.BeginColumn = DefaultValues;
            QueryOrLambda = ChildProperty.IsAccessor;
        }


        /// <summary>
        /// Closes the current stream and opens the next one; the order matters because
        /// ResetDatabase reads the position and length number that LookAhead set.
        /// </summary>
        internal void Remember(Int32JsonToken KindName, ReadOnlySet MapPath, FlexCel.Core.TPaperDimensions NamingStyle, IPdfTagActions DeviceId)
        {
            ResetDatabase(KindName, MapPath, DeviceId);
            LookAhead(KindName, MapPath, NamingStyle);
        }

        /// <summary>
        /// Builds a destination array string from the value StartSearch gives for the page number
        /// and the zoom mode. FitH and FitV add one null. Zoom adds X, Y and Zoom, and any of them
        /// that is negative becomes null. Other modes give XYZ null null null.
        /// </summary>
        internal string HeaderMotion(TPdfDestination SomeStrings)
        {
            string RTL = CaptureProxy.OnDeleteLine(Volatiles.StartSearch(SomeStrings.PageNumber));
            switch (SomeStrings.ZoomOptions)
            {
                case TZoomOptions.Fit:
                    return TPdfTokens.GetString(TPdfToken.OpenArray) + RTL + TPdfTokens.GetString(TPdfToken.FitName) + TPdfTokens.GetString(TPdfToken.CloseArray);
                case TZoomOptions.FitH:
                    return TPdfTokens.GetString(TPdfToken.OpenArray) + RTL + TPdfTokens.GetString(TPdfToken.FitHName) + @" null" + TPdfTokens.GetString(TPdfToken.CloseArray);
                case TZoomOptions.FitV:
                    return TPdfTokens.GetString(TPdfToken.OpenArray) + RTL + TPdfTokens.GetString(TPdfToken.FitVName) + @" null" + TPdfTokens.GetString(TPdfToken.CloseArray);
                case TZoomOptions.Zoom:
                    return TPdfTokens.GetString(TPdfToken.OpenArray) + RTL + TPdfTokens.GetString(TPdfToken.XYZName) + @" " + Backslashes(SomeStrings.X) + @" " + Backslashes(SomeStrings.Y) + @" " + Backslashes(SomeStrings.Zoom) + TPdfTokens.GetString(TPdfToken.CloseArray);
                default:
                    return TPdfTokens.GetString(TPdfToken.OpenArray) + RTL + TPdfTokens.GetString(TPdfToken.XYZName) + @" null null null" + TPdfTokens.GetString(TPdfToken.CloseArray);
            }
        }

        /// <summary>
        /// Negative values become the literal null; others are formatted by ConsoleMain.BuildArc.
        /// </summary>
        private string Backslashes(double MinVersion)
        {
            if (MinVersion < 0) return @"null";

            return ConsoleMain.BuildArc(MinVersion);
        }

        #region IsKnownType
        /// <summary>
        /// Writes one level of the outline tree and recurses into children. FinalValue is the
        /// parent's number, TypeSystem is the number already reserved for the first item, Length
        /// receives the first item's number (set only while it is -1), StepOver ends as the last
        /// item's number, and ShouldBeMapped gathers the visible item count. Example: if the root
        /// is 10 and BeforeStart hands out 11, 12, ..., three items where the second has two open
        /// children give items 11, 12, 13 with children 14 and 15, First 11, Last 13 and Count 5.
        /// </summary>
        internal void IsKnownType(Int32JsonToken DoubleProperty, ReadOnlySet InsertedText, TBookmarkList PageCount, Int32 FinalValue, Int32 TypeSystem, ref Int32 Length, ref Int32 StepOver, ref Int32 ShouldBeMapped)
        {
            int PrevItem = -1;
            for (int i = 0; i < PageCount.Count; i++)
            {
                TBookmark Bookmark = PageCount[i];

                ShouldBeMapped++;

                int NextItem = -1;
                // Only non-last items reserve a Next number, and the loop moves TypeSystem to it,
                // so siblings are numbered in order.
                if (i < PageCount.Count - 1) NextItem = InsertedText.BeforeStart();

                StepOver = TypeSystem;
                if (Length == -1)
                {
                    Length = TypeSystem;
                }

                int FirstItem = -1;
                int LastItem = -1;
                int ActualCount = 0;

                if (Bookmark.AllSpec.Count > 0)
                {
                    FirstItem = InsertedText.BeforeStart();
                    int LastObject = -1;
                    // The child call shares Length, which is already set here and so stays
                    // unchanged. The children's first number comes from FirstItem instead.
                    IsKnownType(DoubleProperty, InsertedText, Bookmark.AllSpec, TypeSystem, FirstItem, ref Length, ref LastObject, ref ActualCount);
                    // Children of a collapsed bookmark are not added to the parent's visible
                    // count.
                    if (!Bookmark.ChildrenCollapsed) ShouldBeMapped += ActualCount;
                    LastItem = LastObject;
                }

                CaptureProxy.IanaToWindows(InsertedText, DoubleProperty, TypeSystem);
                TypePair.GetMethodProps(DoubleProperty);
                TypePair.OnRowDeleting(DoubleProperty, TPdfToken.TitleName, Bookmark.Title);
                TypePair.GetModuleList(DoubleProperty, TPdfToken.ParentName, CaptureProxy.OnDeleteLine(FinalValue));
                if (PrevItem >= 0) TypePair.GetModuleList(DoubleProperty, TPdfToken.PrevName, CaptureProxy.OnDeleteLine(PrevItem));
                if (NextItem >= 0) TypePair.GetModuleList(DoubleProperty, TPdfToken.NextName, CaptureProxy.OnDeleteLine(NextItem));
                if (FirstItem >= 0) TypePair.GetModuleList(DoubleProperty, TPdfToken.FirstName, CaptureProxy.OnDeleteLine(FirstItem));
                if (LastItem >= 0) TypePair.GetModuleList(DoubleProperty, TPdfToken.LastName, CaptureProxy.OnDeleteLine(LastItem));
                if (ActualCount > 0)
                {
                    if (Bookmark.ChildrenCollapsed)
                    {
                        // A collapsed item's Count is negative, for example -2 for two hidden
                        // descendants.
                        TypePair.ParseIndexer(DoubleProperty, TPdfToken.CountName, 0 - ActualCount);
                    }
                    else
                    {
                        TypePair.ParseIndexer(DoubleProperty, TPdfToken.CountName, ActualCount);
                    }
                }

                if (Bookmark.Destination != null) TypePair.GetModuleList(DoubleProperty, TPdfToken.DestName, HeaderMotion(Bookmark.Destination));
                // C is written only when the colour is not black (all components zero).
                if (Bookmark.TextColor.R != 0 || Bookmark.TextColor.G != 0 || Bookmark.TextColor.B != 0) TypePair.GetModuleList(DoubleProperty, TPdfToken.CName, TPdfTokens.GetString(TPdfToken.OpenArray) + ConsoleMain.StructComplex(Bookmark.TextColor) + TPdfTokens.GetString(TPdfToken.CloseArray));
                if (Bookmark.TextStyle != TBookmarkStyle.Normal)
                {
                    Int32 DbValue = 0;
                    // Italic sets bit 1 and bold sets bit 2, so bold italic writes 3.
                    if ((Bookmark.TextStyle & TBookmarkStyle.Italic) != 0) DbValue |= 0x1;
                    if ((Bookmark.TextStyle & TBookmarkStyle.Bold) != 0) DbValue |= 0x2;
                    TypePair.ParseIndexer(DoubleProperty, TPdfToken.FName, DbValue);
                }

                TypePair.SetMaxScan(DoubleProperty);
                CaptureProxy.TestSave(DoubleProperty);

                PrevItem = TypeSystem;
                TypeSystem = NextItem;
            }
        }


        #endregion

        /// <summary>
        /// Writes the outline root at IsOpen after its items, since First, Last and Count are known
        /// only once IsKnownType has run. A negative IsOpen means there are no bookmarks, so
        /// nothing is written.
        /// </summary>
        internal void SetMaxDistance(Int32JsonToken Optimisation, ReadOnlySet AuthorCountry, Int32 IsOpen)
        {
            if (IsOpen < 0) return;

            int FirstObject = -1;
            int LastObject = -1;
            // The first top-level item's number is reserved here and passed to IsKnownType as the
            // first item's number.
            int CurrentStreamStart = AuthorCountry.BeforeStart();
            int ActualCount = 0;
            IsKnownType(Optimisation, AuthorCountry, OpenCursorId, IsOpen, CurrentStreamStart, ref FirstObject, ref LastObject, ref ActualCount);

            
            CaptureProxy.IanaToWindows(AuthorCountry, Optimisation, IsOpen);
            TypePair.GetMethodProps(Optimisation);
            if (FirstObject >= 0)
            {
                TypePair.GetModuleList(Optimisation, TPdfToken.FirstName, CaptureProxy.OnDeleteLine(FirstObject));
                TypePair.GetModuleList(Optimisation, TPdfToken.LastName, CaptureProxy.OnDeleteLine(LastObject));
            }
            if (ActualCount > 0) TypePair.ParseIndexer(Optimisation, TPdfToken.CountName, ActualCount);
            TypePair.SetMaxScan(Optimisation);
            CaptureProxy.TestSave(Optimisation);
        }


        /// <summary>
        /// This method and the members that follow, except WriteToken and ReadAsXml, forward
        /// straight to Volatiles; they need Volatiles to be set by CharSpecBasics or CreateBinding.
        /// </summary>
        internal BsonInfo AssertOutput(Int32JsonToken Devices, TFontMapping RefreshToken, FlexCel.Core.TUIFont InnerSelector, bool TargetPort, TFontEmbed IsSecure, TFontSubset MaxDisplaySize, bool RedirectUrl, TPdfType ShowLogo, HttpUtility AllocSize, ref TransformToSsa CountryRegion, bool InstructFile, out double OnErrorHook)
        {
            return Volatiles.IsAllUpperCase(Devices, RefreshToken, InnerSelector, TargetPort, IsSecure, MaxDisplaySize, RedirectUrl, ShowLogo, AllocSize, ref CountryRegion, InstructFile, out OnErrorHook);
        }

        internal BsonInfo BeforeMethod(TFontMapping Whitespace, FlexCel.Core.TUIFont SysInfo, bool Flags64, TFontEmbed OptionName, TFontSubset TestDataPath, bool SessionHandle, TPdfType ResponseUri, HttpUtility RawValues)
        {
            return Volatiles.TryGetByFirst(Whitespace, SysInfo, Flags64, OptionName, TestDataPath, SessionHandle, ResponseUri, RawValues);
        }


        internal void ItemQuestion3(Int32JsonToken Helper, FlexCel.Core.TUIImage Jobgroup, System.IO.Stream EndCount, long LoginCommand, bool CopyState, FlexCel.Core.TUIRectangle Keyslots)
        {
            Volatiles.NotSupported(Helper, Jobgroup, EndCount, LoginCommand, CopyState, Keyslots);
        }


        internal void SetFields(Int32JsonToken IsSparse, FlexCel.Core.TUIHatchBrush MemberCache)
        {
            Volatiles.GetExtent(IsSparse, MemberCache);
        }

        internal void CompareAndSet(Int32JsonToken SymMethod, FlexCel.Core.TUITextureBrush SaveAs, double[] DeleteRole)
        {
            Volatiles.ReadStringInfo(SymMethod, SaveAs, DeleteRole);
        }

        internal void ResetDbType(Int32JsonToken HasFiles, FlexCel.Core.TUILinearGradientBrush VisualColumn, FlexCel.Core.TUIRectangle IsShadowing, FlexCel.Core.TUIRectangle VerifiedEmail, string ClientSample)
        {
            Volatiles.GetClientRules(HasFiles, VisualColumn, IsShadowing, VerifiedEmail, ClientSample);
        }

        internal void TestRemove(Int32JsonToken ShowTitleBar, FlexCel.Core.TUIPathGradientBrush EndExpression, FlexCel.Core.TUIRectangle MetaObject, FlexCel.Core.TUIRectangle FauxHomePath, FlexCel.Core.TPointF DirectlyToMe, string ModelResult)
        {
            Volatiles.AddSegment(ShowTitleBar, EndExpression, MetaObject, FauxHomePath, DirectlyToMe, ModelResult);
        }

        private void WriteToken(Int32JsonToken NumberOfErrors, Int32 Param1, TPdfToken Bodies, UrlPolicy Flushes, String HostFactories)
        {
            Volatiles.FindLoadInNext(NumberOfErrors, Param1, Bodies, Flushes, HostFactories);
        }

        /// <summary>
        /// Passes a UrlPolicy built from two nulls and a null string to WriteToken.
        /// </summary>
        internal void ReadAsXml(Int32JsonToken ExitFlag, Int32 OpenCount, TPdfToken Callstack)
        {
            WriteToken(ExitFlag, OpenCount, Callstack, new UrlPolicy(null, null), null);
        }

        internal void WpfDoEvents(double DummyProp, double Verifier, double Models, double ReadWindow, string EntityId)
        {
            Volatiles.GetEvent(DummyProp, Verifier, Models, ReadWindow, EntityId);
        }

        internal void GetDomainBase(double LearnMoreLink, double ReferenceList, double Conventions, double ConsumerSecret, int AsNullableGuid, double FireInstanceId, double Iterators)
        {
            Volatiles.GenLocal(LearnMoreLink, ReferenceList, Conventions, ConsumerSecret, AsNullableGuid, FireInstanceId, Iterators);
        }

        internal void LineUp1(double CurrentVal, double Username, double QuotedValue, double Representation, string FontFamily, TPdfCommentProperties AllModes)
        {
            Volatiles.AddMessageImpl(CurrentVal, Username, QuotedValue, Representation, FontFamily, AllModes);
        }

        internal void TestUtcNow()
        {
            Volatiles.ReadMaxKey();
        }
    }

    /// <summary>
    /// Stores a long and a byte. PromptText records which constructor was used: false when only the
    /// long was given, with the byte left 0, and true when the byte was given.
    /// </summary>
    internal struct ArraySeq_bool
    {
        public readonly long ChildModels;

        public readonly byte DummyNamespace;

        /// <summary>
        /// The only field that can change after construction; both constructors set it.
        /// </summary>
        public bool PromptText;

        public ArraySeq_bool(long FoodOfGrocery)
        {
            ChildModels = FoodOfGrocery;
            DummyNamespace = 0;
            PromptText = false;
        }

        public ArraySeq_bool(long WithTheSubject, byte Nickname)
        {
            ChildModels = WithTheSubject;
            DummyNamespace = Nickname;
            PromptText = true;
        }
    }
}
