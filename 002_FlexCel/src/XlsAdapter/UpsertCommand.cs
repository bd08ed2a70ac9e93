/*
 * Holds chart error-bar settings in a stored form and converts them in both directions. AllJobs
 * turns up to two TChartErrorBars into a TargetEndpoint array through PreLoad, mapping each enum
 * to its stored counterpart. RemoveSuffix reverses this: it rebuilds TChartErrorBars with the
 * inverse mappings and puts each on the series as horizontal or vertical error bars. CreateMany
 * copies the entries into another instance. Each event override passes its notification to the
 * base, then to every stored entry, then to the MaxDataSize chain when the whole chain is present.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal abstract class UpsertCommand : FakeChrome
    {
        #region Variables
        /// <summary>
        /// Stored error-bar entries, at most two as filled by AllJobs; null when there are none.
        /// </summary>
        internal TargetEndpoint[] MaxLocal;
        internal SearchPane MaxDataSize;
        #endregion

        #region Protected
        /// <summary>
        /// The target must be an UpsertCommand, or the cast throws. Base fields are copied first,
        /// then this class's own fields.
        /// </summary>
        public override void CreateMany(ColdObservable ButtonWidget)
        {
            base.CreateMany(ButtonWidget);
            UpsertCommand Dest = (UpsertCommand)ButtonWidget;

            // A fresh array is built so the target never shares the source's array. Null slots
            // stay null in the copy.
            if (MaxLocal != null)
            {
                Dest.MaxLocal = new TargetEndpoint[MaxLocal.Length];
                for (int i = 0; i < MaxLocal.Length; i++)
                {
                    if (MaxLocal[i] != null)
                    {
                        Dest.MaxLocal[i] = MaxLocal[i].OpenMaster();
                    }
                }
            }

            if (MaxDataSize != null) Dest.MaxDataSize = MaxDataSize.CheckText();
        }


        /// <summary>
        /// Rebuilds live error bars from the stored entries. Each entry's UNCHECKED value picks the
        /// horizontal or the vertical property, so when two entries share a direction, the later
        /// one replaces the earlier.
        /// </summary>
        protected override void RemoveSuffix(ChartSeries EmployerIds, ExcelFile AdapterType, int JsonConvert, TriggerBuilder UrlPrefix, OrderPlaced ClientState)
        {
            base.RemoveSuffix(EmployerIds, AdapterType, JsonConvert, UrlPrefix, ClientState);
            if (MaxLocal != null && MaxLocal.Length > 0)
            {
                foreach (TargetEndpoint ch in MaxLocal)
                {
                    if (ch != null)
                    {
                        // A stored border becomes a new ChartLineOptions; without one, the error
                        // bars get null line options.
                        ChartLineOptions BarBorder = ch.AccountName != null && ch.AccountName.ShapeBorder != null ?
                            new ChartLineOptions(ch.AccountName.ShapeBorder.Clone()): null;

                        // MarkMapRaw is the value IncludeModule stores for Horizontal, so every
                        // other value is treated as vertical.
                        if (ch.UNCHECKED == ObjectMaths.MarkMapRaw)
                        {
                            // FormattedText holds the negation of IsTShaped, so negating it again
                            // restores the original flag. The custom plus and minus data each go
                            // through ShouldFlatten for the text and OnPause for the values.
                            EmployerIds.HorizontalErrorBars = new TChartErrorBars(TChartErrorBarDirection.Horizontal,
                                StopTimer(ch.PollDelay),
                                Without(ch.RestorePending),
                                !ch.FormattedText,
                                ch.InitMap,
                                BarBorder,
                                ShouldFlatten(ch.ProviderPrompt, UrlPrefix, ClientState),
                                OnPause(ch.ProviderPrompt, AdapterType, JsonConvert),
                                ShouldFlatten(ch.Biography, UrlPrefix, ClientState),
                                OnPause(ch.Biography, AdapterType, JsonConvert));

                        }
                        else
                        {
                            EmployerIds.VerticalErrorBars = new TChartErrorBars(TChartErrorBarDirection.Vertical,
                                 StopTimer(ch.PollDelay),
                                Without(ch.RestorePending),
                                !ch.FormattedText,
                                ch.InitMap,
                                BarBorder,
                                ShouldFlatten(ch.ProviderPrompt, UrlPrefix, ClientState),
                                OnPause(ch.ProviderPrompt, AdapterType, JsonConvert),
                                ShouldFlatten(ch.Biography, UrlPrefix, ClientState),
                                OnPause(ch.Biography, AdapterType, JsonConvert));


                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces any earlier entries. MaxLocal is cleared first, so when both error-bar
        /// arguments are null it stays null and the old entries are dropped.
        /// </summary>
        protected override void AllJobs(ExcelFile HasFixedSize, int Topics, TChartErrorBars SubCategory, TChartErrorBars InsertBanner)
        {
            base.AllJobs(HasFixedSize, Topics, SubCategory, InsertBanner);
            MaxLocal = null;

            int Len;

            // The array is sized to the number of non-null arguments. For example, with
            // SubCategory null and InsertBanner set, Len is 1 and InsertBanner's entry goes to
            // index 0.
            if (SubCategory != null)
            {
                if (InsertBanner != null) Len = 2;
                else Len = 1;
            }
            else if (InsertBanner != null) Len = 1;
            else return;

            MaxLocal = new TargetEndpoint[Len];

            // CurItem moves forward only for arguments that are present, which keeps the array
            // free of gaps; SubCategory always comes before InsertBanner.
            int CurItem =  0;
            if (SubCategory != null)
            {
                MaxLocal[CurItem] = PreLoad(HasFixedSize, Topics, SubCategory);
                CurItem++;
            }

            if (InsertBanner != null)
            {
                MaxLocal[CurItem] = PreLoad(HasFixedSize, Topics, InsertBanner);
                CurItem++;
            }
        }
        #endregion
        #region Private
        /// <summary>
        /// Converts one TChartErrorBars into its stored form field by field, using the mapping
        /// helpers below.
        /// </summary>
        private TargetEndpoint PreLoad(ExcelFile SomeBool, int MockTaskItems, TChartErrorBars UsingToken)
        {
            TargetEndpoint result = new TargetEndpoint();
            result.UNCHECKED = IncludeModule(UsingToken.Direction);
            result.PollDelay = TestPointQuery(UsingToken.BarType);
            result.RestorePending = ReadConstant(UsingToken.ErrorType);
            // Stored as the negation of IsTShaped; RemoveSuffix negates it back.
            result.FormattedText = !UsingToken.IsTShaped;
            result.InitMap = UsingToken.NumValue;

            // Line settings are kept only when both LineOptions and its Line exist. Otherwise
            // AccountName is not touched.
            if (UsingToken.LineOptions != null && UsingToken.LineOptions.Line != null) 
            {
                AsUInt64Test(ref result.AccountName);
                result.AccountName.ShapeBorder = UsingToken.LineOptions.Line.Clone();
            }
            // The plus and minus custom data are stored separately. Either one may end up null
            // when the error bars have no custom data for that side.
            result.ProviderPrompt = TryModify(SomeBool, MockTaskItems, UsingToken.CustomDefPlus, UsingToken.CustomValuesPlus);
            result.Biography = TryModify(SomeBool, MockTaskItems, UsingToken.CustomDefMinus, UsingToken.CustomValuesMinus);
            return result;
        }

        private IndexInfo TryModify(ExcelFile IsVector, int ScriptArgs, string Int64Value, object[] WriteCount2)
        {
            // With an empty or null definition and no values, there is nothing to store, so null
            // is returned. ShouldFlatten and OnPause later turn that null back into null.
            if (string.IsNullOrEmpty(Int64Value) && WriteCount2 == null) return null;
            return GetFakeUsers(IsVector, ScriptArgs, Int64Value, WriteCount2, null);
        }


        /// <summary>
        /// Maps the error type to its stored code; Without does the reverse.
        /// </summary>
        private ErrorCodeProc ReadConstant(TChartErrorBarErrorType IsWildcard)
        {
            switch (IsWildcard)
            {
                case TChartErrorBarErrorType.Percentage:
                    return ErrorCodeProc.FamORAssem;
                case TChartErrorBarErrorType.FixedValue:
                    return ErrorCodeProc.FirstChild;
                case TChartErrorBarErrorType.StdDev:
                    return ErrorCodeProc.RootType;
                case TChartErrorBarErrorType.Custom:
                    return ErrorCodeProc.ToolbarTop;
                case TChartErrorBarErrorType.StdErr:
                    return ErrorCodeProc.OverrideOnly;
                // None and unknown types are stored as ToolbarTop, so Without reads them back as
                // Custom rather than None.
                case TChartErrorBarErrorType.None:
                default:
                    return ErrorCodeProc.ToolbarTop;
            }
        }


        /// <summary>
        /// None and Both share the stored value Reflect, so StopTimer reads a stored None back as
        /// Both.
        /// </summary>
        private NullableValues TestPointQuery(TChartErrorBarBarType ClrType)
        {
            switch (ClrType)
            {
                case TChartErrorBarBarType.None:
                    return NullableValues.Reflect;
                case TChartErrorBarBarType.Both:
                    return NullableValues.Reflect;
                case TChartErrorBarBarType.Plus:
                    return NullableValues.ShopContent;
                case TChartErrorBarBarType.Minus:
                    return NullableValues.FakeDnsDescr;
                default:
                    return NullableValues.Reflect;
            }
        }

        /// <summary>
        /// Only Horizontal gets MarkMapRaw; every other direction is stored as LeftButton.
        /// </summary>
        private ObjectMaths IncludeModule(TChartErrorBarDirection StrokeText)
        {
            if (StrokeText == TChartErrorBarDirection.Horizontal) return ObjectMaths.MarkMapRaw;
            return ObjectMaths.LeftButton;
        }

        private string ShouldFlatten(IndexInfo DataForSpan, TriggerBuilder CreatingStream, OrderPlaced MediaPath)
        {
            // Returns null when there is no stored data or no RequestContext, so the rebuilt error
            // bars carry no custom definition for that side.
            if (DataForSpan == null || DataForSpan.RequestContext == null) return null;
            return GetDoubleSign(DataForSpan.RequestContext.ManualEncoding, CreatingStream, MediaPath);
        }

        private object[] OnPause(IndexInfo MINUTE, ExcelFile ErrorStream, int PrecedingQuery)
        {
            if (MINUTE == null) return null;
            string[] ret;
            bool Adjusted;
            bool Unused = false;
            // Only the returned values are used. The out text array and both flags are discarded.
            return IsHtmlResponse(MINUTE, ErrorStream, PrecedingQuery, false, out ret, ref Unused, true, out Adjusted);
        }

        /// <summary>
        /// Values outside the three known cases give None.
        /// </summary>
        private TChartErrorBarBarType StopTimer(NullableValues IsXrds)
        {
            switch (IsXrds)
            {
                case NullableValues.Reflect:
                    return TChartErrorBarBarType.Both;
                case NullableValues.FakeDnsDescr:
                    return TChartErrorBarBarType.Minus;
                case NullableValues.ShopContent:
                    return TChartErrorBarBarType.Plus;
                default:
                    return TChartErrorBarBarType.None;
            }
        }

        /// <summary>
        /// The inverse of ReadConstant; unknown codes give None.
        /// </summary>
        private TChartErrorBarErrorType Without(ErrorCodeProc ApprovedScope)
        {
            switch (ApprovedScope)
            {
                case ErrorCodeProc.ToolbarTop:
                    return TChartErrorBarErrorType.Custom;
                case ErrorCodeProc.FirstChild:
                    return TChartErrorBarErrorType.FixedValue;
                case ErrorCodeProc.FamORAssem:
                    return TChartErrorBarErrorType.Percentage;
                case ErrorCodeProc.RootType:
                    return TChartErrorBarErrorType.StdDev;
                case ErrorCodeProc.OverrideOnly:
                    return TChartErrorBarErrorType.StdErr;
                default:
                    return TChartErrorBarErrorType.None;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Each range notification goes to the base first, then to every non-null entry, then to
        /// the MaxDataSize chain. That chain is reached only when MaxDataSize, its MainWindow and
        /// its PackagesFile are all non-null.
        /// </summary>
        internal override void BeforeTest(TXlsCellRange HandlerDef, int KeyContainer, int TopExpression, TConditionalFormatList ZOrder)
        {
            base.BeforeTest(HandlerDef, KeyContainer, TopExpression, ZOrder);
            if (MaxLocal != null)
            {
                foreach (TargetEndpoint a in MaxLocal) if (a != null) a.LockToETag(HandlerDef, KeyContainer, TopExpression, ZOrder);
            }

            // Each link is checked in turn because any of MaxDataSize, MainWindow or PackagesFile
            // may be absent.
            if (MaxDataSize != null && MaxDataSize.MainWindow != null && MaxDataSize.MainWindow.PackagesFile != null) MaxDataSize.MainWindow.PackagesFile.OnGetPing(HandlerDef, KeyContainer, TopExpression, ZOrder);
        }

        internal override void UpdateStates(TXlsCellRange IsCData, int PreRequest, int CountyName, TConditionalFormatList ChildSpaces)
        {
            base.UpdateStates(IsCData, PreRequest, CountyName, ChildSpaces);
            if (MaxLocal != null)
            {
                foreach (TargetEndpoint a in MaxLocal) if (a != null) a.DrawShadow(IsCData, PreRequest, CountyName, ChildSpaces);
            }

            if (MaxDataSize != null && MaxDataSize.MainWindow != null && MaxDataSize.MainWindow.PackagesFile != null) MaxDataSize.MainWindow.PackagesFile.ColumnBlob(IsCData, PreRequest, CountyName, ChildSpaces);
        }

        internal override void ArraySByte(string FakeEvents, string Restaurants)
        {
            base.ArraySByte(FakeEvents, Restaurants);
            if (MaxLocal != null)
            {
                foreach (TargetEndpoint a in MaxLocal) if (a != null) a.InsertOrMerge(FakeEvents, Restaurants);
            }

            if (MaxDataSize != null && MaxDataSize.MainWindow != null && MaxDataSize.MainWindow.PackagesFile != null) MaxDataSize.MainWindow.PackagesFile.TransformLock(FakeEvents, Restaurants);
        }

        internal override void OpenStream(TConditionalFormatList MaximumItems)
        {
            base.OpenStream(MaximumItems);
            if (MaxLocal != null)
            {
                foreach (TargetEndpoint a in MaxLocal) if (a != null) a.Route0(MaximumItems);
            }

            if (MaxDataSize != null && MaxDataSize.MainWindow != null && MaxDataSize.MainWindow.PackagesFile != null) MaxDataSize.MainWindow.PackagesFile.Delete5(MaximumItems);
        }

        internal override void GetAtIndex()
        {
            base.GetAtIndex();
            if (MaxLocal != null)
            {
                foreach (TargetEndpoint a in MaxLocal) if (a != null) a.RemoveItem();
            }

            if (MaxDataSize != null && MaxDataSize.MainWindow != null && MaxDataSize.MainWindow.PackagesFile != null) MaxDataSize.MainWindow.PackagesFile.PutCodePage();
        }

        internal override void AsInt32Test(int IndexValue, int DatabaseReset, TConditionalFormatList ServerVariable)
        {
            base.AsInt32Test(IndexValue, DatabaseReset, ServerVariable);
            if (MaxLocal != null)
            {
                foreach (TargetEndpoint a in MaxLocal) if (a != null) a.TransformText(IndexValue, DatabaseReset, ServerVariable);
            }

            if (MaxDataSize != null && MaxDataSize.MainWindow != null && MaxDataSize.MainWindow.PackagesFile != null) MaxDataSize.MainWindow.PackagesFile.DrawPixbuf(IndexValue, DatabaseReset, ServerVariable);
        }

        /// <summary>
        /// Returns true at the first part that reports true: base, then the entries, then the
        /// MaxDataSize chain. Later checks are skipped.
        /// </summary>
        internal override bool StartImmCoord()
        {
            if (base.StartImmCoord()) return true;

            if (MaxLocal != null)
            {
                foreach (TargetEndpoint a in MaxLocal) if (a.FromJsonBytes()) return true;
            }

            if (MaxDataSize != null && MaxDataSize.MainWindow != null && MaxDataSize.MainWindow.PackagesFile != null && MaxDataSize.MainWindow.PackagesFile.IntParse()) return true;

            return false;
        }
        #endregion
    }
}
