/*
 * Draws a chart's axes, tick marks and axis labels, and sends each series to the drawing routine
 * for its chart type. Rounding creates one Planerator per axis, calls CheckEof to draw every
 * series, then calls GetConfigFile and ReadLong for each axis and CreationImpl for each entry that
 * CheckEof stored in the ModelSubObject. Axis drawing runs IsAnonymous → EndBlock → TemplateId for
 * each axis. TemplateId finds where the axis crosses its partner axis (GetPoints6, PerformDelete),
 * draws the line and ticks (CreateMultiple, ReadInto), then places labels (ParseElements →
 * CreateHtml → AllowAccess). The TpType flag on each MongoMessage decides which rectangle edges
 * and which dimension every step uses, and CreateRoot grows a bounding box stored on the axis
 * object.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;
namespace FlexCel.Render
{
    internal partial class SpecialPath : Immortal
    {
        /// <summary>
        /// Draws one straight segment across the whole rectangle at the fixed coordinate
        /// RequestLimit.
        /// </summary>
        private static void TestReIndex(WarningRegions Stacktrace, TUIPen RoundingMode, TUIRectangle CurrentContext, double RequestLimit, MongoMessage UserHeaders, MongoMessage PurgingStorage)
        {
            // With TpType set on UserHeaders, the coordinate is paired with Top and Bottom.
            // Otherwise it is paired with Left and Right, so the segment spans the rectangle in
            // the other direction.
            if (UserHeaders.TpType)
            {
                Stacktrace.GetDriveRoots(UserHeaders, PurgingStorage, RoundingMode, RequestLimit, CurrentContext.Top, RequestLimit, CurrentContext.Bottom);
                return;
            }
            Stacktrace.GetDriveRoots(UserHeaders, PurgingStorage, RoundingMode, CurrentContext.Left, RequestLimit, CurrentContext.Right, RequestLimit);
        }
        /// <summary>
        /// Returns a brush only when at least one of the four axes has an opaque label background,
        /// and null otherwise. Callers put the result in a using block, which accepts null.
        /// </summary>
        private TUIBrush StepOver(TUIRectangle SeatInfoId, TChartPlotArea IsDynamic, MongoMessage ThisVariable, MongoMessage FooBar, MongoMessage NoDefaultValue, MongoMessage NamedArguments)
        {
            if ((ThisVariable.RealmLabel == null || ThisVariable.RealmLabel.BackgroundMode != TBackgroundMode.Opaque) &&
                (FooBar.RealmLabel == null || FooBar.RealmLabel.BackgroundMode != TBackgroundMode.Opaque) &&
                (NoDefaultValue.RealmLabel == null || NoDefaultValue.RealmLabel.BackgroundMode != TBackgroundMode.Opaque) &&
                (NamedArguments.RealmLabel == null || NamedArguments.RealmLabel.BackgroundMode != TBackgroundMode.Opaque))
                return null;
            // The brush is built from the plot area's ChartFrameOptions, with TUIColor.Empty
            // passed as the colour argument.
            return FindEnumValue(StateEquals, Calltype, SeatInfoId, IsDynamic.ChartFrameOptions, TUIColor.Empty, TableType.VresizeCursor);
        }
        /// <summary>
        /// Computes the stepping for labels along one axis: Multiline is the end limit, StepOver
        /// the direction (+1 or -1), TypeOfParsing the start coordinate and TextAlignment the
        /// signed step. When TpType is false the end is -Top and the direction is -1, so
        /// ParseElements' test pos * dir &lt;= end becomes pos &gt;= Top.
        /// </summary>
        private static void OptionalAmount(TUIRectangle InlineCssFiles, MongoMessage Primary, double ReaderStrategy, bool EndRegexType, double IdProperty, out double Multiline, out int StepOver, out double TextAlignment, out double TypeOfParsing)
        {
            // The span is measured along the axis: Width when TpType is set, Height otherwise.
            double totalIndexSpacing = (Primary.TpType ? InlineCssFiles.Width : InlineCssFiles.Height);
            Multiline = Primary.TpType ? InlineCssFiles.Right : -InlineCssFiles.Top;
            StepOver = Primary.TpType ? 1 : -1;
            TypeOfParsing = (Primary.TpType ? InlineCssFiles.Left : InlineCssFiles.Bottom);

            // When the two range bounds are equal, the start moves to the middle of the span and
            // the step becomes twice the span. Example: width 200 and direction 1 give a half step
            // of 100, start Left + 100, and a final step of 400.
            if (Primary.IsCheckable == Primary.HookFormSubmit) 
            {
                TextAlignment = 0.5 * StepOver * totalIndexSpacing;
                TypeOfParsing = TypeOfParsing + TextAlignment;
                TextAlignment = TextAlignment * 4.0;
                
            } 
            else if (Primary.IsCheckable < Primary.HookFormSubmit || ReaderStrategy == 0.0) 
            {
                TextAlignment = 0;
                
            } 
            else 
            {
                // Jump2 is the width of the value range. It is positive here because both the
                // equal and the inverted cases have already been handled.
                double Jump2 = Primary.IsCheckable - Primary.HookFormSubmit;

                // ParseElements passes false for EndRegexType, so its calls always take the else
                // branch below.
                if (EndRegexType && Primary.MaxYear)
                    TextAlignment = StepOver * (totalIndexSpacing - 2.0 * IdProperty) / Jump2;
                else 
                {
                    // Step = direction × ReaderStrategy × usable span / range, where the usable
                    // span is the span minus padding IdProperty on both sides. Example: span 400,
                    // padding 10, range 100 and ReaderStrategy 20 give 20 × 380 / 100 = 76.
                    TextAlignment = StepOver * ReaderStrategy * (totalIndexSpacing - 2.0 * IdProperty) / Jump2;
                    double Minutes = StepOver * totalIndexSpacing;
                    // Both sides are multiplied by the direction, so this compares magnitudes. A
                    // step shorter than span / BoolObj is raised to span / BoolObj with the same
                    // sign, which caps the number of steps at about BoolObj.
                    if (TextAlignment * StepOver < (Minutes) / (BoolObj) * StepOver)
                        TextAlignment = (Minutes) / (BoolObj);
                }
            }
        }
        /// <summary>
        /// Draws all four axes with one shared background brush. The TextBox axes are drawn first
        /// with the MaxDisplaySize axes as partners, then the roles are swapped. The using block
        /// disposes the brush, which may be null.
        /// </summary>
        private void IsAnonymous(WarningRegions UseHttpPath, TUIRectangle Evaluator, TUIRectangle BaseReader, SetOperation ContainerPort, MongoMessage[] MaxDisplaySize, MongoMessage[] TextBox, TChartPlotArea Average, bool IsRuntime, bool IncrementValue)
        {
            // StepOver takes the first two axes of each array, so both arrays need at least two
            // entries.
            using (TUIBrush CacheHits = StepOver(BaseReader, Average, MaxDisplaySize[0], MaxDisplaySize[1], TextBox[0], TextBox[1]))
            {
                EndBlock(UseHttpPath, Evaluator, BaseReader, ContainerPort, TextBox, MaxDisplaySize,   CacheHits, IsRuntime, IncrementValue);
                EndBlock(UseHttpPath, Evaluator, BaseReader, ContainerPort, MaxDisplaySize, TextBox, CacheHits, IsRuntime, IncrementValue);
            }
        }
        /// <summary>
        /// Returns the coordinate where this axis sits on its partner axis UnixEpoch. ConcreteType
        /// receives the coordinate for labels, IsDisplayClass the label side after PerformDelete,
        /// and ImageFormats that side before PerformDelete changes it.
        /// </summary>
        private static double GetPoints6(TUIRectangle Lowercase, MongoMessage FailCounter, MongoMessage UnixEpoch, out bool IsDisplayClass, out bool ImageFormats, out double ConcreteType)
        {
            IsDisplayClass = true;

            // When the partner's Temporary flag is set, the axis is pinned to the Top or Right
            // edge and no proportional position is computed.
            if (UnixEpoch.Temporary)
            {
                IsDisplayClass = false;
                double TimeCordorRealm = FailCounter.TpType ? Lowercase.Top : Lowercase.Right; ;
                // ImageFormats is copied before PerformDelete, because that call may overwrite
                // IsDisplayClass through ref.
                ImageFormats = IsDisplayClass;
                ConcreteType = PerformDelete(Lowercase, FailCounter, TimeCordorRealm, ref IsDisplayClass);
                return TimeCordorRealm;
            }

            double NumberOfTicks = UnixEpoch.HookFormSubmit;
            // With ValueAxisBetweenCategories set, the crossing value moves half a unit toward the
            // lower bound.
            if (UnixEpoch.PendingWaits != null && UnixEpoch.PendingWaits.ValueAxisBetweenCategories)
                NumberOfTicks = NumberOfTicks - 0.5;

            // cordor is the crossing value's fraction of the partner range, and it is zero when
            // LoopContinue equals MergeChunks. Example: bounds 0 and 10 with RetentionDays 5 give
            // 0.5, or (5 − (−0.5)) / 10 = 0.55 with the half-unit shift.
            double cordor = (UnixEpoch.LoopContinue == UnixEpoch.MergeChunks) ? 0 : (UnixEpoch.RetentionDays - NumberOfTicks) / (UnixEpoch.IsCheckable - UnixEpoch.HookFormSubmit);

            double Windows = FailCounter.TpType ? Lowercase.Top : Lowercase.Left;
            // The fraction is applied to the rectangle less SubType padding on both sides. Example
            // with TpType: Bottom 300, Height 200, SubType 10, cordor 0.5 give 300 − 180 × 0.5 +
            // 10 = 220. Without TpType: Left 0, Width 200 give 0 + 90 − 10 = 80.
            double RAddress = FailCounter.TpType ?
                Lowercase.Bottom - (Lowercase.Height - UnixEpoch.SubType * 2.0) * cordor + UnixEpoch.SubType :

                Lowercase.Left + (Lowercase.Width - UnixEpoch.SubType * 2.0) * cordor - UnixEpoch.SubType;

            // Only a lower clamp is applied, so the result never falls below Top or Left.
            if (RAddress < Windows)
                RAddress = Windows;
            ImageFormats = IsDisplayClass;
            ConcreteType = PerformDelete(Lowercase, FailCounter, RAddress, ref IsDisplayClass);
            return RAddress;
        }
        /// <summary>
        /// Picks the label coordinate from LabelPosition. LowEnd returns Left or Bottom and sets
        /// Finders to true, and HighEnd returns Right or Top and sets it to false. None, NextToAxis
        /// or a null RealmLabel return OpenIdChannel and leave Finders unchanged.
        /// </summary>
        private static double PerformDelete(TUIRectangle IsDelegate, MongoMessage SpaRoom6, double OpenIdChannel, ref bool Finders)
        {
            if (SpaRoom6.RealmLabel != null)
            {
                switch (SpaRoom6.RealmLabel.LabelPosition)
                {
                    case TAxisLabelPosition.None:
                        break;
                    case TAxisLabelPosition.NextToAxis:
                        break;
                    case TAxisLabelPosition.LowEnd:
                        Finders = true;
                        return ((!SpaRoom6.TpType) ? IsDelegate.Left : IsDelegate.Bottom);

                    case TAxisLabelPosition.HighEnd:
                        Finders = false;
                        return ((!SpaRoom6.TpType) ? IsDelegate.Right : IsDelegate.Top);
                }
            }

            return OpenIdChannel;
        }
        /// <summary>
        /// Pairs each axis with its partner by index, so BindingContext must be at least as long as
        /// LibraryVersion.
        /// </summary>
        private void EndBlock(WarningRegions TcpEndPoint, TUIRectangle TextForeground, TUIRectangle IsPassive, SetOperation Classification, MongoMessage[] LibraryVersion, MongoMessage[] BindingContext, TUIBrush CacheHits, bool PrimaryKeySql, bool NotNullTwo)
        {
            for (int i = 0; i < LibraryVersion.Length; i++)
            {
                TemplateId(TcpEndPoint, TextForeground,IsPassive,Classification,  LibraryVersion[i], BindingContext[i], CacheHits, PrimaryKeySql, NotNullTwo);
            }
        }
        /// <summary>
        /// Draws one axis: its line and ticks when RotationY is set and UserBinPath is clear, then
        /// its labels when Comment is set. Axes with NonceLength false are skipped completely.
        /// </summary>
        private  void TemplateId(WarningRegions SignUpLinkText, TUIRectangle SubtypeId, TUIRectangle CatchType, SetOperation ProductName, MongoMessage RemoteUsername, MongoMessage ILOffset,  TUIBrush Creator, bool Comment, bool RotationY)
        {
            if (!RemoteUsername.NonceLength)
                return;
            double Labels2;
            bool UiBgcolor;
            bool MozImageRect;
            double MaxDate = GetPoints6(CatchType, RemoteUsername, ILOffset, out UiBgcolor, out MozImageRect, out Labels2);
            // A NaN or infinite crossing, for example from a zero-width partner range in
            // GetPoints6, stops all drawing for this axis.
            if (double.IsNaN(MaxDate) || double.IsInfinity(MaxDate))
                return;
            TUIFont UpdateProd = ProductName.IsEolChar(RemoteUsername.IsBlocked.Font, EmptyRecords);
            TUITextDecoration FatalErrors = ExcelFont.ConvertTextDecoration(RemoteUsername.IsBlocked.Font);
            // SpaceRules is one text size measured with the axis font. Its height sets the tick
            // lengths in ReadInto, and the size is passed on to the label layout in CreateHtml.
            TUISize SpaceRules = SignUpLinkText.ToThisAssembly(CecilLoader.PrefixElement, UpdateProd, null);


            if (!RemoteUsername.UserBinPath &&  RotationY)
            {
                // The axis line is drawn before the ticks, so the ticks are painted over it.
                CreateMultiple(SignUpLinkText, CatchType, RemoteUsername, ILOffset, MaxDate);
                ReadInto(SignUpLinkText, CatchType, RemoteUsername, ILOffset, MaxDate, SpaceRules.Height, MozImageRect, RemoteUsername.SubType, Calltype.OptionsDates1904);
            }


            double LabelFrequency = RemoteUsername.PromptTags;
            
            // With OpcodeBase set and Nternal clear, the label frequency is forced to 1 and
            // PromptTags is ignored.
            if (RemoteUsername.OpcodeBase && !RemoteUsername.Nternal)
                LabelFrequency = 1;

            // A frequency of zero means no labels are drawn for this axis.
            if (LabelFrequency == 0) return;


            if (Comment)
            {
                ParseElements(SignUpLinkText, SubtypeId, CatchType, ProductName, RemoteUsername, ILOffset, Creator, LabelFrequency, Labels2, UiBgcolor,  UpdateProd, FatalErrors, SpaceRules);
            }
        }
        /// <summary>
        /// Walks label positions from the start computed by OptionalAmount toward the end limit and
        /// draws one label per slot. PreferConvert runs before the loop and GetBoolean after it.
        /// </summary>
        private void ParseElements(WarningRegions LocalName, TUIRectangle FalseBool, TUIRectangle CompletedTask, SetOperation SequenceNumber, MongoMessage Viewport, MongoMessage ExpirationDate, TUIBrush DeltaSinceLast, double NElectrons, double DbMetadata, bool ParameterName, TUIFont Utilities, TUITextDecoration ThrowError, TUISize RotatorParent)
        {
            double EventCount;
            int DivTitle;
            double DateTimeValue;
            double Form;
            OptionalAmount(CompletedTask, Viewport, NElectrons, false, Viewport.SubType, out EventCount, out DivTitle, out DateTimeValue, out Form);
            // Stops before looping when the step is unusable or points against the direction,
            // since such a step would never move the position toward the end limit.
            if (double.IsNaN(DateTimeValue) || double.IsInfinity(DateTimeValue) || DateTimeValue == 0 || Math.Sign(DateTimeValue) != Math.Sign(DivTitle))
                return;

            double StartingPos = 0;

            // When LoopContinue exceeds MergeChunks and the axis is Nternal or has labels between
            // categories, the start shifts by SubType in the direction of travel.
            if (Viewport.LoopContinue > Viewport.MergeChunks)
            {
                if (Viewport.Nternal)
                {
                    StartingPos = Viewport.SubType * DivTitle;
                }
                else if (Viewport.PendingWaits != null && Viewport.PendingWaits.ValueAxisBetweenCategories)
                {
                    StartingPos = Viewport.SubType * DivTitle;
                }
            }

            double UnchecDateTimeWhiteboardecked = Form + StartingPos;

            LocalName.PreferConvert();

            // Multiplying by the direction lets one test serve both directions, and Field1 adds
            // tolerance at the end. Example: direction −1, Multiline −Top and Top 50 give pos ≥ 50
            // − Field1.
            for (int PreviousHref = 0; UnchecDateTimeWhiteboardecked * DivTitle <= EventCount + (Field1); )
            {
                // The next position is computed by HideWidget from the fixed origin Form +
                // StartingPos and the 1-based index of the next label, not by adding the step to
                // the current position. CompletedTask is passed by ref and may be changed.
                double CountryName = HideWidget(ref CompletedTask, Viewport, NElectrons, Viewport.SubType, Calltype.OptionsDates1904, DivTitle, DateTimeValue, Form + StartingPos, PreviousHref + 1, Viewport.LoopBegin, false);

                // The last argument is the slot width, the distance to the next label position,
                // which CreateHtml uses to size the label box.
                CreateHtml(LocalName, SequenceNumber, FalseBool, CompletedTask, Viewport, ExpirationDate, DeltaSinceLast, DbMetadata, ParameterName, Utilities, ThrowError, RotatorParent, UnchecDateTimeWhiteboardecked, PreviousHref, NElectrons, CountryName - UnchecDateTimeWhiteboardecked);

                PreviousHref++;
                UnchecDateTimeWhiteboardecked = CountryName;

                // This caps the loop at BoolObj + 1 labels, even if the positions keep passing the
                // loop test.
                if (PreviousHref > BoolObj)
                    break;  //to avoid infinite loop in platforms with smaller math error. 
            }
            
            LocalName.GetBoolean();
        }
        /// <summary>
        /// Lays out and draws one axis label at position Initializers with index NextActionTime,
        /// and records its bounding box through CreateRoot.
        /// </summary>
        private void CreateHtml(WarningRegions StringProperty, SetOperation Create, TUIRectangle OwnerName, TUIRectangle PageCount, MongoMessage MatchLength, MongoMessage AllVariables, TUIBrush BestPhoto, double IsGranted, bool ShortcutKey, TUIFont InitLocals, TUITextDecoration LastAccessDate, TUISize ShouldValidate, double Initializers, int NextActionTime, double RequiresSSL, double DatePlaced)
        {
            if (MatchLength.RealmLabel == null || MatchLength.RealmLabel.LabelPosition == TAxisLabelPosition.None)
                return;

            // With DoNotDrawLabelsIfNotDrawingAxis set, labels are skipped when the main axis line
            // is missing or has no line.
            if (MatchLength.ThreadRandom != null && MatchLength.ThreadRandom.DoNotDrawLabelsIfNotDrawingAxis)
                if (MatchLength.ThreadRandom.MainAxis == null || MatchLength.ThreadRandom.MainAxis.Line == null || (!MatchLength.ThreadRandom.MainAxis.Line.HasLine))
                    return;
            
            // Driver is true when exactly one of ShortcutKey and the partner's SystemCore is set,
            // and it picks which side of the axis the label box grows toward.
            bool Driver = (ShortcutKey ^ AllVariables.SystemCore);
            int LabelFrequency = 1;
            if (MatchLength.PendingWaits != null)
                LabelFrequency = MatchLength.PendingWaits.LabelFrequency;
            // Only indexes that are multiples of the frequency get a label. Example: frequency 3
            // draws 0, 3, 6 and so on, and a frequency of 0 or less draws every index.
            if (LabelFrequency > 0 && (NextActionTime % LabelFrequency) != 0) return;


            
            TUIColor Messages;
            string Plain;
            AllowAccess(MatchLength, NextActionTime, RequiresSSL, out Messages, out Plain);

            // Default anchoring: with TpType the label is centred horizontally and sits at the top
            // or bottom depending on ShortcutKey. Without TpType it is right- or left-aligned and
            // centred vertically.
            THFlxAlignment DefaultValues = THFlxAlignment.center;
            TVFlxAlignment Port = ShortcutKey ? TVFlxAlignment.top : TVFlxAlignment.bottom;

            if (!MatchLength.TpType)
            {
                DefaultValues = (ShortcutKey ? THFlxAlignment.right : THFlxAlignment.left);
                Port = TVFlxAlignment.center;
            }

            int LabelRotation = TestBuildInfo(MatchLength);
            bool DividePower2;
            bool IsFixed;
            // hover is the slot width without its sign. MaxId, the offset from the tick to the box
            // edge, starts at half the slot to centre the label.
            double hover = Math.Abs(DatePlaced);
            double MaxId = hover / 2.0;


            double Border = ImportAction.TryConvert(LabelRotation, out IsFixed, false);

            // For slanted labels the text is anchored at one end instead of centred. Example:
            // angle 45, Driver false and SystemCore false make MagicData true and MDay false,
            // which selects left alignment with offset 0. Labels at exactly ±90 only change the
            // vertical anchor when ShortcutKey is false.
            if (MatchLength.TpType)
            {
                if (Border != 90 && Border != -90)
                {
                    bool MDay = (Border > 0 && Driver) || (Border < 0 && !Driver);
                    bool MagicData = (Border > 0 && !Driver) || (Border < 0 && Driver);

                    if (MDay && !MatchLength.SystemCore || MagicData && MatchLength.SystemCore)
                    {
                        DefaultValues = THFlxAlignment.right;
                        MaxId = hover;

                    }
                    else if (MDay && MatchLength.SystemCore || MagicData && !MatchLength.SystemCore)
                    {
                        DefaultValues = THFlxAlignment.left;
                        MaxId = 0;
                    }
                }
                else if (!ShortcutKey)
                    Port = TVFlxAlignment.bottom;
            }
            else
            {
                // Same slanted-label rule with the axes swapped: the vertical anchor becomes top
                // with offset 0 or bottom with offset hover. At ±90 without ShortcutKey, the
                // horizontal anchor becomes right.
                if (Border != 90 && Border != -90)
                {
                    bool CookieValue = (Border > 0 && Driver) || (Border < 0 && !Driver);
                    bool SimpleParams = (Border > 0 && !Driver) || (Border < 0 && Driver);
                    if (CookieValue && !MatchLength.SystemCore || SimpleParams && MatchLength.SystemCore)
                    {
                        Port = TVFlxAlignment.top;
                        MaxId = 0;
                    }
                    else if (CookieValue && MatchLength.SystemCore || SimpleParams && !MatchLength.SystemCore)
                    {
                        Port = TVFlxAlignment.bottom;
                        MaxId = hover;
                    }
                }
                else if (!ShortcutKey)
                    DefaultValues = THFlxAlignment.right;
            }

            // Sine and cosine of the label angle, converted from degrees to radians.
            double AllDocs = Math.Sin(Border * Math.PI / 180);
            double HasKey = Math.Cos(Border * Math.PI / 180);

            UnassignSeat SubGroupName = UnassignSeat.ReadForStage;
            ByteSerializer Dsull = ByteSerializer.ConferenceCode;

            ImportAction.EntityProperty(DefaultValues, ref SubGroupName, out DividePower2);
            ImportAction.ReplaceNode(Port, Border, ref Dsull);

            TUIRectangle Theap;

            // With TpType the box is LabelFrequency slots wide and runs from the label side of the
            // axis to the OwnerName edge. Example: Initializers 100, hover 40, frequency 2 and
            // MaxId 20 give left 60 and width 80.
            if (MatchLength.TpType)
            {
                double Speak = IsGranted;
                StringProperty.StartThread(AllVariables, ref Speak, 0);
                // Detail is the measured text height less the two font adjustments RegisterFrame
                // and Gather.
                double Detail = ShouldValidate.Height - StateEquals.RegisterFrame(InitLocals) - StateEquals.Gather(InitLocals);
                double Skip2 = IsGranted + Detail;
                double Add = Driver ? OwnerName.Bottom - (Speak + Detail) : Speak - Detail - OwnerName.Top;
                Theap = new TUIRectangle(Initializers - LabelFrequency * MaxId, Skip2, LabelFrequency * hover, Add);
            }
            else
            {
                double Wait2 = IsGranted;
                StringProperty.BuildPool(AllVariables, ref Wait2, 0);
                // Without TpType the width is the room left between the axis and the OwnerName
                // Left or Right edge, less one measured text width. The side is chosen by Driver.
                double Argument = Driver ? Wait2 - ShouldValidate.Width - OwnerName.Left : OwnerName.Right - Wait2 - ShouldValidate.Width;
                Theap = new TUIRectangle(IsGranted + ShouldValidate.Width, Initializers - LabelFrequency * MaxId, Argument, LabelFrequency * hover);
            }

            CecilLoader IBlog = new CecilLoader(new TRichString(Plain), TFlxReadingOrder.Context);

            // The text is fitted into the box. If no lines come back in index5, nothing is drawn
            // and the extents are not updated.
            JobFile.BuildRequest(StringProperty.CbSyms, Create, EmptyRecords, Theap, 0, true, Border, IsFixed, IBlog, InitLocals, null, out TUISize NoteMethodId, out FactoryHelper index5, out ViewModel5 MonoControl);

            if (index5.Count <= 0) return;
            double[] DateTimeColumnFormat;
            double[] DivPosition;
            TUIRectangle Prefs = JobFile.StringifyHtml(out DateTimeColumnFormat, out DivPosition, IBlog, Dsull, ref SubGroupName, 0, Border, Theap, 0, NoteMethodId, DividePower2, IsFixed, AllDocs, HasKey, index5, Calltype.Linespacing, Port, false);

            // When labels are on the other side of the axis, the laid-out box moves back by its
            // own height plus 1.6 text heights, or by its width plus two text widths below.
            if (MatchLength.TpType && !ShortcutKey)
                JobFile.ScanGetter(ref Prefs, DateTimeColumnFormat, DivPosition, 0, -Theap.Height - 1.6 * ShouldValidate.Height);

            if (!MatchLength.TpType && ShortcutKey)
                JobFile.ScanGetter(ref Prefs, DateTimeColumnFormat, DivPosition, -Theap.Width - 2 * ShouldValidate.Width, 0);


            // EmitYieldBreak may adjust the box and line positions when either axis has SystemCore
            // set.
            if (AllVariables.SystemCore || MatchLength.SystemCore)
                StringProperty.EmitYieldBreak(MatchLength, AllVariables, ref Prefs, ref DateTimeColumnFormat, ref DivPosition, 
                    index5, AllDocs, HasKey);

            // The background is filled only for opaque labels whose box overlaps PageCount; the
            // test is the negation of the four ways two rectangles can miss. When this path starts
            // from IsAnonymous, an opaque axis means StepOver returned a brush.
            if (MatchLength.RealmLabel != null && MatchLength.RealmLabel.BackgroundMode == TBackgroundMode.Opaque &&
                !(Prefs.Right <= PageCount.Left || Prefs.Left >= PageCount.Right || Prefs.Top >= PageCount.Bottom || Prefs.Bottom <= PageCount.Top))
            {
                StringProperty.CbSyms.AssignHash(BestPhoto, Prefs);
            }

            // The box is recorded before the text is drawn, so the axis extents include every
            // label that reached this point.
            CreateRoot(MatchLength, Prefs);

            JobFile.InfoFormat(Calltype, StringProperty.CbSyms, Create, EmptyRecords, GradientOutput, Prefs, OwnerName, Prefs, Prefs,
                0, DefaultValues, Port, Border,  Messages, new SensorInfo(TFlxFontStyles.None), NoteMethodId, index5, InitLocals, LastAccessDate, MonoControl, DateTimeColumnFormat,
                DivPosition, 1);

        }
        /// <summary>
        /// Uses the label's own rotation when label settings exist. Otherwise it falls back to
        /// IsLoginRequest, which returns 0.
        /// </summary>
        private static int TestBuildInfo(MongoMessage InitString)
        {
            int? QueryString = (InitString.RealmLabel != null) ? (InitString.RealmLabel.Rotation) : (int?)null;
            
            return QueryString ?? IsLoginRequest(InitString);
        }
        private static int IsLoginRequest(MongoMessage MaxDistance)
        {
           bool AlwaysDisplay = MaxDistance.TpType;
           return 0;
        }
        /// <summary>
        /// Grows the box stored on the axis: the minimum Left and Top and the maximum Right and
        /// Bottom. An unset field takes the first box's value.
        /// </summary>
        private static void CreateRoot(MongoMessage Studio, TUIRectangle DisplayTime)
        {
            if (!Studio.RecOEM.HasValue || Studio.RecOEM.Value > DisplayTime.Left) Studio.RecOEM = DisplayTime.Left;
            if (!Studio.BlockSize.HasValue || Studio.BlockSize.Value > DisplayTime.Top) Studio.BlockSize = DisplayTime.Top;
            if (!Studio.SavedLocation.HasValue || Studio.SavedLocation.Value < DisplayTime.Right) Studio.SavedLocation = DisplayTime.Right;
            if (!Studio.IsFatalEnabled.HasValue || Studio.IsFatalEnabled.Value < DisplayTime.Bottom) Studio.IsFatalEnabled = DisplayTime.Bottom;
        }
        /// <summary>
        /// Produces the colour and text of label Coefficient at step Formatters. The colour starts
        /// at the theme's Dark1 and is replaced by the label colour when label settings exist. A
        /// null Template is replaced by a default MongoMessage so the rest can run.
        /// </summary>
        internal override void AllowAccess(MongoMessage Template, int Coefficient, double Formatters, out TUIColor LockToken, out string Details)
        {
            Details = null;
            LockToken = Calltype.GetColorTheme(TThemeColor.Dark1).ToColor(Calltype);

            if (Template == null)
                Template = new MongoMessage(1, 1, 1, 1, false, false, false, false);
            if (Template.RealmLabel != null) LockToken = Template.RealmLabel.LabelColor.ToColor(Calltype);
            var IsElement = CreateLabel(Template.BsonType, Template.PipelineItems, Template, FileBasename);
            if (Template.Repositories == null)
            {
                // With MaxYear set the value is exponential, HInstance to the power HookFormSubmit
                // + index × step; otherwise it is linear from MergeChunks. Example: base 10, bound
                // 1, index 2, step 1 give 1000, while bound 0, index 2, step 5 give 10.
                double Queue = Template.MaxYear ? Math.Pow(Template.HInstance, Template.HookFormSubmit + Coefficient * Formatters) : Template.MergeChunks + Coefficient * Formatters;
                // For Nternal axes the step is truncated to an integer before the multiply.
                // Example: index 2 with step 1.5 gives 2 × 1 = 2.
                if (Template.Nternal) Queue = AXUtilities.AsUseSetting(Template.MergeChunks, Template.LoopBegin, Coefficient * (int)Formatters, Calltype.OptionsDates1904);
                bool LastText; bool PagesXml; int Browser;
                TAdaptativeFormats Set10;

            	TRichString FactoryInitialized = TFlxNumberFormat.FormatValue(Queue, IsElement, ref LockToken, Calltype, out LastText, out PagesXml, out Browser, out Set10, false);

                // For FindConditions axes whose format reports Browser > 0, the value is formatted
                // again divided by 100. When Browser is 0, a "%" is appended to the text instead.
                if (Template.FindConditions && Browser > 0) FactoryInitialized = TFlxNumberFormat.FormatValue(Queue / 100, IsElement, ref LockToken, Calltype, false);
                Details = FactoryInitialized == null? string.Empty : FactoryInitialized.ToString(CultureInfo.CurrentCulture);
                if (Template.FindConditions && Browser == 0) Details = Details + "%";
            }
            else 
            {
                // For axes with a Repositories list, the label is the entry at index × step,
                // truncated. An index past the end gives empty text.
                int TabList = (int)(Coefficient * Formatters);
                if (TabList >= Template.Repositories.Length) {Details = string.Empty; return;}
                Details = ReturnSym.SendPlotPoints(TFlxNumberFormat.FormatValue(Template.Repositories[TabList], IsElement, ref LockToken, Calltype, false));
            }
        }
        /// <summary>
        /// Draws the axis line only when the axis has ThreadRandom line settings. The pen comes
        /// from those settings and is disposed afterwards.
        /// </summary>
        private void CreateMultiple(WarningRegions ViewBag, TUIRectangle ServerVariable, MongoMessage CurrentChunk, MongoMessage Nonces, double DeviceId)
        {
            if (CurrentChunk.ThreadRandom != null)
            {
                using (TUIPen Inbound = LogInternal(CurrentChunk.ThreadRandom))
                {
                    TestReIndex(ViewBag, Inbound, ServerVariable, DeviceId, Nonces, CurrentChunk);
                }
            }
        }
        /// <summary>
        /// Builds the rectangle covered by a tick of length Expando at coordinate Counts. Inside
        /// reaches −Expando, Outside reaches +Expando, and Cross reaches both.
        /// </summary>
        private static TUIRectangle ToHttpUrl(TTickType HasCookies, TUIRectangle EffectiveName, bool IsObsolete, double Counts, double Expando, bool HasUsers)
        {
            double MaxCount = 0;
            double MinCount = 0;

            switch (HasCookies)
            {
                case TTickType.Inside: MaxCount = -Expando; break;
                case TTickType.Outside: MinCount = Expando; break;
                case TTickType.Cross: MaxCount = -Expando; MinCount = Expando; break;
            }

            // With HasUsers false the extent is mirrored by swapping and negating. Example:
            // Outside with length 5 gives Max 0 and Min 5, which become Max −5 and Min 0.
            if (!HasUsers)
            {
                double Double = MinCount; MinCount = -MaxCount;
                MaxCount = -Double;
            }

            // With IsObsolete the tick spans Left to Right between Counts + MaxCount and Counts +
            // MinCount. Example: Cross 5 at 100 gives Top 95 and Bottom 105. Otherwise the same
            // extent is laid across Top to Bottom.
            if (IsObsolete)
            {
                return TUIRectangle.FromLTRB(EffectiveName.Left, Counts + MaxCount, EffectiveName.Right, Counts + MinCount);
            }
            else
            {
                return TUIRectangle.FromLTRB(Counts - MaxCount, EffectiveName.Top, Counts - MinCount, EffectiveName.Bottom);
            }
        }
        /// <summary>
        /// Draws major and minor tick marks. Their lengths are a third and a fifth of the text
        /// height. Example: height 15 gives 5 and 3.
        /// </summary>
        void ReadInto(WarningRegions MethodGroup, TUIRectangle OutStream, MongoMessage Assets, MongoMessage MockTaskItems, double DataSubtype, double Unchecked, bool CanShutdown, double DispatchIntent, bool Int64Null)
        {
            if (Assets.RealmLabel == null) return;
            List<double> InternalCommit = new List<double>();

            if (Assets.RealmLabel.MajorTickType != TTickType.None || Assets.RealmLabel.MinorTickType != TTickType.None)
            {
                TUIRectangle OtherSuntan = ToHttpUrl(Assets.RealmLabel.MajorTickType, OutStream, Assets.TpType, DataSubtype, Unchecked / 3, CanShutdown);
                TUIRectangle SchemaElement = ToHttpUrl(Assets.RealmLabel.MinorTickType, OutStream, Assets.TpType, DataSubtype, Unchecked / 5, CanShutdown);

                // The pen may be null; arrows are cleared only on a real pen, but the null pen is
                // still passed to UnclosedTest.
                using (TUIPen Gold = LogInternal(Assets.ThreadRandom))
                {
                    if (Gold != null)
                    {
                        Gold.HeadArrow = TLineArrow.None;
                        Gold.TailArrow = TLineArrow.None;
                    }
                    // Major ticks are drawn before minor ones, and both calls receive the same
                    // InternalCommit list.
                    if (Assets.RealmLabel.MajorTickType != TTickType.None)
                        UnclosedTest(MethodGroup, Gold, OtherSuntan, Assets, MockTaskItems, Assets.PromptTags, DispatchIntent, InternalCommit, Int64Null, Assets.LoopBegin, true, false);
                    if (Assets.RealmLabel.MinorTickType != TTickType.None)
                        UnclosedTest(MethodGroup, Gold, SchemaElement, Assets, MockTaskItems, Assets.PngContentType, DispatchIntent, InternalCommit, Int64Null, Assets.SourceSpan, true, true);
                }
            }
        }
        /// <summary>
        /// Draws every series first, then each axis with GetConfigFile followed by a separate
        /// ReadLong pass, then each entry that the series pass stored in RAddress. OnceProperties
        /// is passed by ref, so once CheckEof sets it, later calls do not repeat WriteYaml.
        /// </summary>
        private void Rounding(WarningRegions AnotherInt, SetOperation ColorOutLow, ExcelChart CommandNames, TChartOptions[] MinLevel, TUIRectangle IsDebugEnabled, ChartSeries[] NextPage, int[] InputDateTime, MongoMessage[] SubSub, MongoMessage[] ReduceFunction, int[] UpperBound, SecondEnum TimesTriggered, TUIRectangle OutputProp, TChartPlotArea IsCaptured, ref bool OnceProperties, TUIRectangle[][] IsWriteable)
        {
            // SubSub, ReduceFunction and data7 are indexed together, so ReduceFunction must be at
            // least as long as SubSub.
            Planerator[] data7 = new Planerator[SubSub.Length];
            ModelSubObject RAddress = new ModelSubObject();

            for (int i = 0; i < data7.Length; i++)
            {

                data7[i] = new Planerator();
            }

            //Gets max and min values for each axis.
            CheckEof(AnotherInt, ColorOutLow, CommandNames, MinLevel, IsDebugEnabled, NextPage, InputDateTime, SubSub, ReduceFunction, UpperBound, TimesTriggered, data7, RAddress, OutputProp, IsCaptured, ref OnceProperties, IsWriteable);

            for (int j = 0; j < SubSub.Length; j++)
            {
                GetConfigFile(AnotherInt, data7[j], ReduceFunction[j], SubSub[j]);
            }

            //Draw axis lines
            for (int j = 0; j < SubSub.Length; j++)
            {
                ReadLong(AnotherInt, data7[j], ReduceFunction[j], SubSub[j]);
            }

            // RAddress is filled during CheckEof through the SelectedItem argument, so this loop
            // only sees entries added there.
            for (int i = 0; i < RAddress.DesiredHeight; i++)
            {
                bool CenterValue = OnEndRequest(RAddress[i].ContainsAll.SeriesOptions, RAddress[i].BeforeStart.Options[-1], null);
                CreationImpl(AnotherInt, IsDebugEnabled, MinLevel, RAddress[i].BeforeStart, RAddress[i].ContainsAll.SeriesOptions, RAddress[i].RightButton, RAddress[i].HasMeta, RAddress[i].NgProperty, null, CenterValue);
            }
        }
        /// <summary>
        /// For each options group j, walks every series in order and draws those whose
        /// ChartOptionsIndex is j, using the routine for the group's chart type. Series of one
        /// group are drawn together, and groups are drawn in index order.
        /// </summary>
        private void CheckEof(WarningRegions RecreateState, SetOperation IsArbiter, ExcelChart AllowDocking, TChartOptions[] LessSource, TUIRectangle NextInChain, ChartSeries[] FilterChain, int[] IsUnsafe, MongoMessage[] LiteralValue, MongoMessage[] DisplayName, int[] Supported, SecondEnum VisualLines, Planerator[] Counter2, ModelSubObject SelectedItem, TUIRectangle DeletedSize, TChartPlotArea HasOverloads, ref bool Twitter, TUIRectangle[][] NewListName)
        {
            // Counts how many series of each group have been drawn. It is incremented only after a
            // series actually reaches its drawing call.
            int[] CommonValue = new int[Supported.Length]; //0 based column index when stacking.
            object[] RightBack = null;

            for (int j = 0; j < Supported.Length; j++)
            {
                // The stacking arrays are created at most once per group and then passed to every
                // series in it. RegionText is also shared by the area series of a group.
                double[] TypeUnit = null;
                double[] SymbolType = null;
                TPointF[] RegionText = null;
                double DateTime = 0;

                for (int i = 0; i < FilterChain.Length; i++)
                {
                    int PageName = FilterChain[i].ChartOptionsIndex;
                    int CommonDateTimeValue = LessSource[PageName].AxisNumber;

                    if (PageName == j)
                    {
                        // The category axis falls back to index 0 when the options' own axis has
                        // NonceLength false.
                        int Rotunda = DisplayName[CommonDateTimeValue].NonceLength ? CommonDateTimeValue : 0;

                        switch (LessSource[PageName].ChartType)
                        {
                            case TChartType.Area:
                                {
                                    // This continue applies to the outer series loop, so a skipped
                                    // series is not counted in CommonValue.
                                    if (LiteralValue[CommonDateTimeValue].PromptTags <= 0)
                                        continue;
                                    if (LessSource[PageName].IsStacked() && TypeUnit == null)
                                        TypeUnit = new double[IsUnsafe[Rotunda]];

                                    IanaToWindows(AllowDocking, FilterChain[i], RecreateState, NextInChain,
                                        (TAreaLineChartOptions)LessSource[PageName],
                                        DisplayName[Rotunda], LiteralValue[CommonDateTimeValue],
                                        true,
                                        IsUnsafe[Rotunda],
                                        TypeUnit,
                                        ref RegionText,
                                        VisualLines.Tailoff(i, PageName),
                                        null,
                                        i == 0,
                                        i == FilterChain.Length - 1,
                                        SelectedItem,
                                        ref RightBack);
                                    break;
                                }

                            case TChartType.Bar:
                                {
                                    if (LiteralValue[CommonDateTimeValue].PromptTags <= 0)
                                        continue;
                                    if (LessSource[PageName].IsStacked())
                                    {
                                        if (TypeUnit == null)
                                            TypeUnit = new double[IsUnsafe[Rotunda]];
                                        if (SymbolType == null)
                                            SymbolType = new double[IsUnsafe[Rotunda]];
                                    }
                                    CenterViewOn(AllowDocking, FilterChain[i], CommonValue[PageName], Supported[PageName],
                                        RecreateState, RecreateState.AssemblyNames, NextInChain, (TBarChartOptions)LessSource[PageName], DisplayName[Rotunda],
                                        LiteralValue[CommonDateTimeValue], IsUnsafe[Rotunda],
                                        TypeUnit, SymbolType,
                                        VisualLines.Tailoff(i, PageName),
                                        NewListName[Rotunda], Rotunda);
                                    break;
                                }

                            case TChartType.Line:
                                {
                                    if (LiteralValue[CommonDateTimeValue].PromptTags <= 0)
                                        continue;
                                    if (LessSource[PageName].IsStacked() && TypeUnit == null)
                                        TypeUnit = new double[IsUnsafe[Rotunda]];

                                    TPointF[] RegionText2 = null;
                                    // WriteYaml runs before the first line, scatter or bubble
                                    // series only. Its out value sets the shared flag, which stays
                                    // set for later groups and later calls through Rounding.
                                    if (!Twitter)
                                        WriteYaml(RecreateState, IsArbiter, NextInChain, LiteralValue, DisplayName, DeletedSize, HasOverloads, out Twitter);

                                    // Unlike area series, each line series gets a fresh
                                    // RegionText2 and its axis' Planerator.
                                    IanaToWindows(AllowDocking, FilterChain[i], RecreateState, NextInChain,
                                        (TAreaLineChartOptions)LessSource[PageName],
                                        DisplayName[Rotunda], LiteralValue[CommonDateTimeValue],
                                        false,
                                        IsUnsafe[Rotunda],
                                        TypeUnit,
                                        ref RegionText2,
                                        VisualLines.Tailoff(i, PageName),
                                        Counter2[CommonDateTimeValue],
                                        i == 0,
                                        i == FilterChain.Length - 1,
                                        SelectedItem,
                                        ref RightBack);
                                    break;
                                }

                            case TChartType.Pie:
                                {
                                    // Pie drawing runs between GetBoolean and PreferConvert, the
                                    // reverse of the pairing used around axis labels. DateTime is
                                    // passed by ref, so it carries over from one pie series to the
                                    // next.
                                    RecreateState.GetBoolean();
                                    DispatchWrite(FilterChain[i], CommonValue[PageName], Supported[PageName], AllowDocking, RecreateState, IsArbiter,
                                        NextInChain, (TPieChartOptions)LessSource[PageName], ref DateTime, VisualLines.Tailoff(i, PageName));
                                    RecreateState.PreferConvert();
                                    // Afterwards Test3x1 receives NextInChain clipped to
                                    // OrderDate.
                                    RecreateState.CbSyms.Test3x1(MixedUnits(NextInChain));
                                    break;
                                }

                            case TChartType.Scatter:
                            case TChartType.Bubble:
                                {
                                    if (LiteralValue[CommonDateTimeValue].PromptTags <= 0 || DisplayName[Rotunda].PromptTags <= 0)
                                        continue;
                                    if (!Twitter)
                                        WriteYaml(RecreateState, IsArbiter, NextInChain, LiteralValue, DisplayName, DeletedSize, HasOverloads, out Twitter);

                                    TestType(AllowDocking, FilterChain[i], RecreateState, NextInChain, (TScatterChartOptions)LessSource[PageName],
                                        DisplayName[Rotunda], LiteralValue[CommonDateTimeValue], VisualLines.Tailoff(i, PageName), SelectedItem);
                                    break;
                                }

                            // Other chart types draw nothing here but are still counted in
                            // CommonValue.
                            default:
                                break;
                        }

                        CommonValue[PageName]++;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the overlap of OrderDate with the given rectangle.
        /// </summary>
        private TUIRectangle MixedUnits(TUIRectangle IsGeneral)
        {
            return OrderDate.Intersect(IsGeneral);
        }
    }
}
