/*
 * Report tag values that each check their arguments once, when they are built, and then, each time
 * the report evaluates them for a cell, write a setting into the shared Emitter and call the base
 * CaseExpr.FileDelete. Wrapper1 and TriggerStatus hand image data or a flag to the emitter,
 * CacheDecorator and StatusForDto pass a range or filter object to
 * Values.SimpleOperand.EnterCallback, MethodPattern sets sheet visibility, MessageChunk copies
 * global autofit options into Values.NamesBuilder, and GuidController merges cells. OuterSource is
 * the base for row sizing (Defines). It keeps each argument either as a constant parsed at
 * construction or as a TOneCellValue in Params. Each TOneCellValue is evaluated per cell through
 * TestBitmap into a fresh Emitter, whose CopyAborted holds the result, and that result overrides
 * the constant for that cell.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    #region Values

    #region Image
    /// <summary>
    /// ImgFit tag value; the fit modes and size expressions are read once by SetBreakpoints and the
    /// resulting object is handed to the emitter on every evaluation.
    /// </summary>
    internal class Wrapper1 : CaseExpr
    {
        #region Variables
        /// <summary>
        /// Built once in the constructor, and the same instance is assigned to every Emitter this
        /// value fills.
        /// </summary>
        internal XmlBamlText ConstantIdsVar;
        #endregion

        #region Constructors
        /// <summary>
        /// Private, so instances come only from SetBreakpoints, which splits and checks the tag
        /// arguments first.
        /// </summary>
        private Wrapper1(string Name, TOneCellValue Param, PageWrite RowFit, PageWrite ColFit, TOneCellValue Width, TOneCellValue Height):
            base(Name, TValueType.ImgFit, -1)
        {
            ConstantIdsVar = new XmlBamlText(RowFit, ColFit, Width, Height);
        }

        /// <summary>
        /// Splits Args into up to four parts: row fit, column fit, width, height. Parts not given
        /// keep their defaults: Sha256Factory for both fits and null for width and height. Width
        /// and height are read by ThrowUtil.BinaryRead into TOneCellValue expressions, each with
        /// its own sequence value passed by ref through TestQueryIn.
        /// </summary>
        internal static Wrapper1 SetBreakpoints(ExcelFile Xls, PersonList Bands, PreludeScript Script, FlexCelReport ParentReport, TOneCellValue Param, TRichString Tag, TRichString Args)
        {
            PageWrite v1 = PageWrite.Sha256Factory;
            PageWrite v2 = PageWrite.Sha256Factory;
            TOneCellValue wdt = null;
            TOneCellValue hgt = null;

            TRichString[] p = new TRichString[4];
            // Slots in p that stay null after this call are treated below as arguments that were
            // not given.
            ThrowUtil.GetSafeModel(Tag, Args, p, true);
            if (p[0] != null)
            {
                v1 = GetRowFit(p[0].ToString());
            }
            if (p[1] != null)
            {
                v2 = GetColFit(p[1].ToString());
            }
            

            // -1 is the starting sequence value handed by ref to TestQueryIn, the same start every
            // expression in this file uses.
            int wid = -1;
            int hid = -1;
  
            if (p[2] != null)
                {
                wdt = ThrowUtil.BinaryRead(ThrowUtil.TestQueryIn(Xls, p[2], ref wid), Xls, Bands, wid, Script, ParentReport);
                }

            if (p[3] != null)
            {
                hgt = ThrowUtil.BinaryRead(ThrowUtil.TestQueryIn(Xls, p[3], ref hid), Xls, Bands, hid, Script, ParentReport);
            }

            // The tag text becomes the name of the value.
            return new Wrapper1(Tag.ToString(), Param, v1, v2, wdt, hgt);
        }

        /// <summary>
        /// Maps the row fit word case-insensitively: StrInRow to BondLengths, StrDontGrow to
        /// NewIdentity, StrDontShrink to RawImports. Null, empty or all-blank text gives
        /// Sha256Factory. The text is not trimmed before comparing, so a word with spaces around it
        /// does not match and throws ErrInvalidImgFitParameter naming StrInRow.
        /// </summary>
        private static PageWrite GetRowFit(string FitText)
        {
            if (FitText == null || FitText.Trim().Length == 0) return PageWrite.Sha256Factory;

            if (string.Equals(FitText, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase)) return PageWrite.BondLengths;
            if (string.Equals(FitText, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return PageWrite.NewIdentity;
            if (string.Equals(FitText, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return PageWrite.RawImports;

            FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, FitText, ReportTag.StrInRow);
            // A return value is needed after ThrowException for the method to compile.
            return PageWrite.Sha256Factory;
        }

        /// <summary>
        /// Same mapping as GetRowFit, except the first word is StrInCol and the error names
        /// StrInCol.
        /// </summary>
        private static PageWrite GetColFit(string FitText)
        {
            if (FitText == null || FitText.Trim().Length == 0) return PageWrite.Sha256Factory;

            if (string.Equals(FitText, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase)) return PageWrite.BondLengths;
            if (string.Equals(FitText, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return PageWrite.NewIdentity;
            if (string.Equals(FitText, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return PageWrite.RawImports;

            FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, FitText, ReportTag.StrInCol);
            return PageWrite.Sha256Factory;
        }
        #endregion

        #region Miembros de Case
        /// <summary>
        /// Stores the fit settings in Values.OAKLEY1536 before calling the base implementation.
        /// </summary>
        protected override void FileDelete(int Row, int Col, int RowOffset, int ColOffset, Emitter Values)
        {
            Values.OAKLEY1536 = ConstantIdsVar;
            base.FileDelete(Row, Col, RowOffset, ColOffset, Values);
        }
        #endregion
    }
    #endregion

    #region Progress
    /// <summary>
    /// ImgDelete tag value; it takes no arguments of its own and only raises a flag on the emitter.
    /// </summary>
    internal class TriggerStatus : CaseExpr
    {
        #region Constructors
        internal TriggerStatus(string Name, TOneCellValue Param):
            base(Name, TValueType.ImgDelete, -1)
        {
        }
        #endregion

        #region Miembros de Case
        protected override void FileDelete(int Row, int Col, int RowOffset, int ColOffset, Emitter Values)
        {
            // Sets Values.Polygons on each evaluation; nothing in this class sets it back to
            // false.
            Values.Polygons = true;
            base.FileDelete(Row, Col, RowOffset, ColOffset, Values);
        }
        #endregion
    }
    #endregion

    #region Event Handler
    /// <summary>
    /// DeleteRow tag value holding a range whose CurrentRuleSet and TheData are reused each time it
    /// fires.
    /// </summary>
    internal class CacheDecorator : CaseExpr
    {
        #region Variables
        private readonly AzureAdOptions Range;
        #endregion

        #region Constructors

        internal CacheDecorator(string Name, TOneCellValue Param, AzureAdOptions aRange)
            : base(Name, TValueType.DeleteRow, -1)
        {
            Range = aRange;
        }
        #endregion

        #region Miembros de Case

        protected override void FileDelete(int Row, int Col, int RowOffset, int ColOffset, Emitter Values)
        {
            // With no SimpleOperand on the emitter the callback is skipped and only the base runs.
            if (Values.SimpleOperand != null)
            {
                // Row and Col are shifted by one, as in the other tags here that call into the
                // workbook: Row 4, Col 2 give 5 and 3. A new AzureAdOptions is built on each call,
                // so the stored Range itself is not handed to the callback.
                AzureAdOptions NewRange = new AzureAdOptions(Row + 1, Range.CurrentRuleSet, Range.TheData, Col + 1);
                Values.SimpleOperand.EnterCallback(NewRange);
            }

            base.FileDelete(Row, Col, RowOffset, ColOffset, Values);
        }

        #endregion
    }

    #endregion

    #region Status
    /// <summary>
    /// DeleteRange tag value that forwards its Enable object to the emitter's callback.
    /// </summary>
    internal class StatusForDto : CaseExpr
    {
        #region Variables
        /// <summary>
        /// The same object is passed on every evaluation, with no per-cell copy.
        /// </summary>
        internal Enable Filters;
        #endregion

        #region Constructors

        internal StatusForDto(string Name, TOneCellValue Param, Enable aFilters)
            : base(Name, TValueType.DeleteRange, -1)
        {
            Filters = aFilters;
        }
        #endregion

        #region Miembros de Case

        protected override void FileDelete(int Row, int Col, int RowOffset, int ColOffset, Emitter Values)
        {
            if (Values.SimpleOperand != null)
            {
                // Unlike CacheDecorator, no cell position is added; Filters goes as stored.
                Values.SimpleOperand.EnterCallback(Filters);
            }

            base.FileDelete(Row, Col, RowOffset, ColOffset, Values);
        }

        #endregion
    }
    #endregion
    #region RowHeight
    /// <summary>
    /// RowHeight tag value. OuterSource parses the mode and sizes, and this override turns the
    /// per-cell mode into a row action on Values.FileReader.
    /// </summary>
    internal class Defines : OuterSource
        {
        #region Constructors
        internal Defines(string Name, TOneCellValue Param, TRichString[] Args, ExcelFile Xls, PersonList Bands, PreludeScript Script, FlexCelReport ParentReport)
        : base(Name, Param, TValueType.RowHeight, Args, Xls, Bands, Script, ParentReport)
        {
        }
        protected override void FileDelete(int Row, int Col, int RowOffset, int ColOffset, Emitter Values)
        {
            // With no FileReader no row is changed, but the base still runs.
            if (Values.FileReader != null)
            {
                // AddUndo re-evaluates the mode for this cell when the first argument was an
                // expression; otherwise it returns the constant mode.
                switch (AddUndo(Row, Col, RowOffset, ColOffset))
                {
                    case ServiceImage1.MetaData:
                        Values.FileReader.SetRowHidden(Row + 1 + RowOffset, false);
                        break;
                    case ServiceImage1.InitialState:
                        // The target row is Row + 1 + RowOffset: Row 9 with RowOffset 3 hides row
                        // 13.
                        Values.FileReader.SetRowHidden(Row + 1 + RowOffset, true);
                        break;

                    case ServiceImage1.CheckpointTag:
                        // ForPattern is read once, on the first autofit, from the merged bounds of
                        // the unshifted cell (Row + 1, Col + 1, no offsets), and later calls reuse
                        // it. ForceSame is true when that merged area spans more than one row.
                        if (ForPattern == null) ForPattern = Values.FileReader.CellMergedBounds(Row + 1, Col + 1);
                        bool ForceSame = ForPattern.RowCount > 1; 
                            
                        double Min;
                        double Max;
                        // Min and Max start from the constant limits and are replaced by any limit
                        // expressions for this cell; -1 marks a side switched off by StrDontShrink
                        // or StrDontGrow.
                        TranslateTake(Row, Col, RowOffset, ColOffset, out Min, out Max);


                        // Limits are multiplied by 20 and rounded: a Min of 12.5 becomes 250, and
                        // a -1 marker becomes -20. LogHandler and IsUnicode supply the adjustment
                        // and fixed adjustment evaluated for this cell.
                        Values.FileReader.MarkRowForAutofit(Row + 1 + RowOffset, true, LogHandler(Row, Col, RowOffset, ColOffset), IsUnicode(Row, Col, RowOffset, ColOffset), (int)Math.Round(Min * 20), (int)Math.Round(Max * 20), ForceSame);
                        // When a NamesBuilder exists and its BaseMethod is still 0, it is switched
                        // to MvxImage.BlobData; a nonzero value already set is left alone.
                        if (Values.NamesBuilder != null && Values.NamesBuilder.BaseMethod == 0) Values.NamesBuilder.BaseMethod = MvxImage.BlobData ;
                        break;
                    default:
                        // Any other mode is a fixed height from WriteCodedRID, multiplied by 20
                        // and rounded, so 15 becomes 300 and 12.34 becomes 247.
                        Values.FileReader.SetRowHeight(Row + 1 + RowOffset, (int)Math.Round(WriteCodedRID(Row, Col, RowOffset, ColOffset) * 20));
                        break;
                }
            }

            base.FileDelete(Row, Col, RowOffset, ColOffset, Values);
        }
        #endregion
        }
    #endregion
    #region SheetVisible
    /// <summary>
    /// SheetVisible tag value; the visibility word is parsed once in the constructor and applied on
    /// every evaluation.
    /// </summary>
    internal class MethodPattern : CaseExpr
        {
        #region Variables
        private TXlsSheetVisible SheetVisibility;
        #endregion

        #region Constructors
        internal MethodPattern(string Name, TOneCellValue Param, TRichString[] Args, ExcelFile Xls, PersonList Bands, PreludeScript Script, FlexCelReport ParentReport)
        : base(Name, TValueType.SheetVisible, -1)
        {
            // Args[0] is trimmed before matching, unlike the fit words in Wrapper1.
            string v1 = PartitionKind.FileHandler(Args[0]).Trim();
            SheetVisibility = GetVisibility(v1);
        }

        /// <summary>
        /// Case-insensitive match of StrShow, StrHide and StrVeryHide to Visible, Hidden and
        /// VeryHidden. Any other text throws ErrInvalidSheetVisibleParameters listing the three
        /// accepted words.
        /// </summary>
        private static TXlsSheetVisible GetVisibility(string Text)
            {
            if (string.Equals(Text, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase)) return TXlsSheetVisible.Visible;
            if (string.Equals(Text, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase)) return TXlsSheetVisible.Hidden;
            if (string.Equals(Text, ReportTag.StrVeryHide, StringComparison.OrdinalIgnoreCase)) return TXlsSheetVisible.VeryHidden;
            FlxMessages.ThrowException(FlxErr.ErrInvalidSheetVisibleParameters, Text, ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrVeryHide);
            return TXlsSheetVisible.Visible;  //compiler dummy
            }
        #endregion

        #region Miembros de Case
        protected override void FileDelete(int Row, int Col, int RowOffset, int ColOffset, Emitter Values)
            {
            // Without a FileReader the setting is dropped, but the base still runs.
            if (Values.FileReader != null)
                {
                Values.FileReader.SheetVisible = SheetVisibility;
                }
            base.FileDelete(Row, Col, RowOffset, ColOffset, Values);
            }
        #endregion
        }
    #endregion
    #region AutofitSettings
    /// <summary>
    /// AutofitSettings tag value: checks five option strings in the constructor and writes them to
    /// Values.NamesBuilder after the base has run.
    /// </summary>
    internal class MessageChunk : CaseExpr
    {
        #region Variables
        /// <summary>
        /// Keeps its default unless the text equals StrAutofitOn, which sets LogsEnabled;
        /// StrAutofitOff also keeps the default.
        /// </summary>
        private readonly MvxImage GlobalAutofit;
        private readonly bool KeepAutofit;
        /// <summary>
        /// Stored as a fraction, because the text is a percentage: "110" gives 1.1, and empty text
        /// gives 1.
        /// </summary>
        private readonly double Adjustment;
        /// <summary>
        /// Convert.ToInt32 rounds halves to the nearest even number, so "2.5" gives 2 and "3.5"
        /// gives 4; empty text gives 0.
        /// </summary>
        private readonly int AdjustmentFixed;
        /// <summary>
        /// Not readonly, because TryParseMergedMode assigns it while the constructor runs.
        /// </summary>
        private TAutofitMerged MergedMode;
        #endregion

        #region Constructors
        internal MessageChunk(string Name, TOneCellValue Param, string GlobalAutofitText, string KeepAutofitText, string AdjustmentText, string AdjustmentFixedText, string MergedModeText)
            : base(Name, TValueType.AutofitSettings, -1)
        {
            // The global and keep words must both be given: null or empty text matches neither
            // accepted word and throws ErrInvalidGlobalAutofit.
            if (string.Equals(GlobalAutofitText, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase))
            {
                GlobalAutofit = MvxImage.LogsEnabled;
            }
            else if (!string.Equals(GlobalAutofitText, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase))
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, GlobalAutofitText, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);
            }

            if (string.Equals(KeepAutofitText, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase))
            {
                KeepAutofit = true;
            }
            else if (string.Equals(KeepAutofitText, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase))
            {
                KeepAutofit = false;
            }
            else
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, KeepAutofitText, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);
            }


            // Empty text means a factor of 1; otherwise the number is parsed with InvariantCulture
            // and divided by 100.
            if (AdjustmentText == null || AdjustmentText.Length == 0)
            {
                Adjustment = 1;
            }
            else
            {
                double value;
                if (FlexCel.Core.PathIsEmpty.ExtraMetaData(AdjustmentText, System.Globalization.CultureInfo.InvariantCulture, out value))
                {
                    Adjustment = value / 100;
                }
                else
                {
                FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustment, AdjustmentText);
                }
            }

            if (AdjustmentFixedText == null || AdjustmentFixedText.Length == 0)
            {
                AdjustmentFixed = 0;
            }
            else
            {
                double value;
                if (FlexCel.Core.PathIsEmpty.ExtraMetaData(AdjustmentFixedText, System.Globalization.CultureInfo.InvariantCulture, out value))
                {
                    AdjustmentFixed = Convert.ToInt32(value);
                }
                else
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustmentFixed, AdjustmentFixedText);
                }
            }

            // Empty text defaults to OnLastCell. Otherwise the text is checked in this order:
            // None, Balanced, the StrAutofitModeFirst prefix with an optional "+n", then the
            // StrAutofitModeLast prefix with an optional "-n". If neither prefix matches,
            // ErrInvalidAutoFitMerged is thrown.
            if (MergedModeText == null || MergedModeText.Length == 0)
            {
                MergedMode = TAutofitMerged.OnLastCell;
            }
            else if (string.Equals(MergedModeText, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase))
            {
                MergedMode = TAutofitMerged.None;
            }
            else if (string.Equals(MergedModeText, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase))
            {
                MergedMode = TAutofitMerged.Balanced;
            }
            else if (!TryParseMergedMode(MergedModeText, ReportTag.StrAutofitModeFirst, "+", TAutofitMerged.OnFirstCell, TAutofitMerged.OnSecondCell, TAutofitMerged.OnThirdCell, TAutofitMerged.OnFourthCell, TAutofitMerged.OnFifthCell))
            {
                if (!TryParseMergedMode(MergedModeText, ReportTag.StrAutofitModeLast, "-", TAutofitMerged.OnLastCell, TAutofitMerged.OnLastCellMinusOne, TAutofitMerged.OnLastCellMinusTwo, TAutofitMerged.OnLastCellMinusThree, TAutofitMerged.OnLastCellMinusFour))
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, MergedModeText, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
                }
            }
        }

        /// <summary>
        /// Accepts Prefix alone, which gives Modes[0], or Prefix followed by Sign and an index into
        /// Modes. With the First list, "+2" picks OnThirdCell; with the Last list, "-1" picks
        /// OnLastCellMinusOne. It returns false only when the prefix does not match; a matching
        /// prefix with a bad suffix throws.
        /// </summary>
        private bool TryParseMergedMode(string Text, string Prefix, string Sign, params TAutofitMerged[] Modes)
        {
            if (!Text.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase)) return false;
            string s = Text.Substring(Prefix.Length).Trim();
            if (s.Length == 0)
            {
                MergedMode = Modes[0];
                return true;
            }

            // A suffix without the expected sign throws; the sign is compared ordinally, while the
            // prefix is compared ignoring case.
            if (!s.StartsWith(Sign, StringComparison.Ordinal)) FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, Text, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
            s = s.Substring(1);

            double value;
            if (FlexCel.Core.PathIsEmpty.ExtraMetaData(s, System.Globalization.CultureInfo.InvariantCulture, out value))
            {
                // Fractions are rounded before the range check, so "+1.6" selects index 2. With
                // five modes, only indices 0 to 4 pass.
                int ivalue = Convert.ToInt32(value);
                if (ivalue < 0 || ivalue >= Modes.Length) FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, Text, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
                MergedMode = Modes[ivalue];
                return true;
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, Text, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
            return false;  //dummy
        }
        #endregion

        #region Miembros de Case

        /// <summary>
        /// Unlike the other tags here, the base runs first and the settings are written after it.
        /// All five values overwrite whatever NamesBuilder held, including a BaseMethod set earlier
        /// by Defines.
        /// </summary>
        protected override void FileDelete(int Row, int Col, int RowOffset, int ColOffset, Emitter Values)
        {
            base.FileDelete(Row, Col, RowOffset, ColOffset, Values);
            if (Values.NamesBuilder != null)
            {
                Values.NamesBuilder.BaseMethod = GlobalAutofit;
                Values.NamesBuilder.IntentProperty = Adjustment;
                Values.NamesBuilder.Readers = AdjustmentFixed;
                Values.NamesBuilder.Customers = KeepAutofit;
                Values.NamesBuilder.DefaultHorSize = MergedMode;
            }
        }
        #endregion
    }
    #endregion

    #region MergeRange
    /// <summary>
    /// MergeRange tag value. The range is either a named range found at construction, or an
    /// expression evaluated per cell that yields a name or an address.
    /// </summary>
    internal class GuidController : CaseExpr
    {
        #region Variables
        /// <summary>
        /// Bounds of the range to merge. They are fixed when a name was found at construction;
        /// otherwise they are overwritten on evaluation.
        /// </summary>
        private int Top;
        private int Left;
        private int Bottom;
        private int Right;
        /// <summary>
        /// Null when the name was found at construction; Top to Right are then used as stored.
        /// </summary>
        private readonly TOneCellValue RangeValue;
        #endregion

        #region Constructors
        internal GuidController(ExcelFile Xls, PersonList Bands, PreludeScript Script, FlexCelReport ParentReport, string Name, TOneCellValue Param, string RangeName)
        : base(Name, TValueType.MergeRange, -1)
        {
            // A named range found now wins, and RangeName is not read as an expression.
            if (TryReadNamedRange(Xls, RangeName)) return;


            int seq = -1;
            // RangeName goes straight to BinaryRead with seq -1, without the TestQueryIn step the
            // other tags use.
            RangeValue = ThrowUtil.BinaryRead(RangeName, Xls, Bands, seq, Script, ParentReport);

        }
        
        /// <summary>
        /// Looks the name up with the active sheet first, then with sheet index 0, and copies its
        /// bounds when found. Otherwise it returns false and leaves the bounds unchanged.
        /// </summary>
        private bool TryReadNamedRange(ExcelFile Workbook, string RangeName)
            {
            TXlsNamedRange nr = Workbook.GetNamedRange(RangeName, -1, Workbook.ActiveSheet);
            if (nr == null) nr = Workbook.GetNamedRange(RangeName, -1, 0);

            if (nr != null)
            {
                Top = nr.Top;
                Left = nr.Left;
                Bottom = nr.Bottom;
                Right = nr.Right;
                return true;
            }
            return false;
        }
        #endregion

        #region Miembros de Case
        protected override void FileDelete(int Row, int Col, int RowOffset, int ColOffset, Emitter Values)
        {
            if (RangeValue != null)
            {
                Emitter e = new Emitter();
                // The expression is evaluated with offsets 0, 0; RowOffset and ColOffset are added
                // only at the MergeCells call.
                RangeValue.TestBitmap(Row, Col, 0, 0, e);
                string Range = PartitionKind.FileHandler(e.CopyAborted);

                // The result is first tried as a name in the output workbook, and is split on the
                // range separator token only if that fails. Without a FileReader the text is not
                // parsed, and the bounds already stored are used.
                if (Values.FileReader != null && !TryReadNamedRange(Values.FileReader, Range))
                    {
                    string[] cout = Range.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));

                    // Three or more parts throw ErrInvalidRef.
                    if (cout == null || (cout.Length == 0 || cout.Length > 2))
                    {
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRef, Range);
                    }
                    // A single address gives a one-cell range, because both corners come from it.
                    // With two parts, the second part supplies Bottom and Right.
                    TCellAddress a = new TCellAddress(cout[0]);
                    Top = a.Row;
                    Left = a.Col;
                    if (cout.Length > 1) a = new TCellAddress(cout[1]);
                    Bottom = a.Row;
                    Right = a.Col;
                    }
            }

            // Both corners are shifted by the same offsets, so the size of the merged block does
            // not change: Top 2, Left 1, Bottom 3, Right 4 with RowOffset 10 merges row 12 col 1
            // to row 13 col 4.
            if (Values.FileReader != null) Values.FileReader.MergeCells(Top + RowOffset, Left + ColOffset, Bottom + RowOffset, Right + ColOffset);
            
            base.FileDelete(Row, Col, RowOffset, ColOffset, Values);
        }
        #endregion
    }
    #endregion

    #region ValueTypes
    /// <summary>
    /// Base for size tags, with the value type supplied by the subclass. It parses a mode word plus
    /// sizing arguments, keeps constant parts in fields and expression parts in Params, and lets
    /// subclasses get the value that holds for a given cell.
    /// </summary>
    internal abstract class OuterSource : CaseExpr
        {
        #region Variables
        /// <summary>
        /// Slot layout: 0 is the mode or fixed-size expression, 1 the autofit adjustment, 2 the
        /// fixed adjustment, 3 the minimum limit, 4 the maximum limit. A non-null slot overrides
        /// the matching constant field when a cell is evaluated.
        /// </summary>
        private readonly TOneCellValue[] Params = new TOneCellValue[5];

        /// <summary>
        /// Set only when the mode text itself parsed as a number.
        /// </summary>
        private readonly double FixedSize;

        /// <summary>
        /// Percent divided by 100, so "90" becomes 0.9. It is 0 when the text is empty or an
        /// expression is used instead.
        /// </summary>
        private readonly double AutofitAdjustment;
        private readonly int AutofitAdjustmentFixed;

        /// <summary>
        /// 0 means no limit. Min becomes -1 after StrDontShrink and Max becomes -1 after
        /// StrDontGrow.
        /// </summary>
        private readonly double MinSize;
        private readonly double MaxSize;

        private readonly ServiceImage1 Mode;
        /// <summary>
        /// Merged bounds of the tag's cell, filled by Defines on the first autofit and then reused.
        /// </summary>
        protected TXlsCellRange ForPattern;
        #endregion

        #region Constructors
        /// <summary>
        /// Args needs five entries for autofit and for a non-numeric size mode, while show and hide
        /// read only Args[0]. The mode word is fixed here, so a per-cell mode is possible only
        /// through a Params[0] expression.
        /// </summary>
        internal OuterSource(string Name, TOneCellValue Param, TValueType ValueType, TRichString[] Args, ExcelFile Xls, PersonList Bands, PreludeScript Script, FlexCelReport ParentReport)
            : base(Name, ValueType, -1)
        {
            string ModeText = PartitionKind.FileHandler(Args[0]).Trim();

            Mode = GetMode(ModeText);
            switch (Mode)
            {
                case ServiceImage1.CheckpointTag:
                    string AdjustmentText = PartitionKind.FileHandler(Args[1]).Trim();
                    if (AdjustmentText != null && AdjustmentText.Length > 0)
                    {
                        double Result;
                        // A numeric adjustment becomes a fraction. Any other text is read into
                        // Params[1] and evaluated per cell by LogHandler.
                        if (FlexCel.Core.PathIsEmpty.ExtraMetaData(AdjustmentText, System.Globalization.CultureInfo.InvariantCulture, out Result))
                        {
                            AutofitAdjustment = Result / 100;
                        }
                        else
                        {
                            AutofitAdjustment = 0;
                            int seq = -1;
                            Params[1] = ThrowUtil.BinaryRead(ThrowUtil.TestQueryIn(Xls, AdjustmentText, ref seq), Xls, Bands, seq, Script, ParentReport);
                        }
                    }
                    else
                    {
                        AutofitAdjustment = 0;
                    }

                    // Same pattern for the fixed adjustment: it is rounded to an int, or read into
                    // Params[2] for IsUnicode.
                    string AdjustmentFixedText = PartitionKind.FileHandler(Args[2]).Trim();
                    if (AdjustmentFixedText != null && AdjustmentFixedText.Length > 0)
                    {
                        double Result;
                        if (FlexCel.Core.PathIsEmpty.ExtraMetaData(AdjustmentFixedText, System.Globalization.CultureInfo.InvariantCulture, out Result))
                        {
                            AutofitAdjustmentFixed = Convert.ToInt32(Result);
                        }
                        else
                        {
                            int seq = -1;
                            AutofitAdjustmentFixed = 0;
                            Params[2] = ThrowUtil.BinaryRead(ThrowUtil.TestQueryIn(Xls, AdjustmentFixedText, ref seq), Xls, Bands, seq, Script, ParentReport);
                        }
                    }
                    else
                    {
                        AutofitAdjustmentFixed = 0;
                    }

                    ParseLimits(Args, out MinSize, out MaxSize, Params, Xls, Bands, Script, ParentReport);

                    break;

                // Any mode word other than show, hide or autofit lands here. A number sets the
                // fixed size, so "15" sets FixedSize to 15.
                case ServiceImage1.TargetNames:
                    double FixedValue;
                    if (FlexCel.Core.PathIsEmpty.ExtraMetaData(ModeText, System.Globalization.CultureInfo.InvariantCulture, out FixedValue))
                    {
                        FixedSize = FixedValue;
                    }
                    else
                    {
                        // A null first argument throws. Otherwise each non-null argument is read
                        // into the Params slot with the same index, so Params[0] can choose show,
                        // hide, autofit or a size per cell, and arguments 1 to 4 serve as its
                        // autofit settings.
                        if (Args[0] == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, "", ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
                        for (int i = 0; i < Params.Length; i++)
                        {
                            int seq = -1;
                            if (Args[i] != null) Params[i] = ThrowUtil.BinaryRead(ThrowUtil.TestQueryIn(Xls, Args[i].ToString().Trim(), ref seq), Xls, Bands, seq, Script, ParentReport);
                        }

                    }
                    break;
            }
        }

        /// <summary>
        /// Reads Args[3] as the minimum and Args[4] as the maximum. Each one is either a constant
        /// applied through ApplyLimit or, when TryParseLimit fails, an expression stored in
        /// Values[3] or Values[4] for TranslateTake.
        /// </summary>
        private static void ParseLimits(TRichString[] Args, out double Min, out double Max, TOneCellValue[] Values, ExcelFile Xls, PersonList Bands, PreludeScript Script, FlexCelReport ParentReport)
            {
            Min = 0;
            Max = 0;
            for (int i = 0; i < 2; i++)
                {
                double Limit;
                PageWrite Fit;
                if (!TryParseLimit(PartitionKind.FileHandler(Args[3 + i]).Trim(), out Limit, out Fit))
                    {
                    int seq = -1;
                    Values[i + 3] = ThrowUtil.BinaryRead(ThrowUtil.TestQueryIn(Xls, Args[3 + i], ref seq), Xls, Bands, seq, Script, ParentReport);
                    continue;
                    }

                ApplyLimit(ref Min, ref Max, i, Limit, Fit);
                }
            }
        /// <summary>
        /// Returns true for StrDontShrink, StrDontGrow, null or empty text, and numbers; only
        /// other, non-numeric text returns false. Fit stays BondLengths for numbers and empty text,
        /// and Limit stays 0 for the two words and empty text.
        /// </summary>
        private static bool TryParseLimit(string Text, out double Limit, out PageWrite Fit)
            {
            Limit = 0;
            Fit = PageWrite.BondLengths;

            if (string.Equals(Text, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
                {
                Fit = PageWrite.RawImports;
                }
            else if (string.Equals(Text, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
                {
                Fit = PageWrite.NewIdentity;
                }
            else if (Text != null && Text.Length > 0)
                {
                double Result;
                if (FlexCel.Core.PathIsEmpty.ExtraMetaData(Text, System.Globalization.CultureInfo.InvariantCulture, out Result))
                    {
                    Limit = Result;
                    }
                else
                    {
                    return false;
                    }
                }
            return true;
            }
            #endregion

        #region Private Methods
        /// <summary>
        /// When Params[0] holds an expression, its result for this cell is mapped through GetMode.
        /// A numeric result comes back as TargetNames and is then read as a size by WriteCodedRID.
        /// </summary>
        protected ServiceImage1 AddUndo(int Row, int Col, int RowOffset, int ColOffset)
        {
            if (Params[0] != null)
            {
                Emitter e = new Emitter();
                Params[0].TestBitmap(Row, Col, RowOffset, ColOffset, e);
                return GetMode(PartitionKind.FileHandler(e.CopyAborted));
            }

            return Mode;
        }

        /// <summary>
        /// Only the show, hide and autofit words are recognized. Any other text, null included,
        /// maps to TargetNames instead of throwing.
        /// </summary>
        private static ServiceImage1 GetMode(string Text)
        {
            if (string.Equals(Text, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase))
            {
                return ServiceImage1.MetaData;
            }

            if (string.Equals(Text, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase))
            {
                return ServiceImage1.InitialState;
            }

            if (string.Equals(Text, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase))
            {
                return ServiceImage1.CheckpointTag;
            }

            return ServiceImage1.TargetNames;
        }

        /// <summary>
        /// Starts from the constant limits and lets each limit expression replace its side. A null
        /// result resets that side to 0, meaning no limit. A text result is parsed like a constant,
        /// and text that does not parse throws ErrInvalidRowColParameters4.
        /// </summary>
        protected void TranslateTake(int Row, int Col, int RowOffset, int ColOffset, out double Min, out double Max)
        {
            Min = MinSize;
            Max = MaxSize;

            for (int i = 0; i < 2; i++)
            {
                if (Params[i + 3] != null)
                {
                    Emitter e = new Emitter();
                    Params[i + 3].TestBitmap(Row, Col, RowOffset, ColOffset, e);
                    if (e.CopyAborted == null)
                    {
                        SetLimit(0, i, ref Min, ref Max);
                    }
                    else
                    {
                        double Result;
                        PageWrite Fit;
                        if (!TryParseLimit(e.CopyAborted.ToString().Trim(), out Result, out Fit))
                        {
                            FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters4, e.CopyAborted, ReportTag.StrDontShrink, ReportTag.StrDontGrow);
                        }

                        ApplyLimit(ref Min, ref Max, i, Result, Fit);
                    }
                }
            }
        }
        #endregion
        
        #region Private Methods
        /// <summary>
        /// Fit decides the side, not Index: StrDontShrink sets Min to -1 and StrDontGrow sets Max
        /// to -1, whichever argument they came from. A number sets Min for Index 0 or Max for Index
        /// 1. A zero or blank value changes nothing, so in TranslateTake a blank result keeps the
        /// constant, while a null result clears it.
        /// </summary>
        private static void ApplyLimit(ref double Min, ref double Max, int Index, double Limit, PageWrite Fit)
            {
            switch (Fit)
                {
                case PageWrite.RawImports:
                    Min = -1;
                    break;
                case PageWrite.NewIdentity:
                    Max  = -1;
                    break;
                default:
                    if (Limit != 0)
                        {
                        SetLimit(Limit, Index, ref Min, ref Max);
                        }
                    break;
                }
            }

        /// <summary>
        /// Index outside 0 and 1 throws ErrInternal; callers loop only over 0 and 1.
        /// </summary>
        private static void SetLimit(double Limit, int Index, ref double Min, ref double Max)
            {
            switch (Index)
                {
                case 0:
                    Min = Limit;
                    break;
                case 1:
                    Max = Limit;
                    break;
                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    break;
                }
            }

        /// <summary>
        /// Fixed size for the cell. When Params[0] is set, its result is parsed as a number and a
        /// null result gives 0; otherwise FixedSize is returned. Defines calls this only after
        /// AddUndo returned TargetNames.
        /// </summary>
        protected double WriteCodedRID(int Row, int Col, int RowOffset, int ColOffset)
        {
            if (Params[0] != null)
            {
                Emitter e = new Emitter();
                Params[0].TestBitmap(Row, Col, RowOffset, ColOffset, e);
                if (e.CopyAborted == null)
                {
                    return 0;
                }

                double Result;
                if (FlexCel.Core.PathIsEmpty.ExtraMetaData(e.CopyAborted.ToString(), System.Globalization.CultureInfo.InvariantCulture, out Result))
                {
                    return Result;
                }

                FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, e.CopyAborted.ToString(), ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
            }

            return FixedSize;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Autofit adjustment for the cell as a fraction: an expression giving "120" returns 1.2, a
        /// null or blank result returns 0, and other text throws ErrInvalidRowColParameters2.
        /// Without an expression, AutofitAdjustment is returned.
        /// </summary>
        protected double LogHandler(int Row, int Col, int RowOffset, int ColOffset)
        {
            if (Params[1] != null)
            {
                Emitter e = new Emitter();
                Params[1].TestBitmap(Row, Col, RowOffset, ColOffset, e);
                if (e.CopyAborted == null)
                {
                    return 0;
                }

                string sv = e.CopyAborted.ToString().Trim();
                if (sv != null && sv.Length > 0)
                {
                    double Result;
                    if (FlexCel.Core.PathIsEmpty.ExtraMetaData(sv, System.Globalization.CultureInfo.InvariantCulture, out Result))
                    {
                        return Result/100;
                    }

                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters2, sv);
                }
                else
                {
                    return 0;
                }
            }

            return AutofitAdjustment;
        }

        /// <summary>
        /// Same rules as LogHandler for the fixed adjustment, but with no division by 100 and
        /// rounded to an int; invalid text throws ErrInvalidRowColParameters3.
        /// </summary>
        protected int IsUnicode(int Row, int Col, int RowOffset, int ColOffset)
        {
            if (Params[2] != null)
            {
                Emitter e = new Emitter();
                Params[2].TestBitmap(Row, Col, RowOffset, ColOffset, e);
                if (e.CopyAborted == null)
                {
                    return 0;
                }

                string tv = e.CopyAborted.ToString().Trim();
                if (tv != null && tv.Length > 0)
                {
                    double Result;
                    if (FlexCel.Core.PathIsEmpty.ExtraMetaData(tv, System.Globalization.CultureInfo.InvariantCulture, out Result))
                    {
                        return Convert.ToInt32(Result);
                    }

                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters3, tv);
                }
                else
                {
                    return 0;
                }
            }

            return AutofitAdjustmentFixed;
        }
        #endregion

        #region Miembros de Case
        /// <summary>
        /// After the base cleanup, disposes each expression held in Params, skipping empty slots.
        /// </summary>
        protected override void Dispose(bool Disposing)
        {
            base.Dispose(Disposing);

            if (Disposing)
            {
                foreach (TOneCellValue v in Params)
                {
                    if (v != null) v.Dispose();
                }
            }
        }

        #endregion
    }
    #endregion

    #endregion
}
