/*
 * Keeps the list of pages of a PDF and writes the page tree: one Pages object listing every page,
 * then one Page object per page, each followed by its annotation objects. OnGotFocus adds pages in
 * order, and the calls that add annotations, structure indices or ids act on the page added most
 * recently. ManualEncoding passes font, image, brush and other resource requests to a single
 * ContextStrings instance. That instance also writes the shared resources inside the Pages object
 * and writes its pending objects at the end. Before a gradient brush is passed on, it gets a
 * constant alpha or a grayscale mask built from its stops.
 */
using System;
using System.Collections.Generic;
using System.Text;


using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// One page. GetState is the page's object number, MetaReadRoles holds its contents number and
	/// size, FOREACH its annotations, and TfPosition a per-page part registered with the shared
	/// ContextStrings. InnerBehavior is the StructParents index and IfPossible a value set by
	/// PullWrapped; -1 means unset for both.
	/// </summary>
	internal class TokenScope
	{
		internal TriggerWrapper MetaReadRoles;
		internal CanAssignArray FOREACH;
		internal WhereChildC TfPosition;
        private readonly int GetState;
        internal int InnerBehavior = -1;
        internal int IfPossible = -1;

        internal TokenScope(int IncludeFiles, TriggerWrapper ObjectIdType, CanAssignArray HoldItemPrompt)
        {
            GetState = IncludeFiles;
            MetaReadRoles = ObjectIdType;
            FOREACH = HoldItemPrompt;
            TfPosition = new WhereChildC();
        }

        internal int IsCData { get { return GetState; } }

    }

    /// <summary>
    /// Contents object number, written as the page's Contents reference, and the page size used for
    /// MediaBox.
    /// </summary>
    internal class TriggerWrapper
    {
        internal int CacheDirectory;
        internal TPaperDimensions AuthorityUrl;

        internal TriggerWrapper(int Studio, FlexCel.Core.TPaperDimensions Repeatinterval)
        {
            CacheDirectory = Studio;
            AuthorityUrl = Repeatinterval;
        }
    }

    internal class ManualEncoding : CaseStatement
	{
		/// <summary>
		/// Pages in the order added. Page numbers passed to ToOwinApp are 1-based, while the
		/// indexer and the loops are 0-based.
		/// </summary>
		private readonly List<TokenScope> JsPath = new List<TokenScope>();
		/// <summary>
		/// Object number of the Pages object, also written as every page's Parent.
		/// </summary>
		internal int BytesReceived;
		private readonly ContextStrings EventCategory;
		/// <summary>
		/// Next StructParents index that Diamond hands out.
		/// </summary>
		internal int CmapLength;
		
		internal ManualEncoding(int WrappedTarget, RotateZoomData LogUsername, bool WholeSalePrice, RareFields Opener)
		{
            EventCategory = new ContextStrings(LogUsername, WholeSalePrice, Opener);
            BytesReceived = WrappedTarget;
		}

        /// <summary>
        /// Appends a page with object number Integer, contents object Afternoon and size AreaName,
        /// and registers its TfPosition with the shared ContextStrings.
        /// </summary>
        internal void OnGotFocus(int Integer, int Afternoon, TPaperDimensions AreaName)
		{
            TokenScope p = new TokenScope(Integer, new TriggerWrapper(Afternoon, AreaName), new CanAssignArray());
		
			JsPath.Add(p);
			EventCategory.Decompile(p.TfPosition);
		}

		/// <summary>
		/// True when a 1-based page number is out of range; with 3 pages, 0 and 4 are invalid and 1
		/// to 3 are valid.
		/// </summary>
		internal bool DeliverEvent(int SpaDuration) { return SpaDuration < 1 || SpaDuration > JsPath.Count;}

		/// <summary>
		/// Maps a 1-based page number to the page's object number; page 2 reads JsPath[1].
		/// </summary>
		internal int ToOwinApp(int BestPhoto)
		{
			if (DeliverEvent(BestPhoto)) PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, BestPhoto, JsPath.Count);

			return JsPath[BestPhoto - 1].IsCData;
		}

		/// <summary>
		/// 0-based, unlike ToOwinApp, with no range check of its own.
		/// </summary>
		internal TokenScope this[int Translation] { get { return JsPath[Translation]; } }


		/// <summary>
		/// Writes the Pages object first, with the Kids list, Count, and the shared resources
		/// written inline after the ResourcesName key. It then writes each page in order, passing
		/// its index, the page count and the counter EventCategory.Decrement by ref, followed by
		/// that page's annotation objects. EventCategory.EnumerateFiles runs last.
		/// </summary>
		internal void GetTypeIcon(PortFinder Postfixes, SimpleMessage BoolPrimitiveN, VimUtil ProjectItems)
		{
      		ZoomTool.CreateAsync(BoolPrimitiveN, Postfixes, BytesReceived);
            {
                CaseStatement.ResumeJob(Postfixes);
                CaseStatement.JsonInput3(Postfixes, TPdfToken.TypeName, TPdfToken.PagesName);
                IsDirty(Postfixes, BoolPrimitiveN);
                CaseStatement.EnterRunning(Postfixes, TPdfToken.CountName, JsPath.Count); 
                _FILETIME.FromExpression(Postfixes, TPdfTokens.GetString(TPdfToken.ResourcesName));
                EventCategory.Indent(Postfixes, BoolPrimitiveN, true);
                CaseStatement.ChooseNextTest(Postfixes);
                ZoomTool.TestFindModulo(Postfixes);

                for (int i = JsPath.Count, j = 0; j < i; j++)
                {
                    TokenScope posDef = JsPath[j];
                    TwistData.DoKeyPress(Postfixes, BytesReceived, posDef, ProjectItems, BoolPrimitiveN, j, i, ref EventCategory.Decrement);
                    posDef.FOREACH.AddHwndHook(Postfixes, BoolPrimitiveN, this);
                }
                EventCategory.EnumerateFiles(Postfixes, BoolPrimitiveN);
            }
		}

		private void IsDirty(PortFinder ImageAlign, SimpleMessage OutputProp)
		{
            // Kids array holds one reference per page, in list order, built from each page's
            // object number.
            _FILETIME.FromExpression(ImageAlign, TPdfTokens.GetString(TPdfToken.KidsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));
			for (int i = 0; i < JsPath.Count; i++)
			{
				ZoomTool.BitXor(ImageAlign, JsPath[i].IsCData);
			}
            _FILETIME.FromExpression(ImageAlign, TPdfTokens.GetString(TPdfToken.CloseArray));
		}
		
		internal OptionsRoute JsonInput2(PortFinder Evaluating, TFontMapping OAuthConsumers, TUIFont LuisAction, bool DataTypeValue, TFontEmbed FamilyName, TFontSubset ReplaceBanner, bool UserValidator, TPdfType Sprites, MyBitVector MemberFinder, ref JsonResponse ErrorContext, bool EventFilter, out double HasTypes)
		{
            return EventCategory.ElementMatch(Evaluating, OAuthConsumers, LuisAction, DataTypeValue, FamilyName, ReplaceBanner, UserValidator, Sprites, MemberFinder, ref ErrorContext, EventFilter, out HasTypes);
		}

		internal OptionsRoute GetImageUrl(TFontMapping OuterSelector, TUIFont IsNestedFamily, bool DnsSafeHost, TFontEmbed ViewBag, TFontSubset TotalIndexSize, bool FSyncTrue, TPdfType UpdateObject, MyBitVector CommandScript)
		{
			return EventCategory.SetItemsSource(OuterSelector, IsNestedFamily, DnsSafeHost, ViewBag, TotalIndexSize, FSyncTrue, UpdateObject, CommandScript);
		}

        internal void ScavengeChunks(PortFinder TileWidth, TUIImage PrimaryKey, System.IO.Stream AreChanged, long Escaped, bool GlobalReadLock, TUIRectangle ErrorOutput)
        {
            EventCategory.AttachDragDrop(TileWidth, PrimaryKey, AreChanged, Escaped, GlobalReadLock, ErrorOutput);
        }
        
        internal void StartedOn(PortFinder Superposition, TUIHatchBrush IntProperty3)
        {
            EventCategory.GetValid(Superposition, IntProperty3.HatchStyle, IntProperty3.ForegroundColor);
        }
        
        internal void CountedWrap(PortFinder Bodies, TUITextureBrush ItemsRemoved, double[] WhitelistHosts)
        {
            EventCategory.FindEntity(Bodies, ItemsRemoved.Image, WhitelistHosts);
        }

        /// <summary>
        /// A linear gradient gets its transparency from BeginObject before the color gradient is
        /// passed on with CenterThumb.
        /// </summary>
        internal void GetHandle(PortFinder Threshold, TUILinearGradientBrush DepartureTime, TUIRectangle DelayStatus, TUIRectangle ProgressDialog, String Ethnicity)
        {
            TUIColorBlend iops = DepartureTime.InterpolationColors;
            BeginObject(Threshold, DelayStatus, ProgressDialog, Ethnicity, iops);

            EventCategory.TestClear(Threshold, UpdateWrapper.CenterThumb, iops, DelayStatus, DelayStatus.Location, ProgressDialog, Ethnicity);
        }
        /// <summary>
        /// Sets transparency for a gradient, but only when it has stops and ProcessingLag is true.
        /// If every stop has alpha 255, nothing is done. If all stops share another alpha, for
        /// example 128, that value is used as a constant with an empty Attributable. If alphas
        /// differ, for example 255 and 0, alpha becomes -1, the constant is 255, and a mask is
        /// built from a gray gradient whose level at each stop equals that stop's alpha (white to
        /// black here).
        /// </summary>
        private void BeginObject(PortFinder GitVersion, TUIRectangle SpeechRegion, TUIRectangle Mention, String OtherIds, TUIColorBlend EmailContent)
        {
        	int n = EmailContent.Count;
            if (n > 0 && GitVersion.ProcessingLag)
            {
                int alpha = EmailContent[0].Color.A;

                //starts at 1 because if only one color, there is no need for an smask.
                bool needAlphaDictRef = (alpha != 255);
                for (int i = 1; i < n; i++)
                {
                    if (EmailContent[i].Color.A != alpha)
                    {
                        alpha = -1;
                        needAlphaDictRef = true;
                        break;
                    }
                }

                if (needAlphaDictRef)
                {
                    int koh;
                    Attributable lir;
                    if (alpha == -1)
                    {
                        koh = 255;
                        // Uses the same positions as the color stops, so the mask follows the
                        // gradient's geometry.
                        TUIColorBlend alphakeys = new TUIColorBlend(EmailContent.Count);
                        for (int i = 0; i < EmailContent.Count; i++)
                        {
                            alphakeys[i] = new TUIGradientStop(EmailContent[i].Position, TUIColor.FromArgb(EmailContent[i].Color.A, EmailContent[i].Color.A, EmailContent[i].Color.A));
                        }

                        lir = EventCategory.AskForName(UpdateWrapper.CenterThumb, alphakeys, SpeechRegion, SpeechRegion.Location, Mention, OtherIds, false).SetCreator();
                    }
                    else
                    {
                        koh = alpha;
                        lir = new Attributable(null, null);
                    }

                    // Both cases end in one CommandSetAlphaBrush call carrying the constant alpha
                    // and the mask, or the empty Attributable.
                    OpenService(GitVersion, koh, TPdfToken.CommandSetAlphaBrush, lir, ParameterData.VerifyAssigned(SpeechRegion, true)); //need to create the dict.
                }
            }
        }



        /// <summary>
        /// Same as GetHandle but for path gradients, using StdInReader and the center point
        /// PropertyList.
        /// </summary>
        internal void EmitOperation(PortFinder StartPoint, TUIPathGradientBrush IsOperator, TUIRectangle FirstName, TUIRectangle DebugMode, TPointF PropertyList, String ErrorSubcode)
        {
            TUIColorBlend iops = IsOperator.InterpolationColors;
            BeginObject(StartPoint, FirstName, DebugMode, ErrorSubcode, iops);
            EventCategory.TestClear(StartPoint, UpdateWrapper.StdInReader, iops, FirstName, PropertyList, DebugMode, ErrorSubcode);
        }

        internal void OpenService(PortFinder BuiltinTypes, int SpecificName, TPdfToken IsThis, Attributable Dynamic, string ExcludePaths)
        {
            EventCategory.OpenMaster(BuiltinTypes, SpecificName, IsThis, Dynamic, ExcludePaths);
        }

        /// <summary>
        /// Adds an annotation entry to the latest page; when there are no pages, the call does
        /// nothing. The next two methods behave the same way.
        /// </summary>
        internal void OnBeginRequest(double TimeFormatHour, double ShowNext, double TrackingNumber, double RunTrotterStep, string ChunksCount)
        {
            if (JsPath.Count <= 0) return;
            JsPath[JsPath.Count - 1].FOREACH.CalcLevels(new Require(TimeFormatHour, ShowNext, TrackingNumber, RunTrotterStep, ChunksCount));
        }

        internal void VerifyErrorUri(double Twitter, double Extrainfo, double Indexed, double IfMatch, int ReadMode, double IsPublished, double OtherMethods)
        {
            if (JsPath.Count <= 0) return;
            JsPath[JsPath.Count - 1].FOREACH.CalcLevels(new WindowsLive(Twitter, Extrainfo, Indexed, IfMatch, ReadMode, IsPublished, OtherMethods));
        }

        internal void IsBaseType(double BindingCreator, double HeaderText, double IfMatchETag, double Unlucky, string ImageLoader, TPdfCommentProperties Schema)
        {
            if (JsPath.Count <= 0) return;
            JsPath[JsPath.Count - 1].FOREACH.CalcLevels(new StubBehavior(BindingCreator, HeaderText, IfMatchETag, Unlucky, ImageLoader, Schema));
        }

        /// <summary>
        /// VimUtil.AddGetRoute picks the page from the signature and the page count, and its result
        /// is used as a 0-based list index.
        /// </summary>
        internal TokenScope WriteSpecials(TPdfSignature AssertUser)
        {
            int Index = VimUtil.AddGetRoute(AssertUser, JsPath.Count);
            return JsPath[Index];
        }

        /// <summary>
        /// Gives the latest page a StructParents index only once: two pages calling it in turn get
        /// 0 and 1, and a repeat call on the same page keeps its index. At least one page must
        /// exist.
        /// </summary>
        internal void Diamond()
        {
            if (JsPath[JsPath.Count - 1].InnerBehavior >= 0) return;
            JsPath[JsPath.Count - 1].InnerBehavior = CmapLength;
            CmapLength++;
        }

        public int Variables
        {
            get { return JsPath.Count; }
        }

        /// <summary>
        /// At least one page must exist; the value is set on the latest page.
        /// </summary>
        internal void PullWrapped(int FileID)
        {
            JsPath[JsPath.Count - 1].IfPossible = FileID;
        }
    }



    internal static class TwistData
    {
        /// <summary>
        /// Writes one Page object under the page's own number, with Type Page, Parent pointing at
        /// the Pages object ContentMD5, Contents, and MediaBox. MediaBox scales the page size by
        /// 72/100, so a width of 850 becomes 612. RotationX and Network are the page's 0-based
        /// index and the page count.
        /// </summary>
        internal static void DoKeyPress(PortFinder VisualLineMode, int ContentMD5, TokenScope AffectedEntity, VimUtil Changing, SimpleMessage LeftMost, int RotationX, int Network, ref int RollbackCalled)
        {
            ZoomTool.CreateAsync(LeftMost, VisualLineMode, AffectedEntity.IsCData);
            {
                CaseStatement.ResumeJob(VisualLineMode);
                CaseStatement.JsonInput3(VisualLineMode, TPdfToken.TypeName, TPdfToken.PageName);

                CaseStatement.EnumTest(VisualLineMode, TPdfToken.ParentName, ZoomTool.TriggerFired(ContentMD5));
                CaseStatement.EnumTest(VisualLineMode, TPdfToken.ContentsName, ZoomTool.TriggerFired(AffectedEntity.MetaReadRoles.CacheDirectory));
                CaseStatement.EnumTest(VisualLineMode, TPdfToken.MediaBoxName, TPdfTokens.GetString(TPdfToken.OpenArray) + "0 0 " + ParameterData.ToBsonDocument(AffectedEntity.MetaReadRoles.AuthorityUrl.Width * 72d / 100d) + " " + ParameterData.ToBsonDocument(AffectedEntity.MetaReadRoles.AuthorityUrl.Height * 72d / 100d) + TPdfTokens.GetString(TPdfToken.CloseArray));

                // Annots is written only when FakeUsers returns true, and JoinInto produces its
                // value.
                if (AffectedEntity.FOREACH.FakeUsers(Changing, RotationX, Network))
                {
                    CaseStatement.EnumTest(VisualLineMode, TPdfToken.AnnotsName, AffectedEntity.FOREACH.JoinInto(VisualLineMode, LeftMost, Changing, RotationX, Network));
                }
                // TfPosition writes its own part of the page dictionary; the counter is passed by
                // ref, so any change carries over to later pages.
                AffectedEntity.TfPosition.MultiModules(VisualLineMode, LeftMost, ref RollbackCalled);
                if (AffectedEntity.InnerBehavior >= 0)
                {
                    CaseStatement.EnterRunning(VisualLineMode, TPdfToken.StructParentsName, AffectedEntity.InnerBehavior);
                }

                // Tabs /S is added to every page whenever the stream's AllEvents permission is not
                // None.
                if (VisualLineMode.AllEvents != TPdfPermission.None)
                {
                    CaseStatement.EnumTest(VisualLineMode, TPdfToken.TabsName, "/S");
                }


                CaseStatement.ChooseNextTest(VisualLineMode);
                ZoomTool.TestFindModulo(VisualLineMode);

            }
        }
    }
}
