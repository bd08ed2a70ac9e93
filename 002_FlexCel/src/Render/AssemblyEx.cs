/*
 * Lays out and draws the text of a spreadsheet cell, either flat or at an angle. AddOperator
 * measures the text and splits it into lines, filling a ToolControl with one IsFunction per line
 * whose TheFiles holds the line width and TestEvent its height. ToList turns those sizes into
 * per-line X and Y arrays and a bounding rectangle, choosing the flat path (DoFindOne) or the
 * rotated path (IsDataRecord) by angle. OnBeginOpen then sets the drawing rectangle and draws each
 * line, either whole through GetBaseMethod or word by word through GenVarValue. Before drawing,
 * GeoIntersects can reorder a line's characters by reading order and rebuild its font runs.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Render
{
    using TextAlign = THFlxAlignment;

    /// <summary>
    /// Holds no fields, so each method depends only on its arguments and on the objects passed in.
    /// </summary>
    internal static class AssemblyEx
    {
        /// <summary>
        /// Writes the overlap of the two rectangles to PrimalityTest and returns true only when
        /// that overlap is wider and taller than 0.001. For example, (0,0,10,10) and (5,5,20,20)
        /// give (5,5,10,10) and true, while rectangles that only touch at x = 10 give zero width
        /// and false.
        /// </summary>
        private static bool AllRequired(TUIRectangle OnlyFor, TUIRectangle AllModes, out TUIRectangle PrimalityTest)
        {
            PrimalityTest = TUIRectangle.FromLTRB(
                Math.Max(OnlyFor.Left, AllModes.Left), 
                Math.Max(OnlyFor.Top, AllModes.Top),
                Math.Min(OnlyFor.Right, AllModes.Right),
                Math.Min(OnlyFor.Bottom, AllModes.Bottom));

            // The 0.001 tolerance makes near-zero slivers count as no overlap, so callers skip
            // drawing instead of drawing into an empty area.
            return PrimalityTest.Left < PrimalityTest.Right - 0.001 && PrimalityTest.Top < PrimalityTest.Bottom - 0.001;

        }

        /// <summary>
        /// Converts a workbook color into a UI color in the context of MainWindowBusy, with black
        /// passed to ToColor as the fallback.
        /// </summary>
        private static TUIColor MigrateTable(ExcelFile MainWindowBusy, TExcelColor ThreadPoolSize)
        {
            return ThreadPoolSize.ToColor(MainWindowBusy, Colors.Black);
        }

        /// <summary>
        /// Returns the input unchanged when the feature is off, the text is null or it has fewer
        /// than two characters, because such text cannot be reordered in any visible way.
        /// </summary>
        internal static TRichString RemapFunction(TRichString FindNextText, bool Collections, TFlxReadingOrder IsIndexer, ElementRule IsReadyForSend)
        {
            if (!Collections || FindNextText == null || FindNextText.Length < 2) { return FindNextText; }

            // Only the plain text goes through DeserializeUTC, so any result built from it carries
            // none of the source's formatting runs.
            string SingleValuedProperties = IsReadyForSend.DeserializeUTC(FindNextText.Value);

            // An ordinally equal result returns the original object, which keeps its rich
            // formatting; only changed text loses its runs in the new TRichString.
            if (String.Equals(FindNextText.Value, SingleValuedProperties, StringComparison.Ordinal)) { return FindNextText; }

            return new TRichString(SingleValuedProperties);
        }

        /// <summary>
        /// Reorders a rich string's characters through the index map from ThemeManager and rebuilds
        /// its font runs to match the new order. A null chain, a chain with no text, a chain
        /// shorter than two characters or ShowHelp set to false is returned as is.
        /// </summary>
        internal static CurrentChain GeoIntersects(CurrentChain ErrorUri, bool ShowHelp, ExcelFile ParsedOperator, TUIFont RotationZ, TUITextDecoration CompletionTime, TUIColor ErrorsCount, double Standalone)
        {
            if (!ShowHelp || ErrorUri == null || ErrorUri.InKeywordRole == null || ErrorUri.OnlyInC < 2) { return ErrorUri; }

            // Maps the chain's reading order to the level passed to ThemeManager: 0 for left to
            // right, 1 for right to left and -1 for any other value.
            sbyte enableSas = -1;
            switch (ErrorUri.NoCycle())
            {
                default:
                    enableSas = -1;
                    break;

                case TFlxReadingOrder.LeftToRight:
                    enableSas = 0;
                    break;

                case TFlxReadingOrder.RightToLeft:
                    enableSas = 1;
                    break;

            }

            ThemeManager Bn = new ThemeManager(ErrorUri.InKeywordRole.Value, enableSas);

            int[] ShowOnlyToAuthenticatedUsers = new int[] { ErrorUri.OnlyInC };
            int[] IdService = Bn.JobsPaused(ShowOnlyToAuthenticatedUsers);

            // An identity map such as {0,1,2} means no character moved, so the original chain is
            // returned with its runs and its object intact.
            var isSame = true;
            for (int QueryString = 0; QueryString < IdService.Length; QueryString++)
            {
                if (IdService[QueryString] != QueryString) { isSame = false; break; }
            }
            if (isSame) { return ErrorUri; }  //same string.

            // LifeCycle holds the font index of the last run added, so a stretch of characters
            // with the same font produces only one run. Employer bounds the run indexes that
            // GetFontForChar may return.
            Char[] CollectedConflicts = new Char[IdService.Length];
            List<TRTFRun> Change = new List<TRTFRun>();
            int LifeCycle = -1; var Employer = ErrorUri.InKeywordRole.RTFRunCount;
            for (int Vn = 0; Vn < CollectedConflicts.Length; Vn++)
            {
                CollectedConflicts[Vn] = ErrorUri.InKeywordRole[IdService[Vn]];
                int Wo = ErrorUri.InKeywordRole.GetFontForChar(IdService[Vn]);
                // A character that belongs to no run (Wo == -1) gets a font built from the cell
                // format through MessageTest. At output position 0 no run is added for it.
                if (Wo == -1 && Vn > 0)
                {	//append Format Font.
                    int Xp = MessageTest(ParsedOperator, RotationZ, ErrorsCount, CompletionTime, Standalone);
                    if (LifeCycle != Xp)
                    {
                        // A negative font index still updates LifeCycle but adds no run.
                        if (Xp >= 0)
                        {
                            Change.Add(new TRTFRun(Vn, Xp));
                        }
                        LifeCycle = Xp;
                    }
                }
                // Wo is used here as a run index. For example, take "ab" with one run at source
                // index 1 using font 5, and the map {1,0}. At Vn=0, 'b' has Wo=0 and adds run
                // (0,5). At Vn=1, 'a' has Wo=-1 and adds run (1,Xp) with the format font.
                if (Wo >= 0 && Wo < Employer)
                {
                    int Pq = ErrorUri.InKeywordRole.RTFRun(Wo).FontIndex;
                    if (LifeCycle != Pq)
                    {
                        if (Pq >= 0)
                        {
                            Change.Add(new TRTFRun(Vn, Pq));
                        }
                        LifeCycle = Pq;
                    }
                }
            }
            // The rebuilt chain keeps the input's HashCodeMethod value and adds the new runs
            // against the workbook ParsedOperator.
            return new CurrentChain(new TRichString(new string(CollectedConflicts), Change, ParsedOperator), ErrorUri.HashCodeMethod);
        }

        /// <summary>
        /// Builds a TFlxFont from the UI font, color, decoration and scale value, registers it with
        /// AddFont on the workbook, and returns the index that AddFont gives back.
        /// </summary>
        private static int MessageTest(ExcelFile IsNotNull, TUIFont Siblings, TUIColor SpriteList, TUITextDecoration AbsolutePath, double ShowModuleName)
        {
            TFlxFont NewValue = ExcelFont.CreateFont(Siblings, SpriteList, AbsolutePath, ShowModuleName);
            return IsNotNull.AddFont(NewValue);
        }


        /// <summary>
        /// Shifts the rectangle and every point of the coordinate arrays by the same
        /// (OptAttributes, SkipFrames) offset. EncodedMacKey must be at least as long as
        /// PaintBrushes. For example, an offset of (5,-2) moves X 10 to 15 and Y 40 to 38.
        /// </summary>
        internal static void AppendDispose(ref TUIRectangle ThreadCount, double[] PaintBrushes, double[] EncodedMacKey, double OptAttributes, double SkipFrames)
        {
            ThreadCount.Offset(OptAttributes, SkipFrames);
            for (int BaseClass = 0; BaseClass < PaintBrushes.Length; BaseClass++)
            {
                PaintBrushes[BaseClass] += OptAttributes;
                EncodedMacKey[BaseClass] += SkipFrames;
            }
        }

        /// <summary>
        /// Returns the length a line may reach before it wraps. At angle 0 this is the width minus
        /// a margin on each side. Otherwise it is the height that is left after the margins and the
        /// projected line height, divided by |sin| of the angle in degrees.
        /// </summary>
        private static double GetForeignKeys(ref TUIRectangle OperationType, double StartColumn, double StartCalled, double TotalHeight)
        {
            if (StartCalled == 0) return OperationType.Right - OperationType.Left - 2 * StartColumn;
            double o1 = Math.Sin(StartCalled * Math.PI / 180);
            double cs = Math.Cos(StartCalled * Math.PI / 180);
            // For example, at 30 degrees with height 100, margin 0 and line height 10, cos is
            // 0.866 and sin is 0.5, giving (100 - 8.66) / 0.5 = 182.68. At 90 degrees with margin
            // 2 and line height 12, it gives 100 - 4 - 0 = 96.
            return (OperationType.Height - 2 * StartColumn - TotalHeight * cs) / Math.Abs(o1);
        }


        /// <summary>
        /// Measures the text and splits it into lines. The outputs are the overall size, the line
        /// list and the per-line values in PrivateBinPath. HandlerName or UseCheckpoints sends the
        /// text through GetMemberMap for splitting. Otherwise the whole chain becomes one line.
        /// </summary>
        internal static void AddOperator(MainClass ColorReference, Importer IndentEnumBody, double InferredType, TUIRectangle IsFailed, double ScheduledItems, bool HandlerName, double MethodName, bool UseCheckpoints, CurrentChain PeopleList, TUIFont SessionType, TAdaptativeFormats TimesTriggered, out TUISize LogOnText, out ToolControl InnerScheduler, out LeafUOct PrivateBinPath)
        {
            // Every output is created before branching, so every path returns initialized values.
            LogOnText = new TUISize(0, 0);
            InnerScheduler = new ToolControl();
            PrivateBinPath = new LeafUOct();
            double Interface;
            if (HandlerName || UseCheckpoints)
            {
                double ItemCreateCount;
                // The actual lines are not known before splitting, so the height of a measured
                // CurrentChain.WholeWord stands in as the line height in the wrap-length formula.
                TUISize IsDebug = Migration.ConvertToByte(ColorReference, IndentEnumBody, InferredType, SessionType, CurrentChain.WholeWord, out ItemCreateCount);
                Interface = GetForeignKeys(ref IsFailed, ScheduledItems, MethodName, IsDebug.Height);
                Migration.GetMemberMap(ColorReference, IndentEnumBody, InferredType, PeopleList, SessionType, Interface, InnerScheduler, out LogOnText, UseCheckpoints, PrivateBinPath, TimesTriggered);
            }
            else
            {
                // Single-line path: one IsFunction holds the whole chain, and its width and height
                // are filled in after measuring.
                InnerScheduler.Add(new IsFunction(PeopleList, false, 0, 0, TimesTriggered));

                double Adapter = 0;
                LogOnText = Migration.ConvertToByte(ColorReference, IndentEnumBody, InferredType, SessionType, PeopleList, out Adapter);
                InnerScheduler[0].TheFiles = LogOnText.Width;
                InnerScheduler[0].TestEvent = LogOnText.Height;

                Interface = GetForeignKeys(ref IsFailed, ScheduledItems, MethodName, LogOnText.Height);
                // The extra value from the measurement is stored as the only entry of
                // PrivateBinPath, matching the single line.
                PrivateBinPath.Add(Adapter);
            }

            if (TimesTriggered != null && TimesTriggered.WildcardPos >= 0)
            {
                // A non-negative WildcardPos shrinks the length by two more margins before any
                // repeat fill is applied.
                Interface -= 2 * ScheduledItems;

                // The fill expansion runs only on the path without UseCheckpoints. The wrapped
                // path runs it only when HandlerName alone was set.
                if (!UseCheckpoints) { PushOptional(ColorReference, IndentEnumBody, InferredType, SessionType, Interface, InnerScheduler, ref LogOnText); }
            }
        }

        /// <summary>
        /// Looks for the first line whose adaptive format has a non-negative WildcardPos and
        /// expands it. The method gives up as soon as it meets a line with no chain or with rich
        /// runs before that match, and lines after the match are never checked.
        /// </summary>
        private static void PushOptional(MainClass LastEventId, Importer LoggedInUser, double ReadWindow, TUIFont Employer, double SchedName, ToolControl OnceProp, ref TUISize ToolLayer)
        {
            IsFunction AutoFormat = null;
            foreach (var ApplyFormats in OnceProp)
            {
                if (ApplyFormats.RunCount == null || ApplyFormats.RunCount.InKeywordRole.RTFRunCount > 0) { return; }
                if (ApplyFormats.GotoRemoval2 != null && ApplyFormats.GotoRemoval2.WildcardPos >= 0)
                {
                    AutoFormat = ApplyFormats; break;
                }
            }
            if (AutoFormat == null) return;

            ProcessApiFile(LastEventId, LoggedInUser, ReadWindow, Employer, SchedName, ref ToolLayer, AutoFormat);
        }
        /// <summary>
        /// Repeats the character at WildcardPos until the measured width reaches Version1, keeping
        /// the longest text that stays narrower. Lt is that character, or two characters when
        /// PartialScope reports a pair at that position.
        /// </summary>
        internal static void ProcessApiFile(MainClass IsAsync, Importer AutoScroll, double DBUserName, TUIFont Counter9, double Version1, ref TUISize Longitude, IsFunction ValueOne)
        {
            if (ValueOne == null || ValueOne.GotoRemoval2 == null) { return; }
            int Seed1 = ValueOne.GotoRemoval2.WildcardPos;
            if (Seed1 < 0) return;

            string RemoteTtl = ValueOne.RunCount.ToString();

            string Lt = string.Empty + RemoteTtl[Seed1];

            if (TextArea.PartialScope(RemoteTtl, Seed1) && Seed1 + 1 < RemoteTtl.Length)
            {
                Lt += RemoteTtl[Seed1 + 1];
            }

            string RefNumber = RemoteTtl;
            // The character is removed first, so the loop starts from the text without it. If even
            // one copy does not fit, it is dropped from the result.
            RemoteTtl = RemoteTtl.Remove(Seed1, Lt.Length);
            string Useloadlib = RemoteTtl;

            double OriginalStoryboard;
            double FlushCachedStatement = ValueOne.TheFiles;
            int InstanceText = 0;
            // Example: with "ab*", the wildcard at 2, 10 units per character and a limit of 30,
            // "ab" measures 20 and is kept, then "ab*" measures 30, which is not under 30, so the
            // loop stops at "ab". The loop is capped at 1001 passes.
            do
            {
                double IsValid;
                OriginalStoryboard = Migration.ConvertToByte(IsAsync, AutoScroll, DBUserName, Counter9, new CurrentChain(new TRichString(RemoteTtl), ValueOne.RunCount.HashCodeMethod), out IsValid).Width;
                if (OriginalStoryboard < Version1)
                {
                    Useloadlib = RemoteTtl;
                    FlushCachedStatement = OriginalStoryboard;
                    RemoteTtl = RemoteTtl.Insert(Seed1, Lt);
                }
                InstanceText++;
            } while (InstanceText <= 1000 && OriginalStoryboard < Version1);
            ValueOne.RunCount = new CurrentChain(new TRichString(Useloadlib), ValueOne.RunCount.HashCodeMethod);

            // The length difference at Seed1 is passed to GotoRemoval2: RunInference when text was
            // removed, DerefWraps2 when text was added.
            if (RefNumber.Length > Useloadlib.Length)
            {
                ValueOne.GotoRemoval2.RunInference(Seed1, RefNumber.Length - Useloadlib.Length);
            }
            if (RefNumber.Length < Useloadlib.Length)
            {
                ValueOne.GotoRemoval2.DerefWraps2(Seed1, Useloadlib.Length - RefNumber.Length);
            }

            // The line width is updated, and the overall width can only grow here.
            ValueOne.TheFiles = FlushCachedStatement;
            if (Longitude.Width < FlushCachedStatement) { Longitude.Width = FlushCachedStatement; }
        }


        /// <summary>
        /// Allocates one X and one Y slot per line and returns the text's bounding rectangle.
        /// Justify and distributed vertical alignment force a line-spacing factor of 1. An angle of
        /// exactly 0 takes the flat layout, and any other angle takes the rotated one.
        /// </summary>
        internal static TUIRectangle ToList(out double[] Restarted, out double[] InterfaceType, CurrentChain Quality, DynamicSchema NickNames, ref Friend LeaseId, double CommitId, double IsBsonSymbol, TUIRectangle CodeEditor, double ResponseLength, TUISize RemoveMethod, bool PropertyB, bool LastMessage, double NewLineChars, double AccessorSecond, ToolControl OldReference, double Mechanism, TVFlxAlignment ModifierType, bool IsWarning)
        {
            double DisplayPropertyNames = ModifierType == TVFlxAlignment.distributed || ModifierType == TVFlxAlignment.justify ? 1 : Mechanism;
            Restarted = new double[OldReference.Count];
            InterfaceType = new double[OldReference.Count];

            if (IsBsonSymbol == 0)
            {
                return DoFindOne(Restarted, InterfaceType, NickNames, ref LeaseId, CommitId, ref CodeEditor, ResponseLength, ref RemoveMethod, PropertyB, LastMessage, Quality.PrevTokenKind, OldReference, DisplayPropertyNames);
            }
            return IsDataRecord(Restarted, InterfaceType, NickNames, LeaseId, IsBsonSymbol, ref CodeEditor, ResponseLength, PropertyB, NewLineChars, AccessorSecond, OldReference, DisplayPropertyNames, IsWarning);
        }



        /// <summary>
        /// Flat layout. StrokeCount is the block height: the last line's height plus the rest
        /// scaled by TenantName. For example, three lines of 12 with a factor of 1.5 give 12 + 24 *
        /// 1.5 = 48. Each Y value marks the bottom of its line, because the line's own height is
        /// added.
        /// </summary>
        private static TUIRectangle DoFindOne(double[] RotationY, double[] TheProperty, DynamicSchema Surface, ref Friend IsExtension, double HandlerEnd, ref TUIRectangle EmployerIds, double Unlucky, ref TUISize FastMod, bool ParentControls, bool HasBeenFlushed, bool SortFly, ToolControl Databases, double TenantName)
        {
            double offset = 0;
            double MinSum = 0;
            double StrokeCount = TheProperty.Length < 1 ? FastMod.Height : Databases[TheProperty.Length - 1].TestEvent + (FastMod.Height - Databases[TheProperty.Length - 1].TestEvent) * TenantName;
            for (int i = 0; i < RotationY.Length; i++)
            {
                // The default case anchors the block to the bottom edge, RemoveAccessor anchors it
                // to the top, and PercentSign centers it between the two.
                switch (Surface)
                {
                    default:
                        TheProperty[i] = offset + EmployerIds.Bottom - Unlucky - StrokeCount + Databases[i].TestEvent;
                        break;

                    case DynamicSchema.RemoveAccessor:
                        TheProperty[i] = offset + EmployerIds.Top + Unlucky + Databases[i].TestEvent;
                        break;

                    case DynamicSchema.PercentSign:
                        TheProperty[i] = offset + (EmployerIds.Top + EmployerIds.Bottom - StrokeCount) / 2 + Databases[i].TestEvent;
                        break;

                }

                // Each later line moves down by the current line's height times the spacing
                // factor.
                offset += Databases[i].TestEvent * TenantName;

                // With ParentControls set, the horizontal alignment is overridden and written back
                // through the ref parameter, so the caller sees it. HasBeenFlushed is checked last
                // and wins when both flags are set.
                var H = IsExtension;
                if (ParentControls)
                {
                    if (SortFly)
                    {
                        H = IsExtension = Friend.UserInitiated;
                    }
                    if (HasBeenFlushed)
                    {
                        H = IsExtension = Friend.JobsByGroup;
                    }
                }

                switch (H)
                {
                    default:
                        // Left placement starts at left plus margin plus the fixed 0.72, plus the
                        // indent HandlerEnd. The other two cases use each line's own width.
                        RotationY[i] = EmployerIds.Left + Unlucky + 0.72 + HandlerEnd;
                        break;

                    case Friend.JobsByGroup:
                        RotationY[i] = (EmployerIds.Left + EmployerIds.Right - Databases[i].TheFiles) / 2;
                        break;

                    case Friend.UserInitiated:
                        RotationY[i] = EmployerIds.Right - Unlucky - Databases[i].TheFiles - HandlerEnd;
                        break;
                }

                // MinSum keeps the smallest X, which becomes the left edge of the returned
                // rectangle.
                if (i == 0 || MinSum > RotationY[i]) { MinSum = RotationY[i]; }

            }
            // The rectangle's top is the first line's Y minus its height, or top plus margin when
            // there are no lines. Its size is the full width by StrokeCount.
            return new TUIRectangle(MinSum, TheProperty.Length < 1 ? EmployerIds.Top + Unlucky : TheProperty[0] - Databases[0].TestEvent, FastMod.Width, StrokeCount);
        }

        /// <summary>
        /// Rotated layout. Each line's projected extent combines its width and height through the
        /// NotLike and ListDatabases factors. The first pass places anchors and finds the
        /// horizontal shift. The second pass applies that shift and joins the line boxes into one
        /// rectangle.
        /// </summary>
        private static TUIRectangle IsDataRecord(double[] ActualName, double[] Truncated, DynamicSchema PreviousChar, Friend IsInCallback, double ProperName, ref TUIRectangle KeepDragging, double SelectionEnd, bool CanRemove, double NotLike, double ListDatabases, ToolControl CategoryName, double Personal, bool ApprovedScope)
        {
            Friend Alignment = IsInCallback;
            // When CanRemove is set, the horizontal alignment comes from the angle alone: 90 and
            // any angle of 0 or less except -90 give UserInitiated, while other positive angles
            // and -90 give MouseData.
            if (CanRemove)
            {
                if (ProperName == 90)
                {
                    Alignment = Friend.UserInitiated;
                }
                else if (ProperName > 0)
                {
                    Alignment = Friend.MouseData;
                }
                else if (ProperName == -90)
                {
                    Alignment = Friend.MouseData;
                }
                else
                {
                    Alignment = Friend.UserInitiated;
                }

                // ApprovedScope then swaps the choice, turning UserInitiated into MouseData and
                // the enum's zero value into UserInitiated.
                if (ApprovedScope)
                {
                    if (Alignment == Friend.UserInitiated) Alignment = Friend.MouseData;
                    else if (Alignment == 0) Alignment = Friend.UserInitiated;
                }
            }

            double NaturalLanguageText = 0;
            double HasMember = 0;
            double IncludeOutput = 0;
            double NumberReturned = 0;
            for (int Id3 = 0; Id3 < CategoryName.Count; Id3++)
            {
                double YetBit = CategoryName[Id3].TestEvent * ListDatabases;
                // ProfileValues is the line's projected vertical extent, |width * NotLike| +
                // height * ListDatabases, and it drives top and center placement.
                double ProfileValues = Math.Abs(CategoryName[Id3].TheFiles * NotLike) + YetBit;

                switch (PreviousChar)
                {
                    case DynamicSchema.RemoveAccessor:
                        Truncated[Id3] = KeepDragging.Top + SelectionEnd + ProfileValues;
                        break;

                    case DynamicSchema.PercentSign:
                        Truncated[Id3] = (KeepDragging.Top + KeepDragging.Bottom + ProfileValues) / 2;
                        break;

                    default:
                        Truncated[Id3] = KeepDragging.Bottom - SelectionEnd;
                        break;
                }

                // Negative angles pull the anchor up by the full extent. The second loop later
                // adds the height part back.
                if (ProperName < 0)
                {
                    Truncated[Id3] -= ProfileValues;
                }

                double CacheModuleAttribute = CategoryName[Id3].TheFiles * ListDatabases;
                double ReadWindow = CategoryName[Id3].TestEvent * NotLike;

                if (Id3 > 0)
                {
                    // HasMember accumulates the horizontal step between lines. It uses the current
                    // line's height for positive angles and the previous line's height otherwise.
                    int SubkeyName = ProperName > 0 ? Id3 : Id3 - 1;
                    double IndexName = CategoryName[SubkeyName].TestEvent / NotLike;

                    HasMember += IndexName;
                }
                ActualName[Id3] = HasMember;
                // This term corrects X for the vertical difference from the first line, so the
                // lines stay stacked along the rotated direction.
                if (Id3 > 0) ActualName[Id3] += (Truncated[0] - Truncated[Id3]) * ListDatabases / NotLike;

                switch (Alignment)
                {
                    default:
                        double BackipDatabases = ActualName[Id3] - Math.Abs(ReadWindow);
                        // Left placement tracks the smallest left extent over all lines and shifts
                        // the block so that this extent lands at left plus margin.
                        if (BackipDatabases < IncludeOutput || Id3 == 0)
                        {
                            IncludeOutput = BackipDatabases;
                            NaturalLanguageText = KeepDragging.Left + SelectionEnd - BackipDatabases;
                        }
                        break;

                    case Friend.UserInitiated:
                        // Right placement tracks the largest right extent and shifts the block so
                        // that it ends at right minus margin.
                        double RefNumber = ActualName[Id3] + CacheModuleAttribute;
                        if (RefNumber > NumberReturned || Id3 == 0)
                        {
                            NumberReturned = RefNumber;
                            NaturalLanguageText = KeepDragging.Right - SelectionEnd - RefNumber;
                        }
                        break;

                    case Friend.JobsByGroup:
                        double Originals = ActualName[Id3] + CacheModuleAttribute;
                        if (Originals > NumberReturned || Id3 == 0)
                        {
                            NumberReturned = Originals;
                        }
                        double LocalSettings = ActualName[Id3] - Math.Abs(ReadWindow);
                        if (LocalSettings < IncludeOutput || Id3 == 0)
                        {
                            IncludeOutput = LocalSettings;
                        }

                        // Center placement can only shift once both extremes are known, so the
                        // shift is set on the last line. It is corrected by the first line's
                        // projection, whose sign depends on the angle.
                        if (Id3 == CategoryName.Count - 1)
                        {
                            if (ProperName > 0)
                            {
                                double OfftimePeriod = CategoryName[0].TestEvent * NotLike;
                                NaturalLanguageText = (KeepDragging.Left + KeepDragging.Right - (NumberReturned - IncludeOutput)) / 2 + OfftimePeriod;
                            }
                            else
                            {
                                double JsePeriod = CategoryName[0].TheFiles * ListDatabases;
                                NaturalLanguageText = (KeepDragging.Left + KeepDragging.Right + (NumberReturned - IncludeOutput)) / 2 - JsePeriod;
                            }
                        }
                        break;

                }
            }


            double IsDisplayClass = 0;
            double IsNoMangle = 0;
            double GridFSSettings = 0;
            double IsFixedSize = 0;
            for (int TypeTest = 0; TypeTest < CategoryName.Count; TypeTest++)
            {
                // All X values receive the shift here, before the boxes are measured, so the
                // bounds match the final positions.
                ActualName[TypeTest] += NaturalLanguageText;
                double StringValue = CategoryName[TypeTest].TheFiles * ListDatabases;
                double IsGroupJoin = CategoryName[TypeTest].TestEvent * NotLike;
                double SecureTcpPort = CategoryName[TypeTest].TestEvent * ListDatabases;
                double InputCount = CategoryName[TypeTest].TheFiles * NotLike;

                if (TypeTest == 0)
                {
                    // The first line's box seeds the bounds. Later boxes widen them with minimum
                    // left and top and maximum right and bottom.
                    GetCreator(ActualName[TypeTest], Truncated[TypeTest], ProperName, StringValue, IsGroupJoin, SecureTcpPort, InputCount,
                        out IsDisplayClass, out IsNoMangle, out GridFSSettings, out IsFixedSize);
                }
                else
                {
                    double DisplayClass, FixedSize, Max, Min;
                    GetCreator(ActualName[TypeTest], Truncated[TypeTest], ProperName, StringValue, IsGroupJoin, SecureTcpPort, InputCount,
                        out DisplayClass, out FixedSize, out Max, out Min);
                    IsDisplayClass = Math.Min(IsDisplayClass, DisplayClass);
                    GridFSSettings = Math.Max(GridFSSettings, Max);
                    IsNoMangle = Math.Min(IsNoMangle, FixedSize);
                    IsFixedSize = Math.Max(IsFixedSize, Min);
                }

                if (ProperName < 0)
                {
                    Truncated[TypeTest] += SecureTcpPort;
                    ActualName[TypeTest] += IsGroupJoin;
                }
            }
            return TUIRectangle.FromLTRB(IsDisplayClass, IsNoMangle, GridFSSettings, IsFixedSize);
        }

        /// <summary>
        /// Computes one line's box from its anchor (LocalSettings, IsNoMangle). GridFSSettings is
        /// the angle, and its sign picks which side of the anchor the box grows on. For example,
        /// with anchor (10,50), a positive angle and projections 7, 14, 7 and 14, the box is left
        /// -4, right 17, top 29 and bottom 50.
        /// </summary>
        private static void GetCreator(double LocalSettings, double IsNoMangle, double GridFSSettings, double IsGroupJoin, double StringValue, double SecureTcpPort, double InputCount, out double IsDisplayClass, out double IsFixedSize, out double Iterator, out double UsingScopes)
        {
            IsDisplayClass = LocalSettings - Math.Abs(StringValue);
            Iterator = LocalSettings + IsGroupJoin;
            if (GridFSSettings > 0)
            {
                IsFixedSize = IsNoMangle - InputCount - SecureTcpPort;
                UsingScopes = IsNoMangle;
            }
            else
            {
                IsFixedSize = IsNoMangle;
                UsingScopes = IsNoMangle - InputCount + SecureTcpPort;
            }
        }

        /// <summary>
        /// Draws one line word by word, spreading the words across the cell width. The text is
        /// first reordered through GeoIntersects, then split after each space, so every word keeps
        /// its trailing space.
        /// </summary>
        private static void GenVarValue(ExcelFile Values4, MainClass ProcessedItems, Importer BaseAdress, double Authorization, bool CustomErrors, TUIFont IntendedFiles, TUITextDecoration LockStatistics, TUIColor MinCount, double ExecuteId, double RetentionDays, TUIRectangle DbTransaction, double Postal, CurrentChain PurgingStorage, double SQLite, double NumberReturned, bool StartDate, TAdaptativeFormats LeftMargins)
        {

            List<TRichString> OgBlock = new List<TRichString>();
            CurrentChain PrimalityTest = GeoIntersects(PurgingStorage, CustomErrors, Values4, IntendedFiles, LockStatistics, MinCount, 1 / Authorization);
            String ActualWriteInProgress = PrimalityTest.InKeywordRole.Value;
            int JobsPaused = 0;
            int ExpectedVersionId = 0;
            while ((ExpectedVersionId = ActualWriteInProgress.IndexOf(' ', JobsPaused)) >= 0)
            {
                OgBlock.Add(PrimalityTest.InKeywordRole.Substring(JobsPaused, ExpectedVersionId - JobsPaused + 1));
                JobsPaused = ExpectedVersionId + 1;
            }
            if (JobsPaused < ActualWriteInProgress.Length)
            {
                OgBlock.Add(PrimalityTest.InKeywordRole.Substring(JobsPaused));
            }

            double InMemoryMap;
            double CharRegistration = SQLite;
            double LowPriority = 0;
            // The extra gap is the free width divided by the number of gaps. For example, width
            // 200, margin 3, line width 150 and three words give (200 - 2 - 6 - 150) / 2 = 21.
            if (OgBlock.Count - 1 > 0)
            {
                LowPriority = (DbTransaction.Width - 2 - 2 * Postal - CharRegistration) / (OgBlock.Count - 1);
            }
            double HelpTopic = DbTransaction.Left + 1 + Postal;
            // A single word in distributed mode is centered instead of starting at left plus 1
            // plus margin.
            if (OgBlock.Count == 1 & StartDate) { HelpTopic = (DbTransaction.Left + DbTransaction.Right - CharRegistration) / 2; }

            for (int Id3 = 0; Id3 < OgBlock.Count; Id3++)
            {
                CurrentChain Id1 = new CurrentChain(OgBlock[Id3], PrimalityTest.HashCodeMethod);

                // Each word is drawn unrotated (angle 0) at scale 1 at the current X. X then
                // advances by the word's measured width, mapped through LogCustomEvent with the
                // reading order, plus the gap when the gap is positive.
                GetBaseMethod(Values4, ProcessedItems, BaseAdress, Authorization, IntendedFiles, LockStatistics, MinCount, HelpTopic,
                    SQLite, ExecuteId, RetentionDays, Id1, 0, NumberReturned, LeftMargins, 1);

                double OssiblyRedirect = Migration.ConvertToByte(ProcessedItems, BaseAdress, Authorization, IntendedFiles, Id1, out InMemoryMap).Width;
                HelpTopic += ProcessedItems.LogCustomEvent(OssiblyRedirect, PrimalityTest.NoCycle());
                if (LowPriority > 0) { HelpTopic += LowPriority; }
            }

        }

        /// <summary>
        /// Draws one chain at (RouteLength, Valuefff + HasRows), adjusted by the font offset. An
        /// empty chain draws nothing.
        /// </summary>
        internal static void GetBaseMethod(ExcelFile HasNext, MainClass MsDateLocal, Importer RawUrl, double ColumnTemplate, TUIFont WriteLineImpl, TUITextDecoration PersistNull, TUIColor StateUrl, double RouteLength, double NewState, double Valuefff, double HasRows, CurrentChain IsCount, double RouteName, double Dispatcher, TAdaptativeFormats HasText, double HttpNotFound)
        {
            if (IsCount.InKeywordRole.Length == 0) return;

            // IsHostInList and TestSafeMode run only for a non-zero angle. The matching AtMinute
            // in the outer finally runs even when drawing throws.
            if (RouteName != 0)
            {
                MsDateLocal.IsHostInList();
            }
            try
            {
                if (RouteName != 0)
                {
                    MsDateLocal.TestSafeMode(RouteLength, Valuefff, RouteName);
                }

                // The brush is disposed when drawing ends. Scales below 1 need a smaller font,
                // which NotifyPaused creates and the using block disposes.
                using (TUIBrush Local_TextBrush = TUISolidBrush.Create(StateUrl))
                {
                    if (IsCount.InKeywordRole.RTFRunCount == 0)
                    {
                        if (HttpNotFound < 1)
                        {
                            using (TUIFont AttemptedValue = NotifyPaused(WriteLineImpl, HttpNotFound))
                            {
                                Macroexpand(MsDateLocal, AttemptedValue, PersistNull, RouteLength, Valuefff, NewState, HasRows, IsCount, HasText, Local_TextBrush);
                            }
                        }
                        else
                        {
                            Macroexpand(MsDateLocal, WriteLineImpl, PersistNull, RouteLength, Valuefff, NewState, HasRows, IsCount, HasText, Local_TextBrush);
                        }
                    }
                    else
                    {
                        // For rich text the scaled font is created once and shared by every run.
                        // The finally below disposes it.
                        TUIFont Local_ScaledFont = WriteLineImpl;
                        if (HttpNotFound < 1)
                        {
                            Local_ScaledFont = NotifyPaused(WriteLineImpl, HttpNotFound);
                        }
                        try
                        {
                            // When IsSane is true, the whole chain goes to GetStatusAfter. The
                            // callbacks give each run its font, scaled by ColumnTemplate,
                            // CurrentHi and HttpNotFound, along with its decoration, its Y offset
                            // and its color resolved against the workbook.
                            if (MsDateLocal.IsSane)
                            {
                                MsDateLocal.GetStatusAfter(IsCount, Local_ScaledFont, PersistNull, null, Local_TextBrush, ref RouteLength, Valuefff + HasRows -
                                 (Dispatcher - MsDateLocal.OnSend(Local_ScaledFont)), false, NewState,
                                    new AdoAdapter(RemovedItems =>
                                    {
                                        ChainPredicate RemovedToken = new ChainPredicate(RemovedItems.Style);
                                        return RawUrl.ProcessLine(RemovedItems, ColumnTemplate * RemovedToken.CurrentHi * HttpNotFound);
                                    },
                                    RemovedItems =>
                                    {
                                        return ExcelFont.ConvertTextDecoration(RemovedItems);
                                    },
                                    (DBDatabase, TheGuid1) =>
                                    {
                                        ChainPredicate RemovedToken = new ChainPredicate(TheGuid1);
                                        return Valuefff + RemovedToken.ClassNameTest(MsDateLocal, DBDatabase) - (Dispatcher - MsDateLocal.OnSend(DBDatabase));
                                    },
                                    DotToken =>
                                    {
                                        return MigrateTable(HasNext, DotToken);
                                    }));
                            }
                            else
                            {
                                // Otherwise ReadBoolean hands over each piece of the chain. A
                                // piece whose second argument is null is drawn with the scaled
                                // base font and brush. Any other piece gets its own font,
                                // decoration, Y offset and brush, and that brush is disposed after
                                // the piece.
                                IsCount.ReadBoolean(true, (UrlReferrer, ResultUrl) =>
                                {
                                    CurrentChain OverrideUrl = new CurrentChain((TRichString)UrlReferrer, IsCount.NoCycle());
                                    if (ResultUrl == null)
                                    {
                                        MsDateLocal.OpenFileMethod(OverrideUrl, Local_ScaledFont, PersistNull, Local_TextBrush, ref RouteLength, Valuefff + HasRows -
                                            (Dispatcher - MsDateLocal.OnSend(Local_ScaledFont)), true, NewState, null);
                                    }
                                    else
                                    {
                                        ChainPredicate OriginalUrl = new ChainPredicate(ResultUrl.Style);

                                        TUIFont MaxHigh = RawUrl.ProcessLine(ResultUrl, ColumnTemplate * OriginalUrl.CurrentHi * HttpNotFound);

                                        TUITextDecoration MinHigh = ExcelFont.ConvertTextDecoration(ResultUrl);

                                        using (TUIBrush RunningType = TUISolidBrush.Create(MigrateTable(HasNext, ResultUrl.Color)))
                                        {
                                            MsDateLocal.OpenFileMethod(OverrideUrl, MaxHigh, MinHigh, RunningType, ref RouteLength, Valuefff + OriginalUrl.ClassNameTest(MsDateLocal, MaxHigh) -
                                                (Dispatcher - MsDateLocal.OnSend(MaxHigh)), true, NewState, null);
                                        }

                                    }
                                });
                            }
                        }
                        finally
                        {
                            // The comparison is on object references, so the caller's font is
                            // never disposed, only the one created by NotifyPaused.
                            if ((object)Local_ScaledFont != (object)WriteLineImpl && Local_ScaledFont != null) Local_ScaledFont.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (RouteName != 0)
                {
                    MsDateLocal.AtMinute();
                }
            }
        }

        /// <summary>
        /// Returns a new font scaled by the factor, minus 0.1 points and never below 1 point. For
        /// example, 10 pt at 0.5 gives 4.9, and 1 pt at 0.5 gives 0.4, which is raised to 1. The
        /// caller must dispose the result.
        /// </summary>
        private static TUIFont NotifyPaused(TUIFont IsCapped, double AttemptedValue)
        {
            double local_sizeInPoints = IsCapped.SizeInPoints * AttemptedValue - 0.1;
            if (local_sizeInPoints < 1f)
            {
                local_sizeInPoints = 1f;
            }
            return TUIFont.Create(IsCapped.Name, local_sizeInPoints, IsCapped.Style);
        }

        /// <summary>
        /// Text with no separators is drawn in one call. Otherwise it is drawn piece by piece
        /// through Input6. In both cases the Y passed on is ImageId + Verified.
        /// </summary>
        private static void Macroexpand(MainClass ResetPeriod, TUIFont IsRuntime, TUITextDecoration DigitsValue, double ProfileValues, double ImageId, double NativeType, double Verified, CurrentChain Favicon, TAdaptativeFormats InKeyword, TUIBrush PadCharacter)
        {
            if (InKeyword == null || InKeyword.Separators == null || InKeyword.Separators.Length == 0)
            {
                ResetPeriod.OpenFileMethod(Favicon, IsRuntime, DigitsValue, PadCharacter, ref ProfileValues, ImageId + Verified, false, NativeType, null);
            }
            else
            {
                Input6(ResetPeriod, InKeyword, Favicon.InKeywordRole, IsRuntime, DigitsValue, PadCharacter, ProfileValues, ImageId + Verified, NativeType, Favicon.NoCycle(), Favicon.HashCodeMethod);
            }
        }

        /// <summary>
        /// Draws the text between separator positions. After each piece, X advances by the measured
        /// width of the piece plus its separator character, which is measured but not drawn.
        /// Positions must not decrease, or Substring throws.
        /// </summary>
        private static void Input6(MainClass Provenance, TAdaptativeFormats IsTypeBuilder, String TypeArgument, TUIFont AFloat, TUITextDecoration IncludeNdc, TUIBrush RelativeUrl, double SpecialVersion, double CheckSum, double IncludeOutput, TFlxReadingOrder RunningSince, TFlxReadingOrder Flatten)
        {
            int NotDefined = 0;

            foreach (TCharAndPos TypeSig in IsTypeBuilder.Separators)
            {
                // A separator at or past the end of the text ends the loop, so the remainder below
                // covers all the text after the last valid separator.
                if (TypeSig.Pos >= TypeArgument.Length) { break; }
                String VersionBoot = TypeArgument.Substring(NotDefined, TypeSig.Pos - NotDefined);

                CurrentChain CreateProcess = new CurrentChain(VersionBoot, Flatten);
                Provenance.OpenFileMethod(CreateProcess, AFloat, IncludeNdc, RelativeUrl, ref SpecialVersion, CheckSum, false, IncludeOutput, null);

                CurrentChain Ponp = new CurrentChain((TRichString)(VersionBoot + TypeArgument[TypeSig.Pos].ToString()), Flatten);
                double cp = Provenance.IsNullable(Ponp, AFloat, null).Width;
                SpecialVersion += Provenance.LogCustomEvent(cp, RunningSince);

                NotDefined = TypeSig.Pos + 1;
                // When PartialScope reports a pair at the separator, the next character is skipped
                // too, so the remainder does not start in the middle of the pair.
                if (NotDefined - 1 < TypeArgument.Length && TextArea.PartialScope(TypeArgument, NotDefined - 1))
                {
                    NotDefined++;
                }
            }

            CurrentChain Zp = new CurrentChain((TRichString)(TypeArgument.Substring(NotDefined)), Flatten);

            // The remainder is drawn only when it has characters.
            if (NotDefined < TypeArgument.Length)
            {
                Provenance.OpenFileMethod(Zp, AFloat, IncludeNdc, RelativeUrl, ref SpecialVersion, CheckSum, false, IncludeOutput, null);
            }
        }

        /// <summary>
        /// Draws every line of a cell. It returns early when JoinIdentifier has no horizontal
        /// overlap with ByteProperty, or when PropertyMaps and ByteProperty do not overlap.
        /// Otherwise NAny holds that overlap for the rest of the method.
        /// </summary>
        internal static void OnBeginOpen(ExcelFile Dialect, MainClass ErrorReason, Importer RememberMeText, double IdMemberMap, bool Queries, ref TUIRectangle TokenIssuer, ref TUIRectangle ByteProperty, ref TUIRectangle PropertyMaps, ref TUIRectangle JoinIdentifier, double DbAccessor, THFlxAlignment OnMono, TVFlxAlignment ResponseFlags, double TheString2, TUIColor HostScreen, ChainPredicate DependencyType, CurrentChain NameKey, TUISize ResolutionUsec, ToolControl CanToggle, TUIFont ThrowError, TUITextDecoration ValueDouble, LeafUOct CurrentFrame, double[] ModuleCompiled, double[] CommandType, double InvokeAccessor)
        {
            TUIRectangle NAny = TokenIssuer;

            if (JoinIdentifier.Right <= ByteProperty.Left || JoinIdentifier.Left >= ByteProperty.Right || !AllRequired(PropertyMaps, ByteProperty, out NAny)) { return; }

            double GenExpression = 0;
            int LineText = CanToggle.Count;

            // Justify and distributed vertical alignment with more than one line spread the spare
            // height over the gaps. For example, height 100, text 60, margin 2 and three lines
            // give (100 - 60 - 4) / 2 = 18 added per line.
            if ((ResponseFlags == TVFlxAlignment.justify || ResponseFlags == TVFlxAlignment.distributed) && LineText > 1)
            {
                GenExpression = (TokenIssuer.Height - ResolutionUsec.Height - 2 * DbAccessor) / (LineText - 1);
            }

            double Eb = 0.0001;

            // When PropertyMaps contains JoinIdentifier within 0.0001, ByteProperty is passed to
            // CreateTestData. At 0 or 90 degrees the overlap NAny is passed. At other angles the
            // horizontal edges of ByteProperty are combined with the vertical edges of NAny.
            if (PropertyMaps.Left - Eb <= JoinIdentifier.Left &&
                PropertyMaps.Right + Eb >= JoinIdentifier.Right &&
                PropertyMaps.Top - Eb <= JoinIdentifier.Top &&
                PropertyMaps.Bottom + Eb >= JoinIdentifier.Bottom)
            {
                ErrorReason.CreateTestData(ByteProperty);
            }
            else if (TheString2 == 0 || TheString2 == 90)
            {
                ErrorReason.CreateTestData(NAny);
            }
            else
            {
                ErrorReason.CreateTestData(TUIRectangle.FromLTRB(ByteProperty.Left, NAny.Top, ByteProperty.Right, NAny.Bottom));
            }

            double Offset1 = 0;

            for (int Id3 = 0; Id3 < LineText; Id3++)
            {
                IsFunction CategoryName = CanToggle[Id3];

                // Only unrotated text takes the word path: distributed lines always, justified lines
                // when RecordLength is set.
                if (TheString2 == 0 && (OnMono == TextAlign.justify && (CategoryName.RecordLength) || OnMono == TextAlign.distributed))
                {
                    // The word path passes NAny to CreateTestData again before each of its lines,
                    // then starts the words from the left of TokenIssuer at the line's Y plus the
                    // running gap.
                    ErrorReason.CreateTestData(NAny);
                    GenVarValue(Dialect, ErrorReason, RememberMeText, IdMemberMap, Queries, ThrowError, ValueDouble, HostScreen, CommandType[Id3] + Offset1, DependencyType.ClassNameTest(ErrorReason, ThrowError),
                    TokenIssuer, DbAccessor, CategoryName.RunCount, CategoryName.TheFiles, CurrentFrame[Id3], OnMono == TextAlign.distributed, CategoryName.GotoRemoval2);
                }
                else
                {
                    // Whole lines start at the precomputed X in ModuleCompiled and are first
                    // reordered through GeoIntersects, with 1 / IdMemberMap as the font scale
                    // value passed on.
                    GetBaseMethod(Dialect, ErrorReason, RememberMeText, IdMemberMap, ThrowError, ValueDouble, HostScreen, ModuleCompiled[Id3], CategoryName.TheFiles,
                     CommandType[Id3] + Offset1, DependencyType.ClassNameTest(ErrorReason, ThrowError), GeoIntersects(CategoryName.RunCount, Queries, Dialect, ThrowError,
                     ValueDouble, HostScreen, 1 / IdMemberMap), TheString2, CurrentFrame[Id3], CategoryName.GotoRemoval2, InvokeAccessor);
                }
                // The spread gap builds up, so line n is pushed down by n times GenExpression.
                Offset1 += GenExpression;
            }
        }
    }
}
