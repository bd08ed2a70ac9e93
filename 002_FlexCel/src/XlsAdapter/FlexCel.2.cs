/*
 * Defines copyable holders of chart and formatting settings, plus a controller that broadcasts
 * operations to the items it contains. Each copy method builds a new instance and assigns value
 * fields directly. It copies reference fields through that field type's own copy method, casts
 * Clone() results back to TObjectProperties, and stores AudienceScope.ObjectEquals of the current
 * scope in the copy. Several classes pass their AudienceScope field by ref to
 * AudienceScope.IsElement with an XmlBamlReader. HttpBeginSend forwards most calls to its
 * AuthController, whose BuildAnyQuery walks the contained ResponseIds and ChildObject items in a
 * fixed order.
 */
namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Adds settings fields to ModuleLoader; every method after BindInt only forwards to the
    /// AuthController in ForceDefault.
    /// </summary>
    internal class HttpBeginSend : FlexCel.Core.ModuleLoader
    {
        internal bool DefaultLogger;

        internal string ReaderId;

        internal bool SourceBundle;

        internal int Screen;

        internal SubBar FoldDataRaw;

        internal EMoveMethod OpAssociations;

        internal SourceValue FnDo15;

        /// <summary>
        /// BindInt and every forwarding method dereference this directly, so it must be set before
        /// any of them is called.
        /// </summary>
        internal AuthController ForceDefault;

        internal FlexCel.Core.TObjectProperties Survivors;

        internal FlexCel.Core.ListItem NotIntercepted;

        internal DialogTrace OpenIdCategory;

        internal MdbWriter CatchUpError;

        /// <summary>
        /// BindInt does not copy this field, so a copy made by BindInt starts with SocketError
        /// null.
        /// </summary>
        [FlexCel.Core.Borrower]
        internal TheLoadMethod SocketError;

        public AudienceScope YySindex;

        /// <summary>
        /// Builds a new HttpBeginSend. Bool, string and int fields are assigned as they are. Each
        /// reference field that is null stays null in the copy; otherwise it is copied through its
        /// type's own method. DesiredHeight reaches only the ForceDefault and OpenIdCategory
        /// copies, and PreRequestHook reaches only the CatchUpError copy.
        /// </summary>
        internal HttpBeginSend BindInt(FooLayout DesiredHeight, Manifest PreRequestHook)
        {
            HttpBeginSend @out = new HttpBeginSend();
            @out.DefaultLogger = DefaultLogger;
            @out.ReaderId = ReaderId;
            @out.SourceBundle = SourceBundle;
            @out.Screen = Screen;
            if (FoldDataRaw != null)
            {
                @out.FoldDataRaw = FoldDataRaw.TestMapUInt32();
            }

            if (OpAssociations != null)
            {
                @out.OpAssociations = OpAssociations.FindName();
            }

            if (FnDo15 != null)
            {
                @out.FnDo15 = FnDo15.SetConstraints();
            }

            // ForceDefault has no null guard here, unlike the optional fields around it, and
            // NotIntercepted is handled the same way below.
            @out.ForceDefault = ForceDefault.PopFirst(DesiredHeight);
            if (Survivors != null)
            {
                @out.Survivors = (FlexCel.Core.TObjectProperties)((object)Survivors.Clone());
            }

            @out.NotIntercepted = NotIntercepted.TestCopy();
            if (OpenIdCategory != null)
            {
                @out.OpenIdCategory = OpenIdCategory.TestFileDoes(DesiredHeight);
            }

            if (CatchUpError != null)
            {
                @out.CatchUpError = CatchUpError.CreateNode(PreRequestHook);
            }

            // This is the same scope-copy step every copy method in this document uses: the
            // ObjectEquals result becomes the copy's scope.
            @out.YySindex = AudienceScope.ObjectEquals(YySindex);
            return @out;
        }

        /// <summary>
        /// Through AddRequired, MultipleItems runs on every ResponseIds and CastToInt on every
        /// ChildObject that BuildAnyQuery reaches.
        /// </summary>
        internal void LoadFromJson()
        {
            ForceDefault.AddRequired();
        }

        /// <summary>
        /// This method and the four after it pass their arguments unchanged to the AuthController
        /// method that fans them out to the contained items.
        /// </summary>
        internal void AskUser(int NullTwo, int IsSilhouette, FooLayout Nonces)
        {
            ForceDefault.PutStatus(NullTwo, IsSilhouette, Nonces);
        }

        internal void AbortSession(FooLayout FieldSelection)
        {
            ForceDefault.TraceData(FieldSelection);
        }

        internal void TestOkZero(FlexCel.Core.TXlsCellRange Subdomain, int DisplayTime, int UnknownSender, FooLayout SelectedIndex)
        {
            ForceDefault.PushInstance(Subdomain, DisplayTime, UnknownSender, SelectedIndex);
        }

        internal void MakeSelection(FlexCel.Core.TXlsCellRange DefaultClosed, int UserFlags, int ViewDispatcher, FooLayout BirthdayDate)
        {
            ForceDefault.AsInt32(DefaultClosed, UserFlags, ViewDispatcher, BirthdayDate);
        }

        internal void CronSchedule(string ChildPopup, string DuplicateLayer)
        {
            ForceDefault.OrderMembers(ChildPopup, DuplicateLayer);
        }

        /// <summary>
        /// Returns true when at least one contained item reports true, as worked out in MatchLdloc.
        /// </summary>
        internal bool UnmapMember()
        {
            return ForceDefault.MatchLdloc();
        }
    }

    /// <summary>
    /// Holds optional sub-objects. Every operation method here routes through BuildAnyQuery, so the
    /// set and order of items each operation touches is defined in one place.
    /// </summary>
    internal class AuthController
    {
        internal NodeReplaced ShowSpaces;

        internal bool? CssUrlRegex;

        internal SuperClass UpThru25;

        internal ElementAuto EnvVar2Key;

        internal BookSearchItem TheFilePath;

        internal BookSearchItem UriRegex;

        internal BookSearchItem EventsCreate;

        internal MouseHandler ResponseBody;

        internal LetFnExpr UsernameLabel;

        internal bool BeforeResponse;

        internal FlexCel.Core.TPlotEmptyCells Lookup95;

        internal bool? DeleteRoles;

        public AudienceScope SawMinusI;

        /// <summary>
        /// Copies the controller. Null sub-objects stay null in the copy, and the three
        /// BookSearchItem fields each go through ConvertNodes separately. The nullable bools and
        /// the Lookup95 enum are assigned directly, so a null in CssUrlRegex or DeleteRoles stays
        /// null rather than becoming false.
        /// </summary>
        internal AuthController PopFirst(FooLayout CurrentObject)
        {
            AuthController @out = new AuthController();
            if (ShowSpaces != null)
            {
                @out.ShowSpaces = ShowSpaces.ShowPolicy();
            }

            @out.CssUrlRegex = CssUrlRegex;
            if (UpThru25 != null)
            {
                @out.UpThru25 = UpThru25.GetSearchPath();
            }

            if (EnvVar2Key != null)
            {
                @out.EnvVar2Key = EnvVar2Key.IfDefault();
            }

            if (TheFilePath != null)
            {
                @out.TheFilePath = TheFilePath.ConvertNodes();
            }

            if (UriRegex != null)
            {
                @out.UriRegex = UriRegex.ConvertNodes();
            }

            if (EventsCreate != null)
            {
                @out.EventsCreate = EventsCreate.ConvertNodes();
            }

            if (ResponseBody != null)
            {
                @out.ResponseBody = ResponseBody.ShouldBeSameAs();
            }

            if (UsernameLabel != null)
            {
                @out.UsernameLabel = UsernameLabel.SeqReturnsSelf();
            }

            @out.BeforeResponse = BeforeResponse;
            @out.Lookup95 = Lookup95;
            @out.DeleteRoles = DeleteRoles;
            @out.SawMinusI = AudienceScope.ObjectEquals(SawMinusI);
            return @out;
        }

        /// <summary>
        /// SawMinusI is passed by ref so that IsElement can replace the stored scope, not only
        /// change the value it refers to.
        /// </summary>
        internal void GetRope(XmlBamlReader ParentFolder)
        {
            AudienceScope.IsElement(ref SawMinusI, ParentFolder);
        }

        /// <summary>
        /// Visits items in a fixed order. First it visits ShowSpaces.ArgNamesCache, when both are
        /// present. Then, if ResponseBody exists, it sends each CmdLineList element to Discount,
        /// and for each Index entry it passes that entry's TheInput.ArgNamesCache and then its
        /// AssertAreEqual result. For example, with two CmdLineList elements and one Index entry
        /// whose TheInput has a cache and whose AssertAreEqual returns null: Discount runs twice
        /// and MinusOne once, plus once more if ShowSpaces has a cache. MinusOne never receives
        /// null.
        /// </summary>
        internal void BuildAnyQuery(System.Action<ResponseIds> MinusOne, System.Action<ChildObject> Discount)
        {
            if (ShowSpaces != null && ShowSpaces.ArgNamesCache != null)
            {
                MinusOne(ShowSpaces.ArgNamesCache);
            }

            if (ResponseBody != null)
            {
                // All CmdLineList elements are visited before any Index entry, so Discount calls
                // always come before that part's MinusOne calls.
                for (int i = 0; i < ResponseBody.CmdLineList.Count; i++)
                {
                    Discount(ResponseBody.CmdLineList[i]);
                }

                for (int j = 0; j < ResponseBody.Index.Count; j++)
                {
                    if (ResponseBody.Index[j].TheInput != null && ResponseBody.Index[j].TheInput.ArgNamesCache != null)
                    {
                        MinusOne(ResponseBody.Index[j].TheInput.ArgNamesCache);
                    }

                    // An entry's AssertAreEqual may return null, and only a non-null result is
                    // passed on.
                    ResponseIds uTF = ResponseBody.Index[j].AssertAreEqual();
                    if (uTF != null)
                    {
                        MinusOne(uTF);
                    }
                }
            }
        }

        internal void AddRequired()
        {
            BuildAnyQuery(delegate (ResponseIds HasArglist)
            {
                HasArglist.MultipleItems();
                return;
            }, delegate (ChildObject AbsolutePath)
            {
                AbsolutePath.CastToInt();
                return;
            });
        }

        /// <summary>
        /// The delegates capture the three arguments, so the same values reach every visited item
        /// in the order BuildAnyQuery gives.
        /// </summary>
        internal void PutStatus(int EndExpression, int EndPointIndex, FooLayout TypeIsArray)
        {
            BuildAnyQuery(delegate (ResponseIds SpaRoom9)
            {
                SpaRoom9.WriteOperand(EndExpression, EndPointIndex, TypeIsArray);
                return;
            }, delegate (ChildObject ContentPreview)
            {
                ContentPreview.CutToSecond(EndExpression, EndPointIndex, TypeIsArray);
                return;
            });
        }

        /// <summary>
        /// Gives Flags64 unchanged to BlockCopyChars on each ResponseIds and to SendPackage on each
        /// ChildObject.
        /// </summary>
        internal void TraceData(FooLayout Flags64)
        {
            BuildAnyQuery(delegate (ResponseIds TopBlock)
            {
                TopBlock.BlockCopyChars(Flags64);
                return;
            }, delegate (ChildObject GrandChildInt)
            {
                GrandChildInt.SendPackage(Flags64);
                return;
            });
        }

        /// <summary>
        /// The range and both ints go unchanged to FileTouched on ResponseIds items and to Disable
        /// on ChildObject items.
        /// </summary>
        internal void PushInstance(FlexCel.Core.TXlsCellRange RequestGender, int IsIterator, int RuntimeValue, FooLayout LineEnding)
        {
            BuildAnyQuery(delegate (ResponseIds ThreadPoolType)
            {
                ThreadPoolType.FileTouched(RequestGender, IsIterator, RuntimeValue, LineEnding);
                return;
            }, delegate (ChildObject ZOrder)
            {
                ZOrder.Disable(RequestGender, IsIterator, RuntimeValue, LineEnding);
                return;
            });
        }

        /// <summary>
        /// Same fan-out as PushInstance, but it calls OnFocusItem and PutConvention instead.
        /// </summary>
        internal void AsInt32(FlexCel.Core.TXlsCellRange PageCount, int Provenance, int IsSetter, FooLayout PostField)
        {
            BuildAnyQuery(delegate (ResponseIds SomeOtherParam)
            {
                SomeOtherParam.OnFocusItem(PageCount, Provenance, IsSetter, PostField);
                return;
            }, delegate (ChildObject SpaDeepTissue)
            {
                SpaDeepTissue.PutConvention(PageCount, Provenance, IsSetter, PostField);
                return;
            });
        }

        /// <summary>
        /// Both strings reach Operate on ResponseIds items and FindUser on ChildObject items.
        /// </summary>
        internal void OrderMembers(string WebsiteUrl, string ReadCallCount)
        {
            BuildAnyQuery(delegate (ResponseIds ObjectIdType)
            {
                ObjectIdType.Operate(WebsiteUrl, ReadCallCount);
                return;
            }, delegate (ChildObject ParsedValue)
            {
                ParsedValue.FindUser(WebsiteUrl, ReadCallCount);
                return;
            });
        }

        /// <summary>
        /// OR-combines the answers of all visited items. BuildAnyQuery cannot stop early, so every
        /// AddEndpoint or TestAsString call still runs after the first true. For example, items
        /// answering false, true, false give true, and all three calls are made.
        /// </summary>
        internal bool MatchLdloc()
        {
            // Starts false, so a controller with no reachable items returns false.
            bool LocalValue = false;
            BuildAnyQuery(delegate (ResponseIds AdditionalKeys)
            {
                if (AdditionalKeys.AddEndpoint())
                {
                    LocalValue = true;
                }

                return;
            }, delegate (ChildObject TriggerFlags)
            {
                if (TriggerFlags.TestAsString())
                {
                    LocalValue = true;
                }

                return;
            });
            return LocalValue;
        }
    }

    /// <summary>
    /// Holds optional numeric and option values. AlreadyTracked copies all of them by plain
    /// assignment, and only TimeoutOffset goes through the scope-copy step.
    /// </summary>
    internal class VolumeInfo
    {
        internal AppBarButton? AskArguments;

        internal CompiledScript? Contrast;

        internal CompiledScript? JobFiles;

        internal CompiledScript? QuarterBlock;

        internal CompiledScript? IdleWatch;

        internal double? JtSquare;

        internal double? DeltaBackoff;

        internal double? KvpType;

        internal double? ReDisplay;

        public AudienceScope TimeoutOffset;

        internal VolumeInfo()
        {
        }

        internal VolumeInfo AlreadyTracked()
        {
            return new VolumeInfo
            {
                AskArguments = AskArguments,
                Contrast = Contrast,
                JobFiles = JobFiles,
                QuarterBlock = QuarterBlock,
                IdleWatch = IdleWatch,
                JtSquare = JtSquare,
                DeltaBackoff = DeltaBackoff,
                KvpType = KvpType,
                ReDisplay = ReDisplay,
                TimeoutOffset = AudienceScope.ObjectEquals(TimeoutOffset)
            };
        }

        /// <summary>
        /// TimeoutOffset is passed by ref so IsElement can replace the stored scope.
        /// </summary>
        internal void GetSet(XmlBamlReader BackgroundFill)
        {
            AudienceScope.IsElement(ref TimeoutOffset, BackgroundFill);
        }
    }

    /// <summary>
    /// MemberRef starts true, so a fresh TcpStats has that flag on until it is changed.
    /// </summary>
    internal class TcpStats
    {
        internal bool MemberRef = true;

        internal FlexCel.Core.TChartMarkerType Reader4;

        internal int Bounds;

        internal FlexCel.Core.TObjectProperties MethCallConv;

        public AudienceScope StringUpper;

        /// <summary>
        /// Assigns the flag, marker type and int directly, clones MethCallConv only when present,
        /// and copies the scope.
        /// </summary>
        internal TcpStats StatusMessage2()
        {
            TcpStats @out = new TcpStats();
            @out.MemberRef = MemberRef;
            @out.Reader4 = Reader4;
            @out.Bounds = Bounds;
            if (MethCallConv != null)
            {
                @out.MethCallConv = (FlexCel.Core.TObjectProperties)((object)MethCallConv.Clone());
            }

            @out.StringUpper = AudienceScope.ObjectEquals(StringUpper);
            return @out;
        }

        internal void TestTakeWhile(XmlBamlReader OmitRootObject)
        {
            AudienceScope.IsElement(ref StringUpper, OmitRootObject);
        }
    }

    internal struct RealOutput
    {
        internal YamlParseUtil ResultExpr;

        /// <summary>
        /// Null here is kept distinct from false, and SetFontStyle copies it as it is.
        /// </summary>
        internal bool? Persist;

        internal FlexCel.Core.TObjectProperties TestTimeZone;

        /// <summary>
        /// This is a struct, and TestTimeZone is cloned into the returned copy when present.
        /// ResultExpr goes through a copy method, and it is called without
        /// a null check.
        /// </summary>
        internal RealOutput SetFontStyle()
        {
            return new RealOutput
            {
                ResultExpr = ResultExpr.ReassignValue(),
                Persist = Persist,
                TestTimeZone = TestTimeZone != null ? (FlexCel.Core.TObjectProperties)((object)TestTimeZone.Clone()) : null
            };
        }
    }

    /// <summary>
    /// A number with optional properties and an optional sub-object. AuthController holds three of
    /// these and copies each through ConvertNodes.
    /// </summary>
    internal class BookSearchItem
    {
        internal double ValueField;

        internal FlexCel.Core.TObjectProperties INTEGER;

        internal HomeViewModel Formatters;

        public AudienceScope DynamicResult;

        /// <summary>
        /// Returns a new item: ValueField is assigned, INTEGER is cloned and Formatters is copied
        /// through DateHeader only when present, and the scope is copied.
        /// </summary>
        internal BookSearchItem ConvertNodes()
        {
            BookSearchItem @out = new BookSearchItem();
            @out.ValueField = ValueField;
            if (INTEGER != null)
            {
                @out.INTEGER = (FlexCel.Core.TObjectProperties)((object)INTEGER.Clone());
            }

            if (Formatters != null)
            {
                @out.Formatters = Formatters.DateHeader();
            }

            @out.DynamicResult = AudienceScope.ObjectEquals(DynamicResult);
            return @out;
        }

        internal void WriteMeta(XmlBamlReader OuterSelector)
        {
            AudienceScope.IsElement(ref DynamicResult, OuterSelector);
        }
    }

    /// <summary>
    /// Base for items that copy their state into another instance through ToGdkRectangle; ReadScope
    /// is left to subclasses.
    /// </summary>
    internal abstract class InstanceOfExpr
    {
        /// <summary>
        /// These two defaults apply to every new instance until ToGdkRectangle overwrites them with
        /// the source's values.
        /// </summary>
        internal FlexCel.Core.TTickType CurrentPoly = FlexCel.Core.TTickType.Outside;

        internal FlexCel.Core.TAxisLabelPosition InputBuilders = FlexCel.Core.TAxisLabelPosition.NextToAxis;

        /// <summary>
        /// Readonly and set only by the constructor; ToGdkRectangle does not transfer it, so a
        /// target keeps the value it was built with.
        /// </summary>
        internal readonly OptionInfo Allocations;

        internal long Broken;

        internal LeafLong ExeFileName;

        internal bool ContentSize;

        internal PragmaCmd InnerInvoke;

        internal FlexCel.Core.TObjectProperties LastRight;

        internal FlexCel.Core.TObjectProperties Event7commit;

        internal NodeReplaced TheInput;

        internal TFChunkWriter JsPath;

        internal FlexCel.Core.TTickType LatestTask;

        internal FlexCel.Core.TObjectProperties NominalType;

        internal FlexCel.Core.ListItem BuilderCache;

        internal long DumpRequest;

        internal PencilTool Associations;

        internal double Common;

        public AudienceScope LockOnInsert;

        protected InstanceOfExpr(OptionInfo SubJoinQuery)
        {
            Allocations = SubJoinQuery;
        }

        internal abstract InstanceOfExpr ReadScope();

        /// <summary>
        /// Copies this instance's state into an existing TraceEventType instead of creating one.
        /// Optional fields that are null here are not written, so the target keeps whatever it
        /// already held. InnerInvoke, JsPath and Associations are assigned directly, without a copy
        /// call.
        /// </summary>
        internal void ToGdkRectangle(InstanceOfExpr TraceEventType)
        {
            TraceEventType.Broken = Broken;
            if (ExeFileName != null)
            {
                TraceEventType.ExeFileName = ExeFileName.CheckRethrow();
            }

            TraceEventType.ContentSize = ContentSize;
            TraceEventType.InnerInvoke = InnerInvoke;
            if (LastRight != null)
            {
                TraceEventType.LastRight = (FlexCel.Core.TObjectProperties)((object)LastRight.Clone());
            }

            if (Event7commit != null)
            {
                TraceEventType.Event7commit = (FlexCel.Core.TObjectProperties)((object)Event7commit.Clone());
            }

            if (TheInput != null)
            {
                TraceEventType.TheInput = TheInput.ShowPolicy();
            }

            TraceEventType.JsPath = JsPath;
            TraceEventType.CurrentPoly = CurrentPoly;
            TraceEventType.LatestTask = LatestTask;
            TraceEventType.InputBuilders = InputBuilders;
            if (NominalType != null)
            {
                TraceEventType.NominalType = (FlexCel.Core.TObjectProperties)((object)NominalType.Clone());
            }

            // BuilderCache has no null guard, so it must be set before this is called.
            TraceEventType.BuilderCache = BuilderCache.TestCopy();
            TraceEventType.DumpRequest = DumpRequest;
            TraceEventType.Associations = Associations;
            TraceEventType.Common = Common;
            TraceEventType.LockOnInsert = AudienceScope.ObjectEquals(LockOnInsert);
        }

        internal void OpenWriteAsync(XmlBamlReader InitCount)
        {
            AudienceScope.IsElement(ref LockOnInsert, InitCount);
        }

        /// <summary>
        /// Returns null unless a subclass overrides it; BuildAnyQuery skips null results of a
        /// method with this name.
        /// </summary>
        internal virtual ResponseIds AssertAreEqual()
        {
            return null;
        }
    }

    /// <summary>
    /// Holds optional parts; CreateTopic copies each one that is non-null, and SnNewFPO through
    /// TestCopy without a guard.
    /// </summary>
    internal class CancelDialog
    {
        internal InMemoryBus TrafficDelay;

        internal ResponseIds AllMappers;

        internal FlexCel.Core.TObjectProperties Hypothesis;

        internal FlexCel.Core.ListItem SnNewFPO;

        internal CancelDialog CreateTopic()
        {
            CancelDialog @out = new CancelDialog();
            if (TrafficDelay != null)
            {
                @out.TrafficDelay = TrafficDelay.TestOkTrue();
            }

            if (AllMappers != null)
            {
                @out.AllMappers = AllMappers.AsInsert();
            }

            if (Hypothesis != null)
            {
                @out.Hypothesis = (FlexCel.Core.TObjectProperties)((object)Hypothesis.Clone());
            }

            @out.SnNewFPO = SnNewFPO.TestCopy();
            return @out;
        }
    }

    /// <summary>
    /// Adds a long array to ChildObject; the chart type is fixed by each subclass's constructor.
    /// </summary>
    internal abstract class EqualityUtil : ChildObject
    {
        internal long[] InvalidUri;

        internal EqualityUtil(FlexCel.Core.TChartType JoinIdentifier) : base(JoinIdentifier)
        {
        }

        /// <summary>
        /// Passes LockTime to the base class's GetOutput first, then stores WriteAcl's result for
        /// this instance's InvalidUri as the target's array.
        /// </summary>
        public void AddJobListener(EqualityUtil LockTime)
        {
            GetOutput(LockTime);
            LockTime.InvalidUri = WriteAcl(InvalidUri);
        }
    }

    /// <summary>
    /// Every CaretLayer is built with TChartType.Area, and its list holds BigModel entries.
    /// </summary>
    internal abstract class CaretLayer : EqualityUtil
    {
        internal FlexCel.Core.TStackedMode Verisign;

        internal bool Writers;

        internal RemoveFlags<BigModel> ReturnCode;

        internal FlexCel.Core.TObjectProperties Neutral;

        protected CaretLayer() : base(FlexCel.Core.TChartType.Area)
        {
        }

        /// <summary>
        /// Copies into an existing CaretLayer. Shared base and array state goes first through
        /// AddJobListener, then this class's own fields. A null ReturnCode or Neutral here leaves
        /// the target's value unchanged.
        /// </summary>
        public void GetRVA(CaretLayer IsInDesignTime)
        {
            AddJobListener(IsInDesignTime);
            IsInDesignTime.Verisign = Verisign;
            IsInDesignTime.Writers = Writers;
            if (ReturnCode != null)
            {
                IsInDesignTime.ReturnCode = ReturnCode.NodesInserted();
            }

            if (Neutral != null)
            {
                IsInDesignTime.Neutral = (FlexCel.Core.TObjectProperties)((object)Neutral.Clone());
            }
        }

        /// <summary>
        /// Reports 0 when the list does not exist yet, otherwise IsValidCss, which ParseFilters
        /// also uses as the upper bound for an index.
        /// </summary>
        public override int AssertJObject()
        {
            if (ReturnCode == null)
            {
                return 0;
            }

            return ReturnCode.IsValidCss;
        }

        /// <summary>
        /// Creates the list on first use and appends one new BigModel each call. For example, a
        /// null list becomes a new list and then gets one entry.
        /// </summary>
        public override void MarkType()
        {
            if (ReturnCode == null)
            {
                ReturnCode = new RemoveFlags<BigModel>();
            }

            ReturnCode.FindMethod(new BigModel());
        }

        /// <summary>
        /// Acts only when the list exists and UniqueID is below IsValidCss; otherwise it does
        /// nothing and raises nothing. With IsValidCss 3, UniqueID 2 calls ReadElement(2) and
        /// UniqueID 3 is ignored.
        /// </summary>
        public override void ParseFilters(int UniqueID)
        {
            if (ReturnCode != null && ReturnCode.IsValidCss > UniqueID)
            {
                ReturnCode.ReadElement(UniqueID);
            }
        }

        public override FieldFill FilterEndpoint(int Nester)
        {
            return ReturnCode[Nester];
        }
    }

    /// <summary>
    /// Every UrlNewTarget is built with TChartType.Stock, and its list holds CsvColumn entries.
    /// </summary>
    internal class UrlNewTarget : EqualityUtil
    {
        internal RemoveFlags<CsvColumn> ZeroEvent;

        internal FlexCel.Core.TObjectProperties WithEvents;

        internal FlexCel.Core.TObjectProperties ExitTime;

        internal BinderWrapper SpeedOrders;

        public UrlNewTarget() : base(FlexCel.Core.TChartType.Stock)
        {
        }

        /// <summary>
        /// Creates the copy, passes it to AddJobListener for the base and array state, then copies
        /// or clones its own optional fields when non-null.
        /// </summary>
        public UrlNewTarget RunEmbedded()
        {
            UrlNewTarget @out = new UrlNewTarget();
            AddJobListener(@out);
            if (ZeroEvent != null)
            {
                @out.ZeroEvent = ZeroEvent.NodesInserted();
            }

            if (WithEvents != null)
            {
                @out.WithEvents = (FlexCel.Core.TObjectProperties)((object)WithEvents.Clone());
            }

            if (ExitTime != null)
            {
                @out.ExitTime = (FlexCel.Core.TObjectProperties)((object)ExitTime.Clone());
            }

            if (SpeedOrders != null)
            {
                @out.SpeedOrders = SpeedOrders.SendLocation();
            }

            return @out;
        }

        /// <summary>
        /// Overrides the base method so that callers holding a ChildObject get a full UrlNewTarget
        /// copy from RunEmbedded.
        /// </summary>
        public override ChildObject LookupType()
        {
            return RunEmbedded();
        }

        public override int AssertJObject()
        {
            if (ZeroEvent == null)
            {
                return 0;
            }

            return ZeroEvent.IsValidCss;
        }

        /// <summary>
        /// Same pattern as CaretLayer.MarkType: creates the list lazily, then appends one new
        /// CsvColumn.
        /// </summary>
        public override void MarkType()
        {
            if (ZeroEvent == null)
            {
                ZeroEvent = new RemoveFlags<CsvColumn>();
            }

            ZeroEvent.FindMethod(new CsvColumn());
        }

        /// <summary>
        /// Ignores an index at or above IsValidCss, or a missing list, and otherwise calls
        /// ReadElement with that index.
        /// </summary>
        public override void ParseFilters(int IncludeLength)
        {
            if (ZeroEvent != null && ZeroEvent.IsValidCss > IncludeLength)
            {
                ZeroEvent.ReadElement(IncludeLength);
            }
        }

        public override FieldFill FilterEndpoint(int IndentBlocks)
        {
            return ZeroEvent[IndentBlocks];
        }
    }
}
