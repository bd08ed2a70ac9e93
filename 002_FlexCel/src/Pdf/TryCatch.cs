using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices; 
using System.Linq; 

#if MONOTOUCH || ANDROID
 using Color = System.Drawing.Color;
using TBytes = System.Byte[];
#elif COCOA
#else
using System.Drawing; 
#endif       

using System.Globalization;

#if COCOA
using  FlexCel.Render;
#endif

using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using System.Security.Permissions;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
	/// <summary>
	/// Writes the document-level structure of a PDF file: catalog, page layout, outlines and attachments.
	/// </summary>
    internal class TryCatch: CV_Line
    {
        #region Private

        private int SwitchCase;
		private readonly bool SaveSuper;
		private long SaveFirstMe;
		private long EndYear;
        private IntHashTable ResetObj;

        internal TBookmarkList BlockBlobValue;
        #endregion Private

		#region Internal
		internal TPageLayout GenDelimeters;
		internal TPageLayoutDisplay SortByBuilder;
        internal TPdfDestination InlineTok;
		internal int Synch;
        private EventStatus Service;
        private FakeConsumer HostFromItem;
        private DerivedNew AddForm;
        private TileData Valdiations;
        #endregion Internal

		#region Static methods
        internal static TryCatch WriteInt32(GuessFileType output, AsyncSemaphore unicodeMode)
        {
            var Result = new TryCatch(false); 

#if (!COMPACTFRAMEWORK && !COMOBJECT)
#pragma warning disable 612, 618
            Result.ResetObj = new IntHashTable(0, output, false, unicodeMode);
#pragma warning restore 612, 618
#else 
			Result.ResetObj = new IntHashTable(0, output, false, unicodeMode);
#endif

            return Result;
        }
		#endregion

		#region Constructors
		internal TryCatch(bool CopyObjects)
        {
            SaveSuper = CopyObjects;
            BlockBlobValue = new TBookmarkList();
        }
		#endregion

		#region Properties
		internal int IsOutsideEscaped
		{
			get
			{
				return Service.SetterCache;
			}
		}
		#endregion

		#region Internal Methods
        internal void ChangeItemKey(SecondChrome Catalog, PopType Graphics, FlexCel.Core.TPaperDimensions PaperDimensions, TPdfSignature Key, GuessFileType OS, AsyncSemaphore unicodeMode, IPdfTagActions taggingActions)
        {
            Synch = Graphics.TestFunctions();
            int Lr = Graphics.TestFunctions();
            
#if (!COMPACTFRAMEWORK && !COMOBJECT)
#pragma warning disable 612, 618
            ResetObj = new IntHashTable(Lr, OS, SaveSuper, unicodeMode);
#pragma warning restore 612, 618
#else
			ResetObj = new IntHashTable(Lr, OS, SaveSuper, unicodeMode);
#endif

            Service = new EventStatus();

            Valdiations = new TileData(Key);

            HostFromItem = new FakeConsumer();
            AddForm = new DerivedNew();

            TestInterface(Catalog, Graphics, PaperDimensions);
        }

		internal void LanguageParse(SecondChrome Catalog, PopType Graphics, TPdfProperties PdfProperties, TPdfSignature Key, bool includeDocinfo, TPdfType pdfType, TPdfSubType pdfSubType, TPdfVersion pdfVersion, string language, IPdfTagActions taggingActions, MainPage ObjectModel)
        {
            EvaluateParams(Catalog, Graphics, taggingActions);

            if (taggingActions != null)
            {
                GetLongValue(Catalog, Graphics, taggingActions);
            }

			TPdfToken Layout = TPdfToken.None;
			switch (GenDelimeters)
			{
				case TPageLayout.Outlines:
					Layout = TPdfToken.UseOutlinesName; 
					break;
				case TPageLayout.Thumbs:
					Layout = TPdfToken.UseThumbsName;
					break;
				case TPageLayout.FullScreen:
					Layout = TPdfToken.FullScreenName;
					break;
				case TPageLayout.OptionalContent:
					Layout = TPdfToken.UseOCName;
					break;
				case TPageLayout.AttachmentPanel:
					Layout = TPdfToken.UseAttachmentsName;
					break;
			}

            TPdfToken Display = TPdfToken.None;
            switch (SortByBuilder)
			{
				case TPageLayoutDisplay.SinglePage:
                    Display = TPdfToken.SinglePageName;
					break;
				case TPageLayoutDisplay.OneColumnContinuous:
                    Display = TPdfToken.OneColumnName;
					break;
				case TPageLayoutDisplay.TwoColumnContinuousLeft:
                    Display = TPdfToken.TwoColumnLeftName;
					break;
				case TPageLayoutDisplay.TwoColumnContinuousRight:
                    Display = TPdfToken.TwoColumnRightName;
					break;
				case TPageLayoutDisplay.TwoPageLeft:
                    Display = TPdfToken.TwoPageLeftName;
					break;
				case TPageLayoutDisplay.TwoPageRight:
                    Display = TPdfToken.TwoPageRightName;
					break;
			}

            string OpenActionString = null;
            if (InlineTok != null)
                OpenActionString = EmitDispose(InlineTok); 

            int OutlinesNumber = -1;
            if (BlockBlobValue.Count > 0)
            {
                OutlinesNumber = Graphics.TestFunctions();
            }

            int FilesPos;
            int Assertion = AppendConfirm(Catalog, Graphics, ObjectModel, pdfType, out FilesPos);

            int ImageId = -1;
            if (FilesPos > 0 && ObjectModel.a5ef2973707f94c7db9ba091f6969fb2e > 0)
            {
                ImageId = IsBuiltInType(Catalog, Graphics, FilesPos, ObjectModel.a5ef2973707f94c7db9ba091f6969fb2e);
            }

            bool UsesLayer = taggingActions != null;
            System.DateTime SecurityLayerLabel = WriteHtml.InjectYield();
            int LayerChoiceBinding = UsesLayer? AddForm.InAnyState(Graphics) : -1;
            
            HsvColor.ReDraw(Catalog, Graphics, Synch, ResetObj.Misuse, OutlinesNumber, Valdiations.GenerateMethod(Graphics), HostFromItem.RequestWrote(Catalog, Graphics, Valdiations.IsMissingType(Catalog, Graphics)), LayerChoiceBinding, Layout, Display, OpenActionString, UsesLayer, includeDocinfo, pdfType, pdfSubType, PdfProperties,
                language, SecurityLayerLabel, Assertion, ImageId, ObjectModel.a5ef2973707f94c7db9ba091f6969fb2e > 0);

            ResetObj.GetInstruction(Catalog, Graphics, Valdiations);
            WithFullName(Catalog, Graphics, OutlinesNumber);

            if (pdfVersion < TPdfVersion.v20)
            {
                Service.ParseEquals(Catalog, Graphics, PdfProperties, SecurityLayerLabel);
            }

            HostFromItem.BindToObject(Catalog, Graphics, Valdiations.IsMissingType(Catalog, Graphics));

			if (UsesLayer)
            {
                AddForm.GetAttribute(Catalog, Graphics, ResetObj, taggingActions);
            }
            
            Valdiations.GetObject(Catalog, Graphics, ResetObj.BuildCtor(Key));
        }
        
        
	    private int IsBuiltInType(SecondChrome Catalog, PopType graphics, int ArchiveOutputNumber, int ArchiveTypes)
        {
            int IconNum = graphics.TestFunctions();
            BodyExpr.ErrorMessage4(graphics, Catalog, IconNum);
            HtmlOptions.ClearHandlers(Catalog, TPdfTokens.GetString(TPdfToken.OpenArray));
            for (int i = 0; i < ArchiveTypes; i++)
            {
                HtmlOptions.AddUnwrapper(Catalog, BodyExpr.NameContains(ArchiveOutputNumber + i));
            }
            HtmlOptions.AddUnwrapper(Catalog, TPdfTokens.GetString(TPdfToken.CloseArray)); 

            BodyExpr.SetUnchecked(Catalog);
            return IconNum;
        }

        private int AppendConfirm(SecondChrome Catalog, PopType Graphics, MainPage ObjectModel, TPdfType PdfType, out int firstArchiveId)
        {
            firstArchiveId = -1;
	        if (ObjectModel.a5ef2973707f94c7db9ba091f6969fb2e == 0)
	        {
	            return -1;
	        }

            if (PdfType == TPdfType.PDFA1 || PdfType == TPdfType.PDFA2)
            {
                PdfMessages.ThrowException(PdfErr.CannotAttachFilesInPDFA1OrA2);
            }

            int CrosstabFilesRef = Graphics.TestFunctions();
            BodyExpr.ErrorMessage4(Graphics, Catalog, CrosstabFilesRef);
            NLogApiMerger.GetTokenSecret(Catalog);

            int BumpNum = Graphics.TestFunctions();
            NLogApiMerger.Intercept(Catalog, TPdfToken.EmbeddedFilesName, BodyExpr.NameContains(BumpNum));

            NLogApiMerger.AddFieldLayout(Catalog);
            BodyExpr.SetUnchecked(Catalog);

            BodyExpr.ErrorMessage4(Graphics, Catalog, BumpNum);
            MemberKind[] Attachments = ObjectModel.AddOptional();
            NLogApiMerger.GetTokenSecret(Catalog);

            firstArchiveId = Graphics.ConsoleOutTest(Attachments.Length);

            HtmlOptions.ClearHandlers(Catalog, TPdfTokens.GetString(TPdfToken.NamesName));
            HtmlOptions.ClearHandlers(Catalog, TPdfTokens.GetString(TPdfToken.OpenArray));

            for (int i = 0; i < Attachments.Length; i++)
            {
                Catalog.TryGetBySecond(Attachments[i].wc7d13d245e4a40179439517d2f4785ac);
                HtmlOptions.AddUnwrapper(Catalog, " " + BodyExpr.NameContains(firstArchiveId+i));
            }

            HtmlOptions.AddUnwrapper(Catalog, TPdfTokens.GetString(TPdfToken.CloseArray));
            NLogApiMerger.AddFieldLayout(Catalog);
            BodyExpr.SetUnchecked(Catalog);

            WriteIvyTags(Catalog, Graphics, firstArchiveId, Attachments, ObjectModel);
			return CrosstabFilesRef;
        }

        void WriteIvyTags(SecondChrome Catalog, PopType Graphics, 
            int firstArchiveOutputNumber, MemberKind[] Members, MainPage PdfObjectModel)
        {
            for (int i = 0; i < Members.Length; i++)
            {
                int ArchiveOutputNumber = firstArchiveOutputNumber + i;
                BodyExpr.ErrorMessage4(Graphics, Catalog, ArchiveOutputNumber);
                NLogApiMerger.GetTokenSecret(Catalog);

                NLogApiMerger.HandleCreated(Catalog, TPdfToken.TypeName, TPdfToken.FilespecName);
                NLogApiMerger.ScanGetter(Catalog, TPdfToken.FName, Members[i].IsRemote);

                HtmlOptions.ClearHandlers(Catalog, TPdfTokens.GetString(TPdfToken.UFName) + " ");
                Catalog.TryGetBySecond(Members[i].wc7d13d245e4a40179439517d2f4785ac); 

                StubBehavior EntryInfo = PdfObjectModel[Members[i].IsRemote];

                if (!String.IsNullOrEmpty(EntryInfo.HttpEnvelope))
                {
                    NLogApiMerger.ScanGetter(Catalog, TPdfToken.DescName, EntryInfo.HttpEnvelope);
                }
                
                int ArchiveFormEnv = Graphics.TestFunctions();
                HtmlOptions.ClearHandlers(Catalog, TPdfTokens.GetString(TPdfToken.EFName));

                NLogApiMerger.GetTokenSecret(Catalog);
                NLogApiMerger.Intercept(Catalog, TPdfToken.FName, BodyExpr.NameContains(ArchiveFormEnv));
                
                NLogApiMerger.AddFieldLayout(Catalog);

                switch (EntryInfo.TextName)
                {
                    case TPdfAttachmentKind.Source:
                        NLogApiMerger.HandleCreated(Catalog, TPdfToken.AFRelationshipName, TPdfToken.SourceName);
                        break;

                    case TPdfAttachmentKind.Data:
                        NLogApiMerger.HandleCreated(Catalog, TPdfToken.AFRelationshipName, TPdfToken.DataName);
                        break;

                    case TPdfAttachmentKind.Alternative:
                        NLogApiMerger.HandleCreated(Catalog, TPdfToken.AFRelationshipName, TPdfToken.AlternativeName);
                        break;

                    case TPdfAttachmentKind.Supplement:
                        NLogApiMerger.HandleCreated(Catalog, TPdfToken.AFRelationshipName, TPdfToken.SupplementName);
                        break;

					case TPdfAttachmentKind.Unspecified:
                        NLogApiMerger.HandleCreated(Catalog, TPdfToken.AFRelationshipName, TPdfToken.UnspecifiedName);
                        break;
                }
                NLogApiMerger.AddFieldLayout(Catalog);
            
                BodyExpr.SetUnchecked(Catalog);
                
                SearchBoxIsUp(Catalog, Graphics, ArchiveFormEnv, Members[i].IsRemote, EntryInfo);
            }
        } 
        
        private void SearchBoxIsUp(SecondChrome Catalog, PopType Graphics, int StreamNumber, string FileURL, StubBehavior EntryInfo)
        {
            BodyExpr.ErrorMessage4(Graphics, Catalog, StreamNumber);
            int ArchiveLength = Graphics.TestFunctions();
            int ArchiveCheck = Graphics.TestFunctions();
#pragma warning disable 612, 618
            System.Collections.Generic.List<TPdfToken> Names = new System.Collections.Generic.List<TPdfToken>();
            System.Collections.Generic.List<string> Vals = new System.Collections.Generic.List<string>();
#pragma warning restore 612, 618
            Names.Add(TPdfToken.TypeName);
            Vals.Add(TPdfTokens.GetString(TPdfToken.EmbeddedFileName));
            if (!String.IsNullOrEmpty(EntryInfo.Mappers))
            {
                Names.Add(TPdfToken.SubtypeName);
                Vals.Add("/" + SparkleConfig.TestWrite(EntryInfo.Mappers));                
            }
            Names.Add(TPdfToken.ParamsName);
            Vals.Add(BodyExpr.NameContains(ArchiveCheck));

            GuidUtil.ParseArguments(Catalog, ArchiveLength, SaveSuper, Names.ToArray(), Vals.ToArray());
            
            long LenPos = Catalog.md091c0b49fd94816a8dee2afbc748fc1;

            bool Compress = Catalog.e7d59960ee3784305a23f9f3cd52f6254;
            long BytesWritten; 
            long DataEnd; 
            try
            {
                Catalog.e7d59960ee3784305a23f9f3cd52f6254 = SaveSuper;
                TPdfAttachmentWriter DoWrite = new TPdfAttachmentWriter(FileURL, Catalog);
                EntryInfo.DockablePane(DoWrite);
                BytesWritten = DoWrite.BytesWritten;
            }
            finally
            {
               	Catalog.e7d59960ee3784305a23f9f3cd52f6254 = Compress;
            }

            DataEnd = Catalog.md091c0b49fd94816a8dee2afbc748fc1;

            GuidUtil.GetLambda(Catalog);

            BodyExpr.SetUnchecked(Catalog);

            BodyExpr.ErrorMessage4(Graphics, Catalog, ArchiveLength);
            HtmlOptions.AddUnwrapper(Catalog, (DataEnd - LenPos).ToString(CultureInfo.InvariantCulture));
            BodyExpr.SetUnchecked(Catalog);

            WriteEmbeddedFileParams(Catalog, Graphics, ArchiveCheck, EntryInfo, BytesWritten);
        } 

        private void WriteEmbeddedFileParams(SecondChrome Catalog, PopType Graphics, int ParamsNumber, StubBehavior EntryInfo, long FileSize)
        {
            BodyExpr.ErrorMessage4(Graphics, Catalog, ParamsNumber);
            NLogApiMerger.GetTokenSecret(Catalog);

            NLogApiMerger.Intercept(Catalog, TPdfToken.SizeName, BinContainer.ReadField(FileSize));

			if (EntryInfo.DelayExecution > DateTime.MinValue)
			{
				NLogApiMerger.Intercept(Catalog, TPdfToken.ModDateName, WriteHtml.DeleteIndices(EntryInfo.DelayExecution));
			}

            NLogApiMerger.AddFieldLayout(Catalog);
            BodyExpr.SetUnchecked(Catalog); 
        }

        internal void AddTypeMember(SecondChrome Catalog)
        {
            Valdiations.AddCalendar(Catalog);
        }
        
		#endregion

        internal void EvaluateParams(SecondChrome Catalog, PopType Graphics, IPdfTagActions taggingActions)
        {
            Catalog.SimpleLinq();
            Catalog.e7d59960ee3784305a23f9f3cd52f6254 = false;
            EndYear = Catalog.md091c0b49fd94816a8dee2afbc748fc1;
            GuidUtil.GetLambda(Catalog);
            BodyExpr.SetUnchecked(Catalog);

            BodyExpr.ErrorMessage4(Graphics, Catalog, SwitchCase);
            HtmlOptions.AddUnwrapper(Catalog, (EndYear - SaveFirstMe).ToString(CultureInfo.InvariantCulture));
            BodyExpr.SetUnchecked(Catalog);

            if (taggingActions != null)
            {
                GetStructureLength(Catalog, Graphics, taggingActions);
            }
        }

        private void GetStructureLength(SecondChrome Catalog, PopType Graphics, IPdfTagActions taggingActions)
        {
            Catalog.GetIdentifier(Graphics);
            MySpecificDto handler = new MySpecificDto(Catalog, Graphics, AddForm, ResetObj.MultiPoint(ResetObj.yafb1ad19f3dc4f8b9c3390ad4dbf4ece));
            taggingActions.TagsInPage(ResetObj.yafb1ad19f3dc4f8b9c3390ad4dbf4ece, handler);
            int lastIndex = handler.CheckExponent();
            ResetObj.GetRouteInfo(lastIndex);

            Catalog.AddEnvelope(Graphics);
        }

        private void GetLongValue(SecondChrome Catalog, PopType Graphics, IPdfTagActions tagAction)
        {
            Catalog.GetIdentifier(Graphics);

            CaptureStream handler = new CaptureStream(Catalog, Graphics, AddForm);
            tagAction.TagsTeardown(handler);

            Catalog.AddEnvelope(Graphics);
        }

		private void TestInterface(SecondChrome Catalog, PopType graphics, FlexCel.Core.TPaperDimensions PaperDimensions)
		{
            int SeveritySystem = graphics.TestFunctions();
            int SeverityTennes = graphics.TestFunctions();
            ResetObj.SelectCreator(SeveritySystem, SeverityTennes, PaperDimensions);
            BodyExpr.ErrorMessage4(graphics, Catalog, SeverityTennes);
            SwitchCase = graphics.TestFunctions();
            GuidUtil.ImportInto(Catalog, SwitchCase, SaveSuper);
            Catalog.e7d59960ee3784305a23f9f3cd52f6254 = SaveSuper;
            SaveFirstMe = Catalog.md091c0b49fd94816a8dee2afbc748fc1;
        }   

        internal void GetSingleton(SecondChrome Catalog, PopType Graphics, FlexCel.Core.TPaperDimensions PaperDimensions, IPdfTagActions taggingActions)
        {
            EvaluateParams(Catalog, Graphics, taggingActions);
            TestInterface(Catalog, Graphics, PaperDimensions);
        }

        internal string EmitDispose(TPdfDestination Destination)
        {
            string PageRef = BodyExpr.NameContains(ResetObj.MultiPoint(Destination.PageNumber));
            string OpenArray = TPdfTokens.GetString(TPdfToken.OpenArray);
            string CloseArray = TPdfTokens.GetString(TPdfToken.CloseArray);

            switch (Destination.ZoomOptions)
            {
                case TZoomOptions.Fit:
                    return OpenArray + PageRef + TPdfTokens.GetString(TPdfToken.FitName) + CloseArray;

                case TZoomOptions.FitH:
                    return OpenArray + PageRef + TPdfTokens.GetString(TPdfToken.FitHName) + " null" + CloseArray;

                case TZoomOptions.FitV:
                    return OpenArray + PageRef + TPdfTokens.GetString(TPdfToken.FitVName) + " null" + CloseArray;

                case TZoomOptions.Zoom:
                    return OpenArray + PageRef + TPdfTokens.GetString(TPdfToken.XYZName)
                        + " " + ZoomCoordinate(Destination.X)
                        + " " + ZoomCoordinate(Destination.Y)
                        + " " + ZoomCoordinate(Destination.Zoom) + CloseArray;

                default:
                    return OpenArray + PageRef + TPdfTokens.GetString(TPdfToken.XYZName) + " null null null" + CloseArray;
            }
        }

        private string ZoomCoordinate(double Value)
        {
            if (Value < 0) return "null";
            return BinContainer.GetCacheList(Value);
        }

        internal void SendHelpCard(SecondChrome Catalog, PopType Graphics, TBookmarkList Bookmarks, int ParentNumber, int BookmarkNumber, ref int FirstNumber, ref int LastNumber, ref int OpenCount)
        {
            int PrevNumber = -1;
            for (int i = 0; i < Bookmarks.Count; i++)
            {
                TBookmark Bookmark = Bookmarks[i];
                OpenCount++;

                int NextNumber = -1;
                if (i < Bookmarks.Count - 1)
                {
                    NextNumber = Graphics.TestFunctions();
                }

                LastNumber = BookmarkNumber;
                if (FirstNumber == -1)
                {
                    FirstNumber = BookmarkNumber;
                }

                int FirstChildNumber = -1;
                int LastChildNumber = -1;
                int ChildCount = 0;
                if (Bookmark.StreamingData.Count > 0)
                {
                    FirstChildNumber = Graphics.TestFunctions();
                    int ChildLast = -1;
                    SendHelpCard(Catalog, Graphics, Bookmark.StreamingData, BookmarkNumber, FirstChildNumber, ref FirstNumber, ref ChildLast, ref ChildCount);
                    if (!Bookmark.ChildrenCollapsed)
                    {
                        OpenCount += ChildCount;
                    }
                    LastChildNumber = ChildLast;
                }

                BodyExpr.ErrorMessage4(Graphics, Catalog, BookmarkNumber);
                NLogApiMerger.GetTokenSecret(Catalog);
                NLogApiMerger.ScanGetter(Catalog, TPdfToken.TitleName, Bookmark.Title);
                NLogApiMerger.Intercept(Catalog, TPdfToken.ParentName, BodyExpr.NameContains(ParentNumber));

                if (PrevNumber >= 0)
                {
                    NLogApiMerger.Intercept(Catalog, TPdfToken.PrevName, BodyExpr.NameContains(PrevNumber));
                }
                if (NextNumber >= 0)
                {
                    NLogApiMerger.Intercept(Catalog, TPdfToken.NextName, BodyExpr.NameContains(NextNumber));
                }
                if (FirstChildNumber >= 0)
                {
                    NLogApiMerger.Intercept(Catalog, TPdfToken.FirstName, BodyExpr.NameContains(FirstChildNumber));
                }
                if (LastChildNumber >= 0)
                {
                    NLogApiMerger.Intercept(Catalog, TPdfToken.LastName, BodyExpr.NameContains(LastChildNumber));
                }

                if (ChildCount > 0)
                {
                    if (Bookmark.ChildrenCollapsed)
                    {
                        NLogApiMerger.SetEnd(Catalog, TPdfToken.CountName, -ChildCount);
                    }
                    else
                    {
                        NLogApiMerger.SetEnd(Catalog, TPdfToken.CountName, ChildCount);
                    }
                }

                if (Bookmark.Destination != null)
                {
                    NLogApiMerger.Intercept(Catalog, TPdfToken.DestName, EmitDispose(Bookmark.Destination));
                }

                if (Bookmark.TextColor.R != 0 || Bookmark.TextColor.G != 0 || Bookmark.TextColor.B != 0)
                {
                    NLogApiMerger.Intercept(Catalog, TPdfToken.CName, TPdfTokens.GetString(TPdfToken.OpenArray) + BinContainer.AssignTypes(Bookmark.TextColor) + TPdfTokens.GetString(TPdfToken.CloseArray));
                }

                if (Bookmark.TextStyle != TBookmarkStyle.None)
                {
                    int StyleFlags = 0;
                    if ((Bookmark.TextStyle & TBookmarkStyle.Italic) != 0) StyleFlags |= 1;
                    if ((Bookmark.TextStyle & TBookmarkStyle.Bold) != 0) StyleFlags |= 2;
                    NLogApiMerger.SetEnd(Catalog, TPdfToken.FName, StyleFlags);
                }

                NLogApiMerger.AddFieldLayout(Catalog);
                BodyExpr.SetUnchecked(Catalog);

                PrevNumber = BookmarkNumber;
                BookmarkNumber = NextNumber;
            }
        }

        internal void WithFullName(SecondChrome Catalog, PopType Graphics, int OutlinesNumber)
        {
            if (OutlinesNumber < 0) return;

            int FirstNumber = -1;
            int LastNumber = -1;
            int FirstBookmarkNumber = Graphics.TestFunctions();
            int OpenCount = 0;
            SendHelpCard(Catalog, Graphics, BlockBlobValue, OutlinesNumber, FirstBookmarkNumber, ref FirstNumber, ref LastNumber, ref OpenCount);

            BodyExpr.ErrorMessage4(Graphics, Catalog, OutlinesNumber);
            NLogApiMerger.GetTokenSecret(Catalog);
            if (FirstNumber >= 0)
            {
                NLogApiMerger.Intercept(Catalog, TPdfToken.FirstName, BodyExpr.NameContains(FirstNumber));
                NLogApiMerger.Intercept(Catalog, TPdfToken.LastName, BodyExpr.NameContains(LastNumber));
            }

            if (OpenCount > 0)
            {
                NLogApiMerger.SetEnd(Catalog, TPdfToken.CountName, OpenCount);
            }

            NLogApiMerger.AddFieldLayout(Catalog);
            BodyExpr.SetUnchecked(Catalog);
        }

        internal HomeInput CanBeVolatile(SecondChrome Catalog, TFontMapping fontMapping, FlexCel.Core.TUIFont font, bool firstOption, TFontEmbed fontEmbed, TFontSubset fontSubset, bool secondOption, TPdfType pdfType, VenuesResponse venuesResponse, ref ThemeManager themeManager, bool thirdOption, out double result)
        {
            return ResetObj.BoundLerp(Catalog, fontMapping, font, firstOption, fontEmbed, fontSubset, secondOption, pdfType, venuesResponse, ref themeManager, thirdOption, out result);
        }

        internal HomeInput Test0x0(TFontMapping fontMapping, FlexCel.Core.TUIFont font, bool firstOption, TFontEmbed fontEmbed, TFontSubset fontSubset, bool secondOption, TPdfType pdfType, VenuesResponse venuesResponse)
        {
            return ResetObj.GetMethodName(fontMapping, font, firstOption, fontEmbed, fontSubset, secondOption, pdfType, venuesResponse);
        }

        internal void IsResumeNext(SecondChrome Catalog, FlexCel.Core.TUIImage image, System.IO.Stream imageStream, long streamPosition, bool option, FlexCel.Core.TUIRectangle coords)
        {
            ResetObj.RemoveItemAt(Catalog, image, imageStream, streamPosition, option, coords);
        }

        internal void MakePhoneCall(SecondChrome Catalog, FlexCel.Core.TUIHatchBrush brush)
        {
            ResetObj.HeadTags(Catalog, brush);
        }

        internal void AllJobs(SecondChrome Catalog, FlexCel.Core.TUITextureBrush brush, double[] matrix)
        {
            ResetObj.IsRedirectable(Catalog, brush, matrix);
        }

        internal void EmitThis(SecondChrome Catalog, FlexCel.Core.TUILinearGradientBrush brush, FlexCel.Core.TUIRectangle firstRect, FlexCel.Core.TUIRectangle secondRect, string text)
        {
            ResetObj.ReadAsDateTime(Catalog, brush, firstRect, secondRect, text);
        }

        internal void AttackOnKey(SecondChrome Catalog, FlexCel.Core.TUIPathGradientBrush brush, FlexCel.Core.TUIRectangle firstRect, FlexCel.Core.TUIRectangle secondRect, FlexCel.Core.TPointF center, string text)
        {
            ResetObj.CheckToken(Catalog, brush, firstRect, secondRect, center, text);
        }

        private void AddResource(SecondChrome Catalog, int objectNumber, TPdfToken token, QueryScript script, string text)
        {
            ResetObj.TestHexInfo(Catalog, objectNumber, token, script, text);
        }

        internal void CanConvert(SecondChrome Catalog, int objectNumber, TPdfToken token)
        {
            AddResource(Catalog, objectNumber, token, new QueryScript(null, null), null);
        }

        internal void GetMessage(double x, double y, double width, double height, string text)
        {
            ResetObj.TestOneC(x, y, width, height, text);
        }

        internal void TrickyCast5(double x, double y, double width, double height, int index, double offsetX, double offsetY)
        {
            ResetObj.OperatorNN(x, y, width, height, index, offsetX, offsetY);
        }

        internal void IsStoreToArray(double x, double y, double width, double height, string comment, TPdfCommentProperties properties)
        {
            ResetObj.OnValidate(x, y, width, height, comment, properties);
        }

        internal void LoadResponses()
        {
            ResetObj.ParseHundreds();
        }
	}
}
