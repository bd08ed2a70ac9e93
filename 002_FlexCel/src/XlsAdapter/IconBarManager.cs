/*
 * Wraps one conditional format rule so it can be stored, tested against cells and rendered.
 * TestIsString or one of the per-kind constructors builds it from a TConditionalFormatRule,
 * keeping the rule's formulas, format index and kind-specific settings in fields, and DummySchema
 * rebuilds an equivalent rule from those fields. Before any cell is tested, ShowViewModel must
 * receive the range's collected values, duplicate cells and statistics, because the top/bottom
 * cutoff, the average and the scale limits come from that call. DeserializeId then decides per
 * cell whether the rule matches, while WarnFormat, RadioToggle and EndOfWord2 produce color-scale
 * fills, data bars and icons. The remaining members keep the stored formulas in step when cells
 * are copied, moved or reindexed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Instances sort by Semantics through CompareTo, so a list of these can be put in priority
    /// order.
    /// </summary>
    internal class IconBarManager: IComparable<IconBarManager>
    {
        /// <summary>
        /// Rule kind; every switch in this class branches on it, so it decides which of the other
        /// fields carry meaning.
        /// </summary>
        public TConditionalFormatKind HttpContext;
        /// <summary>
        /// Index into the globals' ThreeSection list of OsFlavor formats, or -1 when the rule has
        /// no standard format (color scale, data bar and icon set rules are created with -1).
        /// </summary>
        public int ScoreThreshold;
        /// <summary>
        /// Rule priority, passed back into rebuilt rules and used as the only sort key in
        /// CompareTo.
        /// </summary>
        public int Semantics;
        /// <summary>
        /// Stop-if-true flag of the rule, copied unchanged into every rule that DummySchema
        /// rebuilds.
        /// </summary>
        public bool NewSegments;
        /// <summary>
        /// Data bar settings; only set for DataBar rules and read by the bar drawing helpers.
        /// </summary>
        public MetadataType ShowAllMembers;
        /// <summary>
        /// Icon set settings; only set for IconSet rules and read by GetIcon and TryGetIndex.
        /// </summary>
        public BaseDomain StartTimeout;
        /// <summary>
        /// Color scale settings; only set for ColorScale rules, whose DefaultPooled holds the
        /// threshold queue and the color list.
        /// </summary>
        public StackFieldExpr InsertUtilRaw;
        /// <summary>
        /// First formula, or the literal text of a text rule; null when the source text was null or
        /// empty.
        /// </summary>
        public FlexCel.Core.ChangePassword CacheManager;
        /// <summary>
        /// Second formula, used only by CellIs rules for the upper bound of Between and NotBetween.
        /// </summary>
        public FlexCel.Core.ChangePassword BusEvents;
        /// <summary>
        /// Comparison operator for CellIs rules.
        /// </summary>
        public TConditionType Conneg;
        /// <summary>
        /// True for a bottom-N rule, false for top-N.
        /// </summary>
        public bool NoAccessors;
        /// <summary>
        /// True when the TopN rank is a percentage of the value count instead of a count.
        /// </summary>
        public bool DelAndC1Table;
        /// <summary>
        /// TopN rank; ShowViewModel turns it into TopNCutoff.
        /// </summary>
        public int InsertUtil;
        /// <summary>
        /// Period tested by IsInTimePeriod.
        /// </summary>
        public TTimePeriod ComErrorMask;
        /// <summary>
        /// True for a below-average rule, false for above-average.
        /// </summary>
        public bool DeleteToDo;
        /// <summary>
        /// When true the average itself matches, so IsAboveAverage uses inclusive comparisons.
        /// </summary>
        public bool ShardRouter;
        /// <summary>
        /// Number of standard deviations added to or subtracted from the average by IsAboveAverage.
        /// </summary>
        public int RESERVERD;
        /// <summary>
        /// Set when ToScalar reports a parsed formula through CompileSass.HasValidClaims; it makes
        /// KeySet return true no matter the kind. The constructors can pass this readonly field by
        /// ref only because they are constructors.
        /// </summary>
        private readonly bool HasVolatileFormula;
        internal string Scopes;
        /// <summary>
        /// Value that TopN matching compares against; meaningful only after ShowViewModel has run.
        /// </summary>
        private double TopNCutoff;
        /// <summary>
        /// Mean of the range, computed by ShowViewModel as sum divided by count.
        /// </summary>
        private double AverageValue;
        /// <summary>
        /// False until ShowViewModel sees a non-zero count; while false, IsAboveAverage never
        /// matches.
        /// </summary>
        private bool HasAverage;
        /// <summary>
        /// Standard deviation handed in by ShowViewModel for above/below-average tests with
        /// RESERVERD deviations.
        /// </summary>
        private double StdDevValue;
        /// <summary>
        /// Cells that hold repeated values, supplied by ShowViewModel; UniqueValues and
        /// DuplicateValues rules match nothing while it is null.
        /// </summary>
        [Borrower]
        private HashSet<BsonException> DuplicateCells;

        /// <summary>
        /// Base constructor for rules that need no formula; every other constructor chains to it so
        /// kind, name, format index, priority and stop flag are always set.
        /// </summary>
        public IconBarManager(TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue)
        {
            HttpContext = kind;
            Scopes = name;
            ScoreThreshold = formatIndex;
            Semantics = priority;
            NewSegments = stopIfTrue;
        }

        /// <summary>
        /// Parses both formulas with the same row, column and start-token setting; either one may
        /// be null when its text is null or empty.
        /// </summary>
        public IconBarManager(ExcelFile workbook, TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue,
            string formula1, string formula2, int row, int col, bool addStartToken)
            : this(kind, name, formatIndex, priority, stopIfTrue)
        {
            CacheManager = ToScalar(workbook, formula1, row, col, addStartToken, ref HasVolatileFormula);
            BusEvents = ToScalar(workbook, formula2, row, col, addStartToken, ref HasVolatileFormula);
        }

        /// <summary>
        /// Same as the two-formula constructor, plus the CellIs operator that IsCellIsMatch
        /// switches on.
        /// </summary>
        public IconBarManager(ExcelFile workbook, TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue,
            TConditionType conditionType, string formula1, string formula2, int row, int col, bool addStartToken)
            : this(workbook, kind, name, formatIndex, priority, stopIfTrue, formula1, formula2, row, col, addStartToken)
        {
            Conneg = conditionType;
        }

        /// <summary>
        /// Color scale form: one optional filter formula plus the color scale definition, which may
        /// be null.
        /// </summary>
        public IconBarManager(ExcelFile workbook, TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue,
            string formula, StackFieldExpr colorScale, int row, int col, bool addStartToken)
            : this(kind, name, formatIndex, priority, stopIfTrue)
        {
            CacheManager = ToScalar(workbook, formula, row, col, addStartToken, ref HasVolatileFormula);
            InsertUtilRaw = colorScale;
        }

        /// <summary>
        /// Data bar form: one optional filter formula plus the data bar definition, which may be
        /// null.
        /// </summary>
        public IconBarManager(ExcelFile workbook, TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue,
            string formula, MetadataType dataBar, int row, int col, bool addStartToken)
            : this(kind, name, formatIndex, priority, stopIfTrue)
        {
            CacheManager = ToScalar(workbook, formula, row, col, addStartToken, ref HasVolatileFormula);
            ShowAllMembers = dataBar;
        }

        /// <summary>
        /// Icon set form: one optional filter formula plus the icon set definition, which may be
        /// null.
        /// </summary>
        public IconBarManager(ExcelFile workbook, TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue,
            string formula, BaseDomain iconSet, int row, int col, bool addStartToken)
            : this(kind, name, formatIndex, priority, stopIfTrue)
        {
            CacheManager = ToScalar(workbook, formula, row, col, addStartToken, ref HasVolatileFormula);
            StartTimeout = iconSet;
        }

        /// <summary>
        /// TopN form; rank, bottom flag and percent flag are stored raw and turned into TopNCutoff
        /// later by ShowViewModel.
        /// </summary>
        public IconBarManager(TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue,
            int rank, bool isBottom, bool isPercent)
            : this(kind, name, formatIndex, priority, stopIfTrue)
        {
            InsertUtil = rank;
            NoAccessors = isBottom;
            DelAndC1Table = isPercent;
        }

        /// <summary>
        /// Text-rule form. Literal text is not parsed but wrapped in a single ProxyMode entry;
        /// RightBalance and KeySet later recover such text by looking for a one-entry
        /// ChangePassword whose entry is OAuthProvider.STATIC.
        /// </summary>
        public IconBarManager(ExcelFile workbook, TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue,
            string text, int row, int col, bool addStartToken, bool isLiteralText)
            : this(kind, name, formatIndex, priority, stopIfTrue)
        {
            // The early return keeps literal text from also being run through ToScalar, which
            // would overwrite CacheManager.
            if (isLiteralText)
            {
                CacheManager = new FlexCel.Core.ChangePassword(new NotFound[] { new FlexCel.Core.ProxyMode(text, text, true) });
                return;
            }
            CacheManager = ToScalar(workbook, text, row, col, addStartToken, ref HasVolatileFormula);
        }

        /// <summary>
        /// Time period form; only the period is kept, and it is compared against the current date
        /// each time a cell is tested.
        /// </summary>
        public IconBarManager(TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue,
            TTimePeriod timePeriod)
            : this(kind, name, formatIndex, priority, stopIfTrue)
        {
            ComErrorMask = timePeriod;
        }

        /// <summary>
        /// Above/below-average form; the average and the deviation are filled in later by
        /// ShowViewModel.
        /// </summary>
        public IconBarManager(TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue,
            bool isBelowAverage, bool includeAverage, int stdDev)
            : this(kind, name, formatIndex, priority, stopIfTrue)
        {
            DeleteToDo = isBelowAverage;
            ShardRouter = includeAverage;
            RESERVERD = stdDev;
        }


        /// <summary>
        /// Creates the evaluator for a conditional format rule.
        /// </summary>
        public static IconBarManager TestIsString(TConditionalFormatRule rule, ExcelFile workbook, IsNotPartial t)
        {
            // Each case casts the rule to the class that goes with its Kind, so a rule whose Kind
            // disagrees with its runtime type throws InvalidCastException here. Formulas are
            // parsed at row 0, column 0 without a start token.
            switch (rule.Kind)
            {
                case TConditionalFormatKind.Expression:
                    TConditionalExpressionRule er = (TConditionalExpressionRule)rule;
                    return new IconBarManager(workbook, rule.Kind, "", GetFormatIndex(er.FormatDef, t),
                        rule.Priority, rule.StopIfTrue, er.Formula, "", 0, 0, false);

                case TConditionalFormatKind.CellIs:
                    TConditionalCellIsRule cr = (TConditionalCellIsRule)rule;
                    return new IconBarManager(workbook, rule.Kind, "", GetFormatIndex(cr.FormatDef, t),
                        rule.Priority, rule.StopIfTrue, cr.ConditionType, cr.Formula1, cr.Formula2, 0, 0, false);

                case TConditionalFormatKind.ColorScale:
                    TConditionalColorScaleRule csr = (TConditionalColorScaleRule)rule;
                    // A null FormatDef leaves the color scale null; later members check
                    // InsertUtilRaw for null before use.
                    StackFieldExpr stackFieldColorScale = csr.FormatDef == null ? null : StackFieldExpr.GetPageContent(workbook, csr.FormatDef);

                    // Scale-type rules pass -1 as format index because their look comes from the
                    // scale, bar or icon object and not from a standard format.
                    return new IconBarManager(workbook, rule.Kind, "", -1,
                        rule.Priority, rule.StopIfTrue, csr.Formula, stackFieldColorScale, 0, 0, false);

                case TConditionalFormatKind.DataBar:
                    TConditionalDataBarRule dbr = (TConditionalDataBarRule)rule;
                    MetadataType DataBarField = dbr.FormatDef == null ? null : MetadataType.Test2x1x2(workbook, dbr.FormatDef);

                    return new IconBarManager(workbook, rule.Kind, "", -1,
                        rule.Priority, rule.StopIfTrue, dbr.Formula, DataBarField, 0, 0, false);


                case TConditionalFormatKind.IconSet:
                    TConditionalIconSetRule isr = (TConditionalIconSetRule)rule;
                    BaseDomain IconSetField = isr.FormatDef == null ? null : BaseDomain.Action1(workbook, isr.FormatDef);

                    return new IconBarManager(workbook, rule.Kind, "", -1,
                        rule.Priority, rule.StopIfTrue, isr.Formula, IconSetField, 0, 0, false);

                case TConditionalFormatKind.TopN:
                    TConditionalTopNRule trr = (TConditionalTopNRule)rule;
                    return new IconBarManager(rule.Kind, "", GetFormatIndex(trr.FormatDef, t), rule.Priority, rule.StopIfTrue,
                        trr.Rank, trr.IsBottom, trr.IsPercent);

                case TConditionalFormatKind.UniqueValues:
                case TConditionalFormatKind.DuplicateValues:
                    TConditionalFormatStandardDefRule tvr = (TConditionalFormatStandardDefRule)rule;
                    // Unique and duplicate rules only need a format; matching uses DuplicateCells
                    // supplied later.
                    return new IconBarManager(rule.Kind, "", GetFormatIndex(tvr.FormatDef, t), rule.Priority, rule.StopIfTrue);

                case TConditionalFormatKind.ContainsText:
                case TConditionalFormatKind.NotContainsText:
                case TConditionalFormatKind.BeginsWith:
                case TConditionalFormatKind.EndsWith:
                    TConditionalBaseTextRule cttr = (TConditionalBaseTextRule)rule;
                    // Text that does not begin with the start-formula token, or is null, is
                    // treated as literal text. For example, plain text "abc" becomes a literal
                    // match value, while text beginning with the token is parsed as a formula.
                    bool fixText = cttr.Text == null || !cttr.Text.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula));
                    return new IconBarManager(workbook, rule.Kind, "", GetFormatIndex(cttr.FormatDef, t), rule.Priority, rule.StopIfTrue,
                        cttr.Text, 0, 0, false, fixText);

                case TConditionalFormatKind.ContainsBlanks:
                case TConditionalFormatKind.NotContainsBlanks:
                case TConditionalFormatKind.ContainsErrors:
                case TConditionalFormatKind.NotContainsErrors:
                    TConditionalFormatStandardDefRule sdr = (TConditionalFormatStandardDefRule)rule;
                    return new IconBarManager(rule.Kind, "", GetFormatIndex(sdr.FormatDef, t), rule.Priority, rule.StopIfTrue);

                case TConditionalFormatKind.TimePeriod:
                    TConditionalTimePeriodRule tpr = (TConditionalTimePeriodRule)rule;
                    return new IconBarManager(rule.Kind, "", GetFormatIndex(tpr.FormatDef, t), rule.Priority, rule.StopIfTrue, tpr.TimePeriod);

                case TConditionalFormatKind.AboveAverage:
                    TConditionalAboveAverageRule aar = (TConditionalAboveAverageRule)rule;
                    return new IconBarManager(rule.Kind, "", GetFormatIndex(aar.FormatDef, t), rule.Priority, rule.StopIfTrue,
                        aar.IsBelowAverage, aar.IncludeAverage, aar.StdDev);

                default:
                    // Any kind not listed is reported as XlsErr.ErrInvalidCF.
                    XlsMessages.ThrowException(XlsErr.ErrInvalidCF);
                    return null;
            }
        }

        /// <summary>
        /// Inverse of TestIsString: builds a fresh rule of the stored kind from the fields, turning
        /// the stored formulas back into text at row 0, column 0. Standard-format kinds get their
        /// format copied back from the globals by LoadFormat.
        /// </summary>
        internal TConditionalFormatRule DummySchema(TChartFontIndexRecord workbook)
        {
            // Globals from which LoadFormat reads the shared format list.
            IsNotPartial t = workbook.ScanInterval;

            switch (HttpContext)
            {
                case TConditionalFormatKind.Expression:
                    return LoadFormat(t, new TConditionalExpressionRule(Semantics, NewSegments, Rebase(workbook, 0, 0, false)));

                case TConditionalFormatKind.CellIs:
                    // CellIs is the only kind that writes both formulas back; the second one comes
                    // from LongStringTest.
                    return LoadFormat(t, new TConditionalCellIsRule(Semantics, NewSegments, Conneg, Rebase(workbook, 0, 0, false),
                        LongStringTest(workbook, 0, 0, false)));

                case TConditionalFormatKind.ColorScale:
                    // Scale-type kinds hand the bare rule to their own definition object, which
                    // fills in its settings and returns the finished rule.
                    return InsertUtilRaw.GetObjectData(workbook, new TConditionalColorScaleRule(Semantics, Rebase(workbook, 0, 0, false)));

                case TConditionalFormatKind.DataBar:
                    return ShowAllMembers.OnInlineMethod(workbook, new TConditionalDataBarRule(Semantics, Rebase(workbook, 0, 0, false)));

                case TConditionalFormatKind.IconSet:
                    return StartTimeout.ListIterations(workbook, new TConditionalIconSetRule(Semantics, Rebase(workbook, 0, 0, false)));

                case TConditionalFormatKind.TopN:
                    return LoadFormat(t, new TConditionalTopNRule(Semantics, NewSegments, InsertUtil, NoAccessors, DelAndC1Table));

                case TConditionalFormatKind.UniqueValues:
                    return LoadFormat(t, new TConditionalUniqueValuesRule(Semantics, NewSegments));

                case TConditionalFormatKind.DuplicateValues:
                    return LoadFormat(t, new TConditionalDuplicateValuesRule(Semantics, NewSegments));

                case TConditionalFormatKind.ContainsText:
                    // Text kinds use RightBalance, so literal text goes back as plain text and not
                    // as formula text.
                    return LoadFormat(t, new TConditionalContainsTextRule(Semantics, NewSegments, RightBalance(workbook, 0, 0, false)));

                case TConditionalFormatKind.NotContainsText:
                    return LoadFormat(t, new TConditionalNotContainsTextRule(Semantics, NewSegments, RightBalance(workbook, 0, 0, false)));

                case TConditionalFormatKind.BeginsWith:
                    return LoadFormat(t, new TConditionalBeginsWithTextRule(Semantics, NewSegments, RightBalance(workbook, 0, 0, false)));

                case TConditionalFormatKind.EndsWith:
                    return LoadFormat(t, new TConditionalEndsWithTextRule(Semantics, NewSegments, RightBalance(workbook, 0, 0, false)));

                case TConditionalFormatKind.ContainsBlanks:
                    return LoadFormat(t, new TConditionalContainsBlanksRule(Semantics, NewSegments));

                case TConditionalFormatKind.NotContainsBlanks:
                    return LoadFormat(t, new TConditionalNotContainsBlanksRule(Semantics, NewSegments));

                case TConditionalFormatKind.ContainsErrors:
                    return LoadFormat(t, new TConditionalContainsErrorsRule(Semantics, NewSegments));

                case TConditionalFormatKind.NotContainsErrors:
                    return LoadFormat(t, new TConditionalNotContainsErrorsRule(Semantics, NewSegments));

                case TConditionalFormatKind.TimePeriod:
                    return LoadFormat(t, new TConditionalTimePeriodRule(Semantics, NewSegments, ComErrorMask));

                case TConditionalFormatKind.AboveAverage:
                    return LoadFormat(t, new TConditionalAboveAverageRule(Semantics, NewSegments, DeleteToDo, ShardRouter, RESERVERD));

                default:
                    XlsMessages.ThrowException(XlsErr.ErrInvalidCF);
                    return null;
            }
        }

        /// <summary>
        /// Copies the OsFlavor at ScoreThreshold back into r.FormatDef, piece by piece, setting
        /// both the apply flags and the values. With a negative index the rule keeps its default
        /// format.
        /// </summary>
        private TConditionalFormatRule LoadFormat(IsNotPartial t, TConditionalFormatStandardDefRule r)
        {
            if (ScoreThreshold < 0) return r;
            var form = r.FormatDef;
            var cf = t.ThreeSection[ScoreThreshold];
            // The font is copied only when both the apply flags and the font itself exist, because
            // GetFormatIndex creates the two together.
            if (cf.FlagSealed != null && cf.Scoped != null)
            {
                form.ApplyFont.Size20 = cf.FlagSealed.Size20;
                form.Font.Size20 = cf.Scoped.Size20;
                form.ApplyFont.Color = cf.FlagSealed.Color;
                form.Font.Color = cf.Scoped.Color;
                // The style apply flags are read back from FlagSealed through its own helpers
                // rather than from a stored bool, because GetFormatIndex packs them into one style
                // value with GetFontStyle.
                form.ApplyFont.BoldAndItalic = cf.FlagSealed.CheckOut();
                form.ApplyFont.Strikeout = cf.FlagSealed.HasStyleStrikeout();
                form.ApplyFont.SubSuperscript = cf.FlagSealed.ElementAt();
                form.Font.Style = cf.Scoped.Style;
                form.ApplyFont.Underline = cf.FlagSealed.Underline;
                form.Font.Underline = cf.Scoped.Underline;
            }
            // The numeric format is marked as applied exactly when the stored format has one, so a
            // rule without one reports ApplyNumericFormat false.
            form.ApplyNumericFormat = cf.IsReadMode != null;
            if (cf.IsReadMode != null) form.NumericFormat = cf.IsReadMode.LockHandler;

            // Fill settings are always copied; the Clone keeps the rule from sharing the fill
            // object held in the format list.
            form.ApplyFill = cf.SearchService;
            form.Fill = cf.CatchUpError.Clone();

            // Borders follow the same rule as the font: both the apply flags and the values must
            // be present.
            if (cf.Grocery != null && cf.IndexLocals != null)
            {
                form.ApplyBorders.Left = cf.Grocery.Left;
                form.Borders.Left = cf.IndexLocals.Left;
                form.ApplyBorders.Right = cf.Grocery.Right;
                form.Borders.Right = cf.IndexLocals.Right;
                form.ApplyBorders.Top = cf.Grocery.Top;
                form.Borders.Top = cf.IndexLocals.Top;
                form.ApplyBorders.Bottom = cf.Grocery.Bottom;
                form.Borders.Bottom = cf.IndexLocals.Bottom;
            }

            return r;
        }

        /// <summary>
        /// Finds a format that is as close as possible to this CF and returns it's index.
        /// </summary>
        private static int GetFormatIndex(TConditionalFormatDef formatDef, IsNotPartial globals)
        {
            TConditionalFormatDefStandard ft = (TConditionalFormatDefStandard) formatDef;
            OsFlavor cf = new OsFlavor();
            if (ft != null)
            {
                if (ft.HasFontBlock)
                {
                    // The font gets a name of "." while its apply-name flag is set to false on the
                    // next lines; only size, color, style and underline carry the rule's values.
                    cf.Scoped = new TFlxFont(".", ft.Font.Size20, ft.Font.Color, ft.Font.Style, ft.Font.Underline, 0, 0, TFontScheme.None);
                    cf.FlagSealed = new TFlxApplyFont();
                    cf.FlagSealed.Name = false;
                    cf.FlagSealed.Size20 = ft.ApplyFont.Size20;
                    cf.FlagSealed.Color = ft.ApplyFont.Color;
                    // The three style booleans are packed into one flags value here and unpacked
                    // again in LoadFormat.
                    cf.FlagSealed.StyleEx = GetFontStyle(ft.ApplyFont.BoldAndItalic, ft.ApplyFont.Strikeout, ft.ApplyFont.SubSuperscript);
                    cf.FlagSealed.Underline = ft.ApplyFont.Underline;
                }

                // A numeric format is stored only when it is both flagged and present; otherwise
                // IsReadMode stays unset, and AddBaseType and GetUserTest treat the format as
                // having none.
                if (ft.ApplyNumericFormat && ft.NumericFormat != null)
                {
                    cf.VariadicArgs2(new DataBuffer(ft.NumericFormat, globals.Initializers.SetJSMode(ft.NumericFormat),
                        false, ""));
                }

                cf.SearchService = ft.ApplyFill;
                // Fill is copied even when ApplyFill says nothing applies, so the clone is always
                // present for LoadFormat.
                cf.CatchUpError = ft.Fill.Clone();

                if (ft.HasBorderBlock)
                {
                    cf.Grocery = new TFlxApplyBorders();
                    cf.IndexLocals = new TFlxBorders();
                    cf.Grocery.Top = ft.ApplyBorders.Top; cf.IndexLocals.Top = ft.Borders.Top;
                    cf.Grocery.Left = ft.ApplyBorders.Left; cf.IndexLocals.Left = ft.Borders.Left;
                    cf.Grocery.Bottom = ft.ApplyBorders.Bottom; cf.IndexLocals.Bottom = ft.Borders.Bottom;
                    cf.Grocery.Right = ft.ApplyBorders.Right; cf.IndexLocals.Right = ft.Borders.Right;
                }
            }

            bool added;
            return globals.ThreeSection.AddSort(cf, out added);
        }

        /// <summary>
        /// Maps the three apply booleans to flags; each boolean sets a pair where two styles belong
        /// together. For example, true, false, true gives Bold, Italic, Superscript and Subscript.
        /// </summary>
        private static TFlxFontStyles GetFontStyle(bool boldAndItalic, bool strikeout, bool subSuperscript)
        {
            TFlxFontStyles ret = TFlxFontStyles.None;
            if (boldAndItalic) ret |= TFlxFontStyles.Bold | TFlxFontStyles.Italic;
            if (strikeout) ret |= TFlxFontStyles.StrikeOut;
            if (subSuperscript) ret |= TFlxFontStyles.Superscript | TFlxFontStyles.Subscript;
            return ret;
        }

        /// <summary>
        /// Turns formula text into a ChangePassword through a ScenarioBase set up for the given
        /// cell, or returns null for null or empty text. The ref flag is only ever set to true
        /// here, never cleared, so one volatile formula marks the whole rule.
        /// </summary>
        public static FlexCel.Core.ChangePassword ToScalar(ExcelFile workbook, string text, int row, int col, bool addStartToken,
            ref bool hasVolatileFormula)
        {
            if (string.IsNullOrEmpty(text)) return null;
            // With addStartToken the start-formula token is put before the text; without it the
            // text is used as given.
            string tokenStr = addStartToken ? TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) : "";
            // Without a workbook, sheet 1 is used.
            int firstSheetIndex = workbook == null ? 1 : workbook.ActiveSheet;

            ScenarioBase scp = new ScenarioBase(workbook, firstSheetIndex, true, tokenStr + text, true, true);
            // The cell position is set before the later calls, which run in this fixed order and
            // then hand back the result through CutToSecond.
            scp.IsUnsigned(row, col);

            if (addStartToken) scp.RunIteration(null);
            scp.FlattenImage();
            scp.GetContentNode();
            FlexCel.Core.ChangePassword ret = scp.CutToSecond();

            if (CompileSass.HasValidClaims(ret, false))
                hasVolatileFormula = true;
            return ret;
        }

        /// <summary>
        /// Copies display settings from another wrapper of the same kind onto this one. Only
        /// DataBar and IconSet kinds copy anything, and nothing happens when either side lacks its
        /// definition object.
        /// </summary>
        internal void CompareNew(IconBarManager other)
        {
            if (other == null) return;
            if(other.HttpContext != HttpContext) return;

            switch (HttpContext)
            {
                case TConditionalFormatKind.DataBar:
                    MetadataType af = ShowAllMembers;
                    MetadataType a1 = other.ShowAllMembers;
                    if (af == null || a1 == null) return;
                    af.HttpTimeout = a1.HttpTimeout;
                    af.MouseHovering = a1.MouseHovering;
                    af.ResetContent = a1.ResetContent;
                    af.FolderClosed = a1.FolderClosed;
                    af.RPUriSsl = a1.RPUriSsl;
                    af.FieldProps = a1.FieldProps;
                    af.NewlineChars.BorderColor = a1.NewlineChars.BorderColor;
                    af.NewlineChars.NegativeFillColor = a1.NewlineChars.NegativeFillColor;
                    af.NewlineChars.NegativeBorderColor = a1.NewlineChars.NegativeBorderColor;
                    af.NewlineChars.AxisColor = a1.NewlineChars.AxisColor;
                    // The value list is merged through AddFermionTerm instead of being replaced,
                    // unlike the plain fields around it.
                    af.OriginalDest.AddFermionTerm(a1.OriginalDest);
                    af.Layers = a1.Layers;
                    af.XmlCData = a1.XmlCData;

                    break;

                case TConditionalFormatKind.IconSet:
                    BaseDomain ai = StartTimeout;
                    BaseDomain ai1 = other.StartTimeout;
                    if (ai == null || ai1 == null) return;
                    ai.RoSources = ai1.RoSources;
                    ai.JsonTemplate = ai1.JsonTemplate;

                    break;
            }
        }

        /// <summary>
        /// Returns true when the rule has a volatile formula, or when its kind-specific settings
        /// meet the tests in the switch below; MyCommand compares this result with the wanted
        /// value.
        /// </summary>
        internal bool KeySet()
        {
            if (HasVolatileFormula) return true;

            switch (HttpContext)
            {
                case TConditionalFormatKind.Expression:
                    return false;

                case TConditionalFormatKind.CellIs:
                    return false;

                case TConditionalFormatKind.ColorScale:
                    // A color scale counts only when its definition exists and its CheckMethod
                    // reports true.
                    if (InsertUtilRaw != null && InsertUtilRaw.CheckMethod() == true) return true;
                    return false;

                case TConditionalFormatKind.DataBar:
                    // Data bars always return true here; MyCommand handles them separately.
                    return true;

                case TConditionalFormatKind.IconSet:
                    if (StartTimeout == null) return false;
                    if (StartTimeout.ValidateMinute()) return true;
                    if (StartTimeout.TokenId) return true;
                    // An icon set counts when ValidateMinute or TokenId holds, or when its icon
                    // set is one of the four listed in IsSpecialIconSet.
                    if (IsSpecialIconSet(StartTimeout.RoSources)) return true;
                    return false;

                case TConditionalFormatKind.TopN:
                    return false;

                case TConditionalFormatKind.UniqueValues:
                    return false;

                case TConditionalFormatKind.DuplicateValues:
                    return false;

                case TConditionalFormatKind.ContainsText:
                case TConditionalFormatKind.NotContainsText:
                case TConditionalFormatKind.BeginsWith:
                case TConditionalFormatKind.EndsWith:
                    if (CacheManager == null) return false;

                    // Literal text stored as a single STATIC entry that does not begin with the
                    // start-formula token returns false; anything else, including parsed formulas,
                    // returns true.
                    if (CacheManager.PostComments == 1 && CacheManager.Equality2(0).IsNotId == OAuthProvider.STATIC &&
                        !StartsWithFormula(((FlexCel.Core.ProxyMode)CacheManager.Equality2(0)).IsLabel())) return false;

                    return true;

                case TConditionalFormatKind.ContainsBlanks:
                    return false;

                case TConditionalFormatKind.NotContainsBlanks:
                    return false;

                case TConditionalFormatKind.ContainsErrors:
                    return false;

                case TConditionalFormatKind.NotContainsErrors:
                    return false;

                case TConditionalFormatKind.TimePeriod:
                    return false;

                case TConditionalFormatKind.AboveAverage:
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Null or empty text never counts as starting with the start-formula token.
        /// </summary>
        private bool StartsWithFormula(string text)
        {
            if (string.IsNullOrEmpty(text)) return false;
            return text.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula));
        }

        /// <summary>
        /// Holds the four icon sets that make KeySet return true.
        /// </summary>
        private bool IsSpecialIconSet(TCondFmtIconSet iconSet)
        {
            switch (iconSet)
            {
                case TCondFmtIconSet.TrafficLights1:
                case TCondFmtIconSet.ThreeTriangles:
                case TCondFmtIconSet.ThreeStars:
                case TCondFmtIconSet.ThreeFlags:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// For data bars, wanted = true always returns true, and wanted = false returns true unless
        /// the rule has a volatile formula or its definition reports OnPoolDisposed. Every other
        /// kind returns whether KeySet equals wanted.
        /// </summary>
        internal bool MyCommand(bool wanted)
        {
            if (HttpContext == TConditionalFormatKind.DataBar)
            {
                if (wanted) return true;
                if (HasVolatileFormula) return false;
                if (ShowAllMembers != null && ShowAllMembers.OnPoolDisposed()) return false;
                return true;
            }
            return KeySet() == wanted;
        }

        /// <summary>
        /// Splits kinds into two groups: true for scale types, TopN, unique/duplicate,
        /// above-average and any unknown kind; false for formula, CellIs, text, blank, error and
        /// time-period rules. The true group matches the kinds that ShowViewModel fills with range
        /// data.
        /// </summary>
        internal bool AsReadCommand()
        {
            switch (HttpContext)
            {
                case TConditionalFormatKind.Expression:
                case TConditionalFormatKind.CellIs:
                    return false;

                case TConditionalFormatKind.ColorScale:
                case TConditionalFormatKind.DataBar:
                case TConditionalFormatKind.IconSet:
                    return true;

                case TConditionalFormatKind.TopN:
                case TConditionalFormatKind.UniqueValues:
                case TConditionalFormatKind.DuplicateValues:
                    return true;

                case TConditionalFormatKind.ContainsText:
                case TConditionalFormatKind.NotContainsText:
                case TConditionalFormatKind.BeginsWith:
                case TConditionalFormatKind.EndsWith:
                case TConditionalFormatKind.ContainsBlanks:
                case TConditionalFormatKind.NotContainsBlanks:
                case TConditionalFormatKind.ContainsErrors:
                case TConditionalFormatKind.NotContainsErrors:
                case TConditionalFormatKind.TimePeriod:
                    return false;

                case TConditionalFormatKind.AboveAverage:
                default:
                    return true;
            }
        }

        /// <summary>
        /// Gives back the text of the first formula; literal text stored by the text-rule
        /// constructor is returned as is, and anything else is turned into formula text by Rebase.
        /// </summary>
        internal string RightBalance(TChartFontIndexRecord workbook, int row, int col, bool flag)
        {
            if (CacheManager != null &&  CacheManager.PostComments == 1
                && CacheManager.Equality2(0).IsNotId == OAuthProvider.STATIC)
            {
                string text = ((FlexCel.Core.ProxyMode)CacheManager.Equality2(0)).IsLabel();
                // Text that itself begins with the start-formula token is not returned raw but
                // goes through Rebase like a formula.
                if (text != null && !text.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula)))
                    return text;
            }

            return Rebase(workbook, row, col, flag);
        }

        /// <summary>
        /// Formula text of CacheManager for the given cell; an empty string when there is no
        /// formula.
        /// </summary>
        internal string Rebase(TChartFontIndexRecord workbook, int row, int col, bool flag)
        {
            return GetFormulaText(CacheManager, workbook, row, col, flag);
        }

        /// <summary>
        /// Formula text of BusEvents for the given cell; an empty string when there is no second
        /// formula.
        /// </summary>
        internal string LongStringTest(TChartFontIndexRecord workbook, int row, int col, bool flag)
        {
            return GetFormulaText(BusEvents, workbook, row, col, flag);
        }

        private static string GetFormulaText(FlexCel.Core.ChangePassword formula, TChartFontIndexRecord workbook, int row, int col,
            bool flag)
        {
            // A missing formula becomes an empty string, which is how DummySchema writes back
            // rules without formulas.
            if (formula == null) return "";
            return ToolBoxWidget.ReadBlob(formula, row, col, workbook, workbook.ScanInterval,
                FlxConsts.Max_FormulaStringConstant, 
                flag, true, false, false, ProductsModule.DefaultCodecs);
        }

        /// <summary>
        /// True when there is no first formula or it has zero entries.
        /// </summary>
        internal bool TestMySql10()
        {
            return CacheManager == null || CacheManager.PostComments == 0;
        }

        /// <summary>
        /// True when there is no second formula or it has zero entries.
        /// </summary>
        internal bool StartRender()
        {
            return BusEvents == null || BusEvents.PostComments == 0;
        }

        /// <summary>
        /// Passes every present formula and every present definition object to its visitor with the
        /// same state; missing parts are skipped.
        /// </summary>
        internal void BitCount(GcStats state)
        {
            if (CacheManager != null) CompileSass.RoundUp(CacheManager, state);
            if (BusEvents != null) CompileSass.RoundUp(BusEvents, state);
            if (ShowAllMembers != null) ShowAllMembers.VisitAlias(state);
            if (StartTimeout != null) StartTimeout.InPlaceDivRem(state);
            if (InsertUtilRaw != null) InsertUtilRaw.MaybeBox(state);
        }

        /// <summary>
        /// Adjusts one formula for a copy with the given offsets; an ETokenException from the
        /// adjustment is reported again as XlsErr.ErrBadCF carrying the failing token.
        /// </summary>
        static void ArrangeFormula(FlexCel.Core.ChangePassword formula, TXlsCellRange range, int rowCount, int colCount,
            int copyRowOffset, int copyColOffset, int rowOffset, int colOffset, MvxImageCache sheetInfo)
        {
            try
            {
                CompileSass.ExitThread(formula, range, rowCount, colCount, copyRowOffset, copyColOffset, rowOffset, colOffset, sheetInfo, true, null);
            }
            catch (ETokenException ex)
            {
                XlsMessages.ThrowException(XlsErr.ErrBadCF, ex.Token);
            }
        }

        /// <summary>
        /// Runs ArrangeFormula on each entry of a threshold list that has a formula; entries
        /// without one are skipped. Row and column offsets are always 0 here.
        /// </summary>
        static void ArrangeValueList(TXlsCellRange range, int rowCount, int colCount, int copyRowOffset,
            int copyColOffset, MvxImageCache sheetInfo, Performer values)
        {
            for (int i = 0; i < values.RequestLimit; i++)
            {
                FlexCel.Core.ChangePassword formula = values[i].RealTrace;
                if (formula != null) ArrangeFormula(formula, range, rowCount, colCount, copyRowOffset, copyColOffset, 0, 0, sheetInfo);
            }
        }

        /// <summary>
        /// Applies the copy adjustment to both formulas and to the threshold lists of the data bar,
        /// icon set and color scale, so every formula the rule holds moves together.
        /// </summary>
        internal void TestFalseFalse(TXlsCellRange range, int rowCount, int colCount, int copyRowOffset, int copyColOffset, MvxImageCache sheetInfo)
        {
            if (CacheManager != null) ArrangeFormula(CacheManager, range, rowCount, colCount, copyRowOffset, copyColOffset, 0, 0, sheetInfo);
            if (BusEvents != null) ArrangeFormula(BusEvents, range, rowCount, colCount, copyRowOffset, copyColOffset, 0, 0, sheetInfo);

            if (ShowAllMembers != null) ArrangeValueList(range, rowCount, colCount, copyRowOffset, copyColOffset, sheetInfo, ShowAllMembers.OriginalDest);
            if (StartTimeout != null) ArrangeValueList(range, rowCount, colCount, copyRowOffset, copyColOffset, sheetInfo, StartTimeout.NumberOfJobs);
            if (InsertUtilRaw != null) ArrangeValueList(range, rowCount, colCount, copyRowOffset, copyColOffset, sheetInfo, InsertUtilRaw.DefaultPooled.Queue);
        }

        internal static void NotSupported(int newValue, int oldValue)
        {
        }

        /// <summary>
        /// Adjusts one formula when cells move between sheets; token errors are reported as
        /// XlsErr.ErrBadCF with the failing token, as in ArrangeFormula.
        /// </summary>
        static void MoveFormula(FlexCel.Core.ChangePassword formula, TXlsCellRange range, int rowOffset, int colOffset,
            int sourceSheet, int destSheet, MvxImageCache sheetInfo)
        {
            try
            {
                CompileSass.AwaitAwait(formula, range, rowOffset, colOffset, sourceSheet, destSheet, sheetInfo, null);
            }
            catch (ETokenException ex)
            {
                XlsMessages.ThrowException(XlsErr.ErrBadCF, ex.Token);
            }
        }

        /// <summary>
        /// Runs MoveFormula on each threshold entry that has a formula.
        /// </summary>
        static void MoveValueList(TXlsCellRange range, int rowOffset, int colOffset, int sourceSheet, int destSheet,
            MvxImageCache sheetInfo, Performer values)
        {
            for (int i = 0; i < values.RequestLimit; i++)
            {
                FlexCel.Core.ChangePassword formula = values[i].RealTrace;
                if (formula != null) MoveFormula(formula, range, rowOffset, colOffset, sourceSheet, destSheet, sheetInfo);
            }
        }

        /// <summary>
        /// Move counterpart of TestFalseFalse: both formulas and all three threshold lists get the
        /// same offsets and sheet change.
        /// </summary>
        internal void GetCORVersion(TXlsCellRange range, int rowOffset, int colOffset, int sourceSheet,
            int destSheet, MvxImageCache sheetInfo)
        {
            if (CacheManager != null) MoveFormula(CacheManager, range, rowOffset, colOffset, sourceSheet, destSheet, sheetInfo);
            if (BusEvents != null) MoveFormula(BusEvents, range, rowOffset, colOffset, sourceSheet, destSheet, sheetInfo);

            if (ShowAllMembers != null) MoveValueList(range, rowOffset, colOffset, sourceSheet, destSheet, sheetInfo, ShowAllMembers.OriginalDest);
            if (StartTimeout != null) MoveValueList(range, rowOffset, colOffset, sourceSheet, destSheet, sheetInfo, StartTimeout.NumberOfJobs);
            if (InsertUtilRaw != null) MoveValueList(range, rowOffset, colOffset, sourceSheet, destSheet, sheetInfo, InsertUtilRaw.DefaultPooled.Queue);
        }

        /// <summary>
        /// Orders by priority only; any instance sorts after null.
        /// </summary>
        public int CompareTo(IconBarManager other)
        {
            if (other == null) return 1;
            return Semantics.CompareTo(other.Semantics);
        }

        /// <summary>
        /// Returns a copy adjusted for sheetInfo. MemberwiseClone copies fields shallowly, so each
        /// non-null definition and formula is replaced with a new object from its own method before
        /// the copy is adjusted; fields not replaced here, such as DuplicateCells, stay shared with
        /// the original.
        /// </summary>
        internal IconBarManager InjectIntoCss(MvxImageCache sheetInfo)
        {
            IconBarManager other = (IconBarManager)MemberwiseClone();

            if (ShowAllMembers != null) other.ShowAllMembers = ShowAllMembers.GetStreamHead(sheetInfo);
            if (StartTimeout != null) other.StartTimeout = StartTimeout.GetTest(sheetInfo);
            if (InsertUtilRaw != null) other.InsertUtilRaw = InsertUtilRaw.TokenFromBson(sheetInfo);
            // The formula is duplicated first and only the copy is passed to OnAnyFailure, which
            // leaves the original's formula untouched.
            if (CacheManager != null) { other.CacheManager = CacheManager.DeleteTeam(); CompileSass.OnAnyFailure(other.CacheManager, sheetInfo); }
            if (BusEvents != null) { other.BusEvents = BusEvents.DeleteTeam(); CompileSass.OnAnyFailure(other.BusEvents, sheetInfo); }

            Scopes = "";
            // The format index is translated through sheetInfo, since the copy may use another
            // format list.
            other.ScoreThreshold = sheetInfo.GetSetting2(ScoreThreshold);

            return other;
        }

        /// <summary>
        /// Applies the same fromIndex-to-toIndex update with ExitDelegate.RelationalMask to both
        /// formulas and to every formula in the three threshold lists.
        /// </summary>
        internal void GetMaximaPair(int fromIndex, int toIndex)
        {
            if (CacheManager != null) CompileSass.SetMemberValue(CacheManager, fromIndex, toIndex, ExitDelegate.RelationalMask);
            if (BusEvents != null) CompileSass.SetMemberValue(BusEvents, fromIndex, toIndex, ExitDelegate.RelationalMask);

            if (ShowAllMembers != null) UpdateValueList(ShowAllMembers.OriginalDest, fromIndex, toIndex);
            if (StartTimeout != null) UpdateValueList(StartTimeout.NumberOfJobs, fromIndex, toIndex);
            if (InsertUtilRaw != null) UpdateValueList(InsertUtilRaw.DefaultPooled.Queue, fromIndex, toIndex);
        }

        /// <summary>
        /// Null lists are ignored, and so are entries without a formula.
        /// </summary>
        void UpdateValueList(Performer values, int fromIndex, int toIndex)
        {
            if (values == null) return;
            for (int i = 0; i < values.RequestLimit; i++)
            {
                if (values[i].RealTrace != null) CompileSass.SetMemberValue(values[i].RealTrace, fromIndex, toIndex, ExitDelegate.RelationalMask);
            }
        }

        /// <summary>
        /// Gets the value of the first formula ignoring value3d offsets.
        /// </summary>
        private object GetFormula1Value(ExcelFile workbook, int sheet, int row, int col)
        {
            // Without a formula the result is the #N/A error value, which IsTrue and CompareValues
            // both treat as a non-match.
            if (CacheManager == null) return TFlxFormulaErrorValue.ErrNA;
            // All offsets are zero and the evaluation is anchored at row and col, so relative
            // references in the formula resolve against the cell being tested.
            DoubleOps f = new DoubleOps(workbook, sheet, 0, 0, 0, 0, row, col, true);
            return TextEngine.EvaluateTest(CacheManager, f);
        }

        /// <summary>
        /// Gets the value of the second formula ignoring value3d offsets.
        /// </summary>
        private object GetFormula2Value(ExcelFile workbook, int sheet, int row, int col)
        {
            // Without a second formula the result is #N/A, so Between and NotBetween never match.
            if (BusEvents == null) return TFlxFormulaErrorValue.ErrNA;
            DoubleOps f = new DoubleOps(workbook, sheet, 0, 0, 0, 0, row, 
                col, true);
            return TextEngine.EvaluateTest(BusEvents, f);
        }

        /// <summary>
        /// Turns a formula result into a match decision: null, an empty array, an error or a value
        /// that cannot be converted all give false. For an array, only the top-left item is tested.
        /// </summary>
        private static bool IsTrue(object value)
        {
            object v = value;
            if (v == null) return false;

            object[,] ar = v as object[,];
            if (ar != null)
            {
                if (ar.GetLength(0) <= 0) return false;
                if (ar.GetLength(1) <= 0) return false;
                v = ar[0, 0];
            }

            if (v is TFlxFormulaErrorValue) return false;

            bool c = false;

            try
            {
                // Conversion failure, whether reported by the return value or by a
                // FormatException, is treated as no match instead of an error.
                if (!NotFound.TestUpdate(v, out c))
                    return false;
            }
            catch (FormatException)
            {
                return false;
            }

            return c;
        }

        /// <summary>
        /// Compares two values after converting both for the workbook's date system. A negative
        /// result means value1 is smaller, as the CellIs cases read it; the method returns true
        /// only when err comes back as TFlxFormulaErrorValue.ErrValue, which is the outcome this
        /// code treats as success.
        /// </summary>
        private static bool CompareValues(object value1, object value2, out int result, bool dates1904)
        {
            result = 0;

            // An error in the formula result makes the comparison fail, so the cell does not
            // match.
            if (value1 is TFlxFormulaErrorValue) return false;

            TFlxFormulaErrorValue err;

            result = NotFound.ReplaceNumber(TExcelTypes.ConvertToAllowedObject(value1, dates1904),
                TExcelTypes.ConvertToAllowedObject(value2, dates1904), out err);

            if (err != TFlxFormulaErrorValue.ErrValue) return false;

            return true;
        }

        /// <summary>
        /// Per-cell match test; row and col are passed on with one added to the workbook calls,
        /// while formulas are evaluated at row and col as given. Kinds that use range data need
        /// ShowViewModel to have run first.
        /// </summary>
        internal bool DeserializeId(ExcelFile workbook, int sheet, int row, int col)
        {
            switch (HttpContext)
            {
                case TConditionalFormatKind.Expression:
                    return IsTrue(GetFormula1Value(workbook, sheet, row, col));

                case TConditionalFormatKind.CellIs:
                    return IsCellIsMatch(workbook, sheet, row, col);

                case TConditionalFormatKind.ColorScale:
                case TConditionalFormatKind.DataBar:
                case TConditionalFormatKind.IconSet:
                    // For scale types a missing formula, or one whose Lowercase is true, means
                    // every cell takes part.
                    if (CacheManager == null || CacheManager.Lowercase == true) return true;
                    return IsTrue(GetFormula1Value(workbook, sheet, row, col));

                case TConditionalFormatKind.TopN:
                    return IsInTopN(workbook, sheet, row, col);

                case TConditionalFormatKind.UniqueValues:
                    if(DuplicateCells == null) return false;
                    // A cell is unique when it is not in the duplicate set and holds a value, so
                    // empty cells never count as unique.
                    if (DuplicateCells.Contains(new BsonException(row, col))) return false;
                    return HasValue(workbook, sheet, row, col);

                case TConditionalFormatKind.DuplicateValues:
                    if (DuplicateCells == null) return false;
                    return DuplicateCells.Contains(new BsonException(row, col));

                case TConditionalFormatKind.ContainsText:
                    return ContainsText(workbook, sheet, row, col);

                case TConditionalFormatKind.NotContainsText:
                    return !ContainsText(workbook, sheet, row, col);

                case TConditionalFormatKind.BeginsWith:
                    return BeginsWithText(workbook, sheet, row, col);

                case TConditionalFormatKind.EndsWith:
                    return EndsWithText(workbook, sheet, row, col);

                case TConditionalFormatKind.ContainsBlanks:
                    return IsBlank(workbook, sheet, row, col);

                case TConditionalFormatKind.NotContainsBlanks:
                    return !IsBlank(workbook, sheet, row, col);

                case TConditionalFormatKind.ContainsErrors:
                    return IsError(workbook, sheet, row, col);

                case TConditionalFormatKind.NotContainsErrors:
                    return !IsError(workbook, sheet, row, col);

                case TConditionalFormatKind.TimePeriod:
                    return IsInTimePeriod(workbook, sheet, row, col);

                case TConditionalFormatKind.AboveAverage:
                    return IsAboveAverage(workbook, sheet, row, col);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Reads the cell's computed value once and compares it with each formula result. An error
        /// in the cell never matches, whatever the operator.
        /// </summary>
        private bool IsCellIsMatch(ExcelFile workbook, int sheet, int row, int col)
        {
            object v2 = workbook.DetectNetFx(sheet, row + 1, col + 1, -1,
                new FlexCel.Core.TEvalState(), new FlexCel.Core.TEvaluationId());

            if (v2 is TFlxFormulaErrorValue) return false;

            int d1;
            int d2;

            switch (Conneg)
            {
                case TConditionType.Between:
                    if (!CompareValues(GetFormula1Value(workbook, sheet, row, col), v2, out d1,
                        workbook.OptionsDates1904)) return false;
                    if (!CompareValues(GetFormula2Value(workbook, sheet, row, col), v2, out d2,
                        workbook.OptionsDates1904)) return false;
                    
                    // The two signs differ, or one is zero, exactly when the cell lies between the
                    // bounds in either order. For example, bounds 10 and 1 with cell 5 give signs
                    // -1 and +1, product -1, so it matches; cell 10 gives 0, which also matches.
                    return d1 * d2 <= 0;

                case TConditionType.NotBetween:
                    if (!CompareValues(GetFormula1Value(workbook, sheet, row, col), v2, out d1,
                        workbook.OptionsDates1904)) return false;
                    if (!CompareValues(GetFormula2Value(workbook, sheet, row, col), v2, out d2,
                        workbook.OptionsDates1904)) return false;

                    // Strictly outside: both bounds lie on the same side of the cell, so a cell
                    // equal to a bound does not match.
                    return d1 * d2 > 0;

                case TConditionType.Equal:
                    if (!CompareValues(GetFormula1Value(workbook, sheet, row, col), v2, out d1,
                        workbook.OptionsDates1904)) return false;
                    return d1 == 0;

                case TConditionType.NotEqual:
                    if (!CompareValues(GetFormula1Value(workbook, sheet, row, col), v2, out d1,
                        workbook.OptionsDates1904)) return false;
                    return d1 != 0;

                case TConditionType.GreaterThan:
                    if (!CompareValues(GetFormula1Value(workbook, sheet, row, col), v2, out d1,
                        workbook.OptionsDates1904)) return false;
                    // GreaterThan means formula1 is below the cell, so a negative result matches;
                    // LessThan below is the mirror case.
                    return d1 < 0;

                case TConditionType.LessThan:
                    if (!CompareValues(GetFormula1Value(workbook, sheet, row, col), v2, out d1,
                        workbook.OptionsDates1904)) return false;
                    return d1 > 0;
                
                case TConditionType.GreaterOrEqual:
                    if (!CompareValues(GetFormula1Value(workbook, sheet, row, col), v2, out d1,
                        workbook.OptionsDates1904)) return false;
                    return d1 <= 0;

                case TConditionType.LessOrEqual:
                    if (!CompareValues(GetFormula1Value(workbook, sheet, row, col), v2, out d1,
                        workbook.OptionsDates1904)) return false;
                    return d1 >= 0;

                default:
                    return false;
            }
        }

        /// <summary>
        /// The computed value is not used; only the reported cell type decides, so a cell is blank
        /// only when its type is Empty.
        /// </summary>
        private bool IsBlank(ExcelFile workbook, int sheet, int row, int col)
        {
            TCellType vt; TFlxFormulaErrorValue err;
            workbook.KeywordCompare(sheet, row + 1, col + 1, -1, new FlexCel.Core.TEvalState(), new FlexCel.Core.TEvaluationId(),
                out vt, out err);
            return vt == TCellType.Empty;
        }

        private bool IsError(ExcelFile workbook, int sheet, int row, int col)
        {
            TCellType vt; TFlxFormulaErrorValue err;
            workbook.KeywordCompare(sheet, row + 1, col + 1, -1, new FlexCel.Core.TEvalState(), new FlexCel.Core.TEvaluationId(),
                out vt, out err);

            // Any error other than the ErrValue outcome counts as an error cell.
            return err != TFlxFormulaErrorValue.ErrValue;
        }

        private bool ContainsText(ExcelFile workbook, int sheet, int row, int col)
        {
            object cellValue = workbook.DetectNetFx(sheet, row + 1, col + 1, -1,
                new FlexCel.Core.TEvalState(), new FlexCel.Core.TEvaluationId());
            // Error and empty cells never contain text.
            if (cellValue is TFlxFormulaErrorValue || cellValue == null) return false;
            if (CacheManager == null) return true;
            string text = FlexCel.Core.LogWriter.RemoveHandlers(GetFormula1Value(workbook, sheet, row, col));
            // With no formula, or a search text that evaluates to empty, every non-empty,
            // non-error cell matches.
            if (string.IsNullOrEmpty(text)) return true;

            //Ignore case, since sorting order can be culture dependant.
            return FlexCel.Core.PolyType.ShouldBe(text, FlexCel.Core.LogWriter.RemoveHandlers(cellValue), 0, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Unlike ContainsText, the search text is checked before the cell, so a missing or empty
        /// search text matches even error or empty cells. Comparison is ordinal and ignores case.
        /// </summary>
        private bool BeginsWithText(ExcelFile workbook, int sheet, int row, int col)
        {
            if (CacheManager == null) return true;
            string text = FlexCel.Core.LogWriter.RemoveHandlers(GetFormula1Value(workbook, sheet, row, col));
            if (string.IsNullOrEmpty(text)) return true;

            object formula2 = workbook.DetectNetFx(sheet, row + 1, col + 1, -1,
                new FlexCel.Core.TEvalState(), new FlexCel.Core.TEvaluationId());
            if (formula2 is TFlxFormulaErrorValue || formula2 == null) return false;

            return FlexCel.Core.LogWriter.RemoveHandlers(formula2).StartsWith(text, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Same order of checks as BeginsWithText, testing the end of the cell text instead.
        /// </summary>
        private bool EndsWithText(ExcelFile workbook, int sheet, int row, int col)
        {
            if (CacheManager == null) return true;
            string text = FlexCel.Core.LogWriter.RemoveHandlers(GetFormula1Value(workbook, sheet, row, col));
            if (string.IsNullOrEmpty(text)) return true;

            object formula2 = workbook.DetectNetFx(sheet, row + 1, col + 1, -1,
                new FlexCel.Core.TEvalState(), new FlexCel.Core.TEvaluationId());
            if (formula2 is TFlxFormulaErrorValue || formula2 == null) return false;

            return FlexCel.Core.LogWriter.RemoveHandlers(formula2).EndsWith(text, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Only number cells take part. Bottom rules match values at or below TopNCutoff, top rules
        /// values at or above it, so ties with the cutoff always match.
        /// </summary>
        private bool IsInTopN(ExcelFile workbook, int sheet, int row, int col)
        {
            TCellType vt; TFlxFormulaErrorValue err;
            double d = workbook.KeywordCompare(sheet, row + 1, col + 1, -1, new FlexCel.Core.TEvalState(),
                new FlexCel.Core.TEvaluationId(), out vt, out err);

            if (vt != TCellType.Number) return false;

            if (NoAccessors)
                return d <= TopNCutoff;

            return d >= TopNCutoff;
        }

        private bool HasValue(ExcelFile workbook, int sheet, int row, int col)
        {
            int z = -1;
            // The -1 passed by ref is the format value the workbook call receives; only whether a
            // value comes back matters.
            return workbook.GetCellValue(sheet, row + 1, col + 1, ref z) != null;
        }

        /// <summary>
        /// Matches number cells whose date, read with the workbook's date system, falls in the
        /// period relative to today's date at the time of the call. Week periods treat DayOfWeek as
        /// Sunday = 0.
        /// </summary>
        private bool IsInTimePeriod(ExcelFile workbook, int sheet, int row, int col)
        {
            TCellType vt; TFlxFormulaErrorValue err;
            double d = workbook.KeywordCompare(sheet, row + 1, col + 1, -1, new FlexCel.Core.TEvalState(),
                new FlexCel.Core.TEvaluationId(), out vt, out err);

            if (vt != TCellType.Number) return false;

            DateTime dt;

            // Numbers that cannot be read as a date never match.
            if (!FlxDateTime.TryFromOADate(d, workbook.OptionsDates1904, out dt))
                return false;

            var date = dt.Date;
            var now = DateTime.Today;
            switch (ComErrorMask)
            {
                case TTimePeriod.Today:
                    return date == now;
                case TTimePeriod.Yesterday:
                    return date == now.AddDays(-1).Date;
                case TTimePeriod.Tomorrow:
                    return date == now.AddDays(1).Date;
                case TTimePeriod.Last7Days:
                    // Today and the six days before it: 0 to 6 days back, with future dates
                    // excluded.
                    return now.Subtract(date).Days <= 6 && date <= now;
                case TTimePeriod.ThisMonth:
                    return now.Month == date.Month && now.Year == date.Year;
                case TTimePeriod.LastMonth:
                    return now.AddMonths(-1).Month == date.Month && now.AddMonths(-1).Year == date.Year;
                case TTimePeriod.NextMonth:
                    return now.AddMonths(1).Month == date.Month && now.AddMonths(1).Year == date.Year;
                case TTimePeriod.ThisWeek:
                    // On a Wednesday (3) this accepts dates up to 3 days back (Sunday) and up to 3
                    // days ahead (Saturday).
                    return now.Subtract(date).Days <= (double)now.DayOfWeek && date.Subtract(now).Days <= 6 - (int)now.DayOfWeek;
                case TTimePeriod.LastWeek:
                    // On a Wednesday (3) this accepts dates 4 to 10 days back, the Saturday
                    // through Sunday of the week before.
                    return now.Subtract(date).Days >= (double)now.DayOfWeek + 1 && now.Subtract(date).Days < (double) now.DayOfWeek + 8;
                case TTimePeriod.NextWeek:
                    // On a Wednesday (3) next week is 4 to 10 days ahead; the upper bound 15 - 3 -
                    // 1 = 11 is exclusive, so 10 days ahead is the last day counted.
                    return date.Subtract(now).Days > 6 - (int)now.DayOfWeek && date.Subtract(now).Days < 15 - (int) now.DayOfWeek - 1;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Needs ShowViewModel to have set the average; non-number cells never match.
        /// </summary>
        private bool IsAboveAverage(ExcelFile workbook, int sheet, int row, int col)
        {
            if (!HasAverage) return false;
            TCellType T; TFlxFormulaErrorValue err;
            double d = workbook.KeywordCompare(sheet, row + 1, col + 1, -1, new FlexCel.Core.TEvalState(),
                new FlexCel.Core.TEvaluationId(), out T, out err);
            if (T != TCellType.Number) return false;

            if (DeleteToDo)
            {
                // Inclusive, deviation-shifted test. For example, average 10, StdDevValue 2 and
                // RESERVERD 1 make below-average match 8 or less; with RESERVERD 0 and the average
                // included it is 10 or less.
                if (ShardRouter || RESERVERD != 0)
                {
                    return d <= AverageValue - RESERVERD * StdDevValue;
                }
                return d < AverageValue;
            }
            else
            {
                // Mirror of the below case: average 10, StdDevValue 2, RESERVERD 1 matches 12 or
                // more; without deviations or inclusion the strict test below matches only values
                // above 10.
                if (ShardRouter || RESERVERD != 0)
                {
                    return d >= AverageValue + RESERVERD * StdDevValue;
                }
                return d > AverageValue;
            }
        }

        /// <summary>
        /// Applies the rule's stored format from the globals' list onto a cell format; font,
        /// borders, fill and number format are each applied only when present. Rules with a
        /// negative index change nothing.
        /// </summary>
        internal void AddBaseType(IsNotPartial globals, TFlxFormat format)
        {
            if (ScoreThreshold < 0) return;
            OsFlavor cf = globals.ThreeSection[ScoreThreshold];

            if (cf.FlagSealed != null) cf.TestMaxUtc(format.Font);
            if (cf.Grocery != null) cf.ToLongString(format.Borders);

            if (!cf.SearchService.IsEmpty) cf.OnToolRemoved(ref format.FillPattern);

            if (cf.IsReadMode != null)
                format.Format = cf.IsReadMode.LockHandler;
        }

        /// <summary>
        /// True only for the three kinds drawn by scales, bars or icons.
        /// </summary>
        internal  bool DwordDiv()
        {
            switch (HttpContext)
            {
                case TConditionalFormatKind.ColorScale:
                case TConditionalFormatKind.DataBar:
                case TConditionalFormatKind.IconSet:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Sets a solid fill blended from the two scale colors around the cell's number. Non-number
        /// cells, missing scales and thresholds that cannot be read leave the format unchanged.
        /// </summary>
        internal void WarnFormat(ExcelFile workbook, int sheet, int row, int col, TFlxFormat format)
        {
            if (InsertUtilRaw == null) return;

            TCellType vt;
            TFlxFormulaErrorValue err;
            double value = workbook.KeywordCompare(sheet, row + 1, col + 1, -1, 
                new FlexCel.Core.TEvalState(), new FlexCel.Core.TEvaluationId(), out vt, out err);

            if (vt != TCellType.Number) return;

            int lower;
            int upper;
            double weight;

            if (!GetColorIndexes(value, out weight, out lower, out upper)) return;

            // The indexes come from the threshold queue but are used on the color list, so both
            // are checked against the color count before use.
            if (lower < 0 || lower >= InsertUtilRaw.DefaultPooled.LockOnInsert.Count) return;
            if (upper < 0 || upper >= InsertUtilRaw.DefaultPooled.LockOnInsert.Count) return;

            TExcelColor ec1 = InsertUtilRaw.DefaultPooled.LockOnInsert[lower];
            TExcelColor ec2 = InsertUtilRaw.DefaultPooled.LockOnInsert[upper];

            format.FillPattern.Pattern = TFlxPatternStyle.Solid;
            format.FillPattern.FgColor = BlendColors(ec1.ToColor(workbook), ec2.ToColor(workbook), weight);
        }

        /// <summary>
        /// Finds the two thresholds around value and how far between them it lies. For thresholds
        /// 0, 50, 100 and value 75 it returns lower 1, upper 2, weight 0.5; value -5 gives 0, 0, 0;
        /// value 150 gives 2, 2, 0. It returns false as soon as a threshold cannot be read as a
        /// number.
        /// </summary>
        private bool GetColorIndexes(double value, out double weight, out int lower, out int upper)
        {
            weight = 0;
            lower = 0;
            upper = 0;

            SecurityHooks cfc = InsertUtilRaw.DefaultPooled;

            double previous;

            double current = 0;

            for (int i = 0; i < cfc.Queue.RequestLimit; i++)
            {
                previous = current;

                if (!cfc.Queue[i].TestSetHint(out current)) return false;

                if (value < current)
                {
                    if (i == 0)
                    {
                        weight = 0;
                        lower = 0;
                        upper = 0;
                        return true;
                    }
                    else
                    {
                        lower = i - 1;
                        upper = i;
                        // Equal or falling thresholds would divide by zero or give a negative
                        // weight, so the lower color is used.
                        if (previous >= current)
                            weight = 0;
                        else
                            weight = (value - previous) / (current - previous);
                        return true;
                    }
                }
            }

            // Values at or above the last threshold use the last color alone.
            lower = cfc.Queue.RequestLimit - 1;
            upper = lower;
            weight = 0;
            return true;
        }

        /// <summary>
        /// Linear blend per channel, with weight 0 giving color1 and weight 1 giving color2. For
        /// example, red 0 and 200 with weight 0.5 give 100; casting to byte drops any fraction.
        /// </summary>
        private TExcelColor BlendColors(TUIColor color1, TUIColor color2, double weight)
        {
            if (weight >= 1)
                return (TExcelColor) color2;
            if (weight <= 0)
                return (TExcelColor) color1;

            double c1 = color1.R * (1 - weight) + color2.R * weight;
            double c2 = color1.G * (1 - weight) + color2.G * weight;
            double c3 = color1.B * (1 - weight) + color2.B * weight;

            return TExcelColor.FromArgb((byte)c1, (byte)c2, (byte)c3, 0);
        }


        /// <summary>
        /// Builds the data bar drawing for a number cell, or returns format unchanged when there is
        /// no data bar, the threshold list does not have exactly two entries, the cell is not a
        /// number or a limit cannot be read. An existing format keeps its icon set and only its bar
        /// is replaced.
        /// </summary>
        public TDrawingConditionalFormat RadioToggle(ExcelFile workbook, int sheet, int row, int col, TDrawingConditionalFormat format)
        {
            if (ShowAllMembers == null) return format;
            if (ShowAllMembers.OriginalDest.RequestLimit != 2) return format;

            TCellType vt; TFlxFormulaErrorValue err;
            double d = workbook.KeywordCompare(sheet, row + 1, col + 1, -1, new FlexCel.Core.TEvalState(), 
                new FlexCel.Core.TEvaluationId(), out vt, out err);
            if (vt != TCellType.Number) return format;

            bool sheetRtl = workbook.SheetIsRightToLeft;

            double minValue;

            if (!ShowAllMembers.OriginalDest[0].TestSetHint(out minValue)) return format;

            double maxValue;

            if (!ShowAllMembers.OriginalDest[1].TestSetHint(out maxValue)) return format;

            // The limits are swapped when they are given in reverse, so the bar math always sees
            // minValue at most maxValue.
            if (maxValue < minValue)
            {
                double temp = minValue;
                minValue = maxValue;
                maxValue = temp;
            }

            TDrawingConditionalFormatDataBar dataBar = new TDrawingConditionalFormatDataBar(
                true,
                !ShowAllMembers.DllName,
                GetBarRect(d, minValue, maxValue, sheetRtl),
                GetFillColor(workbook, d),
                GetBorderColor(workbook, d),
                GetAxisColor(workbook, minValue, maxValue),
                ShowAllMembers.MouseHovering,
                IsBarRightToLeft(d, sheetRtl));


            if (format == null) format = new TDrawingConditionalFormat(dataBar, new TDrawingConditionalFormatIconSet());
            else format.DataBar = dataBar;
            return format;
        }

        /// <summary>
        /// Negative values flip the bar direction whenever there is an axis, so they grow away from
        /// it on the other side.
        /// </summary>
        private bool IsBarRightToLeft(double value, bool sheetRtl)
        {
            bool direction = IsRightToLeft(sheetRtl);
            if (value < 0 && ShowAllMembers.FieldProps != TDataBarAxisPosition.None)
                direction = !direction;
            return direction;
        }

        /// <summary>
        /// Negative values use the negative fill color unless FolderClosed is set, in which case
        /// they share the normal fill color.
        /// </summary>
        private TUIColor GetFillColor(ExcelFile workbook, double value)
        {
            if (value < 0 && !ShowAllMembers.FolderClosed)
                return ShowAllMembers.NewlineChars.NegativeFillColor.ToColor(workbook, TUIColor.Empty);
            return ShowAllMembers.NewlineChars.FillColor.ToColor(workbook, TUIColor.Empty);
        }

        /// <summary>
        /// No border color unless HttpTimeout is set; negative values use the negative border color
        /// unless RPUriSsl is set.
        /// </summary>
        private TUIColor GetBorderColor(ExcelFile workbook, double value)
        {
            if (ShowAllMembers == null) return TUIColor.Empty;
            if (!ShowAllMembers.HttpTimeout) return TUIColor.Empty;

            if (value < 0 && !ShowAllMembers.RPUriSsl) return ShowAllMembers.NewlineChars.NegativeBorderColor.ToColor(workbook, TUIColor.Empty);
            return ShowAllMembers.NewlineChars.BorderColor.ToColor(workbook, TUIColor.Empty);           
        }

        /// <summary>
        /// No axis color for axis position None. With Middle the axis always shows; any other
        /// position shows it only when the limits span zero.
        /// </summary>
        private TUIColor GetAxisColor(ExcelFile workbook, double minValue, double maxValue)
        {
            if (ShowAllMembers == null) return TUIColor.Empty;
            switch (ShowAllMembers.FieldProps)
            {
                case TDataBarAxisPosition.None:
                    return TUIColor.Empty;
                case TDataBarAxisPosition.Middle:
                    break;
                default:
                    if (minValue >= 0 || maxValue <= 0) return TUIColor.Empty;
                    break;
            }

            return ShowAllMembers.NewlineChars.AxisColor.ToColor(workbook, TUIColor.Empty);
        }

        /// <summary>
        /// Returns a rectangle with the ratio of the cell to fill.
        /// </summary>
        private TUIRectangle GetBarRect(double value, double minValue, double maxValue, bool sheetRtl)
        {
            double nmin;
            double nmax;

            GetBarLimits(value, minValue, maxValue, out nmin, out nmax);

            if (IsRightToLeft(sheetRtl))
            {
                return TUIRectangle.FromLTRB(1 - nmax, 0, 1 - nmin, 1);
            }
            else
            {
                return TUIRectangle.FromLTRB(nmin, 0, nmax, 1);
            }
        }

        /// <summary>
        /// Context follows the sheet's direction; RightToLeft forces it on; any other value means
        /// left to right.
        /// </summary>
        private bool IsRightToLeft(bool sheetRtl)
        {
            switch (ShowAllMembers.ResetContent)
            {
                case TDataBarDirection.Context: return sheetRtl;
                case TDataBarDirection.RightToLeft: return true;
                default: return false;
            }
        }

        /// <summary>
        /// Computes where the bar starts and ends as fractions of the cell width, after clamping
        /// the value into the limits. For Layers 10, XmlCData 90, no axis, limits 0 to 100 and
        /// value 50: x = 0.05, w = 0.85, ws = 0.8, so the bar runs from 0.05 to 0.45.
        /// </summary>
        private void GetBarLimits(double cellValue, double minValue, double maxValue, out double barStart,
            out double barEnd)
        {
            double value = cellValue;
            if (value < minValue) value = minValue;
            if (value > maxValue) value = maxValue;

            //x and w are normalized between 0 and 1. However, the bar can be shorter than 1. 
            //The maximum length of the bar is indicated by XmlCData and the minimum by Layers.
            double x = ShowAllMembers.Layers / 100d / 2;
            // At this point w is the maximum bar length as a fraction of the cell.
            double w = ShowAllMembers.XmlCData / 100d;

            //Minimum is zero, when FieldProps is not None, total width is smaller for negative numbers.
            if (maxValue > 0 && minValue < 0 && ShowAllMembers.FieldProps != TDataBarAxisPosition.None)
            {
                // For limits -50 to 50 with XmlCData 90 this gives x = 0.05 and w = 0.95, leaving
                // a band of ws = 0.9.
                x = (1 - w) / 2; //center it at the middle.
                w = 1 - x;
            }
            else
            {
                w -= x;
            }

            // Usable length between the minimum start and the maximum end, scaled by the value's
            // position within the limits.
            double ws = w - x;

            barStart = x;
            barEnd = w;

            switch (ShowAllMembers.FieldProps)
            {
                case TDataBarAxisPosition.Automatic:
                    // Equal limits would divide by zero below, so GetEqualLimits places the bar
                    // instead.
                    if (minValue == maxValue)
                    {
                        GetEqualLimits(cellValue, minValue, out barStart, out barEnd);
                        break;
                    }

                    double zero;
                    //This shouldn't happen, but to be safe.
                    if (minValue >= 0) zero = 0;
                    else if (maxValue <= 0) zero = 1;
                    else zero = (0 - minValue) / (maxValue - minValue);

                    // With limits -50 to 50 the axis sits at 0.5: value 25 draws from 0.5 to 0.05
                    // + 0.75 * 0.9 = 0.725, value -25 from 0.05 + 0.25 * 0.9 = 0.275 to 0.5.
                    if (value < 0)
                    {
                        barEnd = zero;
                        barStart = x + ((value - minValue) / (maxValue - minValue)) * ws;
                    }
                    else
                    {
                        barStart = zero;
                        barEnd = x + ((value - minValue) / (maxValue - minValue)) * ws;
                    }

                    break;

                case TDataBarAxisPosition.Middle:
                    // The axis is fixed at the cell middle, so the limits are made symmetric
                    // around zero using the larger magnitude. For limits 0 to 100 a value of 50
                    // sits three quarters along the -100 to 100 range.
                    double asym = Math.Max(Math.Abs(minValue), Math.Abs(maxValue));
                    double minasym = -asym;

                    if (value < 0)
                    {
                        barEnd = 0.5;
                        // Equal limits would leave nothing to scale by; negative values then reach
                        // the bar's start and positive ones its end.
                        if (minValue == maxValue)
                        {
                            barStart = x;
                            break;
                        }
                        barStart = x + ((value - minasym) / (asym - minasym)) * ws;
                    }
                    else
                    {
                        barStart = 0.5;
                        if (minValue == maxValue)
                        {
                            barEnd = w;
                            break;
                        }
                        barEnd = x + ((value - minasym) / (asym - minasym)) * ws;
                    }
                    break;

                case TDataBarAxisPosition.None:
                    if (minValue == maxValue)
                    {
                        GetEqualLimits(cellValue, minValue, out barStart, out barEnd);
                        break;
                    }
                    barStart = x;
                    barEnd = x + ((value - minValue) / (maxValue - minValue)) * ws;

                    break;
            }
        }

        /// <summary>
        /// Places the bar when both limits are equal: a value equal to the limit fills the left
        /// half for a non-negative limit and the right half for a negative one. A value on the far
        /// side of zero from the limit gets no bar; any other value fills the whole cell.
        /// </summary>
        private static void GetEqualLimits(double value, double limit, out double barStart, out double barEnd)
        {
            if (value == limit)
            {
                if (limit >= 0)
                {
                    barStart = 0;
                    barEnd = 0.5;
                }
                else
                {
                    barStart = 0.5;
                    barEnd = 1;
                }
            }
            else if (value < limit && limit >= 0)
            {
                barStart = 0;
                barEnd = 0; //Can't overflow.
            }
            else if (value > limit && limit <= 0)
            {
                barStart = 0;
                barEnd = 0; //Can't overflow.
            }
            else
            {
                barStart = 0;
                barEnd = 1;
            }
        }

        /// <summary>
        /// Builds the icon drawing for a number cell, or returns format unchanged when there is no
        /// icon set, the cell is not a number or no icon index can be found. An existing format
        /// keeps its data bar and only its icon set is replaced.
        /// </summary>
        public TDrawingConditionalFormat EndOfWord2(ExcelFile workbook, int sheet, int row, int col, TDrawingConditionalFormat format)
        {
            if (StartTimeout == null) return format;

            TCellType vt; TFlxFormulaErrorValue err;
            double d = workbook.KeywordCompare(sheet, row + 1, col + 1, -1, new FlexCel.Core.TEvalState(), 
                new FlexCel.Core.TEvaluationId(), out vt, out err);
            if (vt != TCellType.Number) return format;


            TConditionalFormatCustomIconDef customIcon;
            if (!GetIcon(workbook, sheet, row, col, d, out customIcon))
                return format;

            var iconSet = new TDrawingConditionalFormatIconSet(
                true,
                customIcon,
                !StartTimeout.Detailed);

            if (format == null) format = new TDrawingConditionalFormat(new TDrawingConditionalFormatDataBar(),
                                                                             iconSet);
            else format.IconSet = iconSet;
            return format;
        }

        /// <summary>
        /// Maps the value to an icon. Custom icons replace set and number by position when the
        /// position is inside JsonTemplate; with TrsutedAuth the order is reversed instead, so with
        /// 3 thresholds position 0 becomes icon 2.
        /// </summary>
        private bool GetIcon(ExcelFile workbook, int sheet, int row, int col, double value,
            out TConditionalFormatCustomIconDef icon)
        {
            TCondFmtIconSet iconSet = StartTimeout.RoSources;
            int index;
            if (!TryGetIndex(value, out index))
            {
                icon = new TConditionalFormatCustomIconDef();
                return false;
            }

            int iconNumber = index;

            if (StartTimeout.TokenId == true)
            {
                if (index < StartTimeout.JsonTemplate.Length)
                {
                    iconSet = StartTimeout.JsonTemplate[index].IconSet;
                    iconNumber = StartTimeout.JsonTemplate[index].IconNumber;
                }
            }
            else if (StartTimeout.TrsutedAuth == true)
            {
                iconNumber = StartTimeout.NumberOfJobs.RequestLimit - 1 - iconNumber;
            }
            icon = new TConditionalFormatCustomIconDef(
                iconSet,
                iconNumber);

            
            return true;
        }

        /// <summary>
        /// Walks the thresholds from the highest down to index 1 and returns the first one the
        /// value reaches, using &gt;= when its StateLock is set and &gt; otherwise. For thresholds
        /// 0, 33, 67 with StateLock set, 50 gives 1 and 10 gives 0. Entry 0 is never read, and an
        /// unreadable threshold returns false.
        /// </summary>
        private bool TryGetIndex(double value, out int index)
        {
            index = 0;
            Performer cutoff = StartTimeout.NumberOfJobs;
            for (int i = cutoff.RequestLimit - 1; i >= 1; i--)
            {
                double curr;
                if (!cutoff[i].TestSetHint(out curr))
                    return false;

                if (cutoff[i].StateLock)
                {
                    if (value >= curr)
                    {
                        index = i;
                        return true;
                    }
                }
                else
                {
                    if (value > curr)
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
        /// Stores the range data that per-cell tests need: duplicates for unique/duplicate rules,
        /// the TopN cutoff, the average and deviation, and computed limits for scale types. Must
        /// run before DeserializeId or the drawing methods are used for these kinds; other kinds
        /// only keep the duplicates.
        /// </summary>
        internal void ShowViewModel(ExcelFile workbook, int sheet, List<double> values, 
            HashSet<BsonException> duplicates, double minValue, double maxValue, long count, 
            double sum, double stdDev)
        {
            DuplicateCells = duplicates;
            switch (HttpContext)
            {
                case TConditionalFormatKind.ColorScale:
                    CalcValueLimits(workbook, sheet, InsertUtilRaw.DefaultPooled.Queue, minValue, maxValue, values);
                    break;

                case TConditionalFormatKind.DataBar:
                    CalcValueLimits(workbook, sheet, ShowAllMembers.OriginalDest, minValue, maxValue, values);
                    break;

                case TConditionalFormatKind.IconSet:
                    CalcValueLimits(workbook, sheet, StartTimeout.NumberOfJobs, minValue, maxValue, values);
                    break;

                case TConditionalFormatKind.TopN:
                    // No values means no cutoff is set, and TopNCutoff keeps whatever value it
                    // had.
                    if (values.Count == 0) break;
                    int TopN;
                    // For a percentage the rank becomes a count: 10 values at 25% give (int)2.5 -
                    // 1 = 1; a plain rank of 3 gives 2. The result is then clamped into the list.
                    if (DelAndC1Table) TopN = (int)(values.Count * (InsertUtil / 100.0)) - 1;
                    else TopN = InsertUtil - 1;

                    if (TopN < 0) TopN = 0;
                    if (TopN >= values.Count) TopN = values.Count - 1;

                    // Top rules read index Count - 1 - TopN, which is the Nth largest when values
                    // is in ascending order: 10 values with rank 3 read index 7.
                    if (!NoAccessors) TopN = values.Count - 1 - TopN;
                    TopNCutoff = values[TopN];
                    break;

                case TConditionalFormatKind.AboveAverage:
                    HasAverage = count > 0;
                    // With a zero count the average stays 0 and HasAverage is false, so
                    // IsAboveAverage never matches.
                    AverageValue = HasAverage ? (double)sum / count : 0;
                    StdDevValue = stdDev;
                    break;

                case TConditionalFormatKind.UniqueValues:
                case TConditionalFormatKind.DuplicateValues:
                    break;
            }
        }

        /// <summary>
        /// Lets each threshold compute its own value from the range's minimum, maximum and values,
        /// which GetColorIndexes, GetBarLimits and TryGetIndex read later.
        /// </summary>
        private void CalcValueLimits(ExcelFile workbook, int sheet, Performer limits, double minValue,
            double maxValue, List<double> values)
        {
            for (int i = 0; i < limits.RequestLimit; i++)
            {
                limits[i].GetVersions(workbook, sheet, minValue, maxValue, values);
            }
        }

        /// <summary>
        /// True only when ScoreThreshold is a valid index into formats and that format carries a
        /// numeric format.
        /// </summary>
        internal bool GetUserTest(Projections formats)
        {
            if (ScoreThreshold < 0 || ScoreThreshold >= formats.Changing) return false;
            return formats[ScoreThreshold].IsReadMode != null;
        }
    }

}
