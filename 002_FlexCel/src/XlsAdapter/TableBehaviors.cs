/*
 * Abstract base for a chart series that converts between a public ChartSeries description and
 * internal parts: the title in MaximumAge, the values in IdName, the categories in PixDock, and
 * the per-point options in LoopLocalsVar. Hashing and MethodOpened are not set here, but they are
 * copied and notified like the others. Rebase reads a ChartSeries into these fields, and
 * NoLayoutsTest builds a new ChartSeries back from them. The override hooks first call the base
 * class and then forward the same arguments to each part that is not null, in a fixed order.
 * Subclasses supply the series-wide options, error bars and extra output through the abstract and
 * virtual members.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;



namespace FlexCel.XlsAdapter
{
    internal abstract class TableBehaviors : GuidGenerator
    {
        internal ClassWithArray PixDock;
        internal MapObserver IdName;
        internal StringLower Hashing;
        internal OverlayBlendOp MethodOpened;
        internal ArgbFixture LoopLocalsVar;


        /// <summary>
        /// Copies each non-null part into the target through a cast, so the target must be a
        /// TableBehaviors or the cast throws. Parts that are null here are left as they are on the
        /// target.
        /// </summary>
        public override void GetNextHi(GuidGenerator BusyToolTip)
        {
            base.GetNextHi(BusyToolTip);
            if (PixDock != null) ((TableBehaviors)BusyToolTip).PixDock = PixDock.Donate();
            if (IdName != null) ((TableBehaviors)BusyToolTip).IdName = IdName.ToScalarArray();
            if (Hashing != null) ((TableBehaviors)BusyToolTip).Hashing = Hashing.HeaderMotion();
            if (MethodOpened != null) ((TableBehaviors)BusyToolTip).MethodOpened = MethodOpened.TryHandleCopy();
            if (LoopLocalsVar != null) ((TableBehaviors)BusyToolTip).LoopLocalsVar = LoopLocalsVar.PlusRegister2();
        }

        /// <summary>
        /// Each hook below calls the base class first, then each non-null part in the order
        /// PixDock, IdName, Hashing, MethodOpened.
        /// </summary>
        internal override void BaseTestMethod(TXlsCellRange Matching, int ReflectionName, int AuthorizeLabel, HorzJoinRec EmptySubject)
        {
            base.BaseTestMethod(Matching, ReflectionName, AuthorizeLabel, EmptySubject);
            if (PixDock != null) PixDock.OpenStream(Matching, ReflectionName, AuthorizeLabel, EmptySubject);
            if (IdName != null) IdName.SelectTrigger(Matching, ReflectionName, AuthorizeLabel, EmptySubject);
            if (Hashing != null) Hashing.AddInstance(Matching, ReflectionName, AuthorizeLabel, EmptySubject);
            if (MethodOpened != null) MethodOpened.RShiftInteger(Matching, ReflectionName, AuthorizeLabel, EmptySubject);
        }

        internal override void SaveSession(TXlsCellRange BTreeLocations, int CounterName, int LogDate, HorzJoinRec IsOverridable)
        {
            base.SaveSession(BTreeLocations, CounterName, LogDate, IsOverridable);
            if (PixDock != null) PixDock.NextLong(BTreeLocations, CounterName, LogDate, IsOverridable);
            if (IdName != null) IdName.IsSize(BTreeLocations, CounterName, LogDate, IsOverridable);
            if (Hashing != null) Hashing.MakeVisible(BTreeLocations, CounterName, LogDate, IsOverridable);
            if (MethodOpened != null) MethodOpened.TestUnsetTwice(BTreeLocations, CounterName, LogDate, IsOverridable);
        }

        internal override void ParseInt(string SpaWaxing, string RetrieveRowKey)
        {
            base.ParseInt(SpaWaxing, RetrieveRowKey);
            if (PixDock != null) PixDock.CreateMenu(SpaWaxing, RetrieveRowKey);
            if (IdName != null) IdName.GetPrecedence(SpaWaxing, RetrieveRowKey);
            if (Hashing != null) Hashing.FileModified(SpaWaxing, RetrieveRowKey);
            if (MethodOpened != null) MethodOpened.UpdatePosition(SpaWaxing, RetrieveRowKey);
        }

        internal override void GetStartOffset(HorzJoinRec LastCheckpoint)
        {
            base.GetStartOffset(LastCheckpoint);
            if (PixDock != null) PixDock.ReadyForText(LastCheckpoint);
            if (IdName != null) IdName.GetBufferSize(LastCheckpoint);
            if (Hashing != null) Hashing.SerializeList(LastCheckpoint);
            if (MethodOpened != null) MethodOpened.TryAppend(LastCheckpoint);
        }

        internal override void FilterEndpoint()
        {
            base.FilterEndpoint();
            if (PixDock != null) PixDock.WrapperTest();
            if (IdName != null) IdName.WriteOutput();
            if (Hashing != null) Hashing.CastAndInvoke();
            if (MethodOpened != null) MethodOpened.RemoveHistory();
        }

        internal override void LookupToken(int ShowRoot, int ScanAndOrder, HorzJoinRec IsSentinel)
        {
            base.LookupToken(ShowRoot, ScanAndOrder, IsSentinel);
            if (PixDock != null) PixDock.BracesInQuotes(ShowRoot, ScanAndOrder, IsSentinel);
            if (IdName != null) IdName.IncludeType(ShowRoot, ScanAndOrder, IsSentinel);
            if (Hashing != null) Hashing.PathIsRoot(ShowRoot, ScanAndOrder, IsSentinel);
            if (MethodOpened != null) MethodOpened.GetReference(ShowRoot, ScanAndOrder, IsSentinel);
        }

        /// <summary>
        /// Returns true as soon as the base class or any non-null part returns true. Parts later in
        /// the chain are then not asked at all.
        /// </summary>
        internal override bool DeleteTestCase()
        {
            if (base.DeleteTestCase())
                return true;
            if (PixDock != null && PixDock.ReadStringAt())
                return true;
            if (IdName != null && IdName.AddCalendar())
                return true;
            if (Hashing != null && Hashing.RenewLease())
                return true;
            if (MethodOpened != null && MethodOpened.SeqToArray())
                return true;
            return false;
        }

        /// <summary>
        /// Rebuilds the series from UserMapper, which must not be null. The title is reset to null
        /// first, so a source without a title leaves no old title behind. A trimmed title that
        /// starts with "=" is stored as a formula built by SetNewTime: " =Sheet1!A1" becomes a
        /// formula, while "Sales" is kept as literal text in GetNameButton. IdName is always
        /// rebuilt, so it is never null after this call.
        /// </summary>
        public override void Rebase(ExcelFile SpriteImage, int IListProperty, ChartSeries UserMapper, int IsInMemberBody)
        {
            MaximumAge = null;
            if (UserMapper.TitleDefinition != null)
            {
                MaximumAge = new CompiledScript();
                if (UserMapper.TitleDefinition.Trim().StartsWith("="))
                {
                    MaximumAge.EndNodeDict = new StringLower();
                    MaximumAge.EndNodeDict.BInheritHandle = SetNewTime(SpriteImage, IListProperty, UserMapper.TitleDefinition);
                }
                else
                {
                    MaximumAge.GetNameButton = UserMapper.TitleDefinition;
                }
            }
            IdName = FormatLines(SpriteImage, IListProperty, UserMapper.DataDefinition, UserMapper.DataValues, UserMapper.DataFormats);
            PixDock = null;
            // A categories definition takes precedence over literal category values. When neither
            // is given, PixDock stays null.
            if (!String.IsNullOrEmpty(UserMapper.CategoriesDefinition))
            {
                PixDock = new ClassWithArray(BaseObject.SymKeyMap);
                PixDock.ColumnPriority = new PushNegation();
                ((PushNegation)PixDock.ColumnPriority).Fileid = new CountDownLatch();
                PixDock.ColumnPriority.BInheritHandle = SetNewTime(SpriteImage, IListProperty, UserMapper.CategoriesDefinition);
            }
            else if (UserMapper.CategoriesValues != null)
            {
                // The PaserBoolean result picks the category storage. When true, each value is
                // converted like a data value (with the workbook's 1904 date setting) and kept
                // with its format. Otherwise each value is stored as a label from GetSecondaries,
                // with no format.
                if (TextMarker.PaserBoolean(UserMapper.CategoriesValues))
                {
                    PixDock = new ClassWithArray(BaseObject.TimeDateStamp);
                    PixDock.ColumnPriority = new PushNegation();
                    PushNegation p = (PushNegation)PixDock.ColumnPriority;
                    p.Fileid = new CountDownLatch();
                    p.Fileid.FdLiteral = new CommitsSample[UserMapper.CategoriesValues.Length];
                    // Each point records its own position i, so CanPaste can later rebuild a dense
                    // array from it.
                    for (int i = 0; i < UserMapper.CategoriesValues.Length; i++)
                    {
                        p.Fileid.FdLiteral[i] = new CommitsSample();
                        p.Fileid.FdLiteral[i].CommitIdIndex = i;
                        p.Fileid.FdLiteral[i].ViewPath = TExcelTypes.ConvertToAllowedObject(UserMapper.CategoriesValues[i], SpriteImage.OptionsDates1904);
                        // The format goes on the matching category point; i must be within the
                        // category formats array.
                        if (UserMapper.CategoriesFormats != null && UserMapper.CategoriesFormats.Length > i)
                        {
                            p.Fileid.FdLiteral[i].TheAddress = UserMapper.CategoriesFormats[i];
                        }
                    }
                }
                else if (UserMapper.CategoriesValues != null)
                {
                    // Label points record their position in SkillMode, which SetHintedControlSize
                    // uses to rebuild the array.
                    PixDock = new ClassWithArray(BaseObject.BitNot);
                    PixDock.ColumnPriority = new StringLower();
                    StringLower t = (StringLower)PixDock.ColumnPriority;
                    t.CredUi32 = new FirstChrome();
                    t.CredUi32.CurToken = new MonoSymbolFile[UserMapper.CategoriesValues.Length];
                    for (int i = 0; i < UserMapper.CategoriesValues.Length; i++)
                    {
                        t.CredUi32.CurToken[i] = new MonoSymbolFile();
                        t.CredUi32.CurToken[i].SkillMode = i;
                        t.CredUi32.CurToken[i].LabelWidth = CustomLanguage.GetSecondaries(UserMapper.CategoriesValues[i]);
                    }
                }
            }

		    if (UserMapper.Options != null) BoolConst(UserMapper.Options);

		    // Error bars are handed to a virtual hook that does nothing in this class.
		    IsSymlink(SpriteImage, IListProperty, UserMapper.HorizontalErrorBars, UserMapper.VerticalErrorBars);

            // A negative IsInMemberBody keeps the current ReadSide and JoinOuter. For example, -1
            // changes nothing, and 3 sets both to 3.
            if (IsInMemberBody >= 0)
            {
                ReadSide = IsInMemberBody;
                JoinOuter = IsInMemberBody;
            }
		}

        /// <summary>
        /// Builds the values part. A non-empty definition is stored as a formula and sets
        /// IsInChange to true. Otherwise the literal values are stored one point each with
        /// IsInChange set to false. If both are missing, the result holds neither a formula nor a
        /// point array.
        /// </summary>
        internal static MapObserver FormatLines(ExcelFile OutputProp, int AdditionalKeys, string EmptyGuid, object[] RegexType, string[] RotationZ)
        {
            MapObserver Result = new MapObserver();
            Result.PageBlobSize = new PushNegation();
            Result.PageBlobSize.Fileid = new CountDownLatch();

            if (!String.IsNullOrEmpty(EmptyGuid))
            {
                Result.PageBlobSize.BInheritHandle = SetNewTime(OutputProp, AdditionalKeys, EmptyGuid);
                Result.IsInChange = true;
            }
            else if (RegexType != null)
            {
                Result.IsInChange = false;
                Result.PageBlobSize.Fileid.FdLiteral = new CommitsSample[RegexType.Length];
                for (int i = 0; i < RegexType.Length; i++)
                {
                    Result.PageBlobSize.Fileid.FdLiteral[i] = new CommitsSample();
                    Result.PageBlobSize.Fileid.FdLiteral[i].CommitIdIndex = i;
                    Result.PageBlobSize.Fileid.FdLiteral[i].ViewPath = TExcelTypes.ConvertToAllowedObject(RegexType[i], OutputProp.OptionsDates1904);
                    // Any converted value that is not a Double becomes 0.0. A text value, for
                    // example, ends up as 0.0 in the stored points.
                    if (!(Result.PageBlobSize.Fileid.FdLiteral[i].ViewPath is Double))
                        Result.PageBlobSize.Fileid.FdLiteral[i].ViewPath = 0.0;
                   
                    // A formats array shorter than the values leaves the later points without a
                    // format.
                    if (RotationZ != null && RotationZ.Length > i)
                    {
                        Result.PageBlobSize.Fileid.FdLiteral[i].TheAddress = RotationZ[i];
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Converts the options list into internal per-point entries. Null entries are skipped. Key
        /// -1 holds the series-wide options and goes to AllAssetsEqual instead of a point entry.
        /// LoopLocalsVar is replaced even when the list yields no entries; it then holds an empty
        /// array.
        /// </summary>
        private void BoolConst(TSeriesOptionsList CreatedType)
        {
            List<RequiresEx> Indexes = new List<RequiresEx>();
            foreach (KeyValuePair<int, ChartSeriesOptions> kvp in CreatedType)
            {
                if (kvp.Value == null) continue;
                if (kvp.Key == -1)
                {
                    AllAssetsEqual(kvp.Value);
                    continue;
                }

                Indexes.Add(new RequiresEx());
                RequiresEx ci = Indexes[Indexes.Count - 1];
                ci.NdProperty = kvp.Key;

                // The fill and line steps both pass the same ci.OnlyNancy by reference.
                // MakeOptions only creates it when it is null, so both results land on one object.
                ReadEntryPoint(kvp.Value, ref ci.OnlyNancy);
                GetSetting1(kvp.Value, ci);
                ValidateBytes(kvp.Value, ref ci.OnlyNancy);

                GetCompilation(kvp.Value, ci);
                AddSibling(kvp.Value, ref ci.NegPattern);
                EnumeratorTest(kvp.Value, ci);
            }
            
			LoopLocalsVar = new ArgbFixture();
            LoopLocalsVar.TrialsCount = Indexes.ToArray();
        }

        /// <summary>
        /// The invert flag is copied only when fill options exist. Otherwise Tentative keeps its
        /// default.
        /// </summary>
        private static void GetSetting1(ChartSeriesOptions PingWindow, RequiresEx Bodytype)
        {
            if (PingWindow.FillOptions != null) Bodytype.Tentative = PingWindow.FillOptions.InvertNegativeValues;
        }

        /// <summary>
        /// The smoothed-lines setting is passed to the abstract GetDataForSlot rather than stored
        /// per point.
        /// </summary>
        private void EnumeratorTest(ChartSeriesOptions SitePrecedence, RequiresEx TabIndex)
        {
            if (SitePrecedence.MiscOptions != null)
            {
                TabIndex.AngleValue = SitePrecedence.MiscOptions.Bubbles3D;
                GetDataForSlot(SitePrecedence.MiscOptions.SmoothedLines);
            }
        }

        /// <summary>
        /// Builds marker data only when marker options are present, cloning the fill and line. A
        /// fill of type TNoFill gets false as its first constructor argument. The size is stored
        /// divided by 20, and SetText multiplies it by 20 again: 100 is stored as 5 and read back
        /// as 100.
        /// </summary>
        protected static void AddSibling(ChartSeriesOptions VersionFile, ref MemberGetter IsInProgress)
        {
            if (VersionFile.MarkerOptions != null)
            {
                IsInProgress = new MemberGetter();
                MakeOptions(ref IsInProgress.RepeatPattern);

                if (VersionFile.MarkerOptions.Fill != null)
                {
                    IsInProgress.RepeatPattern.CharPos = new TShapeFill(!(VersionFile.MarkerOptions.Fill is FlexCel.Core.TNoFill), VersionFile.MarkerOptions.Fill.Clone());
                }
                if (VersionFile.MarkerOptions.LineFormat != null && VersionFile.MarkerOptions.LineFormat.Line != null)
                {
                    IsInProgress.RepeatPattern.ResourceDir = VersionFile.MarkerOptions.LineFormat.Line.Clone();
                }
                IsInProgress.Coefficient = VersionFile.MarkerOptions.MarkerType;
                IsInProgress.OutputValues = VersionFile.MarkerOptions.MarkerSize / 20;
                IsInProgress.BReserved = VersionFile.MarkerOptions.AutomaticShape;
            }
        }

        /// <summary>
        /// Only a slice distance above 0 is stored. Zero or a negative value leaves ScoreProperty
        /// as it was, and ReadCallback then returns null if it is still null.
        /// </summary>
        private static void GetCompilation(ChartSeriesOptions PropertyFunc, RequiresEx CurrentVal)
        {
            if (PropertyFunc.PieOptions != null && PropertyFunc.PieOptions.SliceDistance > 0)
            {
                CurrentVal.ScoreProperty = PropertyFunc.PieOptions.SliceDistance;
            }
        }

        /// <summary>
        /// Line options create the shared properties object even when no line is set, so the object
        /// can exist with an empty border.
        /// </summary>
        private static void ValidateBytes(ChartSeriesOptions Expando, ref TObjectProperties ExampleText)
        {
            if (Expando.LineOptions != null)
            {
                MakeOptions(ref ExampleText);
                if (Expando.LineOptions.Line != null)
                {
                    ExampleText.ShapeBorder = Expando.LineOptions.Line.Clone();
                }
            }
        }

        /// <summary>
        /// The inverted fill and the normal fill are cloned, so later edits to the source options
        /// don't reach the stored copies.
        /// </summary>
        private static void ReadEntryPoint(ChartSeriesOptions SchedulerName, ref TObjectProperties IsOver9000)
        {
            if (SchedulerName.FillOptions != null)
            {
                MakeOptions(ref IsOver9000);
                if (SchedulerName.FillOptions.InvertedFill != null)
                {
                    IsOver9000.LastBottom = SchedulerName.FillOptions.InvertedFill.Clone();
                }
                if (SchedulerName.FillOptions.Fill != null)
                {
                    IsOver9000.CharPos = SchedulerName.FillOptions.Fill.Clone();
                }
            }
        }

        /// <summary>
        /// Creates the object and its nested shape options only when the reference is null.
        /// Repeated calls keep the first object, which is what lets several readers add to one
        /// instance.
        /// </summary>
        public static void MakeOptions(ref TObjectProperties OpenIdChannel)
        {
            if (OpenIdChannel != null) return;
            OpenIdChannel = new TObjectProperties();
            OpenIdChannel.TcpPortJson = new TShapeProperties();
            OpenIdChannel.TcpPortJson.ShapeOptions = new TShapeOptionList();
        }

        /// <summary>
        /// Builds a new ChartSeries from the stored parts. ZipFileName controls whether definition
        /// strings are filled, and CurrentObject controls whether evaluated values are filled.
        /// IsLiteral is passed by reference through the title, values and categories calls, so each
        /// call starts from what the previous one left.
        /// </summary>
        public override ChartSeries NoLayoutsTest(ExcelFile UseCheckpoints, FakeObject IntegralSets, int InnerValidator, bool ZipFileName, bool CurrentObject, bool YieldToken, double OnlyInC, IgnoredRoute AllValues, bool PublishedDate, int ConditionType)
        {
            ChartSeries Result = new ChartSeries();
            bool IsLiteral = true;
            if (MaximumAge != null)
            {
                if (ZipFileName)
                {
                    if (MaximumAge.EndNodeDict != null)
                        Result.TitleDefinition = Unassign(MaximumAge.EndNodeDict.BInheritHandle, IntegralSets, AllValues);
                    else
                        Result.TitleDefinition = MaximumAge.GetNameButton;
                }

                if (CurrentObject)
                {
                    string[] Format;
                    // ParseReference needs MaximumAge to be non-null, which the enclosing check
                    // guarantees.
                    object[] Value = ParseReference(UseCheckpoints, InnerValidator, true, out Format, ref IsLiteral, PublishedDate);
                    if (Value != null && Value.Length != 0)
                    {
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        // Joins the formatted title parts with single spaces. A part with no
                        // matching format uses an empty format string: for values {1, 2} and
                        // formats {"0.0"}, the second value is formatted with "".
                        for (int i = 0; i < Value.Length; i++)
                        {
                            if (i > 0) sb.Append(' ');
                            string frm = Format == null || i >= Format.Length ? string.Empty : Format[i];
                            TUIColor c = FlexCel.Core.TUIColor.Empty;
                            sb.Append((string)TFlxNumberFormat.ReassignValue(Value[i], frm, ref c, UseCheckpoints, false, "#######"));
                        }
                        Result.TitleValue = sb.ToString();
                    }
                }
            }

            if (IdName != null)
            {
                if (ZipFileName)
                {
                    if (IdName.PageBlobSize != null)
                    {
                        // A series whose values are literal, with no formula, reports a null
                        // DataDefinition.
                        if (IdName.IsInChange)
                            Result.DataDefinition = Unassign(IdName.PageBlobSize.BInheritHandle, IntegralSets, AllValues);
                        else
                            Result.DataDefinition = null;
                    }
                }

                if (CurrentObject)
                {
                    string[] Format;
                    bool DataValuesHidden;
                    Result.DataValues = BoxIfNeeded(IdName, UseCheckpoints, InnerValidator, true, out Format, ref IsLiteral, PublishedDate, out DataValuesHidden);
                    Result.DataFormats = Format;
                    Result.DataValuesHidden = DataValuesHidden;
                }
            }

            if (PixDock != null)
            {
                if (ZipFileName)
                {
                    if (PixDock.ColumnPriority != null)
                    {
                        // Only formula-backed category kinds produce a definition string. The two
                        // literal kinds report null, and any other kind leaves the definition
                        // unset.
                        switch (PixDock.JobStore)
                        {
                            case BaseObject.IoPending:
                            case BaseObject.TestModelJson:
                            case BaseObject.SymKeyMap:
                                Result.CategoriesDefinition = Unassign(PixDock.ColumnPriority.BInheritHandle, IntegralSets, AllValues);
                                break;

                            case BaseObject.BitNot:
                            case BaseObject.TimeDateStamp:
                                Result.CategoriesDefinition = null;
                                break;
                        }
                    }
                }

                if (CurrentObject)
                {
                    string[] TmpLabelSequence;
                    bool QualifiedName;
                    // Saves IsLiteral before the first category call, so the second call, which
                    // asks for the array form, starts from the same state.
                    bool OriginalNumSeries = IsLiteral;
                    Result.CategoriesValues = (object[])PauseAll(UseCheckpoints, InnerValidator, true, out TmpLabelSequence, ref IsLiteral, PublishedDate, out QualifiedName, false);
                    Result.CategoriesFormats = TmpLabelSequence;
                    string[] TmpValueSequence;
                    Result.CategoriesValuesArray = EventLogTarget.TestSetAliases(IsLiteral, PauseAll(UseCheckpoints, InnerValidator, true, out TmpValueSequence, ref OriginalNumSeries, PublishedDate, out QualifiedName, true));
                    Result.CategoriesFormatsArray = EventLogTarget.IsLower(!IsLiteral, Result.CategoriesValuesArray, TmpValueSequence);
                }
            }

            Result.ChartOptionsIndex = ConditionType;
            // The indices are cast from ReadSide and JoinOuter as set by Rebase, or as they were
            // before.
            Result.SeriesIndex = (int)ReadSide;
            Result.SeriesNumber = (int)JoinOuter;

            // The options are filled before LoadFiles runs, so subclasses see them already in
            // place.
            if (YieldToken) TestUnderflow(Result.Options);
            LoadFiles(Result, UseCheckpoints, InnerValidator, IntegralSets, AllValues);

            return Result;
        }

        protected virtual void LoadFiles(ChartSeries ColumnTemplate, ExcelFile LBracketToken, int NumberTwo, FakeObject CustomerId, IgnoredRoute PrimaryKeySql)
        {
        }

        protected virtual void IsSymlink(ExcelFile ParsedValue, int HasFiles, TChartErrorBars RequestedSeats, TChartErrorBars IsRoot)
        {
        }

        /// <summary>
        /// Writes one entry per stored point whose index is in the range from 0 to int.MaxValue
        /// minus 1, then always writes the series-wide options at key -1. Any earlier entry there
        /// is overwritten. When LoopLocalsVar is null, only key -1 is written. MoveToRVA is called
        /// again for each point.
        /// </summary>
        protected void TestUnderflow(TSeriesOptionsList MessageHandler)
        {
            if (LoopLocalsVar != null)
                foreach (RequiresEx ci in LoopLocalsVar.TrialsCount)
                {
                    if (ci != null && ci.NdProperty >= 0 && ci.NdProperty < int.MaxValue) MessageHandler[(int)ci.NdProperty] = ProcessAllFor(MoveToRVA(), (int)ci.NdProperty, ci);
                }

            MessageHandler[-1] = GetProperties();
        }

        protected abstract ChartSeriesOptions GetProperties();
        protected abstract bool MoveToRVA();
        protected abstract void GetDataForSlot(bool SavePalette);

        /// <summary>
        /// Reads only the series-wide fill and line into the shared LastTotalTime. Subclasses can
        /// override this to read more.
        /// </summary>
        protected virtual void AllAssetsEqual(ChartSeriesOptions CharacterSet)
        {
            ReadEntryPoint(CharacterSet, ref LastTotalTime);
            ValidateBytes(CharacterSet, ref LastTotalTime);
        }

        /// <summary>
        /// Builds the public options for one point from its stored entry. Each part helper returns
        /// null when that part was never read, except the misc options, which are always created.
        /// </summary>
        private ChartSeriesOptions ProcessAllFor(bool CanThrow, int Resident, RequiresEx PrivateGetter)
        {
            return ChartSeriesOptions.WrapPong(
                Resident,
                MatchStFld(PrivateGetter.OnlyNancy, PrivateGetter.Tentative),
                GenericUri(PrivateGetter.OnlyNancy),
                ReadCallback(PrivateGetter.ScoreProperty),
                SetText(PrivateGetter.NegPattern),
                SoftWait(CanThrow, PrivateGetter),
                true);

		}

        /// <summary>
        /// NotNull returns true when the fill is null, so the third argument marks a point with no
        /// fill of its own.
        /// </summary>
        protected ChartSeriesFillOptions MatchStFld(TObjectProperties SimpleVersion, bool Humidity)
        {
            if (SimpleVersion == null) return null;
            return new ChartSeriesFillOptions
            (
                SimpleVersion.ShapeFill,
                SimpleVersion.InvertedFill,
                NotNull(SimpleVersion.ShapeFill),
                Humidity
             );
        }

        private static bool NotNull(FlexCel.Core.TShapeFill MD5Checksum)
        {
            return MD5Checksum == null;
        }

        private static bool FilterPath(FlexCel.Core.TShapeLine ReceivedEvents)
        {
            return ReceivedEvents == null;
        }

        /// <summary>
        /// FilterPath returns true when the border is null, marking a line with no border set.
        /// </summary>
        protected ChartSeriesLineOptions GenericUri(TObjectProperties WebSiteName)
        {
            if (WebSiteName == null) return null;
            return new ChartSeriesLineOptions(
                WebSiteName.ShapeBorder,
                FilterPath(WebSiteName.ShapeBorder)
                );
        }

        /// <summary>
        /// A null distance gives no pie options. Values outside 0 to int.MaxValue become 0, so
        /// 5000000000 is reported as 0.
        /// </summary>
        protected ChartSeriesPieOptions ReadCallback(long? FavoriteSiteId)
        {
            if (FavoriteSiteId == null) return null;
            return new ChartSeriesPieOptions((FavoriteSiteId >= 0L && FavoriteSiteId <= System.Int32.MaxValue) ? (int)FavoriteSiteId : 0);
        }

        /// <summary>
        /// The two automatic flags are true when the fill, its style, the line or its line style is
        /// missing. The size is multiplied back by 20 to undo AddSibling.
        /// </summary>
        protected ChartSeriesMarkerOptions SetText(MemberGetter Int64Value)
        {
            if (Int64Value == null) return null;

            TShapeLine ln = Int64Value.RepeatPattern == null ? null : Int64Value.RepeatPattern.ShapeBorder;
            TShapeFill fill = Int64Value.RepeatPattern == null ? null : Int64Value.RepeatPattern.ShapeFill;
            TFillStyle style = fill == null ? null : fill.FillStyle;
            return new ChartSeriesMarkerOptions(new ChartLineOptions(ln),
                    style,
                    Int64Value.Coefficient,
                    fill == null || fill.FillStyle == null,
                    ln == null || ln.LineStyle == null,
                    Int64Value.OutputValues * 20,
                    new TUISize(0,0),
                    Int64Value.BReserved);
        }

        /// <summary>
        /// The third constructor argument is always false here.
        /// </summary>
        private ChartSeriesMiscOptions SoftWait(bool OptionFlags, RequiresEx ParentControls)
        {
            return new ChartSeriesMiscOptions(OptionFlags, ParentControls.AngleValue, false);
        }

        /// <summary>
        /// A formula title is evaluated through PullItemValue. A literal title comes back as a
        /// one-element array and leaves the formats null.
        /// </summary>
        private object[] ParseReference(ExcelFile PeopleCustom, int HashAlgorithm, bool FSNormalize, out string[] ObjectsToParse, ref bool GameObject, bool Configurates)
        {
            ObjectsToParse = null;
            if (MaximumAge.EndNodeDict != null)
            {
                bool EffectiveName;
                return (object[])PullItemValue(MaximumAge.EndNodeDict.BInheritHandle, PeopleCustom, HashAlgorithm, FSNormalize, ref ObjectsToParse, false, ref GameObject, Configurates, out EffectiveName, false);
            }
            
            return new object[] {MaximumAge.GetNameButton};
		}

        /// <summary>
        /// A null formula yields null with EffectiveName set to false. Otherwise evaluation goes
        /// through EventLogTarget.AddRectangle, which also fills the formats and updates the
        /// literal flag.
        /// </summary>
        private static object PullItemValue(QueryMessage PreRequest, ExcelFile CaseLabels, int IsMain, bool IsOnce, ref string[] GroupType, bool EscChar, ref bool DataTypeId, bool CommitStampEnd, out bool EffectiveName, bool MyChild)
        {
            EffectiveName = false;
            if (PreRequest == null) return null;
            return EventLogTarget.AddRectangle(PreRequest.Compiler, CaseLabels, IsMain, IsOnce, ref GroupType, EscChar, ref DataTypeId, CommitStampEnd, out EffectiveName, MyChild, "");
        }

        /// <summary>
        /// A null PageBlobSize yields null. IsInChange picks between evaluating the formula and
        /// expanding the stored literal points.
        /// </summary>
        protected static object[] BoxIfNeeded(MapObserver TheString2, ExcelFile Valuefff, int IsReusable, bool IsWriteable, out string[] CurrentQueue, ref bool IsLiteral, bool ListItemText, out bool IsCovariant)
        {
            IsCovariant = false;
            CurrentQueue = null;
            if (TheString2.PageBlobSize == null) return null;
            if (TheString2.IsInChange)
            {
                return (object[])PullItemValue(TheString2.PageBlobSize.BInheritHandle, Valuefff, IsReusable, IsWriteable, ref CurrentQueue, false, ref IsLiteral, ListItemText, out IsCovariant, false);
            }

            return CanPaste(TheString2.PageBlobSize.Fileid, IsWriteable, out CurrentQueue);
		}

        /// <summary>
        /// PixDock must not be null here, because the code reads it without a check. The JobStore
        /// value picks formula evaluation, label expansion or literal point expansion. Any other
        /// kind returns null.
        /// </summary>
        private object PauseAll(ExcelFile RequestEmail, int EncodedValue, bool QualifiedName, out string[] CastTypeToken, ref bool ToolbarOrder, bool IsReadyForSend, out bool ViewportWidth, bool FullJobName)
        {
            ViewportWidth = false;
            CastTypeToken = null;
            if (PixDock.ColumnPriority == null) return null;
            switch (PixDock.JobStore)
            {
                case BaseObject.IoPending:
                case BaseObject.TestModelJson:
                case BaseObject.SymKeyMap:
                    return PullItemValue(PixDock.ColumnPriority.BInheritHandle, RequestEmail, EncodedValue, QualifiedName, ref CastTypeToken, true, ref ToolbarOrder, IsReadyForSend, out ViewportWidth, FullJobName);

                case BaseObject.BitNot:
                    return SetHintedControlSize(((StringLower)PixDock.ColumnPriority).CredUi32, QualifiedName, out CastTypeToken);

                case BaseObject.TimeDateStamp:
                    return CanPaste(((PushNegation)PixDock.ColumnPriority).Fileid, QualifiedName, out CastTypeToken);
            }
            return null;
        }

        /// <summary>
        /// Expands sparse points into a dense array whose length is the last point's index plus 1.
        /// The points must be in ascending index order for the scan to stay in bounds. With indices
        /// {0, 2, 3}, the result has 4 slots: v0, null, v2, v3. When HasRows is true, every slot
        /// gets the same format, ToTime. An empty or null point array gives null.
        /// </summary>
        private static object[] CanPaste(CountDownLatch CommitStamp, bool HasRows, out string[] SystemFlags)
        {
            SystemFlags = null;
            if (CommitStamp.FdLiteral == null || CommitStamp.FdLiteral.Length == 0) return null;
            int i = 0;
            long ItemCount = CommitStamp.FdLiteral[CommitStamp.FdLiteral.Length - 1].CommitIdIndex + 1;
            object[] Result = new object[ItemCount];
            if (HasRows) SystemFlags = new string[ItemCount];
            for (int NewIndex = 0; NewIndex < ItemCount; NewIndex++)
            {
                while (NewIndex > CommitStamp.FdLiteral[i].CommitIdIndex) i++;
                if (SystemFlags != null) SystemFlags[NewIndex] = CommitStamp.ToTime;
                if (NewIndex < CommitStamp.FdLiteral[i].CommitIdIndex)
                {
                    Result[NewIndex] = null;

                }
                else
                {
                    Result[NewIndex] = CommitStamp.FdLiteral[i].ViewPath;
                }
            }
            return Result;
        }

        /// <summary>
        /// Does the same expansion as CanPaste, using the SkillMode index and the LabelWidth value.
        /// No format array is produced, so ErrorSubcode stays null.
        /// </summary>
        private object[] SetHintedControlSize(FirstChrome SpaRoom12, bool BaseTimeUtc, out string[] ErrorSubcode)
        {
            ErrorSubcode = null;
            if (SpaRoom12.CurToken == null || SpaRoom12.CurToken.Length == 0) return null;
            int i = 0;
            long ItemCount = SpaRoom12.CurToken[SpaRoom12.CurToken.Length - 1].SkillMode + 1;
            object[] Result = new object[ItemCount];
            for (int NewIndex = 0; NewIndex < ItemCount; NewIndex++)
            {
                while (NewIndex > SpaRoom12.CurToken[i].SkillMode) i++;

                if (NewIndex < SpaRoom12.CurToken[i].SkillMode)
                {
                    Result[NewIndex] = null;
                }
                else
                {
                    Result[NewIndex] = SpaRoom12.CurToken[i].LabelWidth;
                }
            }
            return Result;
        }

        /// <summary>
        /// Renders the stored formula to text through Action1.SetBackground. A null formula gives
        /// an empty string rather than null.
        /// </summary>
        public string Unassign(QueryMessage IsApproved, FakeObject IndentEnumBody, IgnoredRoute IsDesktopWin32)
        {
            if (IsApproved != null) return Action1.SetBackground(IsApproved.Compiler, 0, 0, IndentEnumBody, IsDesktopWin32);
            return "";
        }
    }
}
