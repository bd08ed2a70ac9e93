/*
 * Lays out and draws the text of a cell, either horizontally or rotated. GetInputQueue splits or
 * measures the text into a list of line records (ConstSym of SingletonCache), an overall size and
 * a list of per-line descents. DeleteFromAEL can then repeat a marked wildcard character until the
 * line fills the width. ResetDbType turns the lines into parallel X and Y arrays plus a bounding
 * rectangle, and JValueConvert shifts them. ClampToByte draws each line through StringCompare
 * (word by word) or GetFactory, and both first reorder mixed-direction text with HitTestCore. The
 * line records are shared mutable state: their TheResult (width), InXmlMode (height), EventType
 * and Annotations are written during layout and read while drawing.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Render
{
    internal static class Committer
    {
        /// <summary>
        /// Intersects the two rectangles into CurrentManager, taking the larger left and top and
        /// the smaller right and bottom. For example (0,0,10,10) and (5,5,20,20) give (5,5,10,10).
        /// </summary>
        private static bool GetOrder(TUIRectangle FullSystemPath, TUIRectangle MaxDistance, out TUIRectangle CurrentManager)
        {
            CurrentManager = TUIRectangle.FromLTRB(Math.Max(FullSystemPath.Left, MaxDistance.Left), Math.Max(FullSystemPath.Top, MaxDistance.Top), Math.Min(FullSystemPath.Right, MaxDistance.Right), Math.Min(FullSystemPath.Bottom, MaxDistance.Bottom));
            // The 0.001 tolerance means that intersections with no area, or only a rounding-error
            // sliver, count as empty. Disjoint rectangles give Left >= Right or Top >= Bottom, so
            // they return false too.
            return CurrentManager.Left < CurrentManager.Right - 0.001 && CurrentManager.Top < CurrentManager.Bottom - 0.001;
        }

        /// <summary>
        /// Resolves an Excel color against the workbook's palette, with black passed as the
        /// fallback argument to ToColor.
        /// </summary>
        private static TUIColor LastIndexOf(ExcelFile Selectors, TExcelColor KeepRule)
        {
            return KeepRule.ToColor(Selectors, Colors.Black);
        }
        #region Text and String manipulation
        /// <summary>
        /// Converts the case of the string.
        /// </summary>
        /// <param name="Version1">Initial string.</param>
        /// <param name="IsSized">true if it needs changing, false otherwise.</param>
        /// <param name="ControlName">The converter used to change the case.</param>
        internal static TRichString FetchHostKey(TRichString Version1, bool IsSized, TFlxReadingOrder AllEndpoints, ClipType ControlName)
        {
            // Strings with fewer than two characters are returned as is, as are null strings and
            // calls where conversion is off.
            if (!IsSized || Version1 == null || Version1.Length < 2) return Version1;

            // UpdateStates works on the plain Value, so any rich-text font runs are not carried
            // into Processed.
            string Processed = ControlName.UpdateStates(Version1.Value);

            // If the conversion changed nothing, the original object is returned so that its font
            // runs survive.
            if (string.Equals(Version1.Value, Processed, StringComparison.Ordinal)) return Version1;

            // A changed string comes back as a plain TRichString with no formatting runs.
            return new TRichString(Processed);
        }

        /// <summary>
        /// Reorders a fragment from logical into visual (display) order for bidirectional text and
        /// rebuilds its font runs to match the new positions. AllStreams is the scale handed to
        /// ExcelFont.CreateFont for characters with no font of their own. Callers pass the
        /// reciprocal of the zoom here.
        /// </summary>
        internal static FragmentData HitTestCore(FragmentData RankCodeKey, bool MaxLines, ExcelFile ErrorMessages, TUIFont ShowError, TUITextDecoration VersionMajor, TUIColor CodeValue2, double AllStreams)
        {
            // Reordering is skipped when it is disabled, when there is no text, or when
            // ExtraParsers is below 2.
            if (!MaxLines || RankCodeKey == null || RankCodeKey.UseGrouping == null || RankCodeKey.ExtraParsers < 2) return RankCodeKey; //dont bother

            // Maps the fragment's reading order to the base level handed to AbsFixture: Context
            // gives -1, LeftToRight gives 0 and RightToLeft gives 1.
            sbyte Reorder = -1;
            switch (RankCodeKey.FindMin())
            {
                case TFlxReadingOrder.Context:
                    Reorder = -1;
                    break;
                case TFlxReadingOrder.LeftToRight:
                    Reorder = 0;
                    break;
                case TFlxReadingOrder.RightToLeft:
                    Reorder = 1;
                    break;
            }

            AbsFixture Bp = new AbsFixture(RankCodeKey.UseGrouping.Value, Reorder);
            int[] StringList = { RankCodeKey.ExtraParsers };
            // Order[i] holds the logical index of the character shown at visual position i, and
            // PropertyValue holds a per-character level.
            int[] Order = Bp.DoSwitch(StringList);
            sbyte[] Direction = Bp.PropertyValue;


            // An identity order, such as "abc" giving {0,1,2}, means nothing moved, so the
            // original fragment is returned without allocating anything.
            bool Same = true;
            for (int i = 0; i < Order.Length; i++)
                if (Order[i] != i)
                {
                    Same = false;
                    break;
                } //very fast for mono direction strings.

            if (Same) return RankCodeKey;

            // Cs is built in visual order. Every character is read from its logical position
            // Order[i].
            char[] Cs = new char[Order.Length];
            List<TRTFRun> NewFonts = new List<TRTFRun>();
            int LastFont = -1;
            int RTFRunCount = RankCodeKey.UseGrouping.RTFRunCount;

            for (int i = 0; i < Cs.Length; i++)
            {

                // The character goes through ParensFixture.GetFolder with a flag that AddBlob sets
                // only when the character's level is 3 to 6.
                Cs[i] = ParensFixture.GetFolder(RankCodeKey.UseGrouping[Order[i]], AddBlob(Direction[Order[i]]));
                int fnt = RankCodeKey.UseGrouping.GetFontForChar(Order[i]);
                // The fallback font is built and added to the workbook only from the second visual
                // position on. At position 0 no run is opened, so leading unformatted characters
                // keep the string's default font.
                if (fnt == -1 && i > 0)  //It could be that the complete string doesn't have font formatting, but only the mirrored glyphs (as in hebrew)
                {
                    int Push = ToHtml(ErrorMessages, ShowError, CodeValue2, VersionMajor, AllStreams);

                    // A new run is started only when the font index changes. This keeps NewFonts
                    // minimal: three consecutive characters in font 5 produce one run at the first
                    // of them.
                    if (LastFont != Push)
                    {
                        if (Push >= 0) NewFonts.Add(new TRTFRun(i, Push));
                        LastFont = Push;
                    }
                }

                // Characters whose run index is outside 0 to RTFRunCount-1 add no run, so they
                // keep the font of the preceding run.
                if (fnt >= 0 && fnt < RTFRunCount)
                {
                    int Push = RankCodeKey.UseGrouping.RTFRun(fnt).FontIndex;
                    if (LastFont != Push)
                    {
                        if (Push >= 0) NewFonts.Add(new TRTFRun(i, Push));
                        LastFont = Push;
                    }
                }
            }

            // The rebuilt fragment keeps the original BehaviorId.
            return new FragmentData(new TRichString(new string(Cs), NewFonts, ErrorMessages), RankCodeKey.BehaviorId);
        }

        /// <summary>
        /// True only for levels 3, 4, 5 and 6. It selects which characters GetFolder is asked to
        /// transform.
        /// </summary>
        static bool AddBlob(sbyte SerializerType)
        {
            return SerializerType >= 3 && SerializerType <= 6;
        }

        /// <summary>
        /// Builds a font from the cell's font, color, decoration and scale, adds it to the
        /// workbook, and returns the index that AddFont gives back for use in a TRTFRun.
        /// </summary>
        static int ToHtml(ExcelFile IncludeNdc, TUIFont RegistrantName, TUIColor FormattingMode, TUITextDecoration OnlyInC, double BaseMarkTask)
        {
            TFlxFont fn = ExcelFont.CreateFont(RegistrantName, FormattingMode, OnlyInC, BaseMarkTask);
            return IncludeNdc.AddFont(fn);
        }

        #endregion

        /// <summary>
        /// Moves a laid-out block by (DatePlaced, CurrentVal): the bounding rectangle plus every X
        /// in RotateCW and every Y in PromptText. PromptText must be at least as long as RotateCW.
        /// </summary>
        internal static void JValueConvert(ref TUIRectangle DefaultKey, double[] RotateCW, double[] PromptText, double DatePlaced, double CurrentVal)
        {
            DefaultKey.Offset(DatePlaced, CurrentVal);

            for (int i = 0; i < RotateCW.Length; i++)
            {
                RotateCW[i] += DatePlaced;
                PromptText[i] += CurrentVal;
            }
        }

        /// <summary>
        /// Returns the width available for one line of text inside the rectangle, given a margin
        /// HasText, an angle Member4 in degrees and a line height IsRendering.
        /// </summary>
        private static double MarkFoldEnd(ref TUIRectangle Accessibility, double HasText, double Member4, double IsRendering)
        {
            // Unrotated text gets the rectangle's width minus a margin on each side. For example,
            // width 100 with margin 2 gives 96.
            if (Member4 == 0) return Accessibility.Right - Accessibility.Left - 2 * HasText;

            double SIn = Math.Sin(Member4 * Math.PI / 180);
            double Cos = Math.Cos(Member4 * Math.PI / 180);
            return (Accessibility.Height - 2 * HasText - IsRendering * Cos) / Math.Abs(SIn);
        }

        /// <summary>
        /// Produces the line list, the text size and the per-line descents for a fragment. When
        /// OnOverflow or Negotiate is set, RestResponse.CopyItemsTo breaks the text into lines.
        /// Otherwise the whole fragment becomes one line. FontDescent ends up holding the available
        /// width computed by MarkFoldEnd, not a descent.
        /// </summary>
        internal static void GetInputQueue(GroupBy SpaRoom2, ValidFilter PurgingStorage, double MethodFlags, TUIRectangle TablePrefix, double FileNames, bool OnOverflow, double RequestFormat, bool Negotiate, FragmentData HandlesClause, TUIFont OldPlan, TAdaptativeFormats AlwaysVisible,
            out TUISize DisposingField, out ConstSym CurrentLocale, out PLCreator AInteger)
        {
            DisposingField = new TUISize(0, 0);
            CurrentLocale = new ConstSym();
            AInteger = new PLCreator();

            double FontDescent;

            // With wrapping, the line height used for MarkFoldEnd comes from measuring the
            // FragmentData.CancelButton fragment rather than the actual text, because the lines do
            // not exist yet.
            if (OnOverflow || Negotiate)
            {
                double Ends;
                double FontHeight = RestResponse.TestFirebird(SpaRoom2, PurgingStorage, MethodFlags, OldPlan, FragmentData.CancelButton, out Ends).Height;

                // RequestFormat is the rotation angle, so for rotated text the available width
                // follows the cell's height.
                FontDescent = MarkFoldEnd(ref TablePrefix, FileNames, RequestFormat, FontHeight);

                // CopyItemsTo fills CurrentLocale, AInteger and the size from the available width.
                RestResponse.CopyItemsTo(SpaRoom2, PurgingStorage, MethodFlags, HandlesClause, OldPlan, FontDescent, CurrentLocale, out DisposingField, Negotiate, AInteger, AlwaysVisible);
            }
            else
            {
                // The single line is added first and then given its measured width (TheResult) and
                // height (InXmlMode) just below. Later layout reads these two fields.
                CurrentLocale.Add(new SingletonCache(HandlesClause, false, 0, 0, AlwaysVisible));

                double Decent = 0;
                DisposingField = RestResponse.TestFirebird(SpaRoom2, PurgingStorage, MethodFlags, OldPlan, HandlesClause, out Decent);

                // The same measurement serves as both the line's size and the whole text size,
                // since there is only one line.
                CurrentLocale[0].TheResult = DisposingField.Width;
                CurrentLocale[0].InXmlMode = DisposingField.Height;


                FontDescent = MarkFoldEnd(ref TablePrefix, FileNames, RequestFormat, DisposingField.Height);

                AInteger.Add(Decent);
            }

            // A wildcard position of 0 or more marks a character to repeat until the width is
            // filled. Another 2 × margin is taken from the width first.
            if (AlwaysVisible != null && AlwaysVisible.WildcardPos >= 0)
            {
                // Under Negotiate the wildcard is left unexpanded.
                FontDescent -= 2 * FileNames;

                if (!Negotiate) FromStream(SpaRoom2, PurgingStorage, MethodFlags, OldPlan, FontDescent, CurrentLocale, ref DisposingField);
            }
        }

        /// <summary>
        /// Finds the first line whose annotations mark a wildcard and expands it through
        /// DeleteFromAEL.
        /// </summary>
        private static void FromStream(GroupBy GlobalLock, ValidFilter Downloadurl, double BytesReceived, TUIFont MyMessages, double TabsToSpaces, ConstSym OrderDetails, ref TUISize Managed)
        {
            SingletonCache SoleProp = null;
            foreach (SingletonCache A in OrderDetails)
            {
                // The scan is abandoned entirely when a line lacks a fragment or carries rich-text
                // runs. This check runs before the wildcard test on the same line, so a formatted
                // line with a wildcard is never expanded. DeleteFromAEL rebuilds the text without
                // formatting.
                if (A.EventType == null || A.EventType.UseGrouping.RTFRunCount > 0) return;
                if (A.Annotations != null && A.Annotations.WildcardPos >= 0)
                {
                    SoleProp = A;
                    break;
                }
            }

            if (SoleProp == null) return;

            DeleteFromAEL(GlobalLock, Downloadurl, BytesReceived, MyMessages, TabsToSpaces, ref Managed, SoleProp);
        }

        /// <summary>
        /// Repeats the wildcard character of one line as many times as fits in RemovePrefix. It
        /// then rewrites the line's text, width and annotation positions, and widens LivePreview if
        /// the line grew.
        /// </summary>
        internal static void DeleteFromAEL(GroupBy IsNewSlot, ValidFilter FullyTrusted, double ContentFormat, TUIFont MaxPageSize, double RemovePrefix, ref TUISize LivePreview, SingletonCache MaxTimeToLive)
        {

            if (MaxTimeToLive == null || MaxTimeToLive.Annotations == null) return;
            int WildcardPos = MaxTimeToLive.Annotations.WildcardPos;
            if (WildcardPos < 0) return;

            string FixedText = MaxTimeToLive.EventType.ToString();
            // The wildcard is one character, or two when InsideBehavior.TestBackground is true at
            // its position and a next character exists.
            string Wildcard = FixedText[WildcardPos].ToString();
            if (InsideBehavior.TestBackground(FixedText, WildcardPos) && WildcardPos + 1 < FixedText.Length) Wildcard += FixedText[WildcardPos + 1].ToString();

            string OriginalText = FixedText;
            // Measurement starts from the text with the wildcard removed, so a line that cannot
            // fit even one copy loses the wildcard entirely.
            FixedText = FixedText.Remove(WildcardPos, Wildcard.Length);
            string LongerEllipsis = FixedText;

            double NewWidth;
            double OldWidth = MaxTimeToLive.TheResult;

            // The loop caps at 1001 measurements, so a zero-width wildcard cannot loop forever.
            int MaxIterations = 1001;
            do
            {
                double H;
                NewWidth = RestResponse.TestFirebird(IsNewSlot, FullyTrusted, ContentFormat, MaxPageSize, new FragmentData(new TRichString(FixedText), MaxTimeToLive.EventType.BehaviorId), out H).Width;

                // Each fitting candidate becomes the best result so far, and one more wildcard is
                // inserted at the same position. Example: "Total" measures 30 against 50, so it is
                // kept and "Total*" is tried next. The loop stops at the first candidate that does
                // not fit, leaving the last fitting one in LongerEllipsis.
                if (NewWidth < RemovePrefix)
                {
                    LongerEllipsis = FixedText;
                    OldWidth = NewWidth;
                    FixedText = FixedText.Insert(WildcardPos, Wildcard);
                }

                MaxIterations--;
            }
            while (MaxIterations > 0 && NewWidth < RemovePrefix);

            // The new text has no rich formatting runs and keeps the original BehaviorId.
            MaxTimeToLive.EventType = new FragmentData(new TRichString(LongerEllipsis), MaxTimeToLive.EventType.BehaviorId);

            //This is to fix vertical alignments that depend on the number of text lines
            if (OriginalText.Length > LongerEllipsis.Length)
                    MaxTimeToLive.Annotations.AddFormField(WildcardPos, OriginalText.Length - LongerEllipsis.Length);
            // Annotation positions after the wildcard are shifted by the change in length:
            // AddFormField is used when the text shrank and OnReceive when it grew.
            if (OriginalText.Length < LongerEllipsis.Length)
                MaxTimeToLive.Annotations.OnReceive(WildcardPos, LongerEllipsis.Length - OriginalText.Length);

            // If no candidate fit, OldWidth is still the line's original width, so TheResult is
            // left unchanged.
            MaxTimeToLive.TheResult = OldWidth;

            // The overall text size only ever grows here.
            if (LivePreview.Width < OldWidth) LivePreview.Width = OldWidth;

        }


        /// <summary>
        /// Computes the position of every line and returns the bounding rectangle of the whole
        /// text. Thumbsup receives X values and Brands receives Y values, one per entry in
        /// Rotate180. Unrotated text (LastLine == 0) goes to GetTokenName; any other angle goes to
        /// NextStage.
        /// </summary>
        internal static TUIRectangle ResetDbType(out double[] Thumbsup, out double[] Brands, FragmentData DefaultModel, InstallCommand PhysicalPaths, ref OneRowTable TaskQueue, double SourceBarValue, double LastLine, TUIRectangle Viewport, double ExtraData, TUISize NElectrons, bool InSend, bool IsVirtualCall,
            double AliasToken, double Extent, ConstSym Rotate180, double EventDate, TVFlxAlignment Heading, bool LoggingRules)
        {
            // For justify and distributed vertical alignment the line-spacing factor is forced to
            // 1, because ClampToByte spreads those lines itself with a per-line increment.
            double StringInformation = (Heading == TVFlxAlignment.distributed || Heading == TVFlxAlignment.justify) ? 1 : EventDate;

            Thumbsup = new double[Rotate180.Count];
            Brands = new double[Rotate180.Count];
            if (LastLine == 0)
            {
                return GetTokenName(Thumbsup, Brands, PhysicalPaths, ref TaskQueue, SourceBarValue, ref Viewport, ExtraData, ref NElectrons, InSend, IsVirtualCall, DefaultModel.ForeachToken, Rotate180, StringInformation);
            }

            return NextStage(Thumbsup, Brands, PhysicalPaths, TaskQueue, LastLine, ref Viewport, ExtraData, InSend, AliasToken, Extent, Rotate180, StringInformation, LoggingRules);
        }

        /// <summary>
        /// Horizontal layout. Each Y is the bottom of its line (previous heights × spacing, plus
        /// this line's height), placed according to the vertical alignment. Each X comes from the
        /// horizontal alignment. The returned rectangle starts at the leftmost X and at the top of
        /// the first line.
        /// </summary>
        private static TUIRectangle GetTokenName(double[] IsByReference, double[] ListTypeIds, InstallCommand HasVariables, ref OneRowTable HasSymbols, double BufferState, ref TUIRectangle JobInstance, double InternalId, ref TUISize SessionMode, bool RequiredList, 
            bool IsFriend, bool OpenFailed, ConstSym HadErrors, double NumberOfHits)
        {
            double S = 0;
            double FinalX = 0;
            // Spacing scales every line except the last. For example, two lines of 12 with a total
            // of 24 and spacing 1.5 give 12 + 12 × 1.5 = 30.
            double TotalHeight = ListTypeIds.Length < 1 ? SessionMode.Height : HadErrors[ListTypeIds.Length - 1].InXmlMode + (SessionMode.Height - HadErrors[ListTypeIds.Length - 1].InXmlMode) * NumberOfHits;
            //*** Distribute in width ***///
            for (int i = 0; i < IsByReference.Length; i++)
            {

                //Adjust Y
                switch (HasVariables)
                {
                    // IsTopLevel places the block below Top + margin. EmptyBuffer centers it
                    // between Top and Bottom. Anything else places it above Bottom - margin.
                    // Worked example with IsTopLevel, Top 10, margin 2 and lines of 12: Y0 = 24
                    // and Y1 = 36.
                    case InstallCommand.IsTopLevel:
                        ListTypeIds[i] = S + JobInstance.Top + InternalId + HadErrors[i].InXmlMode;
                        break;
                    case InstallCommand.EmptyBuffer:
                        ListTypeIds[i] = S + (JobInstance.Top + JobInstance.Bottom - TotalHeight) / 2 + HadErrors[i].InXmlMode;
                        break;
                    default:
                        ListTypeIds[i] = S + JobInstance.Bottom - InternalId - TotalHeight + HadErrors[i].InXmlMode;
                        break;
                }
                // S accumulates the scaled heights of the lines already placed.
                S += HadErrors[i].InXmlMode * NumberOfHits;

                OneRowTable Actual = HasSymbols;
                // These overrides are written back through the ref parameter, so the caller sees
                // the alignment that was actually used. If both flags are set, the second check
                // wins and Brightness is chosen.
                if (RequiredList && OpenFailed)
                {
                    Actual = OneRowTable.ModeRaw;
                    HasSymbols = Actual;
                }
                if (RequiredList && IsFriend)
                {
                    Actual = OneRowTable.Brightness;
                    HasSymbols = Actual;
                }

                //Adjust X
                switch (Actual)
                {
                    case OneRowTable.Brightness:
                        IsByReference[i] = (JobInstance.Left + JobInstance.Right - HadErrors[i].TheResult) / 2;
                        break;

                    case OneRowTable.ModeRaw:
                        IsByReference[i] = JobInstance.Right - InternalId - HadErrors[i].TheResult - BufferState;
                        break;
                   
                    default:
                        // Default (left) alignment adds the margin, a fixed 0.72 and the
                        // BufferState indent. ModeRaw subtracts the same margin and indent from
                        // the right, and Brightness centers each line on its own width.
                        IsByReference[i] = JobInstance.Left + InternalId + 0.72 + BufferState;
                        break;
                }


                // FinalX tracks the smallest X, which becomes the left edge of the returned
                // rectangle.
                if (i == 0 || FinalX > IsByReference[i]) FinalX = IsByReference[i];
            }

            // With no lines, the top falls back to Top + margin and the height to
            // SessionMode.Height.
            return new TUIRectangle(FinalX, ListTypeIds.Length < 1 ? JobInstance.Top + InternalId : ListTypeIds[0] - HadErrors[0].InXmlMode, SessionMode.Width, TotalHeight);
        }



        /// <summary>
        /// Rotated layout. Culture is the angle in degrees, and Parents and TypeOfParsing are the
        /// two factors that project line widths and heights. Lines are stepped sideways by height /
        /// Parents. Each one's Y is set by the vertical alignment, and then a shared X offset
        /// (FinalY) is chosen from the horizontal alignment. A second pass adds that offset and
        /// unions each line's box from PEDump into the returned rectangle.
        /// </summary>
        private static TUIRectangle NextStage(double[] HasAutoIncPK, double[] ImplicitAuth, InstallCommand IoTHubDeviceId, OneRowTable IsHoisted, double Culture, ref TUIRectangle TokenId, double NamespaceToken, bool Nester, double Parents, double TypeOfParsing, ConstSym Whatever, double SaveAll, bool LoggedInUser)
        {

            OneRowTable AlignItems = IsHoisted;
            // When Nester is set, horizontal alignment comes from the angle: exactly 90 and other
            // non-positive angles except -90 use ModeRaw, while other positive angles and -90 use
            // YieldBreak. LoggedInUser then swaps the two.
            if (Nester)
            {
                if (Culture == 90)
                    AlignItems = OneRowTable.ModeRaw;
                else if (Culture > 0)
                    AlignItems = OneRowTable.YieldBreak;
                else if (Culture == -90)
                    AlignItems = OneRowTable.YieldBreak;
                else
                    AlignItems = OneRowTable.ModeRaw;

                if (LoggedInUser)
                {
                    if (AlignItems == OneRowTable.ModeRaw)
                        AlignItems = OneRowTable.YieldBreak;
                    else if (AlignItems == OneRowTable.YieldBreak)
                        AlignItems = OneRowTable.ModeRaw;
                }
            }
            //Distribute in height
            double WidthOfIcons = 0;
            double S = 0;
            double FinalY = 0;
            double MaxIconSize = 0;
            double TotalWidth = 0;
            for (int i = 0; i < Whatever.Count; i++)
            {
                // ThisAlignWidthSize is the vertical room a rotated line needs: |width × Parents|
                // + height × TypeOfParsing.
                double ThisIconSize = Whatever[i].InXmlMode * TypeOfParsing;
                double ThisAlignWidthSize = Math.Abs(Whatever[i].TheResult * Parents) + ThisIconSize;

                switch (IoTHubDeviceId)
                {
                    case InstallCommand.IsTopLevel:
                        ImplicitAuth[i] = TokenId.Top + NamespaceToken + ThisAlignWidthSize;
                        break;
                    case InstallCommand.EmptyBuffer:
                        ImplicitAuth[i] = (TokenId.Top + TokenId.Bottom + ThisAlignWidthSize) / 2;
                        break;
                    default:
                        ImplicitAuth[i] = TokenId.Bottom - NamespaceToken;
                        break;
                }
                // For negative angles the text hangs the other way, so its extent is subtracted
                // from the anchor.
                if (Culture < 0) ImplicitAuth[i] -= ThisAlignWidthSize;

                double Diff1 = Whatever[i].TheResult * TypeOfParsing;
                double Diff2 = Whatever[i].InXmlMode * Parents;
                if (i > 0)
                {
                    // Positive angles step by the current line's height and negative angles by the
                    // previous one's. Both are divided by Parents, turning a line height into a
                    // sideways distance.
                    int I = Culture > 0 ? i : i - 1;
                    double AddVal = Whatever[I].InXmlMode / Parents;
                    S += AddVal;
                }
                HasAutoIncPK[i] = S;

                // Lines whose Y differs from the first line's are shifted along the baseline by ΔY
                // × TypeOfParsing / Parents, keeping them on the same slanted column.
                if (i > 0) HasAutoIncPK[i] += (ImplicitAuth[0] - ImplicitAuth[i]) * TypeOfParsing / Parents;

                switch (AlignItems)
                {
                    // Centering tracks the rightmost edge (X + Diff1) and the leftmost edge (X -
                    // |Diff2|) across all lines. The offset can only be computed once the last
                    // line is seen.
                    case OneRowTable.Brightness:
                        double Curr1 = HasAutoIncPK[i] + Diff1;
                        if (Curr1 > TotalWidth || i == 0)
                            TotalWidth = Curr1;

                        double Curr2 = HasAutoIncPK[i] - Math.Abs(Diff2);
                        if (Curr2 < WidthOfIcons || i == 0)
                            WidthOfIcons = Curr2;

                        // The offset centers the span between the two edges in the rectangle,
                        // corrected by the first line's own projection so that X[0] ends up in the
                        // right place.
                        if (i == Whatever.Count - 1)
                        {
                            if (Culture > 0)
                            {
                                double FIcon = Whatever[0].InXmlMode * Parents;
                                FinalY = (TokenId.Left + TokenId.Right - (TotalWidth - WidthOfIcons)) / 2 + FIcon;
                            }
                            else
                            {
                                double FAlign = Whatever[0].TheResult * TypeOfParsing;
                                FinalY = (TokenId.Left + TokenId.Right + (TotalWidth - WidthOfIcons)) / 2 - FAlign;
                            }
                        }
                        break;
                    // ModeRaw updates the offset whenever a new rightmost edge appears, so the
                    // widest line ends at Right - margin.
                    case OneRowTable.ModeRaw:
                        double c = Curr1 = HasAutoIncPK[i] + Diff1;
                        if (c > TotalWidth || i == 0)
                        {
                            TotalWidth = c;
                            FinalY = TokenId.Right - NamespaceToken - c;
                        }
                        break;
                    default:
                        
                        // The remaining alignments place the leftmost edge at Left + margin.
                        double CurrentWidthOfIcons = HasAutoIncPK[i] - Math.Abs(Diff2);
                        if (CurrentWidthOfIcons < WidthOfIcons || i == 0)
                        {
                            WidthOfIcons = CurrentWidthOfIcons;
                            FinalY = TokenId.Left + NamespaceToken - CurrentWidthOfIcons;
                        }
                        break;
                }

            }

            double X1 = 0;
            double Y1 = 0;
            double X2 = 0;
            double Y2 = 0;
            //Set And write dump
            for (int i = 0; i < Whatever.Count; i++)
            {
                // FinalY is the same for every line, so the whole block moves together.
                HasAutoIncPK[i] += FinalY;
                double Diff1 = Whatever[i].TheResult * TypeOfParsing;
                double Diff2 = Whatever[i].InXmlMode * Parents;

                double ThisIconSize = Whatever[i].InXmlMode * TypeOfParsing;
                double ThisAlignWidthSize = Whatever[i].TheResult * Parents;

                // The first line's box seeds the union, and every later line widens it with
                // Math.Min and Math.Max.
                if (i == 0)
                    PEDump(HasAutoIncPK[i], ImplicitAuth[i], Culture, Diff1, Diff2, ThisIconSize, ThisAlignWidthSize, out X1, out Y1, out X2, out Y2);
                else
                {
                    double X1n, Y1n, X2n, Y2n;
                    PEDump(HasAutoIncPK[i], ImplicitAuth[i], Culture, Diff1, Diff2, ThisIconSize, ThisAlignWidthSize, out X1n, out Y1n, out X2n, out Y2n);

                    X1 = Math.Min(X1, X1n);
                    X2 = Math.Max(X2, X2n);
                    Y1 = Math.Min(Y1, Y1n);
                    Y2 = Math.Max(Y2, Y2n);
                }

                // Negative-angle anchors are moved after their boxes are taken, so the box uses
                // the unshifted point and drawing uses the shifted one.
                if (Culture < 0)
                {
                    ImplicitAuth[i] += ThisIconSize;
                    HasAutoIncPK[i] += Diff2;
                }
            }

            return TUIRectangle.FromLTRB(X1, Y1, X2, Y2);
        }

        /// <summary>
        /// Returns the box of one rotated line from its anchor point. Horizontally it spans from X
        /// - |ProcessedItems| to X + IndentBlocks. Positive angles extend upward from Y; the other
        /// case extends from Y by IsDateTime - RawString. Example with a positive angle, X 10, Y
        /// 50, IndentBlocks 3, ProcessedItems 4, IsDateTime 2 and RawString 20: (6, 28, 13, 50).
        /// </summary>
        private static void PEDump(double PreferTable, double AvatarUrl, double ReadSymbols, double IndentBlocks, double ProcessedItems, double IsDateTime, double RawString, out double ConsumerId, out double OldNode, out double BuildLogger, out double SomeString)
        {
            ConsumerId = PreferTable - Math.Abs(ProcessedItems);
            BuildLogger = PreferTable + IndentBlocks;
            
            if (ReadSymbols > 0)
            {

                OldNode = AvatarUrl - RawString - IsDateTime;
                SomeString = AvatarUrl;
            }
            else
            {
                OldNode = AvatarUrl;
                SomeString = AvatarUrl - RawString + IsDateTime;
            }
        }

        /// <summary>
        /// Draws one justified or distributed line word by word. Any space left over after the
        /// line's own width (GotoToken) is spread evenly into the gaps between words.
        /// </summary>
        private static void StringCompare(ExcelFile Precedence, GroupBy DropDatabase, ValidFilter MaxDocuments, double SubTenantName, bool IsGeneral, TUIFont DefaultStatus, TUITextDecoration Longitude, TUIColor PausedReason, double SelectedIndex, double SeatName, TUIRectangle FormattedPhone, double IsWin32, FragmentData IsManaged, double GotoToken, double KnownKeys,
            bool StockCount, TAdaptativeFormats Rating)
        {
            List<TRichString> worldKeywords = new List<TRichString>();

            // Reordering happens before the line is split, so words are laid out in visual order.
            // The scale passed is 1 / SubTenantName.
            FragmentData Gs = HitTestCore(IsManaged, IsGeneral, Precedence, DefaultStatus, Longitude, PausedReason, 1.0 / SubTenantName);

            string value = Gs.UseGrouping.Value;

            int pos = 0;
            int newPos = 0;
            // Each word keeps its trailing space. For example, "ab cd ef" becomes "ab ", "cd " and
            // "ef".
            while ((newPos = value.IndexOf(' ', pos)) >= 0)
            {
                worldKeywords.Add(Gs.UseGrouping.Substring(pos, newPos - pos + 1));
                pos = newPos + 1;
            }

            // A trailing space leaves pos at the end, so no empty word is added.
            if (pos < value.Length) worldKeywords.Add(Gs.UseGrouping.Substring(pos));

            double Decent;
            double space = GotoToken;
            double symbolWidth = 0;
            // The extra gap is only computed for two or more words. Example: width 200, margin 4
            // and line width 150 with three words give (200 - 2 - 8 - 150) / 2 = 20 per gap.
            if (worldKeywords.Count- 1 > 0) symbolWidth = (FormattedPhone.Width - 2 - 2 * IsWin32 - space) / (worldKeywords.Count - 1);
            double curLeft = FormattedPhone.Left + 1 + IsWin32;
            // A lone word is centered when StockCount (distributed) is set. Otherwise it starts at
            // the left margin.
            if (worldKeywords.Count == 1 && StockCount) curLeft = (FormattedPhone.Left + FormattedPhone.Right - space) / 2;
            for (int i = 0; i < worldKeywords.Count; i++)
            {
                FragmentData FrgWordFrag = new FragmentData(worldKeywords[i], Gs.BehaviorId);

                GetFactory(Precedence, DropDatabase, MaxDocuments, SubTenantName, DefaultStatus, Longitude, PausedReason, curLeft, GotoToken, SelectedIndex, SeatName, FrgWordFrag, 0, KnownKeys, Rating, 1);
                // Each word is drawn unrotated and unscaled (angle 0, scale 1) and then measured
                // to advance the pen.
                double wordWidth = RestResponse.TestFirebird(DropDatabase, MaxDocuments, SubTenantName, DefaultStatus, FrgWordFrag, out Decent).Width;

                // The width is converted by FindMaster using the line's reading order before it is
                // added to the position.
                curLeft += DropDatabase.FindMaster(wordWidth, Gs.FindMin());
                if (symbolWidth > 0) curLeft += symbolWidth;
            }
        }

        /// <summary>
        /// Draws one line fragment at (SensorDataType, ConditionType + RecordCount), rotated by
        /// Passives degrees and scaled by AuthorName. Plain text goes through ReadOptions. Rich
        /// text is drawn run by run, each run with its own font, decoration, color and baseline
        /// offset computed from the descent BoundingBox.
        /// </summary>
        internal static void GetFactory(ExcelFile TimeAcquiring, GroupBy NextInChain, ValidFilter NumberOfErrors, double ImageName, TUIFont ExtentHeight, TUITextDecoration ScriptPack, TUIColor IndentChars, double SensorDataType, double IsDead, double ConditionType, double RecordCount, FragmentData Headliner, double Passives, double BoundingBox, TAdaptativeFormats RequestHeaders, double AuthorName)
        {
            // Empty fragments draw nothing and do not touch the canvas state.
            if (Headliner.UseGrouping.Length == 0) return;
			// A nonzero angle calls ParameterTest before AddBeforeStart and HandleInvite in the
			// outer finally, so the pair stays matched even if drawing throws.
			if (Passives != 0)
				NextInChain.ParameterTest();
			try
			{
				if (Passives != 0)
					NextInChain.AddBeforeStart(SensorDataType, ConditionType, Passives);
				using (TUIBrush Local_TextBrush = TUISolidBrush.Create(IndentChars))
				{
					// For text without runs, a scale below 1 creates a temporary reduced font that
					// the using block disposes. At scale 1 or above the caller's font is used
					// unchanged.
					if (Headliner.UseGrouping.RTFRunCount == 0)
					{
						if (AuthorName < 1)
						{
							using (TUIFont ScaledFont = FinalCleanup(ExtentHeight, AuthorName))
							{
								ReadOptions(NextInChain, ScaledFont, ScriptPack, SensorDataType, ConditionType, IsDead, RecordCount, Headliner, RequestHeaders, Local_TextBrush);
							}
						}
						else
						{
							ReadOptions(NextInChain, ExtentHeight, ScriptPack, SensorDataType, ConditionType, IsDead, RecordCount, Headliner, RequestHeaders, Local_TextBrush);
						}
					}
					else
					{
						// Local_ScaledFont can still be the caller's own font; the finally block
						// below relies on this to decide whether to dispose it.
						TUIFont Local_ScaledFont = ExtentHeight;
						if (AuthorName < 1) Local_ScaledFont = FinalCleanup(ExtentHeight, AuthorName);
						try
						{
							// OnMono hands the whole fragment to TestRemove with callbacks that
							// compute font, decoration, baseline and color for each run. Otherwise
							// the runs are drawn one by one through TryGetMember.
							if (NextInChain.OnMono)
							{
								NextInChain.TestRemove(Headliner, Local_ScaledFont, ScriptPack, null, Local_TextBrush, ref SensorDataType, ConditionType + RecordCount - (BoundingBox - NextInChain.GetEndOffset(Local_ScaledFont)), false, IsDead, new TransformData(
									IsPartialPart =>
									{
										ATransientMap FieldState = new ATransientMap(IsPartialPart.Style);
										return NumberOfErrors.ReadInto(IsPartialPart, ImageName * FieldState.WriteRoles * AuthorName);
									},
									IsPartialPart => ExcelFont.ConvertTextDecoration(IsPartialPart),
									(CorModule2, CreatedOnUtc) =>
									{
										ATransientMap Paths = new ATransientMap(CreatedOnUtc);
										return ConditionType + Paths.AddInstance(NextInChain, CorModule2) - (BoundingBox - NextInChain.GetEndOffset(CorModule2));
									},
									TheItems => LastIndexOf(TimeAcquiring, TheItems)
									));
							}
							else
							{
								// A run with no formatting object uses the line's font and brush.
								// A formatted run gets its own brush and a font scaled by
								// ImageName × WriteRoles × AuthorName. Its baseline comes from
								// AddInstance and that font's end offset.
								Headliner.TryGetMember(true, (ValidationData, SpaRoom15) =>
								{
									FragmentData LInner = new FragmentData(ValidationData, Headliner.FindMin());
									if (SpaRoom15 == null)
									{
										NextInChain.ContainsTime(LInner, Local_ScaledFont, ScriptPack, Local_TextBrush, ref SensorDataType, ConditionType + RecordCount - (BoundingBox - NextInChain.GetEndOffset(Local_ScaledFont)), true, IsDead);
									}
									else
									{
										using (TUIBrush lbr = TUISolidBrush.Create(LastIndexOf(TimeAcquiring, SpaRoom15.Color)))
										{
											ATransientMap FieldState = new ATransientMap(SpaRoom15.Style);
											TUIFont lf = NumberOfErrors.ReadInto(SpaRoom15, ImageName * FieldState.WriteRoles * AuthorName);
											TUITextDecoration ltd = ExcelFont.ConvertTextDecoration(SpaRoom15);
											NextInChain.ContainsTime(LInner, lf, ltd, lbr, ref SensorDataType, ConditionType + FieldState.AddInstance(NextInChain, lf) - (BoundingBox - NextInChain.GetEndOffset(lf)), true, IsDead);
										}
									}
								});
							}
						}
						finally
						{
							// Only a font created here is disposed, never the caller's.
							if (!ReferenceEquals(Local_ScaledFont, ExtentHeight) && Local_ScaledFont != null) Local_ScaledFont.Dispose();
						}
					}
				}
			}
			finally
			{
				// Restores the state set by ParameterTest, for every nonzero angle and whether or
				// not drawing succeeded.
				if (Passives != 0) NextInChain.HandleInvite();
			}			
		}

		/// <summary>
		/// Returns a new font that the caller must dispose. Its size is the original times the
		/// scale, minus 0.1, and never below 1. For example, 10pt at 0.5 gives 4.9pt, and 1pt at
		/// 0.5 gives 1.
		/// </summary>
		static TUIFont FinalCleanup(TUIFont WriterType, double Insertions)
        {
            double newSize = WriterType.SizeInPoints * Insertions - 0.1;
            if (newSize < 1) newSize = 1;
            return TUIFont.Create(WriterType.Name, newSize, WriterType.Style);
        }

        /// <summary>
        /// Draws a plain-text fragment at (HasCreatorMaps, AsNullableGuid + RestartMessage). It
        /// draws directly when there are no separator positions and otherwise splits the text at
        /// them through GetAlias.
        /// </summary>
        private static void ReadOptions(GroupBy MinimumItems, TUIFont DbConnection, TUITextDecoration Drawable, double HasCreatorMaps, double AsNullableGuid, double OutlineWidth, double RestartMessage, FragmentData QueueEndpoint, TAdaptativeFormats ScrollMode, TUIBrush Restaurants)
        {

            if (ScrollMode == null || ScrollMode.Separators == null || ScrollMode.Separators.Length == 0)
            {
                MinimumItems.ContainsTime(QueueEndpoint, DbConnection, Drawable, Restaurants, ref HasCreatorMaps, AsNullableGuid + RestartMessage, false, OutlineWidth);
                return;
            }

            // The cast reads the plain string out of the rich string, so separator splitting only
            // applies to unformatted text.
            GetAlias(MinimumItems, ScrollMode, (string)QueueEndpoint.UseGrouping, DbConnection, Drawable, Restaurants, HasCreatorMaps, AsNullableGuid + RestartMessage, OutlineWidth, QueueEndpoint.FindMin(), QueueEndpoint.BehaviorId);


        }

        /// <summary>
        /// Draws the text in pieces between separator positions. The separator character is not
        /// drawn, but its measured width is still included when the X position is advanced.
        /// </summary>
        private static void GetAlias(GroupBy ProjectItems, TAdaptativeFormats NSDiag, string TimeFormatDays, TUIFont RealMethodName, TUITextDecoration CacheEnabled, TUIBrush MiddleName, double OriginalItems, double PaidDate, double VisualColumn, TFlxReadingOrder KeyString, TFlxReadingOrder Params)
        {
            int Pos = 0;
            foreach (TCharAndPos CP in NSDiag.Separators)
            {
                // Separators at or beyond the text's end stop the loop, and the rest of the text
                // is drawn as the tail.
                if (CP.Pos >= TimeFormatDays.Length) break;
                // Taking CP.Pos - Pos characters requires the separator positions to be ascending.
                string s = TimeFormatDays.Substring(Pos, CP.Pos - Pos);
                FragmentData OK = new FragmentData(s, Params);
                ProjectItems.ContainsTime(OK, RealMethodName, CacheEnabled, MiddleName, ref OriginalItems, PaidDate, false, VisualColumn);
                FragmentData LanguageVar2 = new FragmentData(s + TimeFormatDays[CP.Pos].ToString(), Params);
                // The piece is measured together with its separator, so that width is added to the
                // pen position.
                double Current = ProjectItems.EditableRoot(LanguageVar2, RealMethodName, null).Width;
                OriginalItems += ProjectItems.FindMaster(Current, KeyString);
                Pos = CP.Pos + 1;
                // When InsideBehavior.TestBackground is true at the separator, one more character
                // is skipped past it.
                if (Pos - 1 < TimeFormatDays.Length && InsideBehavior.TestBackground(TimeFormatDays, Pos - 1)) Pos++;
            }


            FragmentData Last = new FragmentData(TimeFormatDays.Substring(Pos), Params);
            // The tail is drawn only if characters remain after the last separator.
            if (Pos < TimeFormatDays.Length) ProjectItems.ContainsTime(Last, RealMethodName, CacheEnabled, MiddleName, ref OriginalItems, PaidDate, false, VisualColumn);
        }

        #region Images
        /// <summary>
        /// Draws all lines of a cell using the per-line X values (WasProcessed), Y values
        /// (Shopping), descents and line records. It does nothing unless the object's bounds
        /// overlap the drawing area horizontally and the cell rectangle intersects it.
        /// </summary>
        static internal void ClampToByte(ExcelFile Subtotal, GroupBy Notnull, ValidFilter ToolBar, double IsCancelled, bool IsReadyForSend, TUIRectangle StaticName, TUIRectangle PipelineHooks, TUIRectangle InDocument, TUIRectangle Slider, double ReadEmailIndex, THFlxAlignment UserUrl, TVFlxAlignment CancelRoute, double NativeType, TUIColor ErrorsCount, ATransientMap Values4, TUISize IsUndecided, ConstSym ZipCode, TUIFont SchedulerName, TUITextDecoration Counter3, PLCreator CacheFilename, double[] WasProcessed, double[] Shopping, double LastKey)
        {
            TUIRectangle rTarget = StaticName;


            // rTarget becomes the visible part of InDocument within PipelineHooks.
            if (Slider.Right > PipelineHooks.Left && Slider.Left < PipelineHooks.Right && GetOrder(InDocument, PipelineHooks, out rTarget))  //We can draw something.
            {
                double Increment = 0;
                int CCnt = ZipCode.Count;

                // Vertical justify and distributed alignment spread the leftover height evenly
                // between lines. For example, height 100, text 40, margin 2 and three lines give
                // (100 - 40 - 4) / 2 = 28 extra per line after the first.
                if (CancelRoute == TVFlxAlignment.justify || CancelRoute == TVFlxAlignment.distributed)
                {
                    if (CCnt > 1)
                    {
                        Increment = (StaticName.Height - IsUndecided.Height - 2 * ReadEmailIndex)/(CCnt - 1);
                    }
                }

                double Tol = 0.0001;
                // With a tolerance of 0.0001, if the object lies entirely inside InDocument,
                // PipelineHooks is handed to FromNow. Otherwise angles 0 and 90 use the visible
                // rectangle. Other angles use the full horizontal span of PipelineHooks with
                // rTarget's top and bottom.
                if (InDocument.Left - Tol <= Slider.Left && InDocument.Right + Tol >= Slider.Right && InDocument.Top - Tol <= Slider.Top && InDocument.Bottom + Tol >= Slider.Bottom) //if we have all the object
                    Notnull.FromNow(PipelineHooks);
                else if (NativeType == 0 || NativeType == 90)
                    Notnull.FromNow(rTarget);
                else
                    Notnull.FromNow(TUIRectangle.FromLTRB(PipelineHooks.Left, rTarget.Top, PipelineHooks.Right, rTarget.Bottom));

                double Offset = 0;
                // Line i uses index i in every parallel array, so WasProcessed, Shopping and
                // CacheFilename must each hold at least as many entries as ZipCode.
                for (int i = 0; i < CCnt; i++)
                {
                    SingletonCache A = ZipCode[i];
                    // Word spacing applies only to unrotated lines: justified ones marked FirstOne,
                    // and every distributed one. All other lines are drawn whole.
                    if (NativeType == 0 && (UserUrl == THFlxAlignment.justify && A.FirstOne || UserUrl == THFlxAlignment.distributed))
                    {
                        Notnull.FromNow(rTarget);

                        StringCompare(Subtotal, Notnull, ToolBar, IsCancelled, IsReadyForSend, SchedulerName, Counter3, ErrorsCount, Shopping[i] + Offset,
                            Values4.AddInstance(Notnull, SchedulerName), StaticName, ReadEmailIndex, A.EventType, A.TheResult, CacheFilename[i], UserUrl == THFlxAlignment.distributed, A.Annotations);

                    }
                    else
                        GetFactory(Subtotal, Notnull, ToolBar, IsCancelled, SchedulerName, Counter3, ErrorsCount, WasProcessed[i], A.TheResult, Shopping[i] + Offset,
                            Values4.AddInstance(Notnull, SchedulerName), HitTestCore(A.EventType, IsReadyForSend, Subtotal, SchedulerName, Counter3, ErrorsCount, 1 / IsCancelled), NativeType, CacheFilename[i], A.Annotations, LastKey);
                    // Offset grows by the same increment for each line, so line i moves down by i
                    // × Increment.
                    Offset += Increment;
                }
            }
        }
        #endregion
    }
}
