/*
 * Converts a ChartSeries into series state and back. GetResource reads the title, data values,
 * categories, per-point options and error bars into the fields. ConvertArray rebuilds a
 * ChartSeries from those fields, writing definitions, values and options only when its flags ask
 * for them. Each source may be a formula, which is parsed on import and evaluated or printed on
 * export, or a literal list stored as index-tagged points and expanded back into a dense array.
 * The copy, reference-update and check overrides all pass through the base class first and then
 * through each non-null source field.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing.Printing;
using System.Security;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Abstract series state shared by concrete series kinds; subclasses supply the series-level
    /// options, the flag used for per-point misc options and the handling of the smoothed-lines
    /// setting.
    /// </summary>
    internal abstract class TargetUri: FlushFn
    {
        #region Fields
        /// <summary>
        /// Category source; its ImageProperty records whether ModuleRef holds a formula
        /// (InvalidFilter2 for Runnable), numeric points (InvalidFilter2 for DeviceSubtype) or text
        /// points (MyRequestModel for ByValStr).
        /// </summary>
        internal GeoNearHits UseCredentials = null;
        /// <summary>
        /// Data-value source; AllCommands is true when StateDeleted holds a parsed formula and
        /// false when it holds literal points.
        /// </summary>
        internal PointData CustomPath = null;

        internal MyRequestModel InitFixture = null;
        internal Slink32 TableCount = null;
        /// <summary>
        /// Per-point options from the last import, one VaryByResource per options key other than
        /// -1; only RemoveChunks and AddToEnd read it.
        /// </summary>
        internal MailSource ImplFlags = null;
        #endregion

        #region Properties
        #endregion

        #region Methods
        /// <summary>
        /// TestAmbiguous builds the options stored under key -1, BeginAbortCopy gives the flag for
        /// every per-point misc options entry, and GetData receives SmoothedLines from any point
        /// that carries misc options.
        /// </summary>
        protected abstract ChartSeriesOptions TestAmbiguous();
        protected abstract bool BeginAbortCopy();
        protected abstract void GetData(bool HexBit);

        /// <summary>
        /// Deep-copies every non-null source into HideHandler, which must be a TargetUri because
        /// each copy is written through a cast; a source that is null here is left as it already is
        /// on the target.
        /// </summary>
        public override void
            RemoveChunks(FlushFn HideHandler)
        {
            base.RemoveChunks(HideHandler);

            if (UseCredentials != null) ((TargetUri)HideHandler).UseCredentials = UseCredentials.Redefine();
            if (CustomPath != null) ((TargetUri)HideHandler).CustomPath = CustomPath.WriteCache();

            if (InitFixture != null) ((TargetUri)HideHandler).InitFixture = InitFixture.StartPlugins();
            if (TableCount != null) ((TargetUri)HideHandler).TableCount = TableCount.IsAsync();
            if (ImplFlags != null) ((TargetUri)HideHandler).ImplFlags = ImplFlags.ValidateCache();
        }

        /// <summary>
        /// The forwarding overrides that follow share one pattern: base first, then UseCredentials,
        /// CustomPath, InitFixture and TableCount in that order. ImplFlags and the title are not
        /// forwarded by these overrides.
        /// </summary>
        internal override
            void MembersMatch
            (
            TXlsCellRange gcc,
            int xlCachedIDispatch,
            int AlreadySentPn,
            ClientMap _formulaRC1
            )
        {
            base.MembersMatch(gcc, xlCachedIDispatch, AlreadySentPn, _formulaRC1);

            if (UseCredentials != null) UseCredentials.TryInvoke(gcc, xlCachedIDispatch, AlreadySentPn, _formulaRC1);
            if (CustomPath != null) CustomPath.FindSeatTypes(gcc, xlCachedIDispatch, AlreadySentPn, _formulaRC1);

            if (InitFixture != null) InitFixture.ScheduleJob(gcc, xlCachedIDispatch, AlreadySentPn, _formulaRC1);
            if (TableCount != null) TableCount.WriteToTargets(gcc, xlCachedIDispatch, AlreadySentPn, _formulaRC1);
        }

        internal override
            void MovePointLeft
            (
            TXlsCellRange CmtWrk,
            int KeyError,
            int DupLen,
            ClientMap SetCodePageC
            )
        {
            base.MovePointLeft(CmtWrk, KeyError, DupLen, SetCodePageC);

            if (UseCredentials != null) UseCredentials.LoadState(CmtWrk, KeyError, DupLen, SetCodePageC);
            if (CustomPath != null) CustomPath.IsSpacing(CmtWrk, KeyError, DupLen, SetCodePageC);

            if (InitFixture != null) InitFixture.ThenOutputIs(CmtWrk, KeyError, DupLen, SetCodePageC);
            if (TableCount != null) TableCount.SetMode(CmtWrk, KeyError, DupLen, SetCodePageC);
        }

        internal override
            void RequestErrored(string MatrixPlate, string SearchMemberC)
        {
            base.RequestErrored(MatrixPlate, SearchMemberC);

            if (UseCredentials != null) UseCredentials.FixupElement(MatrixPlate, SearchMemberC);
            if (CustomPath != null) CustomPath.OnSeatAssigned(MatrixPlate, SearchMemberC);

            if (InitFixture != null) InitFixture.TestConversion(MatrixPlate, SearchMemberC);
            if (TableCount != null) TableCount.ClearBindings(MatrixPlate, SearchMemberC);
        }

        internal override
            void ParseCondition(ClientMap NaNWhenOverflow)
        {
            base.ParseCondition(NaNWhenOverflow);

            if (UseCredentials != null) UseCredentials.ParseStatement(NaNWhenOverflow);
            if (CustomPath != null) CustomPath.SetAlgorithmId(NaNWhenOverflow);

            if (InitFixture != null) InitFixture.TryDequeue(NaNWhenOverflow);
            if (TableCount != null) TableCount.AssertCode(NaNWhenOverflow);
        }

        internal override
            void RedPng()
        {
            base.RedPng();

            if (UseCredentials != null) UseCredentials.AddCollection();
            if (CustomPath != null) CustomPath.TestFile();

            if (InitFixture != null) InitFixture.CreateKey();
            if (TableCount != null) TableCount.MoveNext();
        }

        internal override
            void TestPointQuery
            (
            int CtxlPointCount,
            int InstrumentErrors,
            ClientMap ParseElement
            )
        {
            base.TestPointQuery(CtxlPointCount, InstrumentErrors, ParseElement);

            if (UseCredentials != null) UseCredentials.FindField(CtxlPointCount, InstrumentErrors, ParseElement);
            if (CustomPath != null) CustomPath.GetEventsImpl(CtxlPointCount, InstrumentErrors, ParseElement);

            if (InitFixture != null) InitFixture.CanAdd(CtxlPointCount, InstrumentErrors, ParseElement);
            if (TableCount != null) TableCount.TestMinusOne(CtxlPointCount, InstrumentErrors, ParseElement);
        }

        /// <summary>
        /// Returns true as soon as the base or any non-null source reports true, checking them in
        /// the same order as the forwarding methods; false only when none does.
        /// </summary>
        internal override bool
            NameForType()
        {
            if (base.NameForType())
                return true;

            if (UseCredentials != null && UseCredentials.ReadRetType())
                return true;
            if (CustomPath != null && CustomPath.JoinTest())
                return true;


            if (InitFixture != null && InitFixture.SetOut())
                return true;
            if (TableCount != null && TableCount.Test1747())
                return true;
            return false;
        }


        public override void
            GetResource
            (
            ExcelFile usedPrompt,
            int SimpleSeek,
            ChartSeries GitLab,
            int RelativeColorsList
            )
        {
            // The title is cleared first, so a series with no TitleDefinition leaves no title from
            // a previous import.
            PQTermType = null;
            if (GitLab.TitleDefinition != null)
            {
                PQTermType = new MockQnAMaker();
                // Leading spaces are trimmed before the test: " =A1" is parsed as a formula into
                // ElementResult, while "Sales" is kept as literal text in PasswordOnlyOk.
                if (GitLab.TitleDefinition.Trim().StartsWith("="))
                {
                    PQTermType.ElementResult = new MyRequestModel
                        ();
                    PQTermType.ElementResult.LockedToETag = MatchFor(usedPrompt, SimpleSeek, GitLab.TitleDefinition);
                }
                else
                {
                    PQTermType.PasswordOnlyOk = GitLab.TitleDefinition;
                }
            }

            // CustomPath is always replaced, even when the series has neither a data definition
            // nor data values.
            CustomPath = OnActionRedone(usedPrompt, SimpleSeek, GitLab.DataDefinition, GitLab.DataValues, GitLab.DataFormats);

            UseCredentials = null;
            // A non-empty CategoriesDefinition wins over CategoriesValues; only when it is null or
            // empty are literal values used.
            if (!string.IsNullOrEmpty(GitLab.CategoriesDefinition))
            {
                UseCredentials = new GeoNearHits
                    (ThingService.Runnable);

                UseCredentials.ModuleRef = new
                        InvalidFilter2();
                ((InvalidFilter2)UseCredentials.ModuleRef).ImageType = new
                    RawFileCopier
                    ();
                UseCredentials.ModuleRef.LockedToETag = MatchFor(usedPrompt, SimpleSeek, GitLab.CategoriesDefinition);
            }
            else if (GitLab.CategoriesValues != null)
            {
                // When DesiredData.GetDouble accepts the values they become DockGroup points
                // holding converted values and formats; otherwise each value becomes a
                // FacebookGraph point holding its Convert.ToString text.
                if (DesiredData.GetDouble(GitLab.CategoriesValues))
                {
                    UseCredentials = new GeoNearHits
                        (ThingService.DeviceSubtype);

                    UseCredentials.ModuleRef = new
                        InvalidFilter2();
                    InvalidFilter2 isValueOfReactives = (InvalidFilter2)UseCredentials.ModuleRef;
                    isValueOfReactives.ImageType = new
                        RawFileCopier
                        ();
                    isValueOfReactives.ImageType.ReadEncoding = new
                        DockGroup
                        [GitLab.CategoriesValues.Length];
                    for (int i = 0; i < GitLab.CategoriesValues.Length; i++)
                    {
                        isValueOfReactives.ImageType.ReadEncoding[i] = new
                            DockGroup
                            ();
                        // AllMappers stores the position in the source array, so points are
                        // created in ascending index order as AcceptsHtml expects.
                        isValueOfReactives.ImageType.ReadEncoding[i].AllMappers = i;
                        // Values are converted with the workbook's OptionsDates1904 setting, so a
                        // date value follows that workbook's date system.
                        isValueOfReactives.ImageType.ReadEncoding[i].TheCache = TExcelTypes.ConvertToAllowedObject(GitLab.CategoriesValues[i], usedPrompt.OptionsDates1904);
                        // The format goes on the matching category point; i must be within the
                        // category formats array.
                        if (GitLab.CategoriesFormats != null && GitLab.CategoriesFormats.Length > i)
                        {
                            isValueOfReactives.ImageType.ReadEncoding[i].SignInPrompt =
                                GitLab.CategoriesFormats[i];
                        }
                    }

                }
                else if (GitLab.CategoriesValues != null)
                {
                    UseCredentials = new GeoNearHits
                        (ThingService.ByValStr);

                    UseCredentials.ModuleRef = new
                        MyRequestModel
                        ();
                    MyRequestModel isValueRef = (MyRequestModel)UseCredentials.ModuleRef;
                    isValueRef.GroupWatermark = new
                        ProxyGenerator
                        ();
                    isValueRef.GroupWatermark.BytesRead = new
                        FacebookGraph
                        [GitLab.CategoriesValues.Length];
                    for (int i = 0; i < GitLab.CategoriesValues.Length; i++)
                    {
                        isValueRef.GroupWatermark.BytesRead[i] = new
                            FacebookGraph
                            ();
                        // LastStatus plays the same index role for text points that AllMappers
                        // does for numeric ones; Logical3 relies on it to expand them.
                        isValueRef.GroupWatermark.BytesRead[i].LastStatus = i;
                        isValueRef.GroupWatermark.BytesRead[i].ArgList =
                            Convert.ToString(GitLab.CategoriesValues[i]);
                    }
                }
            }

            // When Options is null, ImplFlags keeps whatever a previous import stored in it.
            if (GitLab.Options != null)
            {
                TestTextIndex
                    (GitLab.Options);
            }

            // Error bars go to a virtual hook that does nothing in this class.
            WithUsingScope(usedPrompt, SimpleSeek, GitLab.HorizontalErrorBars, GitLab.VerticalErrorBars);

            // A negative RelativeColorsList keeps the existing PromptTags and INDENT; otherwise
            // both receive the same value, which export writes to SeriesIndex and SeriesNumber.
            if (RelativeColorsList >= 0)
            {
                PromptTags = RelativeColorsList;
                INDENT = RelativeColorsList;
            }

        }

        /// <summary>
        /// Builds the data source: a non-empty definition is parsed with MatchFor and flagged with
        /// AllCommands = true; otherwise literal values become index-tagged points. StateDeleted
        /// and its ImageType are always created, so CountedWrap never sees a null StateDeleted from
        /// here.
        /// </summary>
        internal static PointData OnActionRedone(ExcelFile instances, int ResetEmailErrors, string bitSequence, object[] UpdateDelayStatnum, string[] Value64)
        {
            PointData IsReturnValueUv = new PointData
                ();
            IsReturnValueUv.StateDeleted = new InvalidFilter2
                ();
            IsReturnValueUv.StateDeleted.ImageType = new RawFileCopier
                ();

            if (!string.IsNullOrEmpty(bitSequence))
            {
                IsReturnValueUv.StateDeleted.LockedToETag = MatchFor(instances, ResetEmailErrors, bitSequence);
                IsReturnValueUv.AllCommands = true;
            }
            else if (UpdateDelayStatnum != null)
            {
                IsReturnValueUv.AllCommands = false;
                // With no definition and a null value array, ReadEncoding stays null and
                // AcceptsHtml later returns null for this series.
                IsReturnValueUv.StateDeleted.ImageType.ReadEncoding = new DockGroup[UpdateDelayStatnum.Length];
                for (int i = 0; i < UpdateDelayStatnum.Length; i++)
                {
                    IsReturnValueUv.StateDeleted.ImageType.ReadEncoding[i] = new DockGroup
                        ();
                    IsReturnValueUv.StateDeleted.ImageType.ReadEncoding[i].AllMappers = i;
                    IsReturnValueUv.StateDeleted.ImageType.ReadEncoding[i].TheCache =
                        TExcelTypes.ConvertToAllowedObject(UpdateDelayStatnum[i], instances.OptionsDates1904);

                    // Any value whose converted form is not a double is stored as 0.0, so a
                    // literal data series holds only doubles.
                    if (!(IsReturnValueUv.StateDeleted.ImageType.ReadEncoding[i].TheCache is double))
                    {
                        IsReturnValueUv.StateDeleted.ImageType.ReadEncoding[i].TheCache = 0.0;
                    }

                    // Formats are optional and may be shorter than the values; for three values
                    // and one format, only point 0 gets a format.
                    if (Value64 != null && Value64.Length > i)
                    {
                        IsReturnValueUv.StateDeleted.ImageType.ReadEncoding[i].SignInPrompt =
                                                                    Value64[i];
                    }
                }
            }


            return IsReturnValueUv;
        }

        #region EditUtils

        /// <summary>
        /// Splits the options list: key -1 holds series-wide options and goes to CountChunks, while
        /// every other key becomes a VaryByResource tagged with that key. Null option values are
        /// skipped entirely.
        /// </summary>
        private void
            TestTextIndex
            (
            TSeriesOptionsList options)
        {
            List<VaryByResource> isValueList = new List<VaryByResource>();
            foreach (KeyValuePair<int, ChartSeriesOptions> it in options)
            {
                if (it.Value == null) continue;

                if (it.Key == -1)
                {
                    CountChunks(it.Value);
                    continue;
                }

                isValueList.Add(new VaryByResource
                    ());
                // set is the same object just added to the list, so the ref arguments below fill
                // the listed entry directly.
                VaryByResource set = isValueList[isValueList.Count - 1];
                set.RxNumber = it.Key;

                // RegisterArea and GetRegions both write into ReturnVariable; AfterInstall creates
                // it only once, so fill and line end up in one shared TObjectProperties.
                RegisterArea(it.Value, ref set.ReturnVariable);
                IsMissingType(it.Value, set);
                GetRegions(it.Value, ref set.ReturnVariable);
                GetTfPos(it.Value, set);
                CollectContent(it.Value, ref set.LineVar);
                GetILOffset(it.Value, set);
            }

            // ImplFlags is replaced with a new MailSource on every call, so per-point options from
            // an earlier import are dropped.
            ImplFlags = new MailSource
                ();
            ImplFlags.GoChain = isValueList.ToArray();
        }


        private static void
            IsMissingType
            (
            ChartSeriesOptions ReadJustForUpdate,
            VaryByResource Outcomes)
        {
            if (ReadJustForUpdate.FillOptions != null)
            {
                Outcomes.Microsoft = ReadJustForUpdate.FillOptions.InvertNegativeValues;
            }
        }

        private void
            GetILOffset
            (
            ChartSeriesOptions MinuteItem,
            VaryByResource AssetTag)
        {
            if (MinuteItem.MiscOptions != null)
            {
                AssetTag.WordList = MinuteItem.MiscOptions.Bubbles3D;
                // GetData is called for each point entry whose misc options are set, so a later
                // point's SmoothedLines value reaches the subclass after an earlier one.
                GetData(MinuteItem.MiscOptions.SmoothedLines);
            }
        }

        /// <summary>
        /// Does nothing when MarkerOptions is null; otherwise replaces WeakerToken with a new
        /// EffectHelper, so any earlier marker data held through the ref is discarded.
        /// </summary>
        protected static void
            CollectContent
            (
            ChartSeriesOptions rbo,
            ref EffectHelper WeakerToken
            )
        {
            if (rbo.MarkerOptions != null)
            {
                WeakerToken = new EffectHelper
                    ();
                AfterInstall(
                    ref WeakerToken.LoopContinue);

                if (rbo.MarkerOptions.Fill != null)
                {
                    // The fill counts as visible unless it is a TNoFill, and a clone is stored so
                    // later edits to the source options do not reach this state.
                    WeakerToken.LoopContinue.SetOnly = new TShapeFill
                        (!(rbo.MarkerOptions.Fill is TNoFill),
                                         rbo.MarkerOptions.Fill.Clone());
                }

                if (rbo.MarkerOptions.LineFormat != null && rbo.MarkerOptions.LineFormat.Line != null)
                    WeakerToken.LoopContinue.TextTop = rbo.MarkerOptions.LineFormat.Line.Clone();

                WeakerToken.InnerList = rbo.MarkerOptions.MarkerType;
                // The size is stored divided by 20, and GetUriString multiplies it back by 20 on
                // export.
                WeakerToken.RandomPart = rbo.MarkerOptions.MarkerSize / 20;
                WeakerToken.AvailablePorts = rbo.MarkerOptions.AutomaticShape;
            }
        }

        private static void
            GetTfPos
            (
            ChartSeriesOptions TIndex,
            VaryByResource FieldReference)
        {
            // Only a positive SliceDistance is stored; zero or negative leaves ConcatString unset,
            // and HexToBinary then returns no pie options for that point.
            if (TIndex.PieOptions != null && TIndex.PieOptions.SliceDistance > 0) 
                FieldReference.ConcatString = TIndex.PieOptions.SliceDistance;
        }

        private static void
            GetRegions
            (
            ChartSeriesOptions temp,
            ref TObjectProperties TrashcanTreeName
            )
        {
            if (temp.LineOptions != null)
            {
                AfterInstall(
                    ref TrashcanTreeName);

                if (temp.LineOptions.Line != null)
                    TrashcanTreeName.ShapeBorder = temp.LineOptions.Line.Clone();
            }
        }

        private static void
            RegisterArea
            (
            ChartSeriesOptions target,
            ref TObjectProperties FetchMore
            )
        {
            if (target.FillOptions != null)
            {
                AfterInstall(
                    ref FetchMore);

                if (target.FillOptions.InvertedFill != null)
                    FetchMore.UNQUOTE = target.FillOptions.InvertedFill.Clone();

                if (target.FillOptions.Fill != null)
                    FetchMore.SetOnly = target.FillOptions.Fill.Clone();
            }
        }


        /// <summary>
        /// Creates the properties chain only when New is null, so consecutive calls on the same ref
        /// reuse the object and keep what earlier calls set.
        /// </summary>
        public static void AfterInstall(ref TObjectProperties New)
        {
            if (New != null) return;
            New = new TObjectProperties
                ();
            New.LastFileName = new TShapeProperties
                ();
            New.LastFileName.ShapeOptions = new TShapeOptionList
                ();
        }

        #endregion

        //______ EXPORT_______
        public override ChartSeries
            ConvertArray
            (
            ExcelFile FetchId,
            ByteEnum NewMember,
            int ArtifactName,
            bool IsBuyerAu,
            bool QueryCaller,
            bool SelectOne,
            double MigrateException,
            UnknownOption DateUpdater,
            bool IRegExp,
            int VisitedChildren)
        {
            // Export entry: IsBuyerAu controls whether definitions are written, QueryCaller
            // whether values are read, and SelectOne whether options are rebuilt from state.
            ChartSeries IsNullable = new ChartSeries
                ();

            // allAsVal starts true and is passed by ref through the title, data and category
            // reads, so each of those reads may change it for the ones after it.
            bool allAsVal = true;

            if (PQTermType != null)
            {
                // A formula title is printed back through CheckTargets; a literal title is copied
                // unchanged.
                if (IsBuyerAu)
                {
                    if (PQTermType.ElementResult != null)
                    {
                        IsNullable.TitleDefinition = CheckTargets
                            (PQTermType.ElementResult.LockedToETag, NewMember, DateUpdater);
                    }
                    else
                    {
                        IsNullable.TitleDefinition = PQTermType.PasswordOnlyOk;
                    }
                }

                if (QueryCaller)
                {
                    string[] dataFormats;

                    object[] as_value = AddAsMaster(FetchId, ArtifactName, true, out dataFormats, ref allAsVal, IRegExp);
                    if (as_value != null && as_value.Length != 0)
                    {
                        StringBuilder ch = new StringBuilder
                            ();
                        for (int i = 0; i < as_value.Length; i++)
                        {
                            if (i > 0) ch.Append(" ");

                            // Values beyond the end of the format array use an empty format: for
                            // two values and one format, the second is formatted with
                            // string.Empty, and the two texts are joined by a single space.
                            string fmt = dataFormats == null || i >= dataFormats.Length ? string.Empty : dataFormats[i];

                            TUIColor UserIdModifier = TUIColor.Empty;

                            ch.Append(TFlxNumberFormat.CheckCharacter(as_value[i], fmt, ref UserIdModifier, FetchId, false)
                                	);
                        }
                        IsNullable.TitleValue = ch.ToString();
                    }
                }
            }

            if (CustomPath != null)
            {
                // A literal data series writes a null DataDefinition, so only a formula series
                // exports a definition.
                if (IsBuyerAu && CustomPath.StateDeleted != null)
                {
                    if (CustomPath.AllCommands)
                    {
                        IsNullable.DataDefinition = CheckTargets
                            (CustomPath.StateDeleted.LockedToETag, NewMember, DateUpdater);
                    }
                    else
                    {
                        IsNullable.DataDefinition = null;
                    }
                }

                if (QueryCaller)
                {
                    string[] dataFormats;
                    bool visible;
                    // visible is the out value from the value read and is stored as
                    // DataValuesHidden; for literal points CountedWrap leaves it false.
                    IsNullable.DataValues = CountedWrap(CustomPath, FetchId, ArtifactName, true, out dataFormats, ref allAsVal, IRegExp, out visible);
                    IsNullable.DataFormats = dataFormats;
                    IsNullable.DataValuesHidden = visible;
                }
            }

            if (UseCredentials != null)
            {
                if (IsBuyerAu && UseCredentials.ModuleRef != null)
                {
                    // Formula kinds print their definition; DeviceSubtype and ByValStr hold
                    // literal points and write null. Any other kind leaves CategoriesDefinition
                    // unset.
                    switch (UseCredentials.ImageProperty)
                    {
                        case ThingService.PersistLogs:
                        case ThingService.ContentCanvas:
                        case ThingService.Runnable:
                            IsNullable.CategoriesDefinition =
                                CheckTargets(
                                    UseCredentials.ModuleRef.LockedToETag, NewMember, DateUpdater);
                            break;

                        case ThingService.DeviceSubtype:
                        case ThingService.ByValStr:
                            IsNullable.CategoriesDefinition = null;
                            break;
                    }
                }

                if (QueryCaller)
                {
                    string[] dataFormats;
                    bool visible;

                    // Saved before the first category read changes allAsVal, so the array-form
                    // read below starts from the same input value.
                    bool allAsVal_back = allAsVal;

                    IsNullable.CategoriesValues = (object[])
                                                 RegexRange(FetchId, ArtifactName, true, out dataFormats, ref allAsVal, IRegExp, out visible, false);
                    IsNullable.CategoriesFormats = dataFormats;

                    string[] catFormatsArray;
                    // The second RegexRange call passes true as its last argument; the result goes
                    // to CommandRan2 together with the allAsVal value left by the first call.
                    IsNullable.CategoriesValuesArray = BsonUndefined.CommandRan2(allAsVal,
                                                             RegexRange(FetchId, ArtifactName, true, out catFormatsArray, ref allAsVal_back, IRegExp, out visible, true)
                        ) as object[][];

                    // The format arrays are shaped from the negated allAsVal and the value arrays
                    // just built, so they depend on the result of the first category read.
                    IsNullable.CategoriesFormatsArray = BsonUndefined.GetSegment(!allAsVal,
                                                               IsNullable.CategoriesValuesArray, catFormatsArray
                        ) as string[][];
                }
            }

            // PromptTags and INDENT are cast to int on export; GetResource sets both from the same
            // int.
            IsNullable.ChartOptionsIndex = VisitedChildren;
            IsNullable.SeriesIndex = (int)PromptTags;
            IsNullable.SeriesNumber = (int)INDENT;

            // Options are rebuilt only on request; CanResolve then runs for every export, whether
            // or not options were rebuilt.
            if (SelectOne) AddToEnd(IsNullable.Options);
            CanResolve(IsNullable, FetchId, ArtifactName, NewMember, DateUpdater);

            return IsNullable;
        }

        /// <summary>
        /// Extension point run last in every export, with the finished series and the export
        /// arguments; it does nothing here.
        /// </summary>
        protected virtual void CanResolve(ChartSeries rcur, ExcelFile xls, int size, ByteEnum DeviceClass, UnknownOption SiteIndex)
        {
        }

        /// <summary>
        /// Called from GetResource with both error-bar objects; a subclass that keeps error bars
        /// overrides it.
        /// </summary>
        protected virtual void
            WithUsingScope
            (
            ExcelFile XlsPembeM,
            int SubloopLabel,
            TChartErrorBars MyInstanceType,
            TChartErrorBars TypeCaller)
        {
        }

        /// <summary>
        /// Writes each stored per-point entry under its own key, then always writes the series-wide
        /// entry under key -1, overwriting any value already there.
        /// </summary>
        protected void AddToEnd(TSeriesOptionsList option)
        {
            if (ImplFlags != null)
            {
                foreach (VaryByResource xs in ImplFlags.GoChain)
                {
                    // The key range check makes the int cast below lossless; null entries and
                    // negative keys are skipped.
                    if (xs != null && xs.RxNumber >= 0 && xs.RxNumber < int.MaxValue)
                        option[(int)xs.RxNumber] = NewCombGuid(BeginAbortCopy(), (int)xs.RxNumber, xs);
                }
            }

            option[-1] = TestAmbiguous();
        }

        /// <summary>
        /// Series-wide fill and line share QuestionMark through AfterInstall, in the same way
        /// per-point entries share ReturnVariable.
        /// </summary>
        protected virtual void CountChunks(ChartSeriesOptions cso)
        {
            RegisterArea(cso, ref QuestionMark);
            GetRegions(cso, ref QuestionMark);
        }

        #endregion



        #region Aux Stuff

        #region Set

        /// <summary>
        /// Rebuilds one point's options from its VaryByResource; each part is null when that part
        /// was absent on import, apart from the misc options, which are always created.
        /// </summary>
        private ChartSeriesOptions
            NewCombGuid
            (
            bool noMatch,
            int relative,
            VaryByResource knowntag)
        {
            return ChartSeriesOptions.ParseIf(relative, SerializeList(knowntag.ReturnVariable, knowntag.Microsoft),
                                              RemoveApiKey(knowntag.ReturnVariable), HexToBinary(knowntag.ConcatString),
                                              GetUriString(knowntag.LineVar), EmptyValueTest(noMatch, knowntag), true
                );
        }

        /// <summary>
        /// A null ShapeFill marks the fill as automatic; defaultAutomaticLine carries the
        /// InvertNegativeValues value stored at import.
        /// </summary>
        protected ChartSeriesFillOptions
            SerializeList
            (TObjectProperties targetproperties, bool defaultAutomaticLine)
        {
            if (targetproperties == null) return null;
            return new ChartSeriesFillOptions
                       (targetproperties.ShapeFill, targetproperties.InvertedFill, TestSetByIndex(targetproperties.ShapeFill), defaultAutomaticLine);
        }

        private bool TestSetByIndex(TShapeFill fill)
        {
            return fill == null;
        }

        private bool ClearDirtyFlag(TShapeLine line)
        {
            return line == null;
        }

        protected ChartSeriesLineOptions
            RemoveApiKey(TObjectProperties border)
        {
            if (border == null) return null;
            return new ChartSeriesLineOptions
                (border.ShapeBorder, ClearDirtyFlag(border.ShapeBorder));
        }

        /// <summary>
        /// Null means no pie options; stored values outside 0 to int.MaxValue are written as 0, so
        /// 5000000000 exports as slice distance 0.
        /// </summary>
        protected ChartSeriesPieOptions
            HexToBinary(long? pieOffsetPercentage)
        {
            if (pieOffsetPercentage == null) return null;

            return new ChartSeriesPieOptions
                (pieOffsetPercentage >= 0 && pieOffsetPercentage <= int.MaxValue ? (int)pieOffsetPercentage.Value : 0);
        }

        /// <summary>
        /// Missing border or fill, or a missing line or fill style, sets the matching automatic
        /// flag; the stored size is multiplied by 20.
        /// </summary>
        protected ChartSeriesMarkerOptions
            GetUriString(EffectHelper MarkerProp)
        {
            if (MarkerProp == null) return null;

            TShapeLine line = MarkerProp.LoopContinue == null ? null : MarkerProp.LoopContinue.ShapeBorder;
            TShapeFill marker_fill = MarkerProp.LoopContinue == null ? null : MarkerProp.LoopContinue.ShapeFill;

            TFillStyle fillstyle = marker_fill == null ? null : marker_fill.FillStyle;

            return new ChartSeriesMarkerOptions(
                new ChartLineOptions(line), fillstyle, MarkerProp.InnerList, marker_fill == null || marker_fill.FillStyle == null, line == null || line.LineStyle == null, MarkerProp.RandomPart * 20,
                                              new TUISize(0.0, 0.0), MarkerProp.AvailablePorts
                );
        }

        private ChartSeriesMiscOptions
            EmptyValueTest(bool as_val, VaryByResource cprop)
        {
            return new ChartSeriesMiscOptions(as_val, cprop.WordList, false);
        }



        /// <summary>
        /// Requires PQTermType to be non-null, which ConvertArray checks first. A formula title is
        /// evaluated; literal text is returned as a one-element array and KeyflyState stays null.
        /// </summary>
        private object[]
            AddAsMaster(ExcelFile ChangedMask, int MetadataAware, bool ItemString, out string[] KeyflyState, ref bool OnDeviceNameChanged, bool AskRoot)
        {
            KeyflyState = null;
            if (PQTermType.ElementResult != null)
            {
                bool visible;
                return (object[])
                       AddDevice(PQTermType.ElementResult.LockedToETag, ChangedMask, MetadataAware, ItemString, ref KeyflyState, false, ref OnDeviceNameChanged, AskRoot,
                                 out visible, false);
            }
            else
            {
                return new object[] { PQTermType.PasswordOnlyOk
					};
            }
        }


        /// <summary>
        /// A null formula gives null with SkipTypeLoad false; otherwise evaluation of CreatedMocks
        /// is passed to BsonUndefined.ValidatePath with every flag unchanged.
        /// </summary>
        private static object
            AddDevice(
              SpriteWriter reverseCurrent, ExcelFile ReportFormatted, int OrIsActual, bool StateRun,
            ref string[] TestResultCode, bool ChildNodes, ref bool SortByResponsible,
            bool ParserMap, out bool SkipTypeLoad, bool NullNamedGroup)
        {
            SkipTypeLoad = false;
            if (reverseCurrent == null) return null;
            return BsonUndefined.ValidatePath(reverseCurrent.CreatedMocks, ReportFormatted,
                                          OrIsActual, StateRun, ref TestResultCode, ChildNodes, ref SortByResponsible, ParserMap,
                                          out SkipTypeLoad, NullNamedGroup
                );
        }

        /// <summary>
        /// A formula is evaluated through AddDevice; literal points are expanded by AcceptsHtml,
        /// which leaves bContinue false.
        /// </summary>
        protected static object[]
            CountedWrap(PointData randomSeat, ExcelFile configurationSearch, int Level, bool IsEmptyString, out string[] propGetName,
                ref bool IsOpArrayOrTable, bool FarProperty,
        out bool bContinue)
        {
            bContinue = false;
            propGetName = null;
            if (randomSeat.StateDeleted == null) return null;

            if (randomSeat.AllCommands)
            {
                return (object[])
                       AddDevice(randomSeat.StateDeleted.LockedToETag, configurationSearch, Level, IsEmptyString, ref propGetName, false,
                                 ref IsOpArrayOrTable, FarProperty, out bContinue, false);
            }
            else
            {
                return AcceptsHtml(randomSeat.StateDeleted.ImageType, IsEmptyString, out propGetName);
            }
        }

        /// <summary>
        /// Requires UseCredentials to be non-null; ConvertArray checks this first. Formula kinds
        /// evaluate with the sixth AddDevice flag set to true, unlike the title and data reads.
        /// </summary>
        private object
            RegexRange(ExcelFile MetaResult, int trace_action, bool ShortenNamesCheck, out string[] IsHandled,
                ref bool NewIndexes, bool ScanNamespaceRecords, out bool StringList,
            bool uRatingcount)
        {
            StringList = false;
            IsHandled = null;
            if (UseCredentials.ModuleRef == null) return null;

            switch (UseCredentials.ImageProperty)
            {
                case ThingService.PersistLogs:
                case ThingService.ContentCanvas:
                case ThingService.Runnable:
                    return AddDevice(UseCredentials.ModuleRef.LockedToETag,
                                     MetaResult, trace_action, ShortenNamesCheck, ref IsHandled, true, ref NewIndexes, ScanNamespaceRecords, out StringList, uRatingcount);

                case ThingService.ByValStr:
                    return Logical3(((MyRequestModel)UseCredentials.ModuleRef).GroupWatermark
                         , ShortenNamesCheck, out IsHandled);

                case ThingService.DeviceSubtype:
                    return AcceptsHtml(((InvalidFilter2)UseCredentials.ModuleRef).ImageType
                                 , ShortenNamesCheck, out IsHandled);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Expands index-tagged points into a dense array sized by the last point's index plus one,
        /// assuming ascending indexes. Indexes {0, 2} holding a and c give [a, null, c]: at i = 1
        /// the loop moves to the index-2 point, and 1 &lt; 2 leaves a null.
        /// </summary>
        private static object[] AcceptsHtml(RawFileCopier ismu, bool targetbc, out string[] TOKENS)
        {
            TOKENS = null;
            if (ismu.ReadEncoding == null || ismu.ReadEncoding.Length == 0) return null;

            int LogicalBlock = 0;
            long NonSingleTag = ismu.ReadEncoding[ismu.ReadEncoding.Length - 1].AllMappers + 1L;
            object[] isValue
                = new object[NonSingleTag];

            if (targetbc) TOKENS = new string[NonSingleTag];

            for (int i = 0; i < NonSingleTag; i++)
            {
                // Because the last point has the largest index in ascending input, this loop stops
                // at that point and never runs past the end.
                while (i > ismu.ReadEncoding[LogicalBlock].AllMappers)
                    LogicalBlock++;

                if (i < ismu.ReadEncoding[LogicalBlock].AllMappers)
                {
                    isValue
                        [i] = null;
                }
                else
                {
                    isValue
                        [i] = ismu.ReadEncoding[LogicalBlock].TheCache;
                }

                // Every slot gets the same KeysPerIndex value; the per-point SignInPrompt formats
                // are not read here.
                if (TOKENS != null) TOKENS[i] = ismu.KeysPerIndex;
            }

            return isValue;
        }

        /// <summary>
        /// Same expansion as AcceptsHtml for text points keyed by LastStatus; no formats are
        /// produced, so NewType stays null.
        /// </summary>
        private object[] Logical3(ProxyGenerator MatchUnknownTCompare, bool _OptionalWindowShow, out string[] NewType)
        {
            NewType = null;
            if (MatchUnknownTCompare.BytesRead == null ||
                MatchUnknownTCompare.BytesRead.Length == 0) return null;

            int ServerBlock = 0;
            long MatchIndexes = MatchUnknownTCompare.BytesRead[MatchUnknownTCompare.BytesRead.Length - 1].LastStatus + 1L;
            object[] XpathContext
                = new object[MatchIndexes];
            for (int i = 0; i < MatchIndexes; i++)
            {
                while (i > MatchUnknownTCompare.BytesRead[ServerBlock].LastStatus)
                    ServerBlock++;

                if (i < MatchUnknownTCompare.BytesRead[ServerBlock].LastStatus)
                {
                    XpathContext
                        [i] = null;
                }
                else
                {
                    XpathContext
                        [i] = MatchUnknownTCompare.BytesRead[ServerBlock].ArgList;
                }
            }

            return XpathContext;
        }
        #endregion

        #region Used
        public string CheckTargets(SpriteWriter MockName, ByteEnum MyName, UnknownOption QuotedItemType)
        {
            // A null formula gives an empty string, not null.
            if (MockName != null) return NoopPublisher.ResetLine(MockName.CreatedMocks, 0, 0, MyName, QuotedItemType);
            return "";
        }

        #endregion

        #endregion
    }






    /// <summary>
    /// List of FlushFn-derived items whose count comes from CONFUSED and whose copies are made
    /// through SubscribeCore.
    /// </summary>
    internal class Installation<T> where T : FlushFn
    {
        #region Fields
        internal readonly List<T> OffExHdlr = new List<T>();
        #endregion

        #region Properties
        public int CONFUSED
        {
            get
            {
                return OffExHdlr.Count;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Each item is copied through IsFromAssembly and cast back to T, so IsFromAssembly must
        /// return an object of the item's own type.
        /// </summary>
        public Installation<T> SubscribeCore()
        {
            Installation<T> OutTypesUtr = new Installation<T>
                ();
            if (OffExHdlr != null)
            {
                for (int i = 0; i < OffExHdlr.Count; i++)
                {
                    OutTypesUtr.OffExHdlr.Add((T)OffExHdlr[i].IsFromAssembly()
                        );
                }
            }

            return OutTypesUtr;
        }

        public T this[int Token]
        {
            get { return OffExHdlr[Token]; }
        }

        public T WrapPong(T WhileToken)
        {
            OffExHdlr.Add(WhileToken);
            return WhileToken;
        }

        /// <summary>
        /// Removes the item at the given position; out-of-range positions throw the List exception.
        /// </summary>
        public void CreateSet(int SerializerType)
        {
            OffExHdlr.RemoveAt(SerializerType);
        }

        #endregion
    }
}
