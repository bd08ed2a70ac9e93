/*
 * Lays out and draws the text lines of one cell. FindWord4 measures the text into a VersionCommand
 * list of MvxSetup lines, reporting each line's width (LimitType) and height (MarkToDo). When a
 * WildcardPos is set, HandleRenamed repeats one character until the line fills the available
 * width. GetViewEngines then turns the lines into per-line x and y arrays, using GetChunk for
 * unrotated text and IdentitySingle for rotated text. RootDirectory sets the clip and draws each
 * line, either whole through PutPageImpl or word by word through OnPaused. SafeGetTypes, applied
 * before drawing, reorders characters and rebuilds their font runs.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Renders text lines inside a cell.
    /// </summary>
    internal static class ReferencedList
    {
        /// <summary>
        /// Intersects the two rectangles into DbBinaryType and reports whether the result has width
        /// and height above 0.001. For example, (0,0,10,10) and (5,5,20,20) give (5,5,10,10) and
        /// true, while rectangles that only share an edge give false.
        /// </summary>
        private static bool TestWrite(TUIRectangle NewEventStatus, TUIRectangle WarningsCount, out TUIRectangle DbBinaryType)
        {
            DbBinaryType = TUIRectangle.FromLTRB(Math.Max(NewEventStatus.Left, WarningsCount.Left), Math.Max(NewEventStatus.Top, WarningsCount.Top), Math.Min(NewEventStatus.Right, WarningsCount.Right), Math.Min(NewEventStatus.Bottom, WarningsCount.Bottom));
            return (DbBinaryType.Left < DbBinaryType.Right - 0.001 && DbBinaryType.Top < DbBinaryType.Bottom - 0.001);
        }

        private static TUIColor SumAggregate(ExcelFile UploadDate, TExcelColor DummyDataTable)
        {
            // Resolves a workbook color to a drawable color using the file's palette, with black
            // passed as the default color. Used as the color callback for rich-text drawing.
            return DummyDataTable.ToColor(UploadDate, Colors.Black);
        }

        internal static TRichString MergeApiFile(TRichString AcceptCharset, bool Normalize, TFlxReadingOrder Upsert, ProcessState UsingAliases)
        {
            // Returns the input untouched when the flag is off, when it is null, or when it has
            // fewer than two characters, because there is nothing to convert.
            if (!Normalize || AcceptCharset == null || AcceptCharset.Length < 2) return AcceptCharset;

            string SpecVersion = UsingAliases.ToScalar(AcceptCharset.Value);
            // Returning the same instance when the ordinal text is unchanged keeps its formatting
            // runs. Only a changed string is replaced by a TRichString built from the plain string
            // alone.
            if (String.Equals(AcceptCharset.Value, SpecVersion, StringComparison.Ordinal)) return AcceptCharset;
            return (new TRichString(SpecVersion));
        }

        internal static TTextAndUnicodeInfo SafeGetTypes(TTextAndUnicodeInfo PrimaryMail, bool Translator, ExcelFile PropertyList, TUIFont Stylesheet, TUITextDecoration AppInfo, TUIColor AppGuid, double NavigateUri)
        {
            // Text shorter than two characters, or with no text, cannot be reordered, so it is
            // returned as is.
            if (!Translator || PrimaryMail == null || PrimaryMail.Text == null || PrimaryMail.Length < 2)
                return PrimaryMail;

            // Maps the declared reading order to the starting level given to GcStats: Context
            // becomes -1, LeftToRight becomes 0 and RightToLeft becomes 1. Any other value keeps
            // -1.
            sbyte LastBaseLevel = -1;
            switch (PrimaryMail.DefinedReadingOrder())
            {
                case TFlxReadingOrder.Context: LastBaseLevel = -1; break;
                case TFlxReadingOrder.LeftToRight: LastBaseLevel = 0; break;
                case TFlxReadingOrder.RightToLeft: LastBaseLevel = 1; break;
            }
            GcStats gc = new GcStats(PrimaryMail.Text.Value, LastBaseLevel);

            // The single-element array holds the whole text length, so CleanUp returns one index
            // map for the full string. PackagingWrite supplies the per-character levels read
            // below.
            int[] id = new int[] {PrimaryMail.Length};
            int[] final = gc.CleanUp(id);
            sbyte[] lev = gc.PackagingWrite;

            // If the map sends every position to itself, the displayed order equals the stored
            // order and the original object, with its runs, is returned.
            bool equal = true;
            for (int i = 0; i < final.Length; i++)
            {
                if (final[i] != i) { equal = false; break; }
            }
            if (equal) return PrimaryMail;


            // Builds the output string in mapped order. Character i of the result is source
            // character final[i], passed through PositionMode.BaseAdd with the IsRTL flag of that
            // source character's level.
            char[] realChars = new char[final.Length];
            List<TRTFRun> runs = new List<TRTFRun>();
            int lastFont = -1;
            // Only font indexes below the original run count are treated as real runs. The count
            // is captured once, before any runs are built.
            int firstToCheckFont = PrimaryMail.Text.RTFRunCount;

            for (int i = 0; i < realChars.Length; i++)
            {
                realChars[i] = PositionMode.BaseAdd(PrimaryMail.Text[final[i]], IsRTL(lev[final[i]]));

                int thisFont = PrimaryMail.Text.GetFontForChar(final[i]);
                // A source character with no run (-1) after the first output position gets the
                // cell's base font, created from the UI font, decoration, color and scale and
                // added to the workbook by Test2Keys. A run is appended only when the index
                // differs from the last one, so neighbouring characters share a run.
                if (thisFont == -1 && i > 0)
                {
                    int index = Test2Keys(PropertyList, Stylesheet, AppGuid, AppInfo, NavigateUri);
                    if (lastFont != index)
                    {
                        if (index >= 0) runs.Add(new TRTFRun(i, index));
                        lastFont = index;
                    }
                }

                if (thisFont >= 0 && thisFont < firstToCheckFont)
                {
                    // Characters that carry a run reuse that run's workbook font index. A new
                    // TRTFRun starting at the output position i is added only when the font
                    // changes.
                    int idx = PrimaryMail.Text.RTFRun(thisFont).FontIndex;
                    if (lastFont != idx)
                    {
                        if (idx >= 0) runs.Add(new TRTFRun(i, idx));
                        lastFont = idx;
                    }
                }
            }
            // The reordered text is rebuilt with the new runs and keeps the original context
            // reading order.
            return new TTextAndUnicodeInfo(new TRichString(new String(realChars), runs, PropertyList), PrimaryMail.ContextReadingOrder);
        }

        private static bool IsRTL(sbyte OptionName)
        {
            // Levels 3 through 6 inclusive count as right-to-left. Every other level, including
            // -1, 0, 1 and 2, counts as left-to-right.
            return (OptionName >= 3 && OptionName <= 6);
        }

        private static int Test2Keys(ExcelFile CursorID, TUIFont HasSet, TUIColor BlockStack, TUITextDecoration NullableDouble, double ProcessName)
        {
            // Turns the UI font, color, decoration and scale factor into a workbook font and
            // returns the index AddFont gives it. SafeGetTypes uses this index directly as a
            // TRTFRun font index.
            TFlxFont ExtensionConfig = ExcelFont.CreateFont(HasSet, BlockStack, NullableDouble, ProcessName);
            return CursorID.AddFont(ExtensionConfig);
        }

        //** Render texts
        internal static void DoSave(ref TUIRectangle PreviousUrl, double[] Entries, double[] NeedDuration, double LessSource, double Thumbsup)
        {
            // Moves the rectangle and every coordinate pair by the same (dx, dy), in place. The y
            // array must be at least as long as the x array, because the loop runs over the x
            // array's length. When either array is null, only the rectangle moves.
            PreviousUrl.Offset(LessSource, Thumbsup);
            if (Entries != null && NeedDuration != null)
            {
                for (int i = 0; i < Entries.Length; i++)
                {
                    Entries[i] += LessSource;
                    NeedDuration[i] += Thumbsup;
                }
            }
        }

        private static double TestEq2(ref TUIRectangle EventEntryHTML, double Postal, double EndKey, double IsUnrealized)
        {
            // Returns the width available for a line of text. At angle 0 it is the rectangle width
            // minus the margin on both sides, for example 100 - 2*2 = 96.
            if (EndKey == 0) return EventEntryHTML.Right - EventEntryHTML.Left - 2 * Postal;

            // For rotated text, the space along the text direction is the height left after the
            // margins and the projection of one line height, divided by |sin|. For example, height
            // 100, margin 2, line height 10 and angle 30 give (100 - 4 - 8.66) / 0.5 = 174.68.
            double sin = Math.Sin(EndKey * Math.PI / 180);
            double cos = Math.Cos(EndKey * Math.PI / 180);
            return (EventEntryHTML.Height - 2 * Postal - IsUnrealized * cos) / Math.Abs(sin);
        }

        internal static void FindWord4(IFlxGraphics TestRegister, UshortParser DataSubtypeId, double OrderType, TUIRectangle Substring, double IsFlaged, bool SourceFiles, double TestProperty1, bool ServicePoint, TTextAndUnicodeInfo IsFinal, TUIFont SpaRoom15, TAdaptativeFormats CacheFilename,
            out TUISize RunningVersion, out VersionCommand Counter8, out TimeOfDay AFloat)
        {
            // Initialises all three outputs so that every path returns with a size, a line list
            // and an offset list, even when nothing is measured.
            RunningVersion = new TUISize();
            Counter8 = new VersionCommand();
            AFloat = new TimeOfDay();
            double ofs = 0;
            double maxAscent, maxCellHeight;
            // When either flag is set, the height of "M" gives a line height for TestEq2.
            // Desaturate.IsCheckIntent then fills Counter8, RunningVersion and AFloat within that
            // available width.
            if (SourceFiles || ServicePoint)
            {
                maxCellHeight = Desaturate.TestOneInt32(TestRegister, DataSubtypeId, OrderType, SpaRoom15, TTextAndUnicodeInfo.M, out maxAscent).Height;
                ofs = TestEq2(ref Substring, IsFlaged, TestProperty1, maxCellHeight);

                Desaturate.IsCheckIntent(TestRegister, DataSubtypeId, OrderType, IsFinal, SpaRoom15, ofs, Counter8, out RunningVersion, ServicePoint, AFloat, CacheFilename);
            }
            else
            {
                // Otherwise the whole text is one line. Its measured size becomes both the total
                // size and that line's width (LimitType) and height (MarkToDo), and the leftover
                // offset from measuring goes into AFloat.
                Counter8.Add(new MvxSetup(IsFinal, false, 0, 0, CacheFilename));
                double leftOfs = 0;

                RunningVersion = Desaturate.TestOneInt32(TestRegister, DataSubtypeId, OrderType, SpaRoom15, IsFinal, out leftOfs);
                Counter8[0].LimitType = RunningVersion.Width;
                Counter8[0].MarkToDo = RunningVersion.Height;

                ofs = TestEq2(ref Substring, IsFlaged, TestProperty1, RunningVersion.Height);
                AFloat.Add(leftOfs);
            }

            // With a WildcardPos, both margins are taken off the available width once more, and
            // the repeat-fill runs only when ServicePoint is false.
            if (CacheFilename != null && CacheFilename.WildcardPos >= 0)
            {
                ofs -= 2 * IsFlaged;
                if (!ServicePoint) FontLoader(TestRegister, DataSubtypeId, OrderType, SpaRoom15, ofs, Counter8, ref RunningVersion);
            }
        }
        
        private static void FontLoader(IFlxGraphics JsonConvert, UshortParser VimData, double TriggerKey, TUIFont DelaySign, double EnumProperty, VersionCommand BaseDeleteTask, ref TUISize Recipients)
        {
            MvxSetup So = null;
            // The fill is abandoned as soon as a line has no text or any rich-text runs. So it
            // applies only when every line checked so far is plain text, and it targets the first
            // line that carries a WildcardPos.
            foreach (MvxSetup r in BaseDeleteTask)
            {
                if (r.ObjectType == null) return;
                if (r.ObjectType.Text.RTFRunCount > 0) return;

                if (r.String1 != null && r.String1.WildcardPos >= 0)
                {
                    So = r;
                    break;
                }
            }

            if (So == null) return;
            HandleRenamed(JsonConvert, VimData, TriggerKey, DelaySign, EnumProperty, ref Recipients, So);
          }

        internal static void HandleRenamed(IFlxGraphics AskForDetail, UshortParser InMainThread, double NamespaceUri, TUIFont CrossStreet, double TheGuid2, ref TUISize IncludeOutput, MvxSetup FileFound)
        {

            // Does nothing without a line or a WildcardPos. The position is an index into the
            // line's text string.
            if (FileFound == null) return;
            if (FileFound.String1 == null) return;

            int start = FileFound.String1.WildcardPos;
            if (start < 0) return;

            string finalValue = FileFound.ObjectType.ToString();
            // The character at the position is the unit to repeat. When ETagTuple.BogusReturn is
            // true there, the unit also includes the next character, so both characters are
            // handled together.
            string candidate = String.Empty + finalValue[start].ToString();

            if (ETagTuple.BogusReturn(finalValue, start) && start + 1 < finalValue.Length)
                candidate += finalValue[start + 1].ToString();

            string orig = finalValue;
            // Starts with the unit removed, so a line that is too narrow even for one copy can end
            // up with zero copies.
            finalValue = finalValue.Remove(start, candidate.Length);

            string finalGood = finalValue;

            double height = 0;
            double newHeight = FileFound.LimitType;
            
            int i = 0;
            // Each pass measures the candidate string. If it is narrower than TheGuid2, it becomes
            // the best fit and one more copy is inserted at the position. For example, with "ab*c"
            // at position 2, the passes try "abc", "ab*c", "ab**c" and so on, keeping the last one
            // that fits. The loop stops at the first string that does not fit, or after at most
            // 1001 passes.
            do
            {
                height = Desaturate.TestOneInt32(AskForDetail, InMainThread, NamespaceUri, CrossStreet, new TTextAndUnicodeInfo(new TRichString(finalValue), FileFound.ObjectType.ContextReadingOrder), out double ascent).Width;
                if (height < TheGuid2)
                {
                    finalGood = finalValue;
                    newHeight = height;
                    finalValue = finalValue.Insert(start, candidate);
                }
                i++;
            } while (i <= 1000 && height < TheGuid2);

            // Replaces the line text with the best fit and keeps the reading order. The change in
            // length is then applied to String1 at the position, shrinking it when the text got
            // shorter and growing it when it got longer, so its positions stay in step with the
            // text.
            FileFound.ObjectType = new TTextAndUnicodeInfo(new TRichString(finalGood), FileFound.ObjectType.ContextReadingOrder);
            if (orig.Length > finalGood.Length) FileFound.String1.ContainsDate(start, orig.Length - finalGood.Length);  //This is not likely. But someone may change ObjectType to an empty string or something like that.
            if (orig.Length < finalGood.Length) FileFound.String1.GetEndOfRun(start, finalGood.Length - orig.Length);

            // The line's width becomes the width of the best fit, and the overall size grows to
            // cover it if needed. The overall size never shrinks here.
            FileFound.LimitType = newHeight;
            if (IncludeOutput.Width < newHeight) IncludeOutput.Width = newHeight;
            
        }

        internal static TUIRectangle GetViewEngines(out double[] InterfaceName, out double[] Concierge, TTextAndUnicodeInfo InvalidDSig, RepositoryStub NotRequired, ref GrandChild ParentNode, 
            double VimBuffer, double PipelineHooks, TUIRectangle SensorDataType, double ListType, TUISize Issuer, bool Schedules, bool AllFolders, double WorkersHandler, double ParentContext, VersionCommand ContextInfo, double AsBsonDateTime
            , TVFlxAlignment FieldDirection, bool Poweroutput)
        {
            // Justified and distributed vertical alignment force the line-spacing factor to 1. Any
            // other alignment uses the factor passed in.
            double extraCharToRot = (FieldDirection == TVFlxAlignment.distributed || FieldDirection == TVFlxAlignment.justify) ? 1 : AsBsonDateTime;
   
            // Both coordinate arrays are sized to the line count and filled by the helper chosen
            // below. Angle 0 uses the unrotated layout, and any other angle uses the rotated
            // layout.
            InterfaceName = new double[ContextInfo.Count];
            Concierge = new double[ContextInfo.Count];

            if (PipelineHooks == 0) return GetChunk(InterfaceName, Concierge, NotRequired, ref ParentNode, VimBuffer, ref SensorDataType, ListType, ref Issuer, Schedules, AllFolders, InvalidDSig.TextStartsRightToLeft, ContextInfo, extraCharToRot);
            else return IdentitySingle(InterfaceName, Concierge, NotRequired, ParentNode, PipelineHooks, ref SensorDataType, ListType, Schedules, WorkersHandler, ParentContext, ContextInfo, extraCharToRot, Poweroutput);
        }

        private static TUIRectangle GetChunk(double[] IndexValue, double[] FakeEvents, RepositoryStub Geolocation, ref GrandChild SpaRoom5, double EndCharacters, ref TUIRectangle LongPrimitive, double GivenName, ref TUISize Values2, bool IsExecuting, bool TypeFormat, bool MaxColor, VersionCommand IsSerializable, double Relation)
        {
            double ofsY = 0;
            double minX = 0;
            // Total text height is the last line's height plus the rest of the measured height
            // scaled by the spacing factor. With a factor of 1 this equals the measured height,
            // and with no lines it is the measured height.
            double totalH = FakeEvents.Length < 1 ? Values2.Height : IsSerializable[FakeEvents.Length - 1].MarkToDo + (Values2.Height - IsSerializable[FakeEvents.Length - 1].MarkToDo) * Relation;

            for (int i = 0; i < IndexValue.Length; i++)
            {
                switch (Geolocation)
                {
                    case RepositoryStub.Fiber: FakeEvents[i] = ofsY + LongPrimitive.Top + GivenName + IsSerializable[i].MarkToDo; break;
                    case RepositoryStub.DbLock: FakeEvents[i] = ofsY + (LongPrimitive.Top + LongPrimitive.Bottom - totalH) / 2 + IsSerializable[i].MarkToDo; break;
                    default: FakeEvents[i] = ofsY + LongPrimitive.Bottom - GivenName - totalH + IsSerializable[i].MarkToDo; break;
                }

                ofsY += IsSerializable[i].MarkToDo * Relation;

                GrandChild fa = SpaRoom5;

                // When the first flag is set, the third flag forces NsSymbolPat and then the
                // second forces Declined, so Declined wins when both are true. The forced value is
                // written back through SpaRoom5 so that the caller sees it.
                if (IsExecuting)
                {
                    if (MaxColor) { fa = GrandChild.NsSymbolPat; SpaRoom5 = fa; }
                    if (TypeFormat) { fa = GrandChild.Declined; SpaRoom5 = fa; }
                }

                switch (fa)
                {
                    // Declined centers each line in the rectangle, and NsSymbolPat right-aligns it
                    // inside the margin and indent. The default places it at the left plus the
                    // margin, a fixed 0.72 and the indent. minX tracks the leftmost line start.
                    case GrandChild.Declined: IndexValue[i] = (LongPrimitive.Left + LongPrimitive.Right - IsSerializable[i].LimitType) / 2 + 0; break;
                    case GrandChild.NsSymbolPat: IndexValue[i] = LongPrimitive.Right - GivenName - IsSerializable[i].LimitType - EndCharacters; break;
                    default: IndexValue[i] = LongPrimitive.Left + GivenName + 0.72 + EndCharacters; break;
                }

                if (i == 0 || minX > IndexValue[i]) minX = IndexValue[i];
            }

            // The bounds start at the top of the first line, or at top plus margin when there are
            // no lines, and use the measured width with the computed total height.
            return new TUIRectangle(minX, FakeEvents.Length < 1 ? LongPrimitive.Top + GivenName : FakeEvents[0] - IsSerializable[0].MarkToDo, Values2.Width, totalH);
        }
     
        private static TUIRectangle IdentitySingle(double[] ValueOne, double[] MaxStackSize, RepositoryStub LastEvent, GrandChild UpdateObject, double SafePaths, ref TUIRectangle BodyOnly, double Mapped, bool Translations, double ParseUseMaster, double SendFailureIn, VersionCommand SupportsMeta, double SelectedNodes, bool RotatorParent)
        {
            // With the flag set, the horizontal alignment comes from the angle instead. Angle 90
            // uses NsSymbolPat, any other positive angle and exactly -90 use ErrorMessage, and
            // other negative angles use NsSymbolPat. The second flag then swaps these two values.
            GrandChild horzAlignment = UpdateObject;

            if (Translations)
            {
                if (SafePaths == 90) horzAlignment = GrandChild.NsSymbolPat;
                else if (SafePaths > 0) horzAlignment = GrandChild.ErrorMessage;
                else if (SafePaths == -90) horzAlignment = GrandChild.ErrorMessage;
                else horzAlignment = GrandChild.NsSymbolPat;

                if (RotatorParent)
                {
                    if (horzAlignment == GrandChild.NsSymbolPat) horzAlignment = GrandChild.ErrorMessage;
                    else if (horzAlignment == GrandChild.ErrorMessage) horzAlignment = GrandChild.NsSymbolPat;
                }
            }


            double xlSummaryToTheRight = 0;
            double ofsY = 0;

            double minX = 0;
            double minY = 0;
            double maxX = 0;
            double maxY = 0;
            
            for (int i = 0; i < SupportsMeta.Count; i++)
            {
                // This line's extent along y is its height times one factor plus its absolute
                // width times the other. That extent places the line: Fiber from the top, DbLock
                // centered, default at the bottom. For negative angles the extent is then
                // subtracted, so y refers to the other end of the line.
                double MaxDataInTable = SupportsMeta[i].MarkToDo * SendFailureIn;
                double MaxDataInTable2 = Math.Abs(SupportsMeta[i].LimitType * ParseUseMaster) + MaxDataInTable;
                switch (LastEvent)
                {
                    case RepositoryStub.Fiber: MaxStackSize[i] = BodyOnly.Top + Mapped + MaxDataInTable2; break;
                    case RepositoryStub.DbLock: MaxStackSize[i] = (BodyOnly.Top + BodyOnly.Bottom + MaxDataInTable2) / 2; break;
                    default: MaxStackSize[i] = BodyOnly.Bottom - Mapped; break;
                }

                if (SafePaths < 0) MaxStackSize[i] -= MaxDataInTable2;

                double MaxDataInTable21 = SupportsMeta[i].LimitType * SendFailureIn;
                double MaxDataInTable22 = SupportsMeta[i].MarkToDo * ParseUseMaster;

                if (i > 0)
                {
                    int prev = SafePaths > 0 ? i : i - 1;
                    ofsY += SupportsMeta[prev].MarkToDo / ParseUseMaster; //Must use orig cellheight here, or else it could change depending on scaling. Really nasty to debug.
                }

                ValueOne[i] = ofsY;
                if (i > 0) ValueOne[i] += (MaxStackSize[0] - MaxStackSize[i]) * SendFailureIn / ParseUseMaster;

                // Works out one horizontal shift for the whole block. Declined waits for the last
                // line and centers the block's overall x span. NsSymbolPat follows the line
                // reaching furthest right, and the default follows the line reaching furthest
                // left, each against the matching rectangle edge and margin.
                switch (horzAlignment)
                {
                    case GrandChild.Declined:
                        double MaxDataInTable3 = ValueOne[i] + MaxDataInTable21;
                        if (MaxDataInTable3 > maxX || i == 0) maxX = MaxDataInTable3;

                        double MaxDataInTable4 = ValueOne[i] - Math.Abs(MaxDataInTable22);
                        if (MaxDataInTable4 < minX || i == 0) minX = MaxDataInTable4;

                        if (i == SupportsMeta.Count - 1)
                        {
                            if (SafePaths > 0)
                            {
                                double RuleTypes2 = SupportsMeta[0].MarkToDo * ParseUseMaster;
                                xlSummaryToTheRight = (BodyOnly.Left + BodyOnly.Right - maxX + minX) / 2 + RuleTypes2;
                            }
                            else
                            {
                                double RuleTypes = SupportsMeta[0].LimitType * SendFailureIn;
                                xlSummaryToTheRight = (BodyOnly.Left + BodyOnly.Right + maxX - minX) / 2 - RuleTypes;
                            }
                        }
                        break;
                    case GrandChild.NsSymbolPat:
                        double MaxDataInTable0 = ValueOne[i] + MaxDataInTable21;
                        if (MaxDataInTable0 > maxX || i == 0)
                        {
                            maxX = MaxDataInTable0;
                            xlSummaryToTheRight = BodyOnly.Right - Mapped - MaxDataInTable0;
                        }
                        break;
                    default: //left
                        double MaxDataInTable5 = ValueOne[i] - Math.Abs(MaxDataInTable22);
                        if (MaxDataInTable5 < minX || i == 0)
                        {
                            minX = MaxDataInTable5;
                            xlSummaryToTheRight = BodyOnly.Left + Mapped - MaxDataInTable5;
                        }
                        break;
                }
            }

            // The bounds are reset and rebuilt in a second pass, because the shift is known only
            // after every line has been seen.
            minX = 0;
            minY = 0;
            maxX = 0;
            maxY = 0;
            for (int i = 0; i < SupportsMeta.Count; i++)
            {
                ValueOne[i] += xlSummaryToTheRight;

                double MaxDataInTable21 = SupportsMeta[i].LimitType * SendFailureIn;
                double MaxDataInTable22 = SupportsMeta[i].MarkToDo * ParseUseMaster;


                double MaxDataInTable7 = SupportsMeta[i].MarkToDo * SendFailureIn;
                double MaxDataInTable9 = SupportsMeta[i].LimitType * ParseUseMaster;
                // The first line sets the bounding box directly, and later lines widen it with
                // Math.Min and Math.Max.
                if (i==0)
                    EofReached(ValueOne[i], MaxStackSize[i], SafePaths, MaxDataInTable21, MaxDataInTable22, MaxDataInTable7, MaxDataInTable9, out minX, out minY, out maxX, out maxY);
                else
                {
                    EofReached(ValueOne[i], MaxStackSize[i], SafePaths, MaxDataInTable21, MaxDataInTable22, MaxDataInTable7, MaxDataInTable9, out double L1, out double T1, out double R1, out double B1);
                    minX = Math.Min(minX, L1);
                    maxX = Math.Max(maxX, R1);
                    minY = Math.Min(minY, T1);
                    maxY = Math.Max(maxY, B1);
                }

                // For negative angles, y and x get the scaled height and the scaled extent back.
                // This happens after the bounds are computed, so the arrays end up holding the
                // drawing origins.
                if (SafePaths < 0)  //here we set back the original, scaled heights and positions.
                {
                    MaxStackSize[i] += MaxDataInTable7;
                    ValueOne[i] += MaxDataInTable22;
                }
            }

            return TUIRectangle.FromLTRB(minX, minY, maxX, maxY); //here we have the exact values as we started out.
        }

        private static void EofReached(double FooValueBar, double Packages, double FirstSegment, double TokenValidator, double EventMinute, double StopOnEof, double OtherMethods, out double ToolItem, out double TextConvert, out double AllHidden, out double AssistantLogo)
        {
            // Gives one rotated line's box. x runs from the start minus |e| to the start plus the
            // scaled width. For a positive angle the box extends upward from y by both scaled
            // parts. Otherwise it starts at y, and its bottom is y minus one scaled part plus the
            // other.
            ToolItem = FooValueBar - Math.Abs(EventMinute);
            AllHidden = FooValueBar + TokenValidator;

            if (FirstSegment > 0)
            {
                TextConvert = Packages - OtherMethods - StopOnEof;
                AssistantLogo = Packages;
            }
            else
            {
                TextConvert = Packages;
                AssistantLogo = Packages - OtherMethods + StopOnEof;
            }
        }

        private static void OnPaused(ExcelFile DateTimeValue, IFlxGraphics Value4, UshortParser RoomType, double OnSerializing, bool SASToken, TUIFont ResponseNonce, TUITextDecoration INCREASING, TUIColor DefaultCharset, double ResultPaths, double TypeRequested, 
            TUIRectangle IsDeclared, double PressAnyKey, TTextAndUnicodeInfo Insertions, double RunCommandFunc, double CustomType, bool DbConnection, TAdaptativeFormats ChunksCount)
        {
            List<TRichString> words = new List<TRichString>();
            // Words are drawn from the reordered text, with the font scale passed as 1 / zoom.
            // Splitting on ' ' keeps the trailing space on each word, and any text after the last
            // space becomes the final word.
            TTextAndUnicodeInfo cut = SafeGetTypes(Insertions, SASToken, DateTimeValue, ResponseNonce, INCREASING, DefaultCharset, 1 / OnSerializing);
            string t = cut.Text.Value;
            int lastPos = 0;
            int curPos = 0;

            while ((curPos = t.IndexOf(' ', lastPos)) >= 0)
            {
                words.Add(cut.Text.Substring(lastPos, curPos - lastPos + 1));
                lastPos = curPos + 1;
            }
            if (lastPos < t.Length) words.Add(cut.Text.Substring(lastPos));
            
            // Drawing starts one unit inside the left edge plus the indent.
            double cellX = IsDeclared.Left + 1 + PressAnyKey;
            double maxAscent;
            double spaceWidth = RunCommandFunc;
            double extraSpace = 0;
            // Leftover width is shared between the gaps. For example, cell width 100, indent 0,
            // line width 60 and three words give (100 - 2 - 60) / 2 = 19 extra per gap.
            if (words.Count - 1 > 0) extraSpace = (IsDeclared.Width - 2 - 2 * PressAnyKey - spaceWidth) / (words.Count - 1);
            // A single word has no gap to stretch. In distributed mode it is centered instead.
            if (words.Count == 1 && DbConnection) cellX = (IsDeclared.Left + IsDeclared.Right - 2 - 2 * PressAnyKey - spaceWidth) / 2;

            for (int i = 0; i < words.Count; i++)
            {
                TTextAndUnicodeInfo word = new TTextAndUnicodeInfo(words[i], cut.ContextReadingOrder);
                // Each word is drawn unrotated at full font scale. Then x moves by the word's
                // measured width, with direction taken from the reading order by IncX, plus the
                // extra gap space.
                PutPageImpl(DateTimeValue, Value4, RoomType, OnSerializing, ResponseNonce, INCREASING, DefaultCharset, cellX, RunCommandFunc, ResultPaths, TypeRequested, word, 0, CustomType, ChunksCount, 1);
                double width = Desaturate.TestOneInt32(Value4, RoomType, OnSerializing, ResponseNonce, word, out maxAscent).Width;
                cellX += Value4.IncX(width, cut.DefinedReadingOrder());
                if (extraSpace > 0) cellX += extraSpace;
            }
        }

        internal static void PutPageImpl(ExcelFile ShowHelp, IFlxGraphics RunTicks, UshortParser Int16Property, double FileBasename, TUIFont OnKeyword, TUITextDecoration BackContent, TUIColor IsCompiling, double PipelineItems, double NamespaceURI, double Chosen, double Secret, TTextAndUnicodeInfo CancelText, double Gearboxratios, double CairoColor,
            TAdaptativeFormats AdditionalInfo, double IsTableEntity)
        {
            // Empty text draws nothing, and no transform is saved.
            if (CancelText.Text.Length == 0) return;
                
            // A nonzero angle rotates around the draw point. The transform is saved first and
            // reset in finally, so later drawing is not rotated even if drawing throws.
            if (Gearboxratios != 0) RunTicks.SaveTransform();
            try
            {
                if (Gearboxratios != 0) RunTicks.Rotate(PipelineItems, Chosen, Gearboxratios);
                // Black-and-white printing replaces the text color with black. The brush is
                // disposed when drawing ends.
                using (TUIBrush TextBrush = TUISolidBrush.Create(ShowHelp.PrintBlackAndWhite ? Colors.Black : IsCompiling))
                {
                    if (CancelText.Text.RTFRunCount == 0)
                    {
                        // For plain text, a scale below 1 draws with a temporary smaller font that
                        // the using block disposes. A scale of 1 or more draws with the given
                        // font.
                        if (IsTableEntity < 1)
                            using (TUIFont customFont = JoinInto(OnKeyword, IsTableEntity))
                            {
                                AddAfterStop(RunTicks, customFont, BackContent, PipelineItems, Chosen, NamespaceURI, Secret, CancelText, AdditionalInfo, TextBrush);
                            }
                        else
                            AddAfterStop(RunTicks, OnKeyword, BackContent, PipelineItems, Chosen, NamespaceURI, Secret, CancelText, AdditionalInfo, TextBrush);
                    }
                    else
                    {
                        TUIFont customFont = OnKeyword;
                        if (IsTableEntity < 1)
                            customFont = JoinInto(OnKeyword, IsTableEntity);

                        // Rich text draws natively when the graphics object supports it. The
                        // callbacks scale each run's font by zoom, style factor and scale, convert
                        // its decoration, move the baseline by the style offset minus the descent
                        // difference, and resolve its color.
                        try
                        {
                            if (RunTicks.CanRenderRichText)
                            {
                                RunTicks.DrawString(CancelText, customFont, BackContent, null, TextBrush, ref PipelineItems,
                                    Chosen + Secret - (CairoColor - RunTicks.FontDescent(customFont)), false, NamespaceURI, new TUIInfo(

                                    delegate(TFlxFont Shield)
                                    {
                                        SimpleJob1 collection = new SimpleJob1(Shield.Style);
                                        return Int16Property.TestTwoInts(Shield, FileBasename * collection.SystemFilename * IsTableEntity);
                                    },

                                    delegate(TFlxFont Shield)
                                    {
                                        return ExcelFont.ConvertTextDecoration(Shield);
                                    },

                                    delegate(TUIFont MessageCounter, TFlxFontStyles Successor)
                                    {
                                        SimpleJob1 collection = new SimpleJob1(Successor);
                                        return Chosen + collection.RunInsertTest(RunTicks, MessageCounter) - (CairoColor - RunTicks.FontDescent(MessageCounter));
                                    },

                                    delegate(TExcelColor NewLineType)
                                    {
                                        return SumAggregate(ShowHelp, NewLineType);
                                    }));
                            }
                            else
                            {
                                // Without native rich-text support, CookieState receives all
                                // drawing parameters and UnicodeBreak drives it over the text.
                                ScriptServices CompileOptions = new CookieState(ShowHelp, RunTicks, Int16Property, FileBasename, BackContent, PipelineItems, NamespaceURI, Chosen, Secret, CancelText, 
                                    CairoColor, IsTableEntity, customFont, TextBrush, delegate(TExcelColor NewLineType)
                                    {
                                        return SumAggregate(ShowHelp, NewLineType);
                                    });
                                CancelText.UnicodeBreak(true, CompileOptions);
                            }
                        }
                        finally
                        {
                            // Only a font created here by JoinInto is disposed. The caller's font
                            // is left untouched.
                            if (customFont != OnKeyword)
                                if (customFont != null) customFont.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (Gearboxratios != 0) RunTicks.ResetTransform();
            }
        }

        private static TUIFont JoinInto(TUIFont ExtraElements, double SecondaryColor)
        {
            // The scaled size is reduced by 0.1 and never goes below 1 point. For example, 11 pt
            // at scale 0.5 gives 5.4 pt.
            double size = ExtraElements.SizeInPoints * SecondaryColor - 0.1;
            if (size < 1) size = 1;
            return TUIFont.Create(ExtraElements.Name, size, ExtraElements.Style);
        }

        private static void AddAfterStop(IFlxGraphics ReadWriteProp, TUIFont SystemTitle, TUITextDecoration IsTypeBuilder, double IsImportant, double AtTime, double InsertSQL, double OperatorName, TTextAndUnicodeInfo LogUsername, TAdaptativeFormats LoadedTriggers, TUIBrush AutoFlush)
        {
            // Text is drawn in one call unless separator positions exist, in which case it is
            // drawn in pieces so that each separator's position is handled separately.
            if (LoadedTriggers == null || LoadedTriggers.Separators == null || LoadedTriggers.Separators.Length == 0)
            {
                ReadWriteProp.DrawString(LogUsername, SystemTitle, IsTypeBuilder, AutoFlush, ref IsImportant, AtTime + OperatorName, false, InsertSQL, null);
            }
            else
                StringFromYaml(ReadWriteProp, LoadedTriggers, (string)LogUsername.Text, SystemTitle, IsTypeBuilder, AutoFlush, IsImportant, AtTime + OperatorName, InsertSQL, LogUsername.DefinedReadingOrder(), LogUsername.ContextReadingOrder);
        }

        private static void StringFromYaml(IFlxGraphics IsLcid, TAdaptativeFormats AccessTokenUrl, string RawBytes, TUIFont FalseStatement, TUITextDecoration DataForSpan, TUIBrush TheString1, double Libexec, double Stateless, double HandlerFactory, TFlxReadingOrder HoistedReturn, TFlxReadingOrder JobType)
        {
            int lastPos = 0;
            // Separators are taken in order. Each one draws the text before it, then moves x by
            // the width of that piece plus the separator character, so the separator takes up
            // space without being drawn. For example, "12.5" with a separator at 2 draws "12",
            // advances by the width of "12.", and then draws "5".
            foreach (TCharAndPos c in AccessTokenUrl.Separators)
            {
                if (c.Pos >= RawBytes.Length) break;
                string partialString = RawBytes.Substring(lastPos, c.Pos - lastPos);

                TTextAndUnicodeInfo cp1 = new TTextAndUnicodeInfo((TRichString)partialString, JobType);
                IsLcid.DrawString(cp1, FalseStatement, DataForSpan, TheString1, ref Libexec, Stateless, false, HandlerFactory, null);

                TTextAndUnicodeInfo cp2 = new TTextAndUnicodeInfo((TRichString)(partialString + RawBytes[c.Pos].ToString()), JobType);
                double w2 = IsLcid.MeasureString(cp2, FalseStatement, null).Width;
                Libexec += IsLcid.IncX(w2, HoistedReturn);
                lastPos = c.Pos + 1;
                // Skips the separator, plus one more character when ETagTuple.BogusReturn is true
                // at the separator. Separators at or beyond the string end stop the loop.
                if (lastPos - 1 < RawBytes.Length && ETagTuple.BogusReturn(RawBytes, lastPos - 1)) lastPos++;
            }

            TTextAndUnicodeInfo cp3 = new TTextAndUnicodeInfo((TRichString)RawBytes.Substring(lastPos), JobType);
            // Draws whatever remains after the last separator, if anything.
            if (lastPos < RawBytes.Length) IsLcid.DrawString(cp3, FalseStatement, DataForSpan, TheString1, ref Libexec, Stateless, false, HandlerFactory, null);
        }

        internal static void RootDirectory(ExcelFile ShouldReset, IFlxGraphics CanShutdown, UshortParser IsMasterResult, double NextChar, bool CurrentIndent, TUIRectangle MethodToken, TUIRectangle LineTerminator, TUIRectangle SubMissing, TUIRectangle ClientMode, double CultureName, THFlxAlignment ErrorMessages, TVFlxAlignment IsoDateLocal, double IdProperty, TUIColor Renderer, SimpleJob1 CalendarBase, TUISize RangeStop, VersionCommand SpaRoom4, TUIFont LocationImage, TUITextDecoration CurrentHeader, TimeOfDay IsMethodOwned,
            double[] InitialValue, double[] CopyMerged, double AllRules)
        {
            TUIRectangle clipRect = MethodToken;
            // Nothing is drawn when the two rectangles do not overlap horizontally, or when the
            // intersection used for clipping is empty. In that case TestWrite supplies the clip
            // rectangle.
            if (!(ClientMode.Right <= LineTerminator.Left || ClientMode.Left >= LineTerminator.Right)
                && TestWrite(SubMissing, LineTerminator, out clipRect))
            {
                double ofsX = 0;
                int count = SpaRoom4.Count;

                if (IsoDateLocal == TVFlxAlignment.justify || IsoDateLocal == TVFlxAlignment.distributed)
                {
                    // Justified and distributed vertical alignment spread the spare height over
                    // the gaps between lines. For example, height 100, text height 40, margin 2
                    // and three lines give (100 - 40 - 4) / 2 = 28 added per line.
                    if (count > 1) ofsX = (MethodToken.Height - RangeStop.Height - 2 * CultureName) / (count - 1);
                }

                // When SubMissing contains ClientMode, allowing 0.0001, the clip is the whole
                // LineTerminator. At angles 0 and 90 the clip is the intersection. Other angles
                // keep LineTerminator's horizontal extent with the intersection's vertical extent.
                if (SubMissing.Left - 0.0001 <= ClientMode.Left
                    && SubMissing.Right + 0.0001 >= ClientMode.Right
                    && SubMissing.Top - 0.0001 <= ClientMode.Top
                    && SubMissing.Bottom + 0.0001 >= ClientMode.Bottom)
                    CanShutdown.SetClipReplace(LineTerminator);
                else if (IdProperty == 0 || IdProperty == 90)
                    CanShutdown.SetClipReplace(clipRect);
                else
                    CanShutdown.SetClipReplace(TUIRectangle.FromLTRB(LineTerminator.Left, clipRect.Top, LineTerminator.Right, clipRect.Bottom));

                double shift = 0;
                for (int h = 0; h < count; h++)
                {
                    MvxSetup m = SpaRoom4[h];
                    // Word-by-word drawing is used only for unrotated text: distributed always,
                    // justified only when the line is flagged. Other lines are drawn whole.
                    if (IdProperty == 0 && ((ErrorMessages == THFlxAlignment.justify && m.SignedKey) || ErrorMessages == THFlxAlignment.distributed))
                    {
                        // Word-by-word drawing resets the clip to the intersection before drawing
                        // the line.
                        CanShutdown.SetClipReplace(clipRect);
                        OnPaused(ShouldReset, CanShutdown, IsMasterResult, NextChar, CurrentIndent, LocationImage, CurrentHeader, Renderer, CopyMerged[h] + shift,
                            CalendarBase.RunInsertTest(CanShutdown, LocationImage), MethodToken, CultureName, m.ObjectType, m.LimitType, IsMethodOwned[h], ErrorMessages == THFlxAlignment.distributed, m.String1);
                    }
                    else
                    {
                        // Each line's y gets the accumulated spacing shift. The text is reordered
                        // with a font scale of 1 / zoom and drawn at the cell's angle.
                        PutPageImpl(ShouldReset, CanShutdown, IsMasterResult, NextChar, LocationImage, CurrentHeader, Renderer, InitialValue[h], m.LimitType, CopyMerged[h] + shift, CalendarBase.RunInsertTest(CanShutdown, LocationImage),
                            SafeGetTypes(m.ObjectType, CurrentIndent, ShouldReset, LocationImage, CurrentHeader, Renderer, 1 / NextChar), IdProperty, IsMethodOwned[h], m.String1, AllRules);
                    }

                    shift += ofsX;
                }
            }
        }

    }
}
