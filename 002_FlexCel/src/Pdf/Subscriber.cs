/*
 * Keeps the pages of a PDF page tree in order and writes the tree. FromHsv adds a page with its
 * own FooWriter, and Operations, OnEnter and Activate add items to the last page's writer.
 * OpenReadAsync writes the Pages object with Kids, Count and the shared Resources, then each page
 * followed by its items. Fonts, images, brushes and gradients all go to one Global object in
 * InferredTypes, which every page shares.
 */
namespace FlexCel.Pdf
{
	using System;
	using System.IO;
    using System.Collections.Generic;
    using FlexCel.Core;
    

	/// <summary>
	/// Represents a PageTree in a PdfDocument.
	/// </summary>
	internal class Subscriber: LeafEndPreComp
    {
        /// <summary>
        /// Pages in the order added; list positions start at 0, while page numbers in SetKeyColumn
        /// and ReadByName start at 1.
        /// </summary>
        private List<Topics> DataFlowTasks;
        /// <summary>
        /// Object id of the tree itself, used to open its object and passed to every page.
        /// </summary>
        internal int ClusterDnsJson;
        private Global InferredTypes;
        /// <summary>
        /// Next number handed out by MakeRequest.
        /// </summary>
        internal int AccessDenied;

        internal Subscriber(int IsInValidState, string SubClassMaps, bool IsCharSetAuto, LessCompiler IssuedUtc)
        {
            DataFlowTasks = new List<Topics>();
            InferredTypes = new Global(SubClassMaps, IsCharSetAuto, IssuedUtc);
            ClusterDnsJson = IsInValidState;
        }

        /// <summary>
        ///		Adds a new page to the page tree.
        /// </summary>
		internal void FromHsv(int NextRowKey, int BodyEnd, TPaperDimensions QuotedValue) 
		{
            // The new page gets its own FooWriter, which collects the items added while it is the
            // last page.
            Topics Ret = new Topics(NextRowKey, new DoubleOps(BodyEnd, QuotedValue), new FooWriter());
            DataFlowTasks.Add(Ret);
			InferredTypes.Finish(Ret.FireCount);
		}

        ///<summary>Checks if the page number lies beyond the limits of the pages.</summary>
		///<param name="HttpSource">Page number.</param>
		///<returns>True if the page is outside the range of valid pages.</returns>
		internal bool SetKeyColumn(int HttpSource)
		{
			// With three pages, 0 and 4 are outside and 1 to 3 are inside.
			return (HttpSource < 1 || HttpSource > DataFlowTasks.Count);
		}

		/// <summary>
		///		Returns the Object Id of the page at position Index.
		///		Index is 1 based and has to be less or equal to PageCount.
		/// </summary>
		internal int ReadByName(int IsOptional)
		{
			if (SetKeyColumn(IsOptional))
                PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, IsOptional, DataFlowTasks.Count);

            // Page 1 is list position 0.
            return DataFlowTasks[IsOptional - 1].LightColor;
		}

        /// <summary>
        /// Returns the page with the requested index. Index is 0 based. Use the <see cref="BindableWidth">PageCount</see> property to find out the number of available pages.
        /// </summary>
        internal Topics this[int MainWindowBusy]
        {
            get
            {
                // There is no range check here, so a bad index fails inside List with
                // ArgumentOutOfRangeException.
                return DataFlowTasks[MainWindowBusy];
            }
        }

        /// <summary>
        /// The tree object is opened and closed first, listing each page's LightColor in Kids. Only
        /// then come the pages and their items, and the shared resources come last.
        /// </summary>
        internal void OpenReadAsync(Scanline ExplicitThis, InputKind IsConstrained, RegisterModel TextBackground)
		{
			DeniedToHandle.OnConnected(IsConstrained, ExplicitThis, ClusterDnsJson);
			LeafEndPreComp.DoDeactivated(ExplicitThis);
			LeafEndPreComp.GetSpan(ExplicitThis, TPdfToken.TypeName, TPdfToken.PagesName);

            WriteJson(ExplicitThis, IsConstrained);

			LeafEndPreComp.TestFile(ExplicitThis, TPdfToken.CountName, DataFlowTasks.Count);

			GuidList.RShiftSByte(ExplicitThis, SepCodSym.AssignSetting(TPdfToken.ResourcesName));
			InferredTypes.OnParsed(ExplicitThis, IsConstrained, true);
			LeafEndPreComp.DoResolveName(ExplicitThis);

			DeniedToHandle.ResetColor(ExplicitThis);

            int Count = DataFlowTasks.Count;
			for (int i = 0; i < Count; i++) 
			{
                Topics Cur = DataFlowTasks[i];
				// Each page gets its position and the page total; FAddrTaken is passed by
				// reference, so each call may change the value the next one sees.
				WithMode.TestCreateNull(ExplicitThis, ClusterDnsJson, Cur, TextBackground, IsConstrained, i, Count, ref InferredTypes.FAddrTaken);
				// A page's items are written right after that page.
				Cur.DataContext.GetFileInfo(ExplicitThis, IsConstrained, this);
			}
			// Shared resources are written after every page and item.
			InferredTypes.IsChildChainOf(ExplicitThis, IsConstrained);
		}

        private void WriteJson(Scanline Remove, InputKind ShowSelection)
        {
            // Writes the /Kids name and an opening bracket, then one reference per page, then the
            // closing bracket; RShiftSByte adds SepCodSym.SignedKey after each part.
            GuidList.RShiftSByte(Remove, SepCodSym.AssignSetting(TPdfToken.KidsName) + " " + SepCodSym.AssignSetting(TPdfToken.OpenArray));

            for (int i = 0; i < DataFlowTasks.Count; i++)
            {
                DeniedToHandle.TestValue(Remove, DataFlowTasks[i].LightColor);
            }

            GuidList.RShiftSByte(Remove, SepCodSym.AssignSetting(TPdfToken.CloseArray));
        }

        internal WhereChildC PushToken(Scanline UtcInstance, TFontMapping IsUsed, TUIFont VersionString, string Company,
            TFontEmbed Dynamic, TFontSubset DBUserName, bool SourceId, TPdfType ILOffset, ViewProcessor ModuleType, ref string LineNumber)
        {
            // Font requests go to the shared resources; this form also passes the Scanline and a
            // ref string the resources may change.
            return InferredTypes.Support(UtcInstance, IsUsed, VersionString, Company, Dynamic, DBUserName, SourceId, ILOffset, ModuleType, ref LineNumber);
        }

        internal WhereChildC MatchStFld(TFontMapping IsImport, TUIFont PurgingStorage, string Mapped3,
            TFontEmbed DefaultCreator, TFontSubset Localities, bool RChevronToken, TPdfType MetricsLevel, ViewProcessor NumberOfFiles)
        {
            return InferredTypes.GetValues(IsImport, PurgingStorage, Mapped3, DefaultCreator, Localities, RChevronToken, MetricsLevel, NumberOfFiles);
        }

        internal void ToUInt32LE(Scanline ServicePath, TUIImage SubMissing, Stream Longitude, long IsWrapper, bool CookieName)
        {
            InferredTypes.GetBehaviors(ServicePath, SubMissing, Longitude, IsWrapper, CookieName);
        }

        internal void GetColor(Scanline ModifierTokens, TUIHatchBrush AllTargets)
        {
            InferredTypes.PushEach(ModifierTokens, AllTargets.HatchStyle, AllTargets.ForegroundColor);
        }

        internal void ToType(Scanline InToken, TUITextureBrush AmountChanged, double[] StoreColor)
        {
            InferredTypes.GoSomewhere(InToken, AmountChanged.Image, StoreColor);
        }

        internal void ThenOutputIs(Scanline StaticProperty, TUILinearGradientBrush Postfixes, TUIRectangle MarkerColor,
            TUIRectangle TimesTriggered, string IdCodeKey)
        {
            TUIColorBlend InterpolationColors = Postfixes.InterpolationColors;
            int Count = InterpolationColors.Count - 1;
            // Only the first and last stops' alpha is checked, and middle stops' alpha is not
            // used. Count is the last index, so at least one stop is needed.
            if (InterpolationColors[0].Color.A != 255 || InterpolationColors[Count].Color.A != 255)
            {
                // When BackgroundFill is false the transparency part is skipped and only the color
                // gradient below is written.
                if (StaticProperty.BackgroundFill)
                {
                    TUIColorBlend At = new TUIColorBlend(2);
                    // The mask is a two-stop grey gradient whose levels equal the end alphas: a
                    // first stop with alpha 128 and a last with 255 give grey 128 at 0 and grey
                    // 255 at 1.
                    At[0] = new TUIGradientStop(0, TUIColor.FromArgb(InterpolationColors[0].Color.A, InterpolationColors[0].Color.A, InterpolationColors[0].Color.A));
                    At[1] = new TUIGradientStop(1, TUIColor.FromArgb(InterpolationColors[Count].Color.A, InterpolationColors[Count].Color.A, InterpolationColors[Count].Color.A));

                    EntityWithNoId G = InferredTypes.DoInvoke(_default.IlStart, At, MarkerColor, MarkerColor.Location, TimesTriggered, IdCodeKey);
                    // The grey gradient is set through Separator3 with
                    // TPdfToken.CommandSetAlphaBrush.
                    Separator3(StaticProperty, 255, TPdfToken.CommandSetAlphaBrush, G.TestMaxUtc(), SparkleDelay.OnProjections(MarkerColor, true));
                }
            }

            // The color gradient is written in every case, starting from MarkerColor.Location.
            InferredTypes.WriteGuidHeap(StaticProperty, _default.IlStart, InterpolationColors, MarkerColor, MarkerColor.Location, TimesTriggered, IdCodeKey);
        }

        /// <summary>
        /// Same steps as ThenOutputIs but for a path gradient, passing FullUrl as the point instead
        /// of the rectangle's location.
        /// </summary>
        internal void TestArbiters(Scanline IsDefined, TUIPathGradientBrush Posted, TUIRectangle ListBox,
            TUIRectangle FullJobName, TPointF FullUrl, string IsDefType)
        {
            TUIColorBlend InterpolationColors = Posted.InterpolationColors;
            int Count = InterpolationColors.Count - 1;

            if (InterpolationColors[0].Color.A != 255 || InterpolationColors[Count].Color.A != 255)
            {
                if (IsDefined.BackgroundFill)
                {
                    TUIColorBlend At = new TUIColorBlend(2);
                    At[0] = new TUIGradientStop(0, TUIColor.FromArgb(InterpolationColors[0].Color.A, InterpolationColors[0].Color.A, InterpolationColors[0].Color.A));
                    At[1] = new TUIGradientStop(1, TUIColor.FromArgb(InterpolationColors[Count].Color.A, InterpolationColors[Count].Color.A, InterpolationColors[Count].Color.A));

                    EntityWithNoId G = InferredTypes.DoInvoke(_default.EnvVar1Value, At, ListBox, FullUrl, FullJobName, IsDefType);
                    Separator3(IsDefined, 255, TPdfToken.CommandSetAlphaBrush, G.TestMaxUtc(), SparkleDelay.OnProjections(ListBox, true));
                }

            }

            InferredTypes.WriteGuidHeap(IsDefined, _default.EnvVar1Value, InterpolationColors, ListBox, FullUrl, FullJobName, IsDefType);
        }

        internal void Separator3(Scanline IsDecrement, int BatchSize, TPdfToken PreviousUrl, XrdsStrings IsSparse, string XrdsUrl)
        {
            InferredTypes.M1Async(IsDecrement, BatchSize, PreviousUrl, IsSparse, XrdsUrl);
        }

        internal void Operations(double CanUndo, double HttpEndPoint, double MethodHandle, double IsRoot, string Descrption)
        {
            // Items added before any page exists are dropped without error.
            if (DataFlowTasks.Count > 0)
            {
                DataFlowTasks[DataFlowTasks.Count - 1].DataContext.ConstructType(new EchoModel(CanUndo, HttpEndPoint, MethodHandle, IsRoot, Descrption));
            }
        }

        internal void OnEnter(double SampleSize, double Window, double DownVotes, double BytesCopied, int IncludeLinks, double CurrentUser, double UpVotes)
        {
            if (DataFlowTasks.Count > 0)
            {
                DataFlowTasks[DataFlowTasks.Count - 1].DataContext.ConstructType(new FetchResponse(SampleSize, Window, DownVotes, BytesCopied, IncludeLinks, CurrentUser, UpVotes));
            }
        }

        internal void Activate(double JobInstance, double IsMain, double DataForSpan, double PrepareRecord, string LastPoint, TPdfCommentProperties ConfigPath)
        {
            if (DataFlowTasks.Count > 0)
            {
                DataFlowTasks[DataFlowTasks.Count - 1].DataContext.ConstructType(new LongLiteral(JobInstance, IsMain, DataForSpan, PrepareRecord, LastPoint, ConfigPath));
            }
        }

        internal Topics DoesNotMatch(TPdfSignature GlobalSettings)
        {
            // CloseTarget picks the page from the signature setting and the page count, and the
            // index is used without another range check.
            int Index = RegisterModel.CloseTarget(GlobalSettings, DataFlowTasks.Count);
            return DataFlowTasks[Index];
        }

        internal void MakeRequest()
        {
            // Needs at least one page. Only the last page is numbered, and only while its Specials
            // is negative, so pages get 0, 1, 2 in call order.
            if (DataFlowTasks[DataFlowTasks.Count - 1].Specials < 0)
            {
                DataFlowTasks[DataFlowTasks.Count - 1].Specials = AccessDenied;
                AccessDenied++;
            }
        }

        public int BindableWidth
        {
            get
            {
                return DataFlowTasks.Count;
            }
        }

        internal void SendLocation(int Version1)
        {
            // Applies to the last page, so at least one page must exist.
            DataFlowTasks[DataFlowTasks.Count - 1].HmacSha512 = Version1;
        }
	}
}
