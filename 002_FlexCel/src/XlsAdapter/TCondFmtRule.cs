/*
 * Holds one conditional-format rule in the workbook adapter and converts it both ways. CtorDefault
 * turns a public TConditionalFormatRule into this form, keeping formulas as parsed tokens and the
 * format as an index into the workbook's differential-format list, and VolatileField turns it
 * back. OnNextAsync, AddModule, EndMethod and FindByCode adjust every formula the rule owns,
 * including the value formulas inside data-bar, icon-set and colour-scale lists. For drawing,
 * ErrorTest must first receive statistics for the whole applied range, because GlobalIsAlias,
 * GetReturnee, TestPut and Gather read what it stores. Positions arrive zero-based and get one
 * added before the workbook is queried.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using FlexCel.Core;
using static FlexCel.Core.TFlxFormulaErrorValue;
using static FlexCel.Core.TFormulaMessages;

namespace FlexCel.XlsAdapter;

/// <summary>
/// A single rule. Instances sort by Priority, and most fields matter only for some Kind values: the
/// formulas for expression, cell-is and text rules, the three definition objects for scale-style
/// rules, and Rank, StdDev, TimePeriod and the average flags for their own kinds.
/// </summary>
internal class TCondFmtRule : IComparable<TCondFmtRule>
{
    /// <summary>
    /// The marker that the error-value comparisons in this class treat as no error. GetListOfTags
    /// and TagType compare out-values from the workbook and the token comparer against it.
    /// </summary>
    private const TFlxFormulaErrorValue NoErrorValue = (TFlxFormulaErrorValue)255;

    public TConditionalFormatKind Kind;

    /// <summary>
    /// Every constructor path in CtorDefault passes an empty string here.
    /// </summary>
    internal string KeyFinder;

    /// <summary>
    /// Index into the workbook's differential-format list. A value of -1 means no list entry, and
    /// that is what CtorDefault stores for colour-scale, data-bar and icon-set rules. PaserBoolean,
    /// EndChangeLease and Birthdates all check the range before they use it.
    /// </summary>
    public int FormatIndex;

    /// <summary>
    /// Passed by ref to each ParseBytes call inside the constructors, which is the only place a
    /// readonly field can be written. Once it is true, AsFailed returns true whatever the kind, and
    /// ReadNewLines returns false for a data bar asked with false.
    /// </summary>
    private readonly bool ParseOnly;

    public int Priority;

    public bool StopIfTrue;

    public TParsedTokenList Formula1;

    public TParsedTokenList Formula2;

    public TConditionType ConditionType;

    /// <summary>
    /// The TopN threshold value. ErrorTest picks it from the sorted range values, and
    /// BeginAbortCopy compares each cell against it.
    /// </summary>
    private double OnCompleted;

    /// <summary>
    /// The average of the range. ErrorTest computes it as sum / count, or 0 when count is 0.
    /// </summary>
    private double Composer;

    public TDataBarDef DataBar;

    /// <summary>
    /// Whether ErrorTest saw at least one value. If it is false, VisualMode1 matches no cell, so an
    /// above-average rule over an empty range never fires.
    /// </summary>
    private bool MODIFIER;

    public TIconSetDef IconSet;

    /// <summary>
    /// The range's standard deviation as ErrorTest passed it. VisualMode1 multiplies it by StdDev
    /// to widen the bound.
    /// </summary>
    private double StateMouseOver;

    public TColorScaleDef ColorScale;

    public bool IsBottom;

    public int Rank;

    public int StdDev;

    public bool IncludeAverage;

    public bool IsPercent;

    public TTimePeriod TimePeriod;

    public bool IsBelowAverage;

    /// <summary>
    /// The cells that ErrorTest reported as duplicated. It stays null until ErrorTest runs, and
    /// while null both unique-value and duplicate-value rules match nothing.
    /// </summary>
    [Borrower]
    private HashSet<DefaultMaker> Prepayment = null;

    /// <summary>
    /// Base constructor that every other constructor chains to. It sets only the fields shared by
    /// all kinds and parses no formula.
    /// </summary>
    public TCondFmtRule(TConditionalFormatKind kind, string key, int formatIndex, int priority, bool stopIfTrue)
    {
        Kind = kind;
        KeyFinder = key;

        FormatIndex = formatIndex;

        Priority = priority;
        StopIfTrue = stopIfTrue;
    }

    public TCondFmtRule(ExcelFile xls, TConditionalFormatKind kind, string key, int formatIndex, int priority, bool stopIfTrue, string formula1, string formula2, int baseRow, int baseCol, bool relative) :
        this(kind, key, formatIndex, priority, stopIfTrue)
    {
        // Each formula is parsed against the same base cell. An empty or null string gives a null
        // token list, which later reads as "no formula".
        Formula1 = ParseBytes(xls, formula1, baseRow, baseCol, relative, ref ParseOnly);
        Formula2 = ParseBytes(xls, formula2, baseRow, baseCol, relative, ref ParseOnly);
    }

    /// <summary>
    /// Cell-is rule. The chained constructor parses both formulas first, and then the comparison
    /// operator is stored.
    /// </summary>
    public TCondFmtRule(ExcelFile xls, TConditionalFormatKind kind, string key, int formatIndex, int priority, bool stopIfTrue, TConditionType conditionType, string formula1, string formula2, int baseRow, int baseCol, bool relative) :
        this(xls, kind, key, formatIndex, priority, stopIfTrue, formula1, formula2, baseRow, baseCol, relative)
    {
        ConditionType = conditionType;
    }

    /// <summary>
    /// The colour-scale, data-bar and icon-set constructors parse only one formula and store the
    /// definition object as given, so the rule shares that object with the caller.
    /// </summary>
    public TCondFmtRule(ExcelFile xls, TConditionalFormatKind kind, string key, int formatIndex, int priority, bool stopIfTrue, string formula, TColorScaleDef colorScale, int baseRow, int baseCol, bool relative) :
        this(kind, key, formatIndex, priority, stopIfTrue)
    {
        Formula1 = ParseBytes(xls, formula, baseRow, baseCol, relative, ref ParseOnly);
        ColorScale = colorScale;
    }

    public TCondFmtRule(ExcelFile xls, TConditionalFormatKind kind, string key, int formatIndex, int priority, bool stopIfTrue, string formula, TDataBarDef dataBar, int baseRow, int baseCol, bool relative) :
        this(kind, key, formatIndex, priority, stopIfTrue)
    {
        Formula1 = ParseBytes(xls, formula, baseRow, baseCol, relative, ref ParseOnly);
        DataBar = dataBar;
    }

    public TCondFmtRule(ExcelFile xls, TConditionalFormatKind kind, string key, int formatIndex, int priority, bool stopIfTrue, string formula, TIconSetDef iconSet, int baseRow, int baseCol, bool relative) :
        this(kind, key, formatIndex, priority, stopIfTrue)
    {
        Formula1 = ParseBytes(xls, formula, baseRow, baseCol, relative, ref ParseOnly);
        IconSet = iconSet;
    }

    /// <summary>
    /// TopN rule. It has no formula; Rank, IsBottom and IsPercent are later turned into a threshold
    /// by ErrorTest.
    /// </summary>
    public TCondFmtRule(TConditionalFormatKind kind, string key, int formatIndex, int priority, bool stopIfTrue, int rank, bool isBottom, bool isPercent) :
        this(kind, key, formatIndex, priority, stopIfTrue)
    {
        Rank = rank;
        IsBottom = isBottom;
        IsPercent = isPercent;
    }

    /// <summary>
    /// Text rule. With isLiteral the whole text becomes one string-constant token, a null text
    /// included, and nothing is parsed. Otherwise the text is parsed as a formula.
    /// </summary>
    public TCondFmtRule(ExcelFile xls, TConditionalFormatKind kind, string key, int formatIndex, int priority, bool stopIfTrue, string text, int baseRow, int baseCol, bool relative, bool isLiteral) :
        this(kind, key, formatIndex, priority, stopIfTrue)
    {
        if (isLiteral)
        {
            // A single string constant is the shape that SwapPoints and AsFailed look for to tell
            // literal text apart from a formula.
            Formula1 = new TParsedTokenList(new TStringConstToken(text, text, true));
            return;
        }

        Formula1 = ParseBytes(xls, text, baseRow, baseCol, relative, ref ParseOnly);
    }

    public TCondFmtRule(TConditionalFormatKind kind, string key, int formatIndex, int priority, bool stopIfTrue, TTimePeriod timePeriod) :
        this(kind, key, formatIndex, priority, stopIfTrue)
    {
        TimePeriod = timePeriod;
    }

    public TCondFmtRule(TConditionalFormatKind kind, string key, int formatIndex, int priority, bool stopIfTrue, bool isBelowAverage, bool includeAverage, int stdDev) :
        this(kind, key, formatIndex, priority, stopIfTrue)
    {
        IsBelowAverage = isBelowAverage;
        IncludeAverage = includeAverage;
        StdDev = stdDev;
    }

    /// <summary>
    /// Converts a public rule into the internal form. Every formula is parsed with base cell 0,0
    /// and relative set to false. The cast in each case must match Kind, or the runtime throws
    /// InvalidCastException.
    /// </summary>
    public static TCondFmtRule CtorDefault(TConditionalFormatRule rule, ExcelFile xls, TWorkbookGlobals cache)
    {
        switch (rule.Kind)
        {
            case TConditionalFormatKind.Expression:
                {
                    var expressionRule = (TConditionalExpressionRule)rule;
                    // TryDeleteIndex finds or adds the rule's format in the workbook's
                    // differential-format list and returns its index.
                    return new TCondFmtRule(xls, rule.Kind, "", TryDeleteIndex(expressionRule.FormatDef, cache), rule.Priority, rule.StopIfTrue, expressionRule.Formula, "", 0, 0, false);
                }
            case TConditionalFormatKind.CellIs:
                {
                    var cellIsRule = (TConditionalCellIsRule)rule;
                    return new TCondFmtRule(xls, rule.Kind, "", TryDeleteIndex(cellIsRule.FormatDef, cache), rule.Priority, rule.StopIfTrue, cellIsRule.ConditionType, cellIsRule.Formula1, cellIsRule.Formula2, 0, 0, false);
                }
            case TConditionalFormatKind.ColorScale:
                {
                    var colorScaleRule = (TConditionalColorScaleRule)rule;
                    // Scale-style rules keep their format in their own definition object rather
                    // than in the format list, so the index is -1. A null FormatDef gives a null
                    // definition.
                    var loops = colorScaleRule.FormatDef == null ? null : TColorScaleDef.FindLoops(xls, colorScaleRule.FormatDef);
                    return new TCondFmtRule(xls, rule.Kind, "", -1, rule.Priority, rule.StopIfTrue, colorScaleRule.Formula, loops, 0, 0, false);
                }
            case TConditionalFormatKind.DataBar:
                {
                    var dataBarRule = (TConditionalDataBarRule)rule;
                    var dataBarInfo = dataBarRule.FormatDef == null ? null : TDataBarDef.RepeatTest3(xls, dataBarRule.FormatDef);
                    return new TCondFmtRule(xls, rule.Kind, "", -1, rule.Priority, rule.StopIfTrue, dataBarRule.Formula, dataBarInfo, 0, 0, false);
                }
            case TConditionalFormatKind.IconSet:
                {
                    var iconSetRule = (TConditionalIconSetRule)rule;
                    var iconSetInfo = iconSetRule.FormatDef == null ? null : TIconSetDef.AlreadyTracked(xls, iconSetRule.FormatDef);
                    return new TCondFmtRule(xls, rule.Kind, "", -1, rule.Priority, rule.StopIfTrue, iconSetRule.Formula, iconSetInfo, 0, 0, false);
                }
            case TConditionalFormatKind.TopN:
                {
                    var topNRule = (TConditionalTopNRule)rule;
                    return new TCondFmtRule(rule.Kind, "", TryDeleteIndex(topNRule.FormatDef, cache), rule.Priority, rule.StopIfTrue, topNRule.Rank, topNRule.IsBottom, topNRule.IsPercent);
                }
            case TConditionalFormatKind.UniqueValues:
            case TConditionalFormatKind.DuplicateValues:
                {
                    var standardRule = (TConditionalFormatStandardDefRule)rule;
                    return new TCondFmtRule(rule.Kind, "", TryDeleteIndex(standardRule.FormatDef, cache), rule.Priority, rule.StopIfTrue);
                }
            case TConditionalFormatKind.ContainsText:
            case TConditionalFormatKind.NotContainsText:
            case TConditionalFormatKind.BeginsWith:
            case TConditionalFormatKind.EndsWith:
                {
                    var textRule = (TConditionalBaseTextRule)rule;
                    // A text that does not begin with the formula-start token, or a null text, is
                    // stored as a literal. For example, abc stays a literal, while a text that
                    // begins with the formula-start token is parsed as a formula. Note that the
                    // value named parse here is passed as isLiteral.
                    var parse = textRule.Text == null || !textRule.Text.StartsWith(TokenString(TFormulaToken.fmStartFormula));
                    return new TCondFmtRule(xls, rule.Kind, "", TryDeleteIndex(textRule.FormatDef, cache), rule.Priority, rule.StopIfTrue, textRule.Text, 0, 0, false, parse);
                }
            case TConditionalFormatKind.ContainsBlanks:
            case TConditionalFormatKind.NotContainsBlanks:
            case TConditionalFormatKind.ContainsErrors:
            case TConditionalFormatKind.NotContainsErrors:
                {
                    var standardRule = (TConditionalFormatStandardDefRule)rule;
                    return new TCondFmtRule(rule.Kind, "", TryDeleteIndex(standardRule.FormatDef, cache), rule.Priority, rule.StopIfTrue);
                }
            case TConditionalFormatKind.TimePeriod:
                {
                    var timePeriodRule = (TConditionalTimePeriodRule)rule;
                    return new TCondFmtRule(rule.Kind, "", TryDeleteIndex(timePeriodRule.FormatDef, cache), rule.Priority, rule.StopIfTrue, timePeriodRule.TimePeriod);
                }
            case TConditionalFormatKind.AboveAverage:
                {
                    var aboveAverageRule = (TConditionalAboveAverageRule)rule;
                    return new TCondFmtRule(rule.Kind, "", TryDeleteIndex(aboveAverageRule.FormatDef, cache), rule.Priority, rule.StopIfTrue, aboveAverageRule.IsBelowAverage, aboveAverageRule.IncludeAverage, aboveAverageRule.StdDev);
                }
            default:
                // A kind that none of the cases above handle is reported as an invalid conditional
                // format.
                XlsMessages.ThrowException(XlsErr.ErrInvalidCF);
                return null;
        }
    }

    /// <summary>
    /// Converts back to a public rule. Formulas are written as text relative to cell 0,0, matching
    /// how CtorDefault parsed them. Rules with a standard format definition get it filled from the
    /// format list through PaserBoolean, and scale-style rules let their definition object build
    /// the result.
    /// </summary>
    internal TConditionalFormatRule VolatileField(ISharedFormulaSource context)
    {
        var attl = context.Globals;
        switch (Kind)
        {
            case TConditionalFormatKind.Expression:
                return PaserBoolean(attl, new TConditionalExpressionRule(Priority, StopIfTrue, TestToBson(context, 0, 0, false)));
            case TConditionalFormatKind.CellIs:
                return PaserBoolean(attl, new TConditionalCellIsRule(Priority, StopIfTrue, ConditionType, TestToBson(context, 0, 0, false), FromObjectRaw(context, 0, 0, false)));
            case TConditionalFormatKind.ColorScale:
                return ColorScale.GetIListCount(context, new TConditionalColorScaleRule(Priority, TestToBson(context, 0, 0, false)));
            case TConditionalFormatKind.DataBar:
                return DataBar.GetConsumer(context, new TConditionalDataBarRule(Priority, TestToBson(context, 0, 0, false)));
            case TConditionalFormatKind.IconSet:
                return IconSet.MakeSnippet(context, new TConditionalIconSetRule(Priority, TestToBson(context, 0, 0, false)));
            case TConditionalFormatKind.TopN:
                return PaserBoolean(attl, new TConditionalTopNRule(Priority, StopIfTrue, Rank, IsBottom, IsPercent));
            case TConditionalFormatKind.UniqueValues:
                return PaserBoolean(attl, new TConditionalUniqueValuesRule(Priority, StopIfTrue));
            case TConditionalFormatKind.DuplicateValues:
                return PaserBoolean(attl, new TConditionalDuplicateValuesRule(Priority, StopIfTrue));
            case TConditionalFormatKind.ContainsText:
                // SwapPoints returns the literal text when the rule stores one, and otherwise the
                // formula text. This keeps literal text rules as literals on the way back out.
                return PaserBoolean(attl, new TConditionalContainsTextRule(Priority, StopIfTrue, SwapPoints(context, 0, 0, false)));
            case TConditionalFormatKind.NotContainsText:
                return PaserBoolean(attl, new TConditionalNotContainsTextRule(Priority, StopIfTrue, SwapPoints(context, 0, 0, false)));
            case TConditionalFormatKind.BeginsWith:
                return PaserBoolean(attl, new TConditionalBeginsWithTextRule(Priority, StopIfTrue, SwapPoints(context, 0, 0, false)));
            case TConditionalFormatKind.EndsWith:
                return PaserBoolean(attl, new TConditionalEndsWithTextRule(Priority, StopIfTrue, SwapPoints(context, 0, 0, false)));
            case TConditionalFormatKind.ContainsBlanks:
                return PaserBoolean(attl, new TConditionalContainsBlanksRule(Priority, StopIfTrue));
            case TConditionalFormatKind.NotContainsBlanks:
                return PaserBoolean(attl, new TConditionalNotContainsBlanksRule(Priority, StopIfTrue));
            case TConditionalFormatKind.ContainsErrors:
                return PaserBoolean(attl, new TConditionalContainsErrorsRule(Priority, StopIfTrue));
            case TConditionalFormatKind.NotContainsErrors:
                return PaserBoolean(attl, new TConditionalNotContainsErrorsRule(Priority, StopIfTrue));
            case TConditionalFormatKind.TimePeriod:
                return PaserBoolean(attl, new TConditionalTimePeriodRule(Priority, StopIfTrue, TimePeriod));
            case TConditionalFormatKind.AboveAverage:
                return PaserBoolean(attl, new TConditionalAboveAverageRule(Priority, StopIfTrue, IsBelowAverage, IncludeAverage, StdDev));
            default:
                XlsMessages.ThrowException(XlsErr.ErrInvalidCF);
                return null;
        }
    }

    /// <summary>
    /// Copies the differential-format record at FormatIndex into the rule's format definition and
    /// returns the same rule. Font and borders are copied only when both the apply-flags object and
    /// the value object exist. The number format and the fill are always set, so a record with no
    /// number format clears ApplyNumericFormat.
    /// </summary>
    private TConditionalFormatRule PaserBoolean(TWorkbookGlobals cache, TConditionalFormatStandardDefRule rule)
    {
        // A negative index, or one past the workbook's list (LibreOffice writes dxfId="0" with no dxfs), means
        // there is no cached differential format, so the rule keeps its default FormatDef.
        if (this.FormatIndex < 0 || this.FormatIndex >= cache.bbd9ee7515c1646ecb777d518a9f9a49a.h3afd4e0c73584368a0ef42f3ce351f21) return rule;

        TConditionalFormatDefStandard formatDef = rule.FormatDef;

        TDxfRecord condFormatCache = cache.bbd9ee7515c1646ecb777d518a9f9a49a[this.FormatIndex];

        if (condFormatCache.CacheMRUList != null && condFormatCache.SizeOrders != null)
        {
            formatDef.ApplyFont.Size20 = condFormatCache.CacheMRUList.Size20;
            formatDef.Font.Size20 = condFormatCache.SizeOrders.Size20;

            formatDef.ApplyFont.Color = condFormatCache.CacheMRUList.Color;
            formatDef.Font.Color = condFormatCache.SizeOrders.Color;

            // Each style flag comes from its own query on the apply-font object, while the actual
            // style bits come from the font.
            formatDef.ApplyFont.BoldAndItalic = condFormatCache.CacheMRUList.FormatJson();
            formatDef.ApplyFont.Strikeout = condFormatCache.CacheMRUList.HasStyleStrikeout();
            formatDef.ApplyFont.SubSuperscript = condFormatCache.CacheMRUList.FileTouched();
            formatDef.Font.Style = condFormatCache.SizeOrders.Style;

            formatDef.ApplyFont.Underline = condFormatCache.CacheMRUList.Underline;
            formatDef.Font.Underline = condFormatCache.SizeOrders.Underline;
        }

        formatDef.ApplyNumericFormat = condFormatCache.WorkWrite != null;
        if (condFormatCache.WorkWrite != null) formatDef.NumericFormat = condFormatCache.WorkWrite.zef0009545661476b9b611790bfcfe129;

        formatDef.ApplyFill = condFormatCache.JavaLegacy;
        formatDef.Fill = condFormatCache.MvvmCross.Clone(); //do not use Fill directly so we properly detach it.

        if (condFormatCache.CleanList != null && condFormatCache.Widgets != null)
        {
            formatDef.ApplyBorders.Left = condFormatCache.CleanList.Left;
            formatDef.Borders.Left = condFormatCache.Widgets.Left;

            formatDef.ApplyBorders.Right = condFormatCache.CleanList.Right;
            formatDef.Borders.Right = condFormatCache.Widgets.Right;

            formatDef.ApplyBorders.Top = condFormatCache.CleanList.Top;
            formatDef.Borders.Top = condFormatCache.Widgets.Top;

            formatDef.ApplyBorders.Bottom = condFormatCache.CleanList.Bottom;
            formatDef.Borders.Bottom = condFormatCache.Widgets.Bottom;
        }

        return rule;
    }

    private static int TryDeleteIndex(TConditionalFormatDef def, TWorkbookGlobals cache)
    {
        // An explicit cast: a null definition gives null and skips the copy, while a definition of
        // another class throws.
        var formatDef = (TConditionalFormatDefStandard)def;

        TDxfRecord condFormatCache = new TDxfRecord();

        if (formatDef != null)
        {
            if (formatDef.HasFontBlock)
            {
                // The font is built with the name "." and CacheMRUList.Name is false, so the name
                // is never applied. Only size, colour, style and underline take effect.
                condFormatCache.SizeOrders = new TFlxFont(".",
                    formatDef.Font.Size20,
                    formatDef.Font.Color,
                    formatDef.Font.Style,
                    formatDef.Font.Underline,
                    0,
                    0, 
                    TFontScheme.None);

                condFormatCache.CacheMRUList = new TFlxApplyFont();
                condFormatCache.CacheMRUList.Name = false;
                condFormatCache.CacheMRUList.Size20 = formatDef.ApplyFont.Size20;
                condFormatCache.CacheMRUList.Color = formatDef.ApplyFont.Color;
                // The three apply flags are folded into one style mask by Primitives2.
                condFormatCache.CacheMRUList.StyleEx = Primitives2(formatDef.ApplyFont.BoldAndItalic, formatDef.ApplyFont.Strikeout, formatDef.ApplyFont.SubSuperscript);
                condFormatCache.CacheMRUList.Underline = formatDef.ApplyFont.Underline;
            }

            // A number format is recorded only when it is both flagged and present. The format
            // list resolves it through TimeDecode on the workbook's formats.
            if (formatDef.ApplyNumericFormat && formatDef.NumericFormat != null)
            {
                condFormatCache.IsConventional(new TNumberFormatRecord(formatDef.NumericFormat, cache.Formats.TimeDecode(formatDef.NumericFormat), false, ""));
            }

            condFormatCache.JavaLegacy = formatDef.ApplyFill;
            condFormatCache.MvvmCross = formatDef.Fill.Clone(); //do not use Fill directly so we properly detach it.

            if (formatDef.HasBorderBlock)
            {
                condFormatCache.CleanList = new TFlxApplyBorders();
                condFormatCache.Widgets = new TFlxBorders();

                condFormatCache.CleanList.Top = formatDef.ApplyBorders.Top;
                condFormatCache.Widgets.Top = formatDef.Borders.Top;

                condFormatCache.CleanList.Left = formatDef.ApplyBorders.Left;
                condFormatCache.Widgets.Left = formatDef.Borders.Left;

                condFormatCache.CleanList.Bottom = formatDef.ApplyBorders.Bottom;
                condFormatCache.Widgets.Bottom = formatDef.Borders.Bottom;

                condFormatCache.CleanList.Right = formatDef.ApplyBorders.Right;
                condFormatCache.Widgets.Right = formatDef.Borders.Right;
            }
        }

        // IsDerivedFrom returns the index of this record in the workbook's format list. A rule
        // with a null definition still builds an empty record and gets an index for it.
        return cache.bbd9ee7515c1646ecb777d518a9f9a49a.IsDerivedFrom(condFormatCache, out _);
    }

    /// <summary>
    /// Maps the grouped apply flags onto style bits. BoldAndItalic sets both Bold and Italic, and
    /// SubSuperscript sets both script bits. For example, (true, false, true) gives Bold | Italic |
    /// Superscript | Subscript.
    /// </summary>
    private static TFlxFontStyles Primitives2(bool boldAndItalic, bool strikeout, bool subSuperscript)
    {
        TFlxFontStyles result = TFlxFontStyles.None;
        if (boldAndItalic) result |= TFlxFontStyles.Bold | TFlxFontStyles.Italic;
        if (strikeout) result |= TFlxFontStyles.StrikeOut;
        if (subSuperscript) result |= TFlxFontStyles.Superscript | TFlxFontStyles.Subscript;
        return result;
    }

    /// <summary>
    /// Parses one formula string into tokens. An empty or null string returns null without touching
    /// hasSpecial. Without a workbook the parser runs against sheet 1. Errors are raised unless the
    /// parser recovers. hasSpecial is only ever set to true, never reset, so a flag raised by
    /// either of two calls stays raised.
    /// </summary>
    public static TParsedTokenList ParseBytes(ExcelFile xls, string formula, int baseRow, int baseCol, bool relative, ref bool hasSpecial)
    {
        if (string.IsNullOrEmpty(formula)) return null;
        int activeSheet = xls == null ? 1 : xls.ActiveSheet;
        var parser = new FlexCel.Core.TFormulaParser(xls, relative, activeSheet, true, formula, TParseErrorMode.RaiseUnlessRecovering, true);
        parser.SetBaseCell(baseRow, baseCol);
        // In relative mode CastValid is called with null before parsing. Absolute mode skips this
        // call.
        if (relative) parser.CastValid(null);
        parser.EnableTimer();

        parser.Parse();
        TParsedTokenList result = parser.GetParsedTokens();
        // The flag reports whether PixelateEffect.GetTranslation answered true for the finished
        // token list.
        if (PixelateEffect.GetTranslation(result, false)) hasSpecial = true;
        return result;
    }

    /// <summary>
    /// Copies display settings from another rule of the same kind into this rule's own definition
    /// object. A null other rule, a different kind, a missing definition on either side, or any
    /// kind other than data bar and icon set leaves this rule unchanged.
    /// </summary>
    internal void DefineCtors(TCondFmtRule other)
    {
        if (other == null) return;
        if (other.Kind != this.Kind) return;

        switch (Kind)
        {
            case TConditionalFormatKind.DataBar:
                {
                    TDataBarDef thisDataBarInfo = DataBar;
                    TDataBarDef otherDataBarInfo = other.DataBar;
                    // Settings are copied only when both rules have data bar info.
                    if (thisDataBarInfo == null || otherDataBarInfo == null) break;

                    thisDataBarInfo.StdCall = otherDataBarInfo.StdCall;
                    thisDataBarInfo.TestContainer = otherDataBarInfo.TestContainer;
                    thisDataBarInfo.Character = otherDataBarInfo.Character;
                    thisDataBarInfo.WriteDouble = otherDataBarInfo.WriteDouble;
                    thisDataBarInfo.ToTest = otherDataBarInfo.ToTest;
                    thisDataBarInfo.DraggingState = otherDataBarInfo.DraggingState;
                    thisDataBarInfo.MessageNumber.BorderColor = otherDataBarInfo.MessageNumber.BorderColor;
                    thisDataBarInfo.MessageNumber.NegativeFillColor = otherDataBarInfo.MessageNumber.NegativeFillColor;
                    thisDataBarInfo.MessageNumber.NegativeBorderColor = otherDataBarInfo.MessageNumber.NegativeBorderColor;
                    thisDataBarInfo.MessageNumber.AxisColor = otherDataBarInfo.MessageNumber.AxisColor;
                    // The value list is brought over through TranslateLast rather than by
                    // replacing the reference, so this rule keeps its own list object.
                    thisDataBarInfo.IsReadMode.TranslateLast(otherDataBarInfo.IsReadMode);
                    thisDataBarInfo.Undispatched = otherDataBarInfo.Undispatched;
                    thisDataBarInfo.DateFormats = otherDataBarInfo.DateFormats;
                    break;
                }
            case TConditionalFormatKind.IconSet:
                {
                    TIconSetDef thisIcon = IconSet;
                    TIconSetDef otherIcon = other.IconSet;
                    if (thisIcon == null || otherIcon == null) break;
                    thisIcon.LocalMachine = otherIcon.LocalMachine;
                    thisIcon.Uninitialized = otherIcon.Uninitialized;
                    break;
                }
        }
    }

    /// <summary>
    /// Classifies the rule. It returns true when ParseOnly is set, for every data bar, for a colour
    /// scale whose RegisterCore is true, and for an icon set that has TestWhere set, custom icons,
    /// or one of the four sets that ListQueuesImpl names. A text rule returns true unless its text
    /// is a literal that does not begin with the formula-start token. All other kinds return false.
    /// </summary>
    internal bool AsFailed()
    {
        if (ParseOnly) return true;
        switch (Kind)
        {
            case TConditionalFormatKind.ColorScale:
                {
                    if (ColorScale != null && ColorScale.RegisterCore()) return true;
                    return false;
                }
            case TConditionalFormatKind.DataBar:
                {
                    return true;
                }
            case TConditionalFormatKind.IconSet:
                {
                    if (IconSet == null) return false;
                    if (IconSet.TestWhere()) return true;
                    if (IconSet.y3b9634ed2b334b5cac5efcc3fba456de) return true;
                    if (ListQueuesImpl(IconSet.LocalMachine)) return true;
                    return false;
                }
            case TConditionalFormatKind.ContainsText:
            case TConditionalFormatKind.NotContainsText:
            case TConditionalFormatKind.BeginsWith:
            case TConditionalFormatKind.EndsWith:
                {
                    if (Formula1 == null) return false;
                    // A lone string-constant token is a literal text. A null formula was already
                    // answered above, and any other shape counts as a formula.
                    if (Formula1.Count == 1 && Formula1.FillFromStatic(0).TokenKind == FlexCel.Core.TParsedTokenKind.StringConst && !NormalizeCase(((TStringConstToken)Formula1.FillFromStatic(0)).AnalyzeCtor())) return false;
                    return true;
                }
        }

        return false;
    }

    /// <summary>
    /// True only for non-empty text that begins with the formula-start token. Empty or null text
    /// returns false.
    /// </summary>
    bool NormalizeCase(string text)
    {
        if (string.IsNullOrEmpty(text)) return false;
        return text.StartsWith(TokenString(TFormulaToken.fmStartFormula));
    }

    bool ListQueuesImpl(TCondFmtIconSet iconSet)
    {
        switch (iconSet)
        {
            case TCondFmtIconSet.NoIcons:
            case TCondFmtIconSet.Stars3:
            case TCondFmtIconSet.Triangles3:
            case TCondFmtIconSet.Boxes5:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Checks the rule against an expected AsFailed answer, except for data bars. A data bar passes
    /// any request with true. A request with false passes unless ParseOnly is set or the data bar's
    /// FillType is true. For example, a literal text rule answers true for false and false for
    /// true.
    /// </summary>
    internal bool ReadNewLines(bool expected)
    {
        if (Kind == TConditionalFormatKind.DataBar)
        {
            if (expected) return true;
            if (ParseOnly) return false;
            if (DataBar != null && DataBar.FillType()) return false;
            return true;
        }

        return AsFailed() == expected;
    }

    /// <summary>
    /// True for the kinds whose cell tests or drawing read state that ErrorTest fills from the
    /// whole range: colour scale, data bar, icon set, TopN, unique, duplicate and above-average.
    /// Any kind not listed also returns true.
    /// </summary>
    internal bool ClearMessages()
    {
        switch (Kind)
        {
            case TConditionalFormatKind.Expression: return false;
            case TConditionalFormatKind.CellIs: return false;
            case TConditionalFormatKind.ColorScale: return true;
            case TConditionalFormatKind.DataBar: return true;
            case TConditionalFormatKind.IconSet: return true;
            case TConditionalFormatKind.TopN: return true;
            case TConditionalFormatKind.UniqueValues: return true;
            case TConditionalFormatKind.DuplicateValues: return true;
            case TConditionalFormatKind.ContainsText: return false;
            case TConditionalFormatKind.NotContainsText: return false;
            case TConditionalFormatKind.BeginsWith: return false;
            case TConditionalFormatKind.EndsWith: return false;
            case TConditionalFormatKind.ContainsBlanks: return false;
            case TConditionalFormatKind.NotContainsBlanks: return false;
            case TConditionalFormatKind.ContainsErrors: return false;
            case TConditionalFormatKind.NotContainsErrors: return false;
            case TConditionalFormatKind.TimePeriod: return false;
            case TConditionalFormatKind.AboveAverage: return true;
            default:
                return true;
        }
    }

    /// <summary>
    /// Returns the rule's text for text rules. A single string constant that does not begin with
    /// the formula-start token is returned as is. Anything else, including such a constant that
    /// does begin with the token, is written out as formula text.
    /// </summary>
    internal string SwapPoints(ISharedFormulaSource context, int row, int col, bool relative)
    {
        if (Formula1 != null && Formula1.Count == 1 && Formula1.FillFromStatic(0).TokenKind == FlexCel.Core.TParsedTokenKind.StringConst)
        {
            var formula = ((TStringConstToken)Formula1.FillFromStatic(0)).AnalyzeCtor();
            if (formula != null && !formula.StartsWith(TokenString(TFormulaToken.fmStartFormula))) return formula;
        }

        return TestToBson(context, row, col, relative);
    }

    internal string TestToBson(ISharedFormulaSource context, int row, int col, bool relative)
    {
        return VisitArrayType(Formula1, context, row, col, relative);
    }

    internal string FromObjectRaw(ISharedFormulaSource context, int row, int col, bool relative)
    {
        return VisitArrayType(Formula2, context, row, col, relative);
    }

    /// <summary>
    /// A missing formula is written as an empty string rather than null, so callers can rely on
    /// always getting text.
    /// </summary>
    private static string VisitArrayType(TParsedTokenList formula, ISharedFormulaSource context, int row, int col, bool relative)
    {
        if (formula == null) return "";
        return TFormulaToText.DrawImageTop(formula, row, col, context, context.Globals, true, relative, true, false, false, FlexCel.Core.FermionTerm.EntryPoint);
    }

    /// <summary>
    /// True when the first formula is missing or has no tokens. DoReplace answers the same question
    /// for the second formula.
    /// </summary>
    internal bool CompareAndSet()
    {
        return Formula1 == null || Formula1.Count == 0;
    }

    internal bool DoReplace()
    {
        return Formula2 == null || Formula2.Count == 0;
    }

    /// <summary>
    /// Reports every name used by the rule to the usage map. This covers both formulas and the
    /// value formulas held in data-bar, icon-set and colour-scale definitions, so a name used only
    /// by a threshold still counts.
    /// </summary>
    internal void GetElementName(TNameUsageMap pad)
    {
        if (Formula1 != null) PixelateEffect.ConvertAlias(Formula1, pad);
        if (Formula2 != null) PixelateEffect.ConvertAlias(Formula2, pad);
        if (DataBar != null) DataBar.TestOneClause(pad);
        if (IconSet != null) IconSet.ReadCString(pad);
        if (ColorScale != null) ColorScale.TestEnumFlags(pad);
    }

    /// <summary>
    /// Runs PixelateEffect.AddAcceptType on one formula. A token error is re-raised as a bad
    /// conditional format, carrying the token that failed.
    /// </summary>
    private static void ProcessEntry(TParsedTokenList formula, TXlsCellRange cellRange, int rowCount, int colCount, int firstSheet, int lastSheet, int rowOffset, int colOffset, TCopyContext workflow)
    {
        try
        {
            PixelateEffect.AddAcceptType(formula, cellRange, rowCount, colCount, firstSheet, lastSheet, rowOffset, colOffset, workflow, true, null);
        }
        catch (ETokenException e)
        {
            XlsMessages.ThrowException(XlsErr.ErrBadCF, e.Token);
        }
    }

    /// <summary>
    /// Applies ProcessEntry to every value in the list that has a formula. Values without one are
    /// skipped, and the offsets passed are always 0.
    /// </summary>
    private static void UpsertData(TXlsCellRange cellRange, int rowCount, int colCount, int firstSheet, int lastSheet, TCopyContext workflow, TCfvoList values)
    {
        for (int i = 0; i < values.e85129d334d7644e19000569e5be219d5; i++)
        {
            var formatCondition = values[i];
            var behavior = formatCondition.TransPixel200;
            if (behavior != null)
            {
                ProcessEntry(behavior, cellRange, rowCount, colCount, firstSheet, lastSheet, 0, 0, workflow);
            }
        }
    }

    /// <summary>
    /// Adjusts every formula the rule owns for the given range, counts and sheets: first the two
    /// main formulas, then the value formulas of whichever definitions are present.
    /// </summary>
    internal void OnNextAsync(TXlsCellRange cellRange, int rowCount, int colCount, int firstSheet, int lastSheet, TCopyContext workflow)
    {
        if (Formula1 != null) ProcessEntry(Formula1, cellRange, rowCount, colCount, firstSheet, lastSheet, 0, 0, workflow);
        if (Formula2 != null) ProcessEntry(Formula2, cellRange, rowCount, colCount, firstSheet, lastSheet, 0, 0, workflow);

        if (DataBar != null) UpsertData(cellRange, rowCount, colCount, firstSheet, lastSheet, workflow, DataBar.IsReadMode);
        if (IconSet != null) UpsertData(cellRange, rowCount, colCount, firstSheet, lastSheet, workflow, IconSet.CharSetMask);
        if (ColorScale != null) UpsertData(cellRange, rowCount, colCount, firstSheet, lastSheet, workflow, ColorScale.Hashcode.SelectForLock);
    }

    internal static void TestAddNull(int row, int col)
    {
    }

    /// <summary>
    /// Same pattern as ProcessEntry, but it calls ShiftLeftTest and has no offset arguments. Token
    /// errors again become a bad conditional format.
    /// </summary>
    private static void PrintBoolean(TParsedTokenList formula, TXlsCellRange cellRange, int rowCount, int colCount, int firstSheet, int lastSheet, TCopyContext workflow)
    {
        try
        {
            PixelateEffect.ShiftLeftTest(formula, cellRange, rowCount, colCount, firstSheet, lastSheet, workflow, null);
        }
        catch (ETokenException e)
        {
            XlsMessages.ThrowException(XlsErr.ErrBadCF, e.Token);
        }
    }
    private static void LoadChildren(TXlsCellRange cellRange, int rowCount, int colCount, int firstSheet, int lastSheet, TCopyContext workflow, TCfvoList values)
    {
        for (int i = 0; i < values.e85129d334d7644e19000569e5be219d5; i++)
        {
            var formatCondition = values[i];
            var behavior = formatCondition.TransPixel200;
            if (behavior != null)
            {
                PrintBoolean(behavior, cellRange, rowCount, colCount, firstSheet, lastSheet, workflow);
            }
        }
    }
    /// <summary>
    /// The counterpart of OnNextAsync built on PrintBoolean. It visits the same formulas in the
    /// same order.
    /// </summary>
    internal void AddModule(TXlsCellRange cellRange, int rowCount, int colCount, int firstSheet, int lastSheet, TCopyContext workflow)
    {
        if (Formula1 != null) PrintBoolean(Formula1, cellRange, rowCount, colCount, firstSheet, lastSheet, workflow);
        if (Formula2 != null) PrintBoolean(Formula2, cellRange, rowCount, colCount, firstSheet, lastSheet, workflow);

        if (DataBar != null) LoadChildren(cellRange, rowCount, colCount, firstSheet, lastSheet, workflow, DataBar.IsReadMode);
        if (IconSet != null) LoadChildren(cellRange, rowCount, colCount, firstSheet, lastSheet, workflow, IconSet.CharSetMask);
        if (ColorScale != null) LoadChildren(cellRange, rowCount, colCount, firstSheet, lastSheet, workflow, ColorScale.Hashcode.SelectForLock);
    }

    /// <summary>
    /// Orders by Priority ascending, so a rule with priority 1 sorts before priority 2. A null
    /// other rule sorts before every rule.
    /// </summary>
    public int CompareTo(TCondFmtRule other)
    {
        if (other == null) return 1;
        return Priority.CompareTo(other.Priority);
    }

    /// <summary>
    /// Makes a copy for a copy context. MemberwiseClone shares every reference, so the three
    /// definitions and both token lists are then replaced with copies made through the workflow
    /// before the copy is changed. The copy's format index is remapped through Test2x2x0.
    /// </summary>
    internal TCondFmtRule FindByCode(TCopyContext workflow)
    {
        TCondFmtRule result = (TCondFmtRule)MemberwiseClone();

        if (DataBar != null) result.DataBar = DataBar.LogGroup(workflow);
        if (IconSet != null) result.IconSet = IconSet.GetResultsAs(workflow);
        if (ColorScale != null) result.ColorScale = ColorScale.MoveCaretTo(workflow);

        if (Formula1 != null)
        {
            // The token list is copied with Reshow before SetBoundary runs, so the adjustment does
            // not reach the source rule's tokens.
            result.Formula1 = Formula1.Reshow();
            PixelateEffect.SetBoundary(result.Formula1, workflow);
        }
        if (Formula2 != null)
        {
            result.Formula2 = Formula2.Reshow();
            PixelateEffect.SetBoundary(result.Formula2, workflow);
        }
        KeyFinder = "";

        result.FormatIndex = workflow.Test2x2x0(this.FormatIndex);
        return result;
    }

    /// <summary>
    /// Passes the index pair to CheckIsFrozen for both formulas and for every value formula in the
    /// definitions, always with AtomController.Descriptor.
    /// </summary>
    internal void EndMethod(int fromIndex, int toIndex)
    {
        if (Formula1 != null) PixelateEffect.CheckIsFrozen(Formula1, fromIndex, toIndex, AtomController.Descriptor);
        if (Formula2 != null) PixelateEffect.CheckIsFrozen(Formula2, fromIndex, toIndex, AtomController.Descriptor);

        if (DataBar != null) FromComponents(DataBar.IsReadMode, fromIndex, toIndex);
        if (IconSet != null) FromComponents(IconSet.CharSetMask, fromIndex, toIndex);
        if (ColorScale != null) FromComponents(ColorScale.Hashcode.SelectForLock, fromIndex, toIndex);
    }

    private void FromComponents(TCfvoList values, int fromIndex, int toIndex)
    {
        if (values == null) return;
        for (int i = 0; i < values.e85129d334d7644e19000569e5be219d5; i++)
        {
            var formatCondition = values[i];
            if (formatCondition.TransPixel200 != null) PixelateEffect.CheckIsFrozen(formatCondition.TransPixel200, fromIndex, toIndex, AtomController.Descriptor);
        }
    }

    /// <summary>
    /// Evaluates the first formula for the given cell. A missing formula gives #N/A, so callers see
    /// it as an error rather than as a value. GetMemberValue does the same for the second formula.
    /// </summary>
    private object TestEndArray(ExcelFile xls, int sheet, int row, int col)
    {
        if (Formula1 == null) return FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
        TFormulaCellContext ci = new TFormulaCellContext(xls, sheet, 0, 0, 0, 0, row, col, true);
        return TFormulaRecord.DispatchWrite(Formula1, ci);
    }

    private object GetMemberValue(ExcelFile xls, int sheet, int row, int col)
    {
        if (Formula2 == null) return FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
        TFormulaCellContext ci = new TFormulaCellContext(xls, sheet, 0, 0, 0, 0, row, col, true);
        return TFormulaRecord.DispatchWrite(Formula2, ci);
    }

    /// <summary>
    /// Turns a formula result into a match. For an array result only the top-left item counts, and
    /// an empty array does not match. Null, error values, values that UpdateSeats rejects, and
    /// values that raise FormatException all give false. Otherwise the out-value from UpdateSeats
    /// is the answer.
    /// </summary>
    private static bool ListAllAsync(object value)
    {
        object v = value;
        if (v == null) return false;
        if (v is object[,] defaults)
        {
            if (defaults.GetLength(0) == 0) return false;
            if (defaults.GetLength(1) == 0) return false;
            v = defaults[0, 0];
        }
        if (v is TFlxFormulaErrorValue) return false;
        bool wasEmpty = false;
        try
        {
            if (!FlexCel.Core.TParsedToken.UpdateSeats(v, out wasEmpty)) return false;
        }
        catch (FormatException)
        {
            return false;
        }
        return wasEmpty;
    }

    /// <summary>
    /// Compares a formula value with the cell value after converting both with the workbook's
    /// 1904-date setting. An error in the formula value, or an error reported by the comparison,
    /// gives false so the cell does not match. Only the sign of the result is used by callers.
    /// </summary>
    private static bool TagType(object value1, object value2, out int result, bool dates1904)
    {
        result = 0;
        if (value1 is TFlxFormulaErrorValue) return false;
        TFlxFormulaErrorValue error;
        result = FlexCel.Core.TParsedToken.Splice(TExcelTypes.ConvertToAllowedObject(value1, dates1904), TExcelTypes.ConvertToAllowedObject(value2, dates1904), out error);
        if (error != NoErrorValue) return false;
        return true;
    }

    /// <summary>
    /// Decides whether the rule matches one cell, given a zero-based row and column. TopN,
    /// above-average, unique and duplicate rules depend on values that ErrorTest stored for the
    /// range. Without that call they match nothing or compare against defaults.
    /// </summary>
    internal bool GlobalIsAlias(ExcelFile xls, int sheet, int row, int col)
    {
        switch (Kind)
        {
            case TConditionalFormatKind.Expression:
                return ListAllAsync(TestEndArray(xls, sheet, row, col));
            case TConditionalFormatKind.CellIs:
                return GetNamespaces(xls, sheet, row, col);
            case TConditionalFormatKind.ColorScale:
            case TConditionalFormatKind.DataBar:
            case TConditionalFormatKind.IconSet:
                // A scale-style rule with no formula applies to every cell. With a formula, it
                // applies only where that formula evaluates to a match.
                if (Formula1 == null || Formula1.IsEmpty) return true;
                return ListAllAsync(TestEndArray(xls, sheet, row, col));
            case TConditionalFormatKind.TopN:
                return BeginAbortCopy(xls, sheet, row, col);
            case TConditionalFormatKind.UniqueValues:
                // A unique-value cell is one that is not in the duplicate set and does hold a
                // value, so empty cells are not counted as unique.
                if (Prepayment == null) return false;
                if (Prepayment.Contains(new DefaultMaker(row, col))) return false;
                return OnChanged(xls, sheet, row, col);
            case TConditionalFormatKind.DuplicateValues:
                if (Prepayment == null) return false;
                return Prepayment.Contains(new DefaultMaker(row, col));
            case TConditionalFormatKind.ContainsText:
                return StartListener(xls, sheet, row, col);
            case TConditionalFormatKind.NotContainsText:
                return !StartListener(xls, sheet, row, col);
            case TConditionalFormatKind.BeginsWith:
                return ReadyForText(xls, sheet, row, col);
            case TConditionalFormatKind.EndsWith:
                return AwaitInForEach(xls, sheet, row, col);
            case TConditionalFormatKind.ContainsBlanks:
                return StackAnalysis(xls, sheet, row, col);
            case TConditionalFormatKind.NotContainsBlanks:
                // LEN(TRIM(A1))>0 is an error, so false, for an error.
                return !StackAnalysis(xls, sheet, row, col) && !GetListOfTags(xls, sheet, row, col);
            case TConditionalFormatKind.ContainsErrors:
                return GetListOfTags(xls, sheet, row, col);
            case TConditionalFormatKind.NotContainsErrors:
                return !GetListOfTags(xls, sheet, row, col);
            case TConditionalFormatKind.TimePeriod:
                return WriteSByte(xls, sheet, row, col);
            case TConditionalFormatKind.AboveAverage:
                return VisualMode1(xls, sheet, row, col);
            default:
                return false;
        }
    }

    private bool GetNamespaces(ExcelFile xls, int sheet, int row, int col)
    {
        // The cell value is read from the workbook with one-based coordinates. A cell holding an
        // error never matches any operator.
        object b2 = xls.Adjust(sheet, row + 1, col + 1, -1, new TEvalState(), default(TEvaluationId));
        if (b2 is TFlxFormulaErrorValue) return false;
        int d1;
        int d2;
        switch (ConditionType)
        {
            // A negative comparison result is read as the formula value being below the cell. A
            // product of at most zero means the cell lies between the two bounds inclusive, in
            // either order. For bounds 10 and 20 and a cell of 15, the results have opposite
            // signs, so the cell matches. A cell of 20 gives 0 and also matches.
            case TConditionType.Between:
                if (!TagType(TestEndArray(xls, sheet, row, col), b2, out d1, xls.OptionsDates1904)) return false;
                if (!TagType(GetMemberValue(xls, sheet, row, col), b2, out d2, xls.OptionsDates1904)) return false;
                return d1 * d2 <= 0;

            case TConditionType.NotBetween:
                if (!TagType(TestEndArray(xls, sheet, row, col), b2, out d1, xls.OptionsDates1904)) return false;
                if (!TagType(GetMemberValue(xls, sheet, row, col), b2, out d2, xls.OptionsDates1904)) return false;
                return d1 * d2 > 0;

            case TConditionType.Equal:
                if (!TagType(TestEndArray(xls, sheet, row, col), b2, out d1, xls.OptionsDates1904)) return false;
                return d1 == 0;

            case TConditionType.NotEqual:
                if (!TagType(TestEndArray(xls, sheet, row, col), b2, out d1, xls.OptionsDates1904)) return false;
                return d1 != 0;

            // d1 < 0 means the first formula is below the cell, so the cell is greater. The other
            // operators follow the same reading of the sign.
            case TConditionType.GreaterThan:
                if (!TagType(TestEndArray(xls, sheet, row, col), b2, out d1, xls.OptionsDates1904)) return false;
                return d1 < 0;

            case TConditionType.LessThan:
                if (!TagType(TestEndArray(xls, sheet, row, col), b2, out d1, xls.OptionsDates1904)) return false;
                return d1 > 0;

            case TConditionType.GreaterOrEqual:
                if (!TagType(TestEndArray(xls, sheet, row, col), b2, out d1, xls.OptionsDates1904)) return false;
                return d1 <= 0;

            case TConditionType.LessOrEqual:
                if (!TagType(TestEndArray(xls, sheet, row, col), b2, out d1, xls.OptionsDates1904)) return false;
                return d1 >= 0;
            default:
                return false;
        }
    }

    private bool StackAnalysis(ExcelFile xls, int sheet, int row, int col)
    {
        TCellType celltype;
        TFlxFormulaErrorValue errorValue;

        // Reads the evaluated cell type. This method does not use the error value.
        xls.UpdateQuery(sheet, row + 1, col + 1, -1, new TEvalState(), default(TEvaluationId), out celltype, out errorValue);
        // As Excel's rule LEN(TRIM(A1))=0: text of spaces only, or a formula's "", is blank too.
        if (celltype == TCellType.String) return FlexCel.Core.ReactiveList.ValueToText(xls.Adjust(sheet, row + 1, col + 1, -1, new TEvalState(), default(TEvaluationId))).Trim(' ').Length == 0;
        return celltype == TCellType.Empty;
    }

    /// <summary>
    /// Matches any cell whose evaluated value is an error, as reported by the error out-value of
    /// UpdateQuery.
    /// </summary>
    private bool GetListOfTags(ExcelFile xls, int sheet, int row, int col)
    {
        TCellType celltype;
        TFlxFormulaErrorValue errorValue;

        xls.UpdateQuery(sheet, row + 1, col + 1, -1, new TEvalState(), default(TEvaluationId), out celltype, out errorValue);
        return errorValue != NoErrorValue;
    }

    /// <summary>
    /// Contains-text test. An error or empty cell never matches. A missing or empty search text
    /// matches every other cell. The search ignores case using the current culture.
    /// </summary>
    private bool StartListener(ExcelFile xls, int sheet, int row, int col)
    {
        var r = xls.Adjust(sheet, row + 1, col + 1, -1, new TEvalState(), default(TEvaluationId));
        if (r is TFlxFormulaErrorValue ||r == null) return false;

        if (Formula1 == null) return true;
        var compareTo = FlexCel.Core.ReactiveList.ValueToText(TestEndArray(xls, sheet, row, col));
        if (string.IsNullOrEmpty(compareTo)) return true;
        var text = FlexCel.Core.ReactiveList.ValueToText(r);
        return FlexCel.Core.ExportSym.IsSatisfiedBy(compareTo, text, 0, StringComparison.CurrentCultureIgnoreCase) >= 0;
    }

    /// <summary>
    /// Begins-with test. Unlike ContainsText, the empty-pattern check comes before the cell is
    /// read, so an empty pattern matches even an error cell. The comparison is ordinal and ignores
    /// case. AwaitInForEach does the same for endings.
    /// </summary>
    private bool ReadyForText(ExcelFile xls, int sheet, int row, int col)
    {

        if (Formula1 == null) return true;
        var str2 = FlexCel.Core.ReactiveList.ValueToText(TestEndArray(xls, sheet, row, col));
        if (string.IsNullOrEmpty(str2)) return true;

        var r2 = xls.Adjust(sheet, row + 1, col + 1, -1, new TEvalState(), default(TEvaluationId));
        if (r2 is TFlxFormulaErrorValue || r2 == null) return false;

        var str = FlexCel.Core.ReactiveList.ValueToText(r2);
        return str.StartsWith(str2, StringComparison.OrdinalIgnoreCase);
    }

    private bool AwaitInForEach(ExcelFile xls, int sheet, int row, int col)
    {
        if (Formula1 == null) return true;
        var str2 = FlexCel.Core.ReactiveList.ValueToText(TestEndArray(xls, sheet, row, col));
        if (string.IsNullOrEmpty(str2)) return true;

        var r2 = xls.Adjust(sheet, row + 1, col + 1, -1, new TEvalState(), default(TEvaluationId));
        if (r2 is TFlxFormulaErrorValue || r2 == null) return false;

        var str = FlexCel.Core.ReactiveList.ValueToText(r2);
        return str.EndsWith(str2, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// TopN test against the threshold that ErrorTest stored. Only numeric cells can match, and
    /// ties are included: with a top threshold of 80, a cell of 80 matches.
    /// </summary>
    private bool BeginAbortCopy(ExcelFile xls, int sheet, int row, int col)
    {
        TCellType celltype;
        TFlxFormulaErrorValue errorValue;
        var num1 = xls.UpdateQuery(sheet, row + 1, col + 1, -1, new TEvalState(), default(TEvaluationId), out celltype, out errorValue);
        if (celltype != TCellType.Number) return false;
        if (IsBottom) return num1 <= OnCompleted;
        return num1 >= OnCompleted;
    }

    /// <summary>
    /// True when the workbook returns a non-null value for the cell. The format index is passed as
    /// -1 and is not read afterwards.
    /// </summary>
    private bool OnChanged(ExcelFile xls, int sheet, int row, int col)
    {
        int a2 = -1;
        return xls.GetCellValue(sheet, row + 1, col + 1, ref a2) != null;
    }

    /// <summary>
    /// Time-period test against today's local date. Only numbers that convert to a date under the
    /// workbook's 1904 setting can match. The time part is dropped, so 45000.75 counts as the same
    /// day as 45000.
    /// </summary>
    private bool WriteSByte(ExcelFile xls, int sheet, int row, int col)
    {
        TCellType celltype;
        TFlxFormulaErrorValue errorValue;
        var value = xls.UpdateQuery(sheet, row + 1, col + 1, -1, new TEvalState(), default(TEvaluationId), out celltype, out errorValue);
        if (celltype != TCellType.Number) return false;

        if (!FlxDateTime.TryFromOADate(value, xls.OptionsDates1904, out DateTime cellDateValue)) return false;

        cellDateValue = cellDateValue.Date;
        var compareDate = DateTime.Today;

        switch (TimePeriod)
        {
            case TTimePeriod.Today:
                 return cellDateValue == compareDate;

            case TTimePeriod.Yesterday:
                return cellDateValue == compareDate.AddDays(-1).Date;

            case TTimePeriod.Tomorrow:
                return cellDateValue == compareDate.AddDays(1).Date;

            // Covers today and the six days before it. Future dates are excluded by the second
            // condition.
            case TTimePeriod.Last7Days:
                return compareDate.Subtract(cellDateValue).Days <= 6 && cellDateValue <= compareDate;

            case TTimePeriod.ThisMonth:
                return compareDate.Month == cellDateValue.Month && compareDate.Year == cellDateValue.Year;

            case TTimePeriod.LastMonth:
                return compareDate.AddMonths(-1).Month == cellDateValue.Month && compareDate.AddMonths(-1).Year == cellDateValue.Year;

            case TTimePeriod.NextMonth:
                return compareDate.AddMonths(1).Month == cellDateValue.Month && compareDate.AddMonths(1).Year == cellDateValue.Year;

            // Weeks run Sunday (0) to Saturday. On a Wednesday (3) this week spans 3 days back to
            // 3 days ahead.
            case TTimePeriod.ThisWeek:
                return compareDate.Subtract(cellDateValue).Days <= (int)compareDate.DayOfWeek && cellDateValue.Subtract(compareDate).Days <= 6 - (int)compareDate.DayOfWeek;

            // On a Wednesday, last week is 4 to 10 days back, which is the previous Sunday through
            // Saturday.
            case TTimePeriod.LastWeek:
                return compareDate.Subtract(cellDateValue).Days >= (int)compareDate.DayOfWeek + 1 && compareDate.Subtract(cellDateValue).Days < (int)compareDate.DayOfWeek + 8;

            case TTimePeriod.NextWeek:
                // Next week runs from Sunday to Saturday: on a Wednesday (3), 4 to 10 days ahead.
                return cellDateValue.Subtract(compareDate).Days > 6 - (int)compareDate.DayOfWeek && cellDateValue.Subtract(compareDate).Days < 14 - (int)compareDate.DayOfWeek;

            default:
                return false;
        }
    }

    /// <summary>
    /// Above or below-average test using the average and deviation that ErrorTest stored. Only
    /// numeric cells can match.
    /// </summary>
    private bool VisualMode1(ExcelFile xls, int sheet, int row, int col)
    {
        if (!MODIFIER) return false;
        TCellType celltype;
        TFlxFormulaErrorValue errorValue;
        var num1 = xls.UpdateQuery(sheet, row + 1, col + 1, -1, new TEvalState(), default(TEvaluationId), out celltype, out errorValue);
        if (celltype != TCellType.Number) return false;
        if (IsBelowAverage)
        {
            // When the average itself counts or a standard-deviation band is used, the bound is
            // inclusive. With an average of 50, a standard deviation of 5 and StdDev of 2,
            // below-average cells must be at most 40.
            if (IncludeAverage || StdDev != 0) return num1 <= Composer - StdDev * StateMouseOver;
            return num1 < Composer;
        }
        else
        {
            // Mirrors the below-average case. With an average of 50, a standard deviation of 5 and
            // StdDev of 2, a cell must be at least 60.
            if (IncludeAverage || StdDev != 0) return num1 >= Composer + StdDev * StateMouseOver;
            return num1 > Composer;
        }
    }

    /// <summary>
    /// Overlays the differential format at FormatIndex onto a cell format in this order: font,
    /// borders, fill, then number format. Each part is applied only when the record holds it. An
    /// out-of-range index leaves the format unchanged.
    /// </summary>
    internal void EndChangeLease(TWorkbookGlobals cache, TFlxFormat format)
    {
        if (this.FormatIndex < 0 || this.FormatIndex >= cache.bbd9ee7515c1646ecb777d518a9f9a49a.h3afd4e0c73584368a0ef42f3ce351f21) return;

        TDxfRecord condFormatCache = cache.bbd9ee7515c1646ecb777d518a9f9a49a[this.FormatIndex];

        if (condFormatCache.CacheMRUList != null)
        {
            condFormatCache.GetPattern(format.Font);
        }

        if (condFormatCache.CleanList != null)
        {
            condFormatCache.ThankYou(format.Borders);
        }

        if (!condFormatCache.JavaLegacy.IsEmpty)
        {
            condFormatCache.SkipValue(ref format.FillPattern);
        }

        if (condFormatCache.WorkWrite != null)
            format.Format = condFormatCache.WorkWrite.zef0009545661476b9b611790bfcfe129;
    }

    /// <summary>
    /// True for the three kinds that draw from a definition object rather than from a differential
    /// format.
    /// </summary>
    internal bool GetIndexOf()
    {
        switch (Kind)
        {
            case TConditionalFormatKind.ColorScale:
            case TConditionalFormatKind.DataBar:
            case TConditionalFormatKind.IconSet:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Fills a numeric cell with a solid colour taken from the colour scale. Non-numeric cells,
    /// points that cannot be read, and indexes outside the colour list leave the format unchanged.
    /// </summary>
    internal void GetReturnee(ExcelFile xls, int sheet, int row, int col, TFlxFormat format)
    {
        if (ColorScale == null) return;
        TCellType celltype;
        TFlxFormulaErrorValue errorValue;
        var d1 = xls.UpdateQuery(sheet, row + 1, col + 1, -1, new TEvalState(), default(TEvaluationId), out celltype, out errorValue);
        if (celltype != TCellType.Number) return;
        int i;
        int j;
        double f;
        if (!MoveViewUp(d1, out f, out i, out j)) return;
        if (i < 0 || i >= ColorScale.Hashcode.FtrCtr.Count) return;
        if (j < 0 || j >= ColorScale.Hashcode.FtrCtr.Count) return;
        TExcelColor c1 = ColorScale.Hashcode.FtrCtr[i];
        TExcelColor c2 = ColorScale.Hashcode.FtrCtr[j];
        format.FillPattern.Pattern = TFlxPatternStyle.Solid;
        format.FillPattern.FgColor = BeginMethod(c1.ToColor(xls), c2.ToColor(xls), f);
    }

    /// <summary>
    /// Finds the pair of scale points around the value and how far between them it lies, assuming
    /// the points are in ascending order. For points 0, 50 and 100 and a value of 75, the pair is 1
    /// and 2 with fraction (75-50)/(100-50) = 0.5. A value below the first point uses point 0
    /// alone, and one at or above the last uses the last point alone. If any point cannot be read,
    /// no colour is chosen.
    /// </summary>
    private bool MoveViewUp(double value, out double fraction, out int index1, out int index2)
    {
        fraction = 0;
        index1 = 0;
        index2 = 0;
        var ev = ColorScale.Hashcode;
        double currentValue;

        double prevValue = 0;
        int n = 0;
        for (int i = 0; i < ev.SelectForLock.e85129d334d7644e19000569e5be219d5; i++)
        {
            if (!ev.SelectForLock[i].GenerateDigest(out currentValue)) return false;

            // The comparison is strict, so a value equal to a point moves on and lands at fraction
            // 0 of the next segment, which gives that point's colour.
            if (value < currentValue) //precondition is that ev values are sorted
            {
                n = i;

                if (n == 0)
                {
                    fraction = 0;
                    index1 = 0;
                    index2 = 0;
                    return true;
                }

                index1 = n - 1;
                index2 = i;

                // Equal or descending neighbours would divide by zero or give a negative fraction,
                // so the lower colour is used instead.
                if (prevValue >= currentValue) fraction = 0;
                else fraction = (value - prevValue) / (currentValue - prevValue);
                return true;
            }
            prevValue = currentValue;
        }

        index1 = ev.SelectForLock.e85129d334d7644e19000569e5be219d5 - 1;
        index2 = index1;
        fraction = 0;
        return true;
    }

    /// <summary>
    /// Blends linearly channel by channel, and the cast to byte drops the decimals. Halfway between
    /// red 255 and red 0 gives 127.5, which becomes 127.
    /// </summary>
    private TExcelColor BeginMethod(TUIColor color1, TUIColor color2, double fraction)
    {
        if (fraction >= 1)
            return (TExcelColor)color2;
        if (fraction <= 0)
            return (TExcelColor)color1;

        double r = color1.R * (1 - fraction) + color2.R * fraction;
        double g = color1.G * (1 - fraction) + color2.G * fraction;
        double b = color1.B * (1 - fraction) + color2.B * fraction;
        return TExcelColor.FromArgb((byte)r, (byte)g, (byte)b, 0);
    }

    /// <summary>
    /// Adds a data bar for a numeric cell. It requires exactly two scale values, which are read as
    /// the lower and upper bound and swapped if reversed. The bar rectangle, fill, border, axis
    /// colour and direction all come from the helpers below. An existing drawing format keeps its
    /// icon set and only has its data bar replaced.
    /// </summary>
    public TDrawingConditionalFormat TestPut(ExcelFile xls, int sheet, int row, int col, TDrawingConditionalFormat cf)
    {
        if (this.DataBar == null) return cf;
        if (this.DataBar.IsReadMode.e85129d334d7644e19000569e5be219d5 != 2) return cf;

        TCellType celltype;
        TFlxFormulaErrorValue errorValue;
        var rti = xls.UpdateQuery(sheet, row + 1, col + 1, -1, new TEvalState(), default(TEvaluationId), out celltype, out errorValue);
        if (celltype != TCellType.Number) return cf;
        bool rightToLeft = xls.SheetIsRightToLeft;

        double min;
        if (!DataBar.IsReadMode[0].GenerateDigest(out min)) return cf;
        double max;
        if (!DataBar.IsReadMode[1].GenerateDigest(out max)) return cf;
        if (max < min) 
        {
            double t = min;
            min = max;
            max = t;
        }

        TDrawingConditionalFormatDataBar f = new TDrawingConditionalFormatDataBar(true, !this.DataBar.ContactsCreate, this.RepeatForever(rti, min, max, rightToLeft),
            this.ApplyWithAlpha(xls, rti),
            this.ColumnText16(xls, rti),
            this.AddMetadata(xls, min, max),
            this.DataBar.TestContainer,
            this.QnATests(rti, rightToLeft));
        if (cf == null) cf = new TDrawingConditionalFormat(f, default(TDrawingConditionalFormatIconSet));
        else cf.DataBar = f;
        return cf;
    }

    /// <summary>
    /// Starts from the bar's direction. A negative value flips it when an axis is shown, so
    /// negative bars grow away from the axis.
    /// </summary>
    private bool QnATests(double value, bool rightToLeft)
    {
        var result = HandleSort(rightToLeft);
        if (value < 0 && this.DataBar.DraggingState != TDataBarAxisPosition.None) result = !result;
        return result;
    }

    /// <summary>
    /// Negative values use the negative fill colour unless WriteDouble is set, in which case they
    /// share the positive colour.
    /// </summary>
    private TUIColor ApplyWithAlpha(ExcelFile xls, double value)
    {
        if (value < 0 && !this.DataBar.WriteDouble) return this.DataBar.MessageNumber.NegativeFillColor.ToColor(xls, TUIColor.Empty);
        return this.DataBar.MessageNumber.FillColor.ToColor(xls, TUIColor.Empty);
    }

    /// <summary>
    /// No border unless StdCall is set. Negative values use the negative border colour unless
    /// ToTest is set.
    /// </summary>
    private TUIColor ColumnText16(ExcelFile xls, double value)
    {
        if (this.DataBar == null) return TUIColor.Empty;
        if (!this.DataBar.StdCall) return TUIColor.Empty;
        if (value < 0 && !this.DataBar.ToTest) return this.DataBar.MessageNumber.NegativeBorderColor.ToColor(xls, TUIColor.Empty);
        return this.DataBar.MessageNumber.BorderColor.ToColor(xls, TUIColor.Empty);
    }

    /// <summary>
    /// No axis when the position is None. In automatic mode there is also no axis when all values
    /// lie on one side of zero, that is when min &gt;= 0 or max &lt;= 0.
    /// </summary>
    private TUIColor AddMetadata(ExcelFile xls, double min, double max)
    {
        if (this.DataBar == null) return TUIColor.Empty;
        if (this.DataBar.DraggingState == TDataBarAxisPosition.None) return TUIColor.Empty;
        if (this.DataBar.DraggingState == TDataBarAxisPosition.Automatic)
        {
            if (min >= 0 || max <= 0) return TUIColor.Empty;
        }

        return this.DataBar.MessageNumber.AxisColor.ToColor(xls, TUIColor.Empty);
    }

    /// <summary>
    /// Returns the bar as fractions of the cell width. Right-to-left mirrors it, so a bar from 0.1
    /// to 0.6 becomes 0.4 to 0.9.
    /// </summary>
    private TUIRectangle RepeatForever(double value, double minValue, double maxValue, bool rightToLeft)
    {
        double min;
        double max;
        this.ReadLongFixed(value, minValue, maxValue, out min, out max);

        if (this.HandleSort(rightToLeft)) return TUIRectangle.FromLTRB(1 - max, 0, 1 - min, 1);
        return TUIRectangle.FromLTRB(min, 0, max, 1);
    }

    private bool HandleSort(bool rightToLeft)
    {
        switch (this.DataBar.Character)
        {
            case TDataBarDirection.Context:
                return rightToLeft;

            case TDataBarDirection.RightToLeft:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Computes where the bar starts and ends, from 0 to 1. The value is first clamped to the
    /// bounds. Undispatched sets the shortest length and DateFormats the longest, both in percent.
    /// With 10 and 90, na = 0.05 and nb = 0.85, leaving nc = 0.8 for values from min to max. When
    /// values straddle zero and an axis is shown, the band is centred instead: na = 0.05 and nb =
    /// 0.95.
    /// </summary>
    private void ReadLongFixed(double value, double min, double max, out double start, out double end)
    {
        double q = value;
        if (q < min) q = min;
        if (q > max) q = max;

        double na = DataBar.Undispatched / 100.0 / 2.0;
        double nb = DataBar.DateFormats / 100.0;

        if (max > 0 && min < 0 && this.DataBar.DraggingState != TDataBarAxisPosition.None)
        {
            na = (1 - nb) / 2;
            nb = 1 - na;
        }
        else
        {
            nb -= na;
        }

        double nc = nb - na;
        start = na;
        end = nb;

        switch (this.DataBar.DraggingState)
        {
            case TDataBarAxisPosition.Automatic:
                if (min == max)
                {
                    OnTurnAsync(value, min, out start, out end);
                }
                else
                {
                    double dPos;
                    if (min >= 0)
                        dPos = 0;
                    else if (max <= 0)
                        dPos = 1;
                    else
                        dPos = (0 - min) / (max - min);

                    // In automatic mode the axis sits at dPos = -min / (max - min). For min -10
                    // and max 30, dPos is 0.25. With na 0.05 and nc 0.9, a value of 20 ends at
                    // 0.05 + 0.75 × 0.9 = 0.725, and a value of -5 starts at 0.1625.
                    if (q < 0)
                    {
                        end = dPos;
                        start = na + (q - min) / (max - min) * nc;
                    }
                    else
                    {
                        start = dPos;
                        end = na + (q - min) / (max - min) * nc;
                    }
                }
                break;

            // The axis is fixed at the centre, and the scale is made symmetric around the largest
            // magnitude. For min -10 and max 30 the scale runs from -30 to 30. A single-valued
            // range draws from na to the centre or from the centre to nb.
            case TDataBarAxisPosition.Middle:
                double dVal = Math.Max(Math.Abs(min), Math.Abs(max));
                double dVal2 = -dVal;
                if (q < 0)
                {
                    end = 0.5;
                    if (min == max) start = na;
                    else start = na + (q - dVal2) / (dVal - dVal2) * nc;
                }
                else
                {
                    start = 0.5;
                    if (min == max) end = nb;
                    else end = na + (q - dVal2) / (dVal - dVal2) * nc;
                }
                break;

            case TDataBarAxisPosition.None:
                if (min == max)
                {
                    OnTurnAsync(value, min, out start, out end);
                }
                else
                {
                    start = na;
                    end = na + (q - min) / (max - min) * nc;
                }
                break;
        }
    }

    /// <summary>
    /// Handles a range with one distinct value. A value equal to it fills the left half when it is
    /// non-negative and the right half otherwise. A value below a non-negative bound, or above a
    /// non-positive one, draws nothing. Any other value fills the whole cell.
    /// </summary>
    private static void OnTurnAsync(double value, double min, out double start, out double end)
    {
        if (value == min)
        {
            if (min >= 0)
            {
                start = 0;
                end = 0.5;
                return;
            }
            start = 0.5;
            end = 1;
            return;
        }
        if (value < min && min >= 0)
        {
            start = 0;
            end = 0;
            return;
        }
        if (value > min && min <= 0)
        {
            start = 0;
            end = 0;
            return;
        }
        start = 0;
        end = 1;
    }

    /// <summary>
    /// Creates a TDrawingConditionalFormatIconSet for this instance.
    /// </summary>
    /// <param name="xls">File being drawn.</param>
    /// <param name="sheet">Current sheet.</param>
    /// <param name="row">Cell where the conditional format applies.</param>
    /// <param name="col">Cell where the conditional format applies.</param>
    /// <param name="cf">Existing format to update, or null to create a new one.</param>
    /// <returns>The conditional format with its icon set.</returns>
    public TDrawingConditionalFormat Gather(ExcelFile xls, int sheet, int row, int col, TDrawingConditionalFormat cf)
    {
        // Only numeric cells get an icon. DoJsonEscape reports false when a threshold cannot be
        // read, and then the format is returned unchanged.
        if (IconSet == null) return cf;
        TCellType celltype;
        TFlxFormulaErrorValue errorValue;
        var rti = xls.UpdateQuery(sheet, row + 1, col + 1, -1, new TEvalState(), default(TEvaluationId), out celltype, out errorValue);
        if (celltype != TCellType.Number) return cf;

        TConditionalFormatCustomIconDef iconDef;
        if (!DoJsonEscape(xls, sheet, row, col, rti, out iconDef)) return cf;

        TDrawingConditionalFormatIconSet f = new TDrawingConditionalFormatIconSet(true, iconDef, !IconSet.TheCookieValue);

        // With no existing format a new one is made with only the icon set. Otherwise only its
        // icon set is replaced.
        if (cf == null) cf = new TDrawingConditionalFormat(default(TDrawingConditionalFormatDataBar), f);
        else cf.IconSet = f;
        return cf;
    }

    /// <summary>
    /// Picks the icon for a value. It starts from the threshold index and then maps that index
    /// through the custom icon list or reverses it. With 3 icons and the inverted order, index 2
    /// becomes icon 0. A custom index beyond the custom list keeps the base set and the plain
    /// index.
    /// </summary>
    private bool DoJsonEscape(ExcelFile xls, int sheet, int row, int col, double value, out TConditionalFormatCustomIconDef iconDef)
    {
        TCondFmtIconSet iconSet = IconSet.LocalMachine;
        int n;
        if (!EndToEndTest(value, out n))
        {
            iconDef = default(TConditionalFormatCustomIconDef);
            return false;
        }

        int iconNumber = n;
        if (IconSet.y3b9634ed2b334b5cac5efcc3fba456de) //Custom icons
        {
            if (n < IconSet.Uninitialized.Length)
            {
                iconSet = IconSet.Uninitialized[n].IconSet;
                iconNumber = IconSet.Uninitialized[n].IconNumber;
            }
        }
        else if (IconSet.NotHandled) //Invert the ids
        {
            iconNumber = IconSet.CharSetMask.e85129d334d7644e19000569e5be219d5 - 1 - iconNumber;
        }
        iconDef = new TConditionalFormatCustomIconDef(iconSet, iconNumber);
        return true;
    }

    /// <summary>
    /// Scans the thresholds from the highest down to index 1. Each entry compares with &gt;= or
    /// &gt;, as its UriNoScheme flag says. A value below all of them gets icon 0. For thresholds 0,
    /// 33 and 67 with &gt;=, a value of 50 fails 67, passes 33, and gets icon 1.
    /// </summary>
    private bool EndToEndTest(double value, out int index)
    {
        index = 0;
        TCfvoList ic = this.IconSet.CharSetMask;
        for (int i = ic.e85129d334d7644e19000569e5be219d5 - 1; i >= 1; i--)
        {
            double num1;
            if (!ic[i].GenerateDigest(out num1)) return false;

            if (ic[i].UriNoScheme)
            {
                if (value >= num1)
                {
                    index = i;
                    return true;
                }
            }
            else
            {
                if (value > num1)
                {
                    index = i;
                    return true;
                }
            }
            
        }
        index = 0;
        return true;
    }

    /// <summary>
    /// Stores the range-wide data that per-cell tests and drawing read later. It must run before
    /// GlobalIsAlias, GetReturnee, TestPut or Gather, and sortedValues must be in ascending order.
    /// The duplicate set is kept by reference for every kind.
    /// </summary>
    internal void ErrorTest(ExcelFile xls, int sheet, List<double> sortedValues, HashSet<DefaultMaker> duplicates, double min, double max, long count, double sum, double stdDev)
    {
        this.Prepayment = duplicates;
        switch (Kind)
        {
            case TConditionalFormatKind.ColorScale:
                this.ValidateConfig(xls, sheet, this.ColorScale.Hashcode.SelectForLock, min, max, sortedValues);
                break;

            case TConditionalFormatKind.DataBar:
                this.ValidateConfig(xls, sheet, this.DataBar.IsReadMode, min, max, sortedValues);
                break;

            case TConditionalFormatKind.IconSet:
                this.ValidateConfig(xls, sheet, this.IconSet.CharSetMask, min, max, sortedValues);
                break;

            case TConditionalFormatKind.TopN:
                var valueCount = sortedValues.Count;
                if (valueCount == 0) break;
                int num2;
                // The threshold index counts from the low end. For 10 values with Rank 3, the
                // index is 2, and a top rule turns it into 10 - 1 - 2 = 7, the third-largest. With
                // 25 percent of 10 values, (int)2.5 - 1 = 1. With 10 percent of 3 values the
                // result is -1, which the clamp below raises to 0.
                if (this.IsPercent) num2 = (int)(valueCount * (this.Rank / 100.0)) - 1;
                else num2 = this.Rank - 1;

                if (num2 < 0) num2 = 0;
                if (num2 >= valueCount) num2 = valueCount - 1;
                if (!this.IsBottom) num2 = valueCount - 1 - num2;
                this.OnCompleted = sortedValues[num2];
                break;

            case TConditionalFormatKind.AboveAverage:
                // With a sum of 150 over 3 values, the stored average is 50.
                this.MODIFIER = count > 0;
                if (this.MODIFIER) this.Composer = sum / count;
                else this.Composer = 0;
                this.StateMouseOver = stdDev;
                break;
        }
    }

    /// <summary>
    /// Gives each scale point the range's minimum, maximum and sorted values through AssignSetting,
    /// before the point's value is read during drawing.
    /// </summary>
    private void ValidateConfig(ExcelFile xls, int sheet, TCfvoList values, double min, double max, List<double> sortedValues)
    {
        for (int i = 0; i < values.e85129d334d7644e19000569e5be219d5; i++)
        {
            values[i].AssignSetting(xls, sheet, min, max, sortedValues);
        }
    }

    /// <summary>
    /// True when FormatIndex points inside the given format list at an entry that has a number
    /// format. Any out-of-range index gives false.
    /// </summary>
    internal bool Birthdates(TDxfList formats)
    {
        if (this.FormatIndex < 0 | this.FormatIndex >= formats.h3afd4e0c73584368a0ef42f3ce351f21) return false;
        return formats[FormatIndex].WorkWrite != null;
    }
}
