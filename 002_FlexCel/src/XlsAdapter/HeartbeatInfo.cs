/*
 * Keeps one conditional-format rule in a workbook-side form: its kind, priority, stop-if-true
 * flag, an index into a shared format list, up to two parsed formulas and the settings for its
 * kind. OnesComplement builds it from a public TConditionalFormatRule and registers the rule's
 * format through AddFormat. ReadModule turns it back into a public rule and copies the format in
 * with ApplyFormat. To paint cells, RunXap first stores values gathered over the whole range, and
 * then GetDTToken, CancelOrder, UploadFields, PerformSearch and MakeSingular decide on the match,
 * the format, the color-scale fill, the data bar and the icon. Other methods shift, rewrite or
 * copy every formula the rule owns, including the threshold formulas inside the data bar, icon set
 * and color scale settings.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Instances sort by priority through CompareTo, so a sorted list runs from the lowest KeyStore
    /// value to the highest.
    /// </summary>
    internal class HeartbeatInfo: IComparable<HeartbeatInfo>
    {
        /// <summary>
        /// Kind of rule. Every dispatching switch below reads it, and NestedArray copies only
        /// between instances of equal kind.
        /// </summary>
        public TConditionalFormatKind MapSize;
        /// <summary>
        /// Index into tagger.Broadcast of the rule's registered format. It is -1 for the color
        /// scales, data bars and icon sets built by OnesComplement, and ApplyFormat, CancelOrder
        /// and SetSortMode skip negative values.
        /// </summary>
        public int StatCount;
        /// <summary>
        /// Priority. It is the only key CompareTo uses, and it is passed back into every rule
        /// ReadModule rebuilds.
        /// </summary>
        public int KeyStore;
        /// <summary>
        /// Stop-if-true flag. ReadModule passes it to every rule kind it builds except color
        /// scales, data bars and icon sets.
        /// </summary>
        public bool FoundIssues;
        /// <summary>
        /// Data bar settings. Only the data bar constructor sets this field, and ToString2 replaces
        /// it on its copy; the drawing helpers from PerformSearch down read it.
        /// </summary>
        public TokenHelpers NoneTask;
        /// <summary>
        /// Icon set settings. Only the icon set constructor sets this field; FindIconIndex and
        /// GetIconDef read its thresholds and custom icons.
        /// </summary>
        public SyncAction WebBrowser1;
        /// <summary>
        /// Color scale settings. Its WrittenPos holds the thresholds (Telescope) and the colors
        /// (StreamDeleter) that UploadFields blends.
        /// </summary>
        public SensorInfo WeekdayDate;
        /// <summary>
        /// First parsed formula, or null when the source text was null or empty. The plain-text
        /// constructor stores a single literal token here instead.
        /// </summary>
        public ReadAllEvents Fileid;
        /// <summary>
        /// Second parsed formula. Only CellIs rules read it, through EvalFormula2 and BuildObject,
        /// and it is null when absent.
        /// </summary>
        public ReadAllEvents Payload;
        /// <summary>
        /// Comparison operator that EvalCellIs switches on. Only the CellIs constructor sets it.
        /// </summary>
        public TConditionType InvalidAmount;
        /// <summary>
        /// TopN settings: InXmlMode selects bottom items, NewIdentity makes FtCreationTime a
        /// percentage, and FtCreationTime is the rank.
        /// </summary>
        public bool InXmlMode;
        public bool NewIdentity;
        public int FtCreationTime;
        /// <summary>
        /// Time period that EvalTimePeriod tests; only the time-period constructor sets it.
        /// </summary>
        public TTimePeriod Parents;
        /// <summary>
        /// Above-average settings: BlobClient selects below-average, OldPosition includes the mean
        /// itself, and Column is the number of standard deviations.
        /// </summary>
        public bool BlobClient;
        public bool OldPosition;
        public int Column;
        /// <summary>
        /// Readonly, so only constructors set it, through SpecifiedTest's ref argument. Once it is
        /// true it stays true, and it makes GetInt64 return true for any kind.
        /// </summary>
        private readonly bool HasSpecialFormula;
        /// <summary>
        /// Name given to the constructors; OnesComplement passes an empty string for every kind.
        /// </summary>
        internal string DbConfig;
        /// <summary>
        /// Range-wide results that RunXap fills: TopNLimit for TopN, and HasValues, AverageValue
        /// and StdDevValue for above-average rules. Until RunXap runs they keep their defaults, so
        /// EvalTopN compares with 0 and EvalAboveAverage matches nothing.
        /// </summary>
        private double TopNLimit;
        private double AverageValue;
        private bool HasValues;
        private double StdDevValue;
        /// <summary>
        /// Cells that RunXap marks as duplicates. The caller's set is stored by reference, not
        /// copied, and while the field is null UniqueValues and DuplicateValues match no cell.
        /// </summary>
        [Borrower]
        private HashSet<DomainBase> DuplicatedCells;

        /// <summary>
        /// Every other constructor chains to this one, so kind, name, format index, priority and
        /// stop-if-true are always set. Fields for other kinds keep their defaults.
        /// </summary>
        public HeartbeatInfo(TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue)
        {
            MapSize = kind;
            DbConfig = name;
            StatCount = formatIndex;
            KeyStore = priority;
            FoundIssues = stopIfTrue;
        }

        /// <summary>
        /// Parses both formula texts at the same row and column. An empty formula2 leaves Payload
        /// null, which is what Expression rules get from OnesComplement.
        /// </summary>
        public HeartbeatInfo(ExcelFile workbook, TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue, string formula1, string formula2, int row, int col, bool addFormulaStart)
            : this(kind, name, formatIndex, priority, stopIfTrue)
        {
            // Both calls share HasSpecialFormula by ref. SpecifiedTest can only switch it on, so
            // either formula alone is enough to flag the rule.
            Fileid = SpecifiedTest(workbook, formula1, row, col, addFormulaStart, ref HasSpecialFormula);
            Payload = SpecifiedTest(workbook, formula2, row, col, addFormulaStart, ref HasSpecialFormula);
        }

        /// <summary>
        /// CellIs form: the two-formula constructor runs first, and only then is the comparison
        /// type stored.
        /// </summary>
        public HeartbeatInfo(ExcelFile workbook, TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue, TConditionType conditionType, string formula1, string formula2, int row, int col, bool addFormulaStart)
            : this(workbook, kind, name, formatIndex, priority, stopIfTrue, formula1, formula2, row, col, addFormulaStart)
        {
            InvalidAmount = conditionType;
        }

        /// <summary>
        /// The color scale, data bar and icon set constructors each parse one formula into Fileid
        /// and keep only their own settings object; the other two settings fields stay null.
        /// </summary>
        public HeartbeatInfo(ExcelFile workbook, TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue, string formula, SensorInfo colorScale, int row, int col, bool addFormulaStart)
            : this(kind, name, formatIndex, priority, stopIfTrue)
        {
            Fileid = SpecifiedTest(workbook, formula, row, col, addFormulaStart, ref HasSpecialFormula);
            WeekdayDate = colorScale;
        }

        public HeartbeatInfo(ExcelFile workbook, TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue, string formula, TokenHelpers dataBar, int row, int col, bool addFormulaStart)
            : this(kind, name, formatIndex, priority, stopIfTrue)
        {
            Fileid = SpecifiedTest(workbook, formula, row, col, addFormulaStart, ref HasSpecialFormula);
            NoneTask = dataBar;
        }

        public HeartbeatInfo(ExcelFile workbook, TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue, string formula, SyncAction iconSet, int row, int col, bool addFormulaStart)
            : this(kind, name, formatIndex, priority, stopIfTrue)
        {
            Fileid = SpecifiedTest(workbook, formula, row, col, addFormulaStart, ref HasSpecialFormula);
            WebBrowser1 = iconSet;
        }

        /// <summary>
        /// The rank counts items, or percent of the values when isPercent is set. RunXap turns it
        /// into TopNLimit.
        /// </summary>
        public HeartbeatInfo(TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue, int rank, bool isBottom, bool isPercent)
            : this(kind, name, formatIndex, priority, stopIfTrue)
        {
            FtCreationTime = rank;
            InXmlMode = isBottom;
            NewIdentity = isPercent;
        }

        /// <summary>
        /// Text rules. With isPlainText set, the text is wrapped in one literal StubHandler token
        /// instead of being parsed, so Ruleset can later return it unchanged.
        /// </summary>
        public HeartbeatInfo(ExcelFile workbook, TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue, string text, int row, int col, bool addFormulaStart, bool isPlainText)
            : this(kind, name, formatIndex, priority, stopIfTrue)
        {
            if (isPlainText)
            {
                Fileid = new ReadAllEvents(new Matcher[] { new StubHandler(text, text, true) });
                return;
            }
            Fileid = SpecifiedTest(workbook, text, row, col, addFormulaStart, ref HasSpecialFormula);
        }

        public HeartbeatInfo(TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue, TTimePeriod timePeriod)
            : this(kind, name, formatIndex, priority, stopIfTrue)
        {
            Parents = timePeriod;
        }

        /// <summary>
        /// stdDev counts standard deviations for EvalAboveAverage. A value of zero with
        /// includeAverage false gives a strict comparison with the mean.
        /// </summary>
        public HeartbeatInfo(TConditionalFormatKind kind, string name, int formatIndex, int priority, bool stopIfTrue, bool isBelowAverage, bool includeAverage, int stdDev)
            : this(kind, name, formatIndex, priority, stopIfTrue)
        {
            BlobClient = isBelowAverage;
            OldPosition = includeAverage;
            Column = stdDev;
        }

        /// <summary>
        /// Builds the internal form of a public rule. It casts cf to the class its Kind implies,
        /// registers the format definition through AddFormat to get StatCount, and parses formulas
        /// at row 0, column 0 without a start token. A cf whose class does not match its Kind
        /// throws InvalidCastException at the cast.
        /// </summary>
        public static HeartbeatInfo OnesComplement(TConditionalFormatRule cf, ExcelFile workbook, AsyncTagger taggers)
        {
            switch (cf.Kind)
            {
                case TConditionalFormatKind.Expression:
                        TConditionalExpressionRule x = (TConditionalExpressionRule)cf;
                        // Expression rules have one formula, so the empty second text leaves
                        // Payload null.
                        return new HeartbeatInfo(workbook, cf.Kind, "", AddFormat(x.FormatDef, taggers), cf.Priority, cf.StopIfTrue, x.Formula, "", 0, 0, false);
                case TConditionalFormatKind.CellIs:
                    TConditionalCellIsRule c = (TConditionalCellIsRule)cf;
                    return new HeartbeatInfo(workbook, cf.Kind, "", AddFormat(c.FormatDef, taggers), cf.Priority, cf.StopIfTrue, c.ConditionType, c.Formula1, c.Formula2, 0, 0, false);
                case TConditionalFormatKind.ColorScale:
                    TConditionalColorScaleRule cs = (TConditionalColorScaleRule)cf;
                    // Color scales, data bars and icon sets register no format and use index -1.
                    // Their FormatDef, when present, becomes the matching settings object instead,
                    // and when it is null the settings field stays null.
                    SensorInfo csInfo = cs.FormatDef == null ? null: SensorInfo.GetILLabel(workbook, cs.FormatDef);
                    return new HeartbeatInfo(workbook, cf.Kind, "", -1, cf.Priority, cf.StopIfTrue, cs.Formula, csInfo, 0, 0, false);
                case TConditionalFormatKind.DataBar:
                    TConditionalDataBarRule db = (TConditionalDataBarRule)cf;
                    TokenHelpers dbInfo = db.FormatDef == null ? null: TokenHelpers.IsComAttribute(workbook, db.FormatDef);
                    return new HeartbeatInfo(workbook, cf.Kind, "", -1, cf.Priority, cf.StopIfTrue, db.Formula, dbInfo, 0, 0, false);
                case TConditionalFormatKind.IconSet:
                    TConditionalIconSetRule ic = (TConditionalIconSetRule)cf;
                    SyncAction icInfo = ic.FormatDef == null ? null: SyncAction.AsArraySegment(workbook, ic.FormatDef);
                    return new HeartbeatInfo(workbook, cf.Kind, "", -1, cf.Priority, cf.StopIfTrue, ic.Formula, icInfo, 0, 0, false);
                case TConditionalFormatKind.TopN:
                    TConditionalTopNRule top = (TConditionalTopNRule)cf;
                    return new HeartbeatInfo(cf.Kind, "",  AddFormat(top.FormatDef, taggers), cf.Priority, cf.StopIfTrue, top.Rank, top.IsBottom, top.IsPercent);
                case TConditionalFormatKind.UniqueValues:
                case TConditionalFormatKind.DuplicateValues:
                    TConditionalFormatStandardDefRule u = (TConditionalFormatStandardDefRule)cf;
                    return new HeartbeatInfo(cf.Kind, "", AddFormat(u.FormatDef, taggers), cf.Priority, cf.StopIfTrue);
                case TConditionalFormatKind.ContainsText:
                case TConditionalFormatKind.NotContainsText:
                case TConditionalFormatKind.BeginsWith:
                case TConditionalFormatKind.EndsWith:
                    TConditionalBaseTextRule t = (TConditionalBaseTextRule)cf;
                    // The flag is true when the text is null or does not begin with the formula
                    // start token, and it is passed as isPlainText. So "abc" is kept as a literal,
                    // while text beginning with the token is parsed as a formula.
                    bool isFormula = t.Text == null || !t.Text.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula));
                    return new HeartbeatInfo(workbook, cf.Kind, "", AddFormat(t.FormatDef, taggers), cf.Priority, cf.StopIfTrue, t.Text, 0, 0, false, isFormula);
                case TConditionalFormatKind.ContainsBlanks:
                case TConditionalFormatKind.NotContainsBlanks:
                case TConditionalFormatKind.ContainsErrors:
                case TConditionalFormatKind.NotContainsErrors:
                    TConditionalFormatStandardDefRule std = (TConditionalFormatStandardDefRule)cf;
                    return new HeartbeatInfo(cf.Kind, "", AddFormat(std.FormatDef, taggers), cf.Priority, cf.StopIfTrue);
                case TConditionalFormatKind.TimePeriod:
                    TConditionalTimePeriodRule tp = (TConditionalTimePeriodRule)cf;
                    return new HeartbeatInfo(cf.Kind, "", AddFormat(tp.FormatDef, taggers), cf.Priority, cf.StopIfTrue, tp.TimePeriod);
                case TConditionalFormatKind.AboveAverage:
                    TConditionalAboveAverageRule aa = (TConditionalAboveAverageRule)cf;
                    return new HeartbeatInfo(cf.Kind, "", AddFormat(aa.FormatDef, taggers), cf.Priority, cf.StopIfTrue, aa.IsBelowAverage, aa.IncludeAverage, aa.StdDev);
                // An unknown kind is reported as ErrInvalidCF through PartialInvoker.BinaryGcd;
                // null is returned only if that call comes back.
                default: PartialInvoker.BinaryGcd(XlsErr.ErrInvalidCF, new object[0]); 
                    return null;
            }
		}

        /// <summary>
        /// Reverse of OnesComplement. It builds a public rule of the class MapSize names, turns the
        /// stored formulas back into text at row 0, column 0, and copies the registered format in
        /// with ApplyFormat. Color scales, data bars and icon sets instead hand the new rule to
        /// their settings object, which fills and returns it.
        /// </summary>
        internal TConditionalFormatRule ReadModule(ETaggedRequest request)
        {
            AsyncTagger cfs = request.ImageLoader;

            switch (MapSize)
            {
                case TConditionalFormatKind.Expression:
                    TConditionalExpressionRule x = new TConditionalExpressionRule(KeyStore, FoundIssues, GetNextRVA(request, 0, 0, false));
                    return ApplyFormat(cfs, x);

                case TConditionalFormatKind.CellIs:
                    // CellIs needs both texts: GetNextRVA gives Fileid and BuildObject gives
                    // Payload. A formula that is absent comes back as an empty string.
                    TConditionalCellIsRule c = new TConditionalCellIsRule(KeyStore, FoundIssues, InvalidAmount, GetNextRVA(request, 0, 0, false), BuildObject(request, 0, 0, false));
                    return ApplyFormat(cfs, c);

                case TConditionalFormatKind.ColorScale:
                    TConditionalColorScaleRule cs = new TConditionalColorScaleRule(KeyStore, GetNextRVA(request, 0, 0, false));
                    return WeekdayDate.FirstOrDefault(request, cs);         

                case TConditionalFormatKind.DataBar:
                    TConditionalDataBarRule db = new TConditionalDataBarRule(KeyStore, GetNextRVA(request, 0, 0, false));
                    return NoneTask.WriteMembers(request, db);

                case TConditionalFormatKind.IconSet:
                    TConditionalIconSetRule ic = new TConditionalIconSetRule(KeyStore, GetNextRVA(request, 0, 0, false));
                    return WebBrowser1.GetRoDataRVA(request, ic);

                case TConditionalFormatKind.TopN:
                    TConditionalTopNRule top = new TConditionalTopNRule(KeyStore, FoundIssues, FtCreationTime, InXmlMode, NewIdentity);
                    return ApplyFormat(cfs, top);

                case TConditionalFormatKind.UniqueValues:
                    TConditionalUniqueValuesRule uv = new TConditionalUniqueValuesRule(KeyStore, FoundIssues);
                    return ApplyFormat(cfs, uv);

                case TConditionalFormatKind.DuplicateValues:
                    TConditionalDuplicateValuesRule dv = new TConditionalDuplicateValuesRule(KeyStore, FoundIssues);
                    return ApplyFormat(cfs, dv);

                case TConditionalFormatKind.ContainsText:
                    TConditionalContainsTextRule tt = new TConditionalContainsTextRule(KeyStore, FoundIssues, Ruleset(request, 0, 0, false));
                    return ApplyFormat(cfs, tt);

                case TConditionalFormatKind.NotContainsText:
                    TConditionalNotContainsTextRule et = new TConditionalNotContainsTextRule(KeyStore,FoundIssues,Ruleset(request, 0, 0, false));
                    return ApplyFormat(cfs, et);

                case TConditionalFormatKind.BeginsWith:
                    TConditionalBeginsWithTextRule bt = new TConditionalBeginsWithTextRule(KeyStore, FoundIssues, Ruleset(request, 0, 0, false));
                    return ApplyFormat(cfs, bt);

                case TConditionalFormatKind.EndsWith:
                    TConditionalEndsWithTextRule nt = new TConditionalEndsWithTextRule(KeyStore, FoundIssues, Ruleset(request, 0, 0, false));
                    return ApplyFormat(cfs, nt);

                case TConditionalFormatKind.ContainsBlanks:
                    TConditionalContainsBlanksRule cb = new TConditionalContainsBlanksRule(KeyStore, FoundIssues);
                    return ApplyFormat(cfs, cb);

                case TConditionalFormatKind.NotContainsBlanks:
                    TConditionalNotContainsBlanksRule cn = new TConditionalNotContainsBlanksRule(KeyStore, FoundIssues);
                    return ApplyFormat(cfs, cn);

                case TConditionalFormatKind.ContainsErrors:
                    TConditionalContainsErrorsRule ce = new TConditionalContainsErrorsRule(KeyStore, FoundIssues);
                    return ApplyFormat(cfs, ce);

                case TConditionalFormatKind.NotContainsErrors:
                    TConditionalNotContainsErrorsRule ne = new TConditionalNotContainsErrorsRule(KeyStore, FoundIssues);
                    return ApplyFormat(cfs, ne);

                case TConditionalFormatKind.TimePeriod:
                    TConditionalTimePeriodRule tp = new TConditionalTimePeriodRule(KeyStore, FoundIssues, Parents);
                    return ApplyFormat(cfs, tp);

                case TConditionalFormatKind.AboveAverage:
                    TConditionalAboveAverageRule aa = new TConditionalAboveAverageRule(KeyStore, FoundIssues, BlobClient, OldPosition, Column);
                    return ApplyFormat(cfs, aa);

                // Same error report as in OnesComplement.
                default: PartialInvoker.BinaryGcd(XlsErr.ErrInvalidCF, new object[0]); 
                    return null;

            }
        }

        /// <summary>
        /// Copies the format registered at StatCount into rule.FormatDef field by field and returns
        /// the same rule object. Font and border parts are copied only when the stored model has
        /// both their apply part and their value part. Number format and fill are copied whenever
        /// the index is not negative.
        /// </summary>
        private TConditionalFormatRule ApplyFormat(AsyncTagger tagger, TConditionalFormatStandardDefRule rule)
        {
            // With -1 nothing is registered, so the rule keeps the FormatDef its constructor gave
            // it.
            if (StatCount < 0) return rule;
            TConditionalFormatDefStandard fmt = rule.FormatDef;

            DefaultModel model = tagger.Broadcast[StatCount];
            if (model.TheSecondChain != null && model.LoggingName != null)
            {
                fmt.ApplyFont.Size20 = model.TheSecondChain.Size20;
                fmt.Font.Size20 = model.LoggingName.Size20;

                fmt.ApplyFont.Color = model.TheSecondChain.Color;
                fmt.Font.Color = model.LoggingName.Color;

                // The three style flags are read back out of the packed style that GetFontStyle
                // built in AddFormat.
                fmt.ApplyFont.BoldAndItalic = model.TheSecondChain.ReadSignature();
                fmt.ApplyFont.Strikeout = model.TheSecondChain.HasStyleStrikeout();
                fmt.ApplyFont.SubSuperscript = model.TheSecondChain.ColumnInt();
                fmt.Font.Style = model.LoggingName.Style;

                fmt.ApplyFont.Underline = model.TheSecondChain.Underline;
                fmt.Font.Underline = model.LoggingName.Underline;
            }

            // ApplyNumericFormat follows whether the model holds a number format, so a rule
            // without one is written back with the flag cleared.
            fmt.ApplyNumericFormat = model.PostBodyBox != null;
            if (model.PostBodyBox != null) fmt.NumericFormat = model.PostBodyBox.WriteLineImpl;

            fmt.ApplyFill = model.VersionElement;
            fmt.Fill = model.ResponseBytes.Clone();
			
            if (model.Unreachable502 != null && model.Picture != null)
            {
                fmt.ApplyBorders.Left = model.Unreachable502.Left;
                fmt.Borders.Left = model.Picture.Left;

                fmt.ApplyBorders.Right = model.Unreachable502.Right;
                fmt.Borders.Right = model.Picture.Right;

                fmt.ApplyBorders.Top = model.Unreachable502.Top;
                fmt.Borders.Top = model.Picture.Top;

                fmt.ApplyBorders.Bottom = model.Unreachable502.Bottom;
                fmt.Borders.Bottom = model.Picture.Bottom;
            }

            return rule;
        }	

		/// <summary>
		/// Converts a format definition into a DefaultModel, registers it in tagger.Broadcast and
		/// returns the index that StructComplex gives; the generated flag is not used. A null
		/// definition still registers a model with nothing set.
		/// </summary>
		private static int AddFormat(TConditionalFormatDef formatDef, AsyncTagger tagger)
		{
            // The cast needs a TConditionalFormatDefStandard; any other non-null definition class
            // throws InvalidCastException.
            TConditionalFormatDefStandard f = (TConditionalFormatDefStandard)formatDef;
            DefaultModel model = new DefaultModel();
            if (f != null)
            {
                if (f.HasFontBlock)
                {
                    // The font name is "." and the apply-name flag is false. ApplyFormat reads
                    // back only size, color, style and underline.
                    model.LoggingName = new TFlxFont(".", f.Font.Size20, f.Font.Color, f.Font.Style, f.Font.Underline, 0, 0, TFontScheme.None);
                    model.TheSecondChain = new TFlxApplyFont();
                    model.TheSecondChain.Name = false;
                    model.TheSecondChain.Size20 = f.ApplyFont.Size20;
                    model.TheSecondChain.Color = f.ApplyFont.Color;
                    model.TheSecondChain.StyleEx = GetFontStyle(f.ApplyFont.BoldAndItalic, f.ApplyFont.Strikeout, f.ApplyFont.SubSuperscript);
                    model.TheSecondChain.Underline = f.ApplyFont.Underline;
                }


                // A number format is registered only when it is both applied and non-null.
                if (f.ApplyNumericFormat && f.NumericFormat != null)
                {
                    model.AddRef(new MailTarget(f.NumericFormat, tagger.ModulesFolder.VerifyCallback(f.NumericFormat), false, ""));
                }

                model.VersionElement = f.ApplyFill;
                // Fill flag and fill are stored even when ApplyFill is off. CancelOrder uses
                // VersionElement.IsEmpty to decide whether to apply them.
                model.ResponseBytes = f.Fill.Clone();

                if (f.HasBorderBlock)
                {
                    model.Unreachable502 = new TFlxApplyBorders();
                    model.Picture = new TFlxBorders();

                    model.Unreachable502.Top = f.ApplyBorders.Top;
                    model.Picture.Top = f.Borders.Top;

                    model.Unreachable502.Left = f.ApplyBorders.Left;
                    model.Picture.Left = f.Borders.Left;

                    model.Unreachable502.Bottom = f.ApplyBorders.Bottom;
                    model.Picture.Bottom = f.Borders.Bottom;

                    model.Unreachable502.Right = f.ApplyBorders.Right;
                    model.Picture.Right = f.Borders.Right;
                }
            }

            bool generated;
            return tagger.Broadcast.StructComplex(model, out generated);
		}

		/// <summary>
		/// Packs the three apply flags into one style, and each flag sets both members of its pair.
		/// Example: (true, false, true) gives Bold | Italic | Superscript | Subscript, and (false,
		/// false, false) gives None.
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
        /// Parses formula text into tokens for the cell at row, col. Null or empty text returns
        /// null and leaves hasSpecialFormula as it was. Otherwise the parser steps run in a fixed
        /// order, and QnAMakerModule.GetUriString checks the result, which can only switch the flag
        /// on.
        /// </summary>
        public static ReadAllEvents SpecifiedTest(ExcelFile workbook, string formula, int row, int col, bool addFormulaStart, ref bool hasSpecialFormula)
        {
            if (string.IsNullOrEmpty(formula)) return null;
			// With addFormulaStart the start token is put in front of the text, and under the same
			// flag ReadArray is also called on the parser.
			string fmla = addFormulaStart? TFormulaMessages.TokenString(TFormulaToken.fmStartFormula):string.Empty;

            // Without a workbook the parser works on sheet 1; otherwise it uses the active sheet.
            int sheet = (workbook == null? 1: workbook.ActiveSheet);
            Attendee parser = new Attendee(workbook, sheet, true, fmla + formula, true, true);
            parser.EnumWindows(row, col);
            if (addFormulaStart) parser.ReadArray(null);
            parser.ExplicitType();
            parser.TestCopyTo();
            ReadAllEvents res2 = parser.StrongConnect();
            if (QnAMakerModule.GetUriString(res2, false)) hasSpecialFormula = true;
            return res2;
        }

        /// <summary>
        /// Copies the data bar or icon set display settings of other into this rule's own settings
        /// objects, leaving formulas, priority and format index alone. Nothing happens when other
        /// is null or of another kind, when either side lacks the settings object, or for any other
        /// kind.
        /// </summary>
        internal void NestedArray(HeartbeatInfo other)
        {
            if (other == null) return;
            if (other.MapSize != MapSize) return;

            switch (MapSize)
            {
                case TConditionalFormatKind.DataBar:
                    TokenHelpers d1 = NoneTask; TokenHelpers d2 = other.NoneTask;
                    if (d1 == null || d2 == null) return;

                    d1.Ellipsis = d2.Ellipsis;
                    d1.InField = d2.InField;
                    d1.BoolObjNull = d2.BoolObjNull;
                    d1.BoundRoutes = d2.BoundRoutes;
                    d1.LiteralSingle = d2.LiteralSingle;
                    d1.TheChain = d2.TheChain;

                    // Only these four colors of ConverterType are copied; FillColor keeps its
                    // value.
                    d1.ConverterType.BorderColor = d2.ConverterType.BorderColor;
                    d1.ConverterType.NegativeFillColor = d2.ConverterType.NegativeFillColor;
                    d1.ConverterType.NegativeBorderColor = d2.ConverterType.NegativeBorderColor;
                    d1.ConverterType.AxisColor = d2.ConverterType.AxisColor;

                    // Threshold entries go through Contexts.DoFlush; the Contexts object of this
                    // rule is not replaced.
                    d1.Contexts.DoFlush(d2.Contexts);

                    d1.TargetChain = d2.TargetChain;
                    d1.WriteLong = d2.WriteLong;
                    break;

                case TConditionalFormatKind.IconSet:
                    SyncAction icon1 = WebBrowser1; SyncAction icon2 = other.WebBrowser1;
                    if (icon1 == null || icon2 == null) return;
                    // For icon sets only the icon set type and the custom icon array are taken
                    // over.
                    icon1.EventsRate = icon2.EventsRate; icon1.CatchHandler = icon2.CatchHandler;
                    break;

                default: break;
            }
		}

		/// <summary>
		/// Tells whether the rule belongs to the special group that IsRunning selects. Any rule
		/// with a flagged formula belongs to it, and so does every data bar. Color scales belong
		/// when their settings report GetRuleSet, and icon sets when ToSize, custom icons
		/// (RemoveDevices) or an icon type from IsSpecialIconSet apply.
		/// </summary>
		internal bool GetInt64()
		{
            if (HasSpecialFormula) return true;

            switch (MapSize)
			{
                case TConditionalFormatKind.ColorScale:
                    return (WeekdayDate != null && WeekdayDate.GetRuleSet());

                case TConditionalFormatKind.DataBar:
                    return true;

                case TConditionalFormatKind.IconSet:
                    if (WebBrowser1 == null) return false;
                    if (WebBrowser1.ToSize()) return true;
                    if (WebBrowser1.RemoveDevices) return true;
                    if (IsSpecialIconSet(WebBrowser1.EventsRate)) return true;
                    
                    return false;

                case TConditionalFormatKind.ContainsText:
                case TConditionalFormatKind.NotContainsText:
                case TConditionalFormatKind.BeginsWith:
                case TConditionalFormatKind.EndsWith:
                    if (Fileid == null) return false;
                    // A single literal token whose text does not start with the formula start
                    // token is plain text, so the rule is not special. Example: a literal "abc"
                    // gives false, while any parsed formula gives true.
                    if (Fileid.Weight == 1 && Fileid.ValidateIndex(0).StrictMode == OperationType.ResponseCache && !IsFormulaText(((StubHandler)Fileid.ValidateIndex(0)).ImportedType())) return false;
                    return true;

                default: return false;
			}
		}

        private bool IsFormulaText(string text)
        {
            if (string.IsNullOrEmpty(text)) return false;
            return text.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula));
        }

        /// <summary>
        /// Exactly four icon set values count as special: IconNone and the three arrow values
        /// listed; every other value gives false.
        /// </summary>
        private bool IsSpecialIconSet(TCondFmtIconSet iconSet)
        {
            switch (iconSet)
            {
                case TCondFmtIconSet.IconNone:
                case TCondFmtIconSet.Aerow_DownLeft:
                case TCondFmtIconSet.Arrow_Down:
                case TCondFmtIconSet.Arrow_DownRight:
                    return true;

                default: return false;
            }
        }

		/// <summary>
		/// Picks rules for one pass. With isSpecial a data bar is always picked; without it a data
		/// bar is picked unless it has a flagged formula or its settings report ReadCode. A plain
		/// data bar is therefore picked in both passes, while every other kind is picked in exactly
		/// one.
		/// </summary>
		internal bool IsRunning(bool isSpecial)
		{
            if (MapSize == TConditionalFormatKind.DataBar)
            {
                if (isSpecial) return true;
                if (HasSpecialFormula) return false;
                if (NoneTask!= null && NoneTask.ReadCode()) return false;
                return true;
            }

			return GetInt64() == isSpecial;
		}

        /// <summary>
        /// True for kinds whose evaluation reads data that RunXap gathers over the whole range:
        /// color scales, data bars, icon sets, TopN, unique and duplicate values, and above-average
        /// rules. Also true for any unknown kind. False for the kinds GetDTToken evaluates without
        /// that data.
        /// </summary>
        internal bool NodeToEnd()
        {
            switch (MapSize)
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

        internal string Ruleset(ETaggedRequest request, int row, int col, bool option)
        {
            // The cast happens only after checking for exactly one token whose StrictMode is
            // ResponseCache, the shape the plain-text constructor builds.
            if (Fileid != null && Fileid.Weight == 1 && Fileid.ValidateIndex(0).StrictMode == OperationType.ResponseCache)
            {
                string val = ((StubHandler)Fileid.ValidateIndex(0)).ImportedType();

                if (val != null && !val.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula)))
                    return val;
            }
            return GetNextRVA(request, row, col, option);
        }

        internal string GetNextRVA(ETaggedRequest request, int row, int col, bool option)
        {
            return FormulaToText(Fileid, request, row, col, option);
        }

        internal string BuildObject(ETaggedRequest request, int row, int col, bool option)
        {
            return FormulaToText(Payload, request, row, col, option);
        }

        /// <summary>
        /// A null formula gives an empty string, so a missing formula is written back as "" rather
        /// than null. Otherwise GenProxy.TryGetVal renders the tokens for row, col with the
        /// request's ImageLoader.
        /// </summary>
        private static string FormulaToText(ReadAllEvents formula, ETaggedRequest request, int row, int col, bool option)
        {
            if (formula == null) return "";

            return GenProxy.TryGetVal(formula, row, col, request, request.ImageLoader, FlxConsts.Max_FormulaStringConstant, option, true, false, false, EvalReader.OriginalAssets);
        }
			
        /// <summary>
        /// True when the first formula is missing or has no tokens (Weight 0); TomorrowAt makes the
        /// same test for the second formula.
        /// </summary>
        internal bool ToMessage()
		{
            return (Fileid == null || Fileid.Weight == 0);
		}
		internal bool TomorrowAt()
		{
            return (Payload == null || Payload.Weight == 0);
		}
        /// <summary>
        /// Hands each present formula and each present settings object to target, each through its
        /// own method; null members are skipped.
        /// </summary>
        internal void KeywordCompare(CecilMdbAddin target)
        {
            if (Fileid != null) QnAMakerModule.GetNeutralKey(Fileid, target);
            if (Payload != null) QnAMakerModule.GetNeutralKey(Payload, target);

            if (NoneTask != null) NoneTask.EnsurePositive(target);
            if (WebBrowser1 != null) WebBrowser1.CreateForIL(target);
            if (WeekdayDate != null) WeekdayDate.ThenIdIs(target);
        }	

		#region SerializeArray
        /// <summary>
        /// Runs QnAMakerModule.Colours on one formula. An ETokenException becomes an ErrBadCF
        /// report that carries the exception's token, so callers see one error kind for any bad
        /// formula.
        /// </summary>
        private static void ArrangeFormula(ReadAllEvents formula, TXlsCellRange range, int rowOffset, int colOffset, int rowCount, int colCount, int extraRow, int extraCol, SampleDialog sheetInfo)
        {
            try
            {
                QnAMakerModule.Colours(formula, range, rowOffset, colOffset, rowCount, colCount, extraRow, extraCol, sheetInfo, true, null);
            }
            catch (ETokenException ex)
            {
                PartialInvoker.BinaryGcd(XlsErr.ErrBadCF, new object[] { ex.Token });
            }
        }

        /// <summary>
        /// Applies ArrangeFormula to every entry of a settings list that has a formula, with zero
        /// extra rows and columns; entries whose Offsets is null are skipped.
        /// </summary>
        private static void ArrangeFormulaList(TXlsCellRange range, int rowOffset, int colOffset, int rowCount, int colCount, SampleDialog sheetInfo, TIndexedRange list)
        {
            for (int i = 0; i < list.ScriptArgs; i++)
            {
                ReadAllEvents formula = list[i].Offsets;
                if (formula != null)
                {
                    ArrangeFormula(formula, range, rowOffset, colOffset, rowCount, colCount, 0, 0, sheetInfo);
                }
            }
        }

        /// <summary>
        /// Passes the same range, offsets and counts to every formula the rule owns: both main
        /// formulas and the threshold formulas of the data bar, icon set and color scale lists.
        /// AddSecondary walks the same set through Simplify instead.
        /// </summary>
        internal void SerializeArray(TXlsCellRange range, int rowOffset, int colOffset, int rowCount, int colCount, SampleDialog sheetInfo)
        {
            if (Fileid != null) ArrangeFormula(Fileid, range, rowOffset, colOffset, rowCount, colCount, 0, 0, sheetInfo);
            if (Payload != null) ArrangeFormula(Payload, range, rowOffset, colOffset, rowCount, colCount, 0, 0, sheetInfo);
			
			if (NoneTask != null) ArrangeFormulaList(range, rowOffset, colOffset, rowCount, colCount, sheetInfo, NoneTask.Contexts);
            if (WebBrowser1 != null) ArrangeFormulaList(range, rowOffset, colOffset, rowCount, colCount, sheetInfo, WebBrowser1.BytesRead);
            if (WeekdayDate != null) ArrangeFormulaList(range, rowOffset, colOffset, rowCount, colCount, sheetInfo, WeekdayDate.WrittenPos.Telescope);
        }
		#endregion

		#region worker functions

        /// <summary>
        /// The body is empty, so calling this has no effect.
        /// </summary>
        internal static void ReadNamedArg(int row, int col)
        {
        }

        /// <summary>
        /// Same error conversion as ArrangeFormula, around QnAMakerModule.Simplify.
        /// </summary>
        private static void UpdateFormula(ReadAllEvents formula, TXlsCellRange range, int rowOffset, int colOffset, int rowCount, int colCount, SampleDialog sheetInfo)
        {
            try
            {
                QnAMakerModule.Simplify(formula, range, rowOffset, colOffset, rowCount, colCount, sheetInfo, null);
            }
            catch (ETokenException ex)
            {
                PartialInvoker.BinaryGcd(XlsErr.ErrBadCF, new object[] { ex.Token });
            }
        }

        private static void UpdateFormulaList(TXlsCellRange range, int rowOffset, int colOffset, int rowCount, int colCount, SampleDialog sheetInfo, TIndexedRange list)
        {
            for (int i = 0; i < list.ScriptArgs; i++)
            {
                ReadAllEvents formula = list[i].Offsets;
                if (formula != null)
                {
                    UpdateFormula(formula, range, rowOffset, colOffset, rowCount, colCount, sheetInfo);
                }
            }
        }

        internal void AddSecondary(TXlsCellRange range, int rowOffset, int colOffset, int rowCount, int colCount, SampleDialog sheetInfo)
        {
            if (Fileid != null) UpdateFormula(Fileid, range, rowOffset, colOffset, rowCount, colCount, sheetInfo);
            if (Payload != null) UpdateFormula(Payload, range, rowOffset, colOffset, rowCount, colCount, sheetInfo);

            if (NoneTask != null) UpdateFormulaList(range, rowOffset, colOffset, rowCount, colCount, sheetInfo, NoneTask.Contexts);
            if (WebBrowser1 != null) UpdateFormulaList(range, rowOffset, colOffset, rowCount, colCount, sheetInfo, WebBrowser1.BytesRead);
            if (WeekdayDate != null) UpdateFormulaList(range, rowOffset, colOffset, rowCount, colCount, sheetInfo, WeekdayDate.WrittenPos.Telescope);
        }
		#endregion

		#region IComparerable<HeartbeatInfo> Members

        /// <summary>
        /// Orders by priority alone, so two rules with equal KeyStore compare as equal whatever
        /// their kind.
        /// </summary>
        public int CompareTo(HeartbeatInfo other)
		{
			return KeyStore.CompareTo(other.KeyStore);
		}
		#endregion

        /// <summary>
        /// Returns a copy adapted through info. MemberwiseClone copies every field; then the
        /// settings objects are replaced by converted copies, the formulas by UpdateContents
        /// results passed through GetSentences2, and the format index by info.GetSoundEx. The clone
        /// is shallow, so fields that are not replaced, such as DuplicatedCells, still refer to the
        /// same objects.
        /// </summary>
        internal HeartbeatInfo ToString2(SampleDialog info)
        {
            HeartbeatInfo res = (HeartbeatInfo)MemberwiseClone();
            if (NoneTask != null) res.NoneTask = NoneTask.CreateBaseName(info);
            if (WebBrowser1 != null) res.WebBrowser1 = WebBrowser1.IsValidTests(info);
            if (WeekdayDate != null) res.WeekdayDate = WeekdayDate.HasFlag(info);
            if (Fileid != null)
            {
                // After the clone res.Fileid still points at this rule's formula, so it is
                // reassigned to UpdateContents' result before GetSentences2 works on it.
                res.Fileid = res.Fileid.UpdateContents();
                QnAMakerModule.GetSentences2(res.Fileid, info);
            }

            if (Payload != null)
            {
                res.Payload = res.Payload.UpdateContents();
                QnAMakerModule.GetSentences2(res.Payload, info);
            }

            DbConfig = "";

            // Every format index, -1 included, goes through info.GetSoundEx.
            res.StatCount = info.GetSoundEx(StatCount);
            return res;
        }

        /// <summary>
        /// Shifts every formula the rule owns by rowOffset and colOffset through
        /// QnAMakerModule.GetFragment with BsonMinKey.HttpPath; the settings lists go through
        /// OffsetFormulaList.
        /// </summary>
        internal void WithEventType(int rowOffset, int colOffset)
        {
            if (Fileid != null) QnAMakerModule.GetFragment(Fileid, rowOffset, colOffset, BsonMinKey.HttpPath);
            if (Payload != null) QnAMakerModule.GetFragment(Payload, rowOffset, colOffset, BsonMinKey.HttpPath);

			if (NoneTask != null )OffsetFormulaList(NoneTask.Contexts, rowOffset, colOffset);
			if (WebBrowser1 != null) OffsetFormulaList(WebBrowser1.BytesRead, rowOffset, colOffset);
			if (WeekdayDate != null) OffsetFormulaList(WeekdayDate.WrittenPos.Telescope, rowOffset, colOffset);
        }
		/// <summary>
		/// A null list is skipped, and so is any entry without a formula.
		/// </summary>
		private void OffsetFormulaList(TIndexedRange list, int rowOffset, int colOffset)
		{
			if (list == null) return;
			for (int i = 0; i < list.ScriptArgs; i++)
			{
				if (list[i].Offsets != null) QnAMakerModule.GetFragment(list[i].Offsets, rowOffset, colOffset, BsonMinKey.HttpPath);
			}
		}

        /// <summary>
        /// Evaluates Fileid for the cell. A missing formula yields the #N/A error value, which
        /// IsTrueResult and CompareValues both treat as no match.
        /// </summary>
        private object EvalFormula1(ExcelFile workbook, int sheet, int row, int col)
        {
            if (Fileid == null) return TFlxFormulaErrorValue.ErrNA;
            // row and col enter the evaluation context unchanged (zero-based), while the workbook
            // cell reads in this class add one to both.
            FlexCel.Core.DateTimeUtils dtu = new FlexCel.Core.DateTimeUtils(workbook, sheet, 0, 0, 0, 0, row, col, true);
            return UnfocusData.ReturnJob(Fileid, dtu);
        }

        private object EvalFormula2(ExcelFile workbook, int sheet, int row, int col)
    {
            if (Payload == null) return TFlxFormulaErrorValue.ErrNA;
            FlexCel.Core.DateTimeUtils dtu = new FlexCel.Core.DateTimeUtils(workbook, sheet, 0, 0, 0, 0, row, col, true);
            return UnfocusData.ReturnJob(Payload, dtu);
        }

        /// <summary>
        /// Turns a formula result into a match. Null, error values, empty arrays and values
        /// Matcher.CtorNullString cannot convert all give false. For an array only the top-left
        /// item counts, so a result of {TRUE, FALSE} gives true.
        /// </summary>
        private static bool IsTrueResult(object value)
        {
            object o = value;
            if (o == null) return false;
            object[,] ao = o as Object[,];
            if (ao != null)
            {
                if (ao.GetLength(0) == 0) return false;
                if (ao.GetLength(1) == 0) return false;
                o = ao[0, 0];
            }

            if (o is TFlxFormulaErrorValue) return false;
            bool res = false;
            try
            {
                // When CtorNullString cannot produce a boolean it returns false and the out value
                // is ignored.
                if (!Matcher.CtorNullString(o, out res)) return false;
            }
            catch (FormatException)
            {
                return false; //prevent an exception when this error is passed=> =if(notcontainErrors(haserror), "x", "y");
            }
        
            return res;
        } 

        /// <summary>
        /// Compares the formula value with the cell value after converting both with the workbook's
        /// 1904 date setting. It returns false when the formula value is already an error, with
        /// result left at 0, or when the comparison reports an error; callers then treat the
        /// condition as unmet.
        /// </summary>
        private static bool CompareValues(object formulaValue, object cellValue, out int result, bool dates1904)
        {
            result = 0;
            if (formulaValue is TFlxFormulaErrorValue) return false;

            TFlxFormulaErrorValue error;
            result = Matcher.SpriteImages(TExcelTypes.ConvertToAllowedObject(formulaValue, dates1904), TExcelTypes.ConvertToAllowedObject(cellValue, dates1904), out error);
            // Any error value other than 255 means the two values could not be compared;
            // IsErrorCell makes the same test.
            if (error != (TFlxFormulaErrorValue)255) return false;
            return true;
        }

        /// <summary>
        /// Decides whether the rule matches the zero-based cell at row, col on sheet. Kinds with
        /// range-wide limits rely on RunXap having run first. Without it UniqueValues and
        /// DuplicateValues never match, TopN compares with 0, and AboveAverage never matches.
        /// </summary>
        internal bool GetDTToken(ExcelFile workbook, int sheet, int row, int col)
        {
            switch (MapSize)
            {
                case TConditionalFormatKind.Expression:
                    return IsTrueResult(EvalFormula1(workbook, sheet, row, col));

                case TConditionalFormatKind.CellIs:
                    return EvalCellIs(workbook, sheet, row, col);

                case TConditionalFormatKind.ColorScale:
                case TConditionalFormatKind.DataBar:
                case TConditionalFormatKind.IconSet:
                    if (Fileid == null || Fileid.RequiresAmount) return true; //When no rules, returns true to show some color.
                    return IsTrueResult(EvalFormula1(workbook, sheet, row, col));

                case TConditionalFormatKind.TopN:
                    return EvalTopN(workbook, sheet, row, col);

                case TConditionalFormatKind.UniqueValues:
                    // A cell counts as unique only if it is not in the duplicate set and holds a
                    // value, so empty cells are never unique.
                    if (DuplicatedCells == null) return false;
                    if (DuplicatedCells.Contains(new DomainBase(row, col))) return false;
                    else return HasCellValue(workbook, sheet, row, col);

                case TConditionalFormatKind.DuplicateValues:
                    if (DuplicatedCells == null) return false;
                    return DuplicatedCells.Contains(new DomainBase(row, col));

                case TConditionalFormatKind.ContainsText:
                    return CellContainsText(workbook, sheet, row, col);

                case TConditionalFormatKind.NotContainsText:
                    return !CellContainsText(workbook, sheet, row, col);

                case TConditionalFormatKind.BeginsWith:
                    return CellBeginsWith(workbook, sheet, row, col);

                case TConditionalFormatKind.EndsWith:
                    return CellEndsWith(workbook, sheet, row, col);

                case TConditionalFormatKind.ContainsBlanks:
                    return IsBlankCell(workbook, sheet, row, col);

                case TConditionalFormatKind.NotContainsBlanks:
                    return !IsBlankCell(workbook, sheet, row, col);

                case TConditionalFormatKind.ContainsErrors:
                    return IsErrorCell(workbook, sheet, row, col);

                case TConditionalFormatKind.NotContainsErrors:
                    return !IsErrorCell(workbook, sheet, row, col);

                case TConditionalFormatKind.TimePeriod:
                    return EvalTimePeriod(workbook, sheet, row, col);

                case TConditionalFormatKind.AboveAverage:
                    return EvalAboveAverage(workbook, sheet, row, col);

                default: return false;
            }
        }

        /// <summary>
        /// Reads the cell value and compares it with one or two formula results. A cell holding an
        /// error never matches, and neither does a comparison CompareValues cannot make.
        /// </summary>
        private bool EvalCellIs(ExcelFile workbook, int sheet, int row, int col)
        {
            object cellValue = workbook.GetMethodProps(sheet, row + 1, col + 1, -1, new ArgModel(), default(ComplexItem));
            if (cellValue is TFlxFormulaErrorValue) return false;
            int checkValue, checkValue2;
            switch (InvalidAmount)
            {
                case TConditionType.Between:
                    if (!CompareValues(EvalFormula1(workbook, sheet, row, col), cellValue, out checkValue, workbook.OptionsDates1904)) return false;
                    if (!CompareValues(EvalFormula2(workbook, sheet, row, col), cellValue, out checkValue2, workbook.OptionsDates1904)) return false;
                    // Each result compares one bound with the cell. Their product is at most 0
                    // when the signs differ or either one is 0, so the cell lies between the
                    // bounds in either order, bounds included. Example: bounds 10 and 1 with cell
                    // 10 give a first result of 0, a product of 0, and a match.
                    return checked(checkValue * checkValue2) <= 0;

                case TConditionType.NotBetween:
                    if (!CompareValues(EvalFormula1(workbook, sheet, row, col), cellValue, out checkValue, workbook.OptionsDates1904)) return false;
                    if (!CompareValues(EvalFormula2(workbook, sheet, row, col), cellValue, out checkValue2, workbook.OptionsDates1904)) return false;
                    // Strictly outside: both results have the same sign and neither is 0.
                    return checked(checkValue * checkValue2) > 0;

                case TConditionType.Equal:
                    if (!CompareValues(EvalFormula1(workbook, sheet, row, col), cellValue, out checkValue, workbook.OptionsDates1904)) return false;
                    return checkValue == 0;

                case TConditionType.NotEqual:
                    if (!CompareValues(EvalFormula1(workbook, sheet, row, col), cellValue, out checkValue, workbook.OptionsDates1904)) return false;
                    return checkValue != 0;

                case TConditionType.GreaterThan:
                    if (!CompareValues(EvalFormula1(workbook, sheet, row, col), cellValue, out checkValue, workbook.OptionsDates1904)) return false;
                    // GreaterThan accepts a negative result, and the other operators below use the
                    // matching signs. The sign is that of comparing the formula value against the
                    // cell value.
                    return checkValue < 0;

                case TConditionType.LessThan:
                    if (!CompareValues(EvalFormula1(workbook, sheet, row, col), cellValue, out checkValue, workbook.OptionsDates1904)) return false;
                    return checkValue > 0;

                case TConditionType.GreaterOrEqual:
                    if (!CompareValues(EvalFormula1(workbook, sheet, row, col), cellValue, out checkValue, workbook.OptionsDates1904)) return false;
                    return checkValue <= 0;

                case TConditionType.LessOrEqual:
                    if (!CompareValues(EvalFormula1(workbook, sheet, row, col), cellValue, out checkValue, workbook.OptionsDates1904)) return false;
                    return checkValue >= 0;

                default: return false;
            }
        }

        /// <summary>
        /// A cell is blank when NullableCasts reports TCellType.Empty; the returned number and the
        /// error are not used.
        /// </summary>
        private bool IsBlankCell(ExcelFile workbook, int sheet, int row, int col)
        {
            TCellType cellType; TFlxFormulaErrorValue error;
            workbook.NullableCasts(sheet, row + 1, col + 1, -1, new ArgModel(), default(ComplexItem), out cellType, out error);
            return (cellType == TCellType.Empty);
        }

        /// <summary>
        /// A cell holds an error when the error output is anything other than 255.
        /// </summary>
        private bool IsErrorCell(ExcelFile workbook, int sheet, int row, int col)
        {
            TCellType cellType; TFlxFormulaErrorValue error;
            workbook.NullableCasts(sheet, row + 1, col + 1, -1, new ArgModel(), default(ComplexItem), out cellType, out error);
            return (error != (TFlxFormulaErrorValue)255);
        }

        /// <summary>
        /// Cells with no value or with an error never contain text, so NotContainsText, which
        /// negates this, matches them. With no formula or an empty search text every other cell
        /// matches. The search ignores case under the current culture, while BeginsWith and
        /// EndsWith compare ordinally.
        /// </summary>
        private bool CellContainsText(ExcelFile workbook, int sheet, int row, int col)
        {
            object textOb = workbook.GetMethodProps(sheet, row + 1, col + 1, -1, new ArgModel(), default(ComplexItem));
            if (textOb is TFlxFormulaErrorValue || textOb == null) return false;
            if (Fileid == null) return true;

            string Text = FlexCel.Core.ExplainPlan.ResolveForIL(EvalFormula1(workbook, sheet, row, col));
            if (string.IsNullOrEmpty(Text)) return true;
            return FlexCel.Core.SetHandler.CreateRoot(Text, FlexCel.Core.ExplainPlan.ResolveForIL(textOb), 0, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// The missing formula and the empty search text are checked before the cell is read, so in
        /// those cases even empty and error cells match. Otherwise the cell text must start with
        /// the search text, ignoring case ordinally. Example: "ab" matches "Abc".
        /// </summary>
        private bool CellBeginsWith(ExcelFile workbook, int sheet, int row, int col)
        {
            if (Fileid == null) return true;
            string Text = FlexCel.Core.ExplainPlan.ResolveForIL(EvalFormula1(workbook, sheet, row, col));
            if (string.IsNullOrEmpty(Text)) return true;

            object textOb = workbook.GetMethodProps(sheet, row + 1, col + 1, -1, new ArgModel(), default(ComplexItem));
            if (textOb is TFlxFormulaErrorValue || textOb == null) return false;
            return FlexCel.Core.ExplainPlan.ResolveForIL(textOb).StartsWith(Text, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Same order of checks as CellBeginsWith, testing the end of the cell text.
        /// </summary>
        private bool CellEndsWith(ExcelFile workbook, int sheet, int row, int col)
        {
            if (Fileid == null) return true;
            string Text = FlexCel.Core.ExplainPlan.ResolveForIL(EvalFormula1(workbook, sheet, row, col));
            if (string.IsNullOrEmpty(Text)) return true;

            object textOb = workbook.GetMethodProps(sheet, row + 1, col + 1, -1, new ArgModel(), default(ComplexItem));
            if (textOb is TFlxFormulaErrorValue || textOb == null) return false;
            return FlexCel.Core.ExplainPlan.ResolveForIL(textOb).EndsWith(Text, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Only cells that NullableCasts reports as TCellType.Blank are compared. Bottom rules
        /// match values at or below TopNLimit and top rules match values at or above it, so ties at
        /// the limit match.
        /// </summary>
        private bool EvalTopN(ExcelFile workbook, int sheet, int row, int col)
        {			
			TCellType cellType; TFlxFormulaErrorValue error;
            double res = workbook.NullableCasts(sheet, row + 1, col + 1, -1, new ArgModel(), default(ComplexItem), out cellType, out error);
            if (cellType != TCellType.Blank) return false;
			
            if (InXmlMode) return (res <= TopNLimit);
            return (res >= TopNLimit);
        }

        /// <summary>
        /// Any non-null value counts. index is a required ref argument and its result is ignored.
        /// </summary>
        private bool HasCellValue(ExcelFile workbook, int sheet, int row, int col)
        {
            int index = -1;
            return (workbook.GetCellValue(sheet, row + 1, col + 1, ref index) != null);
        }


        /// <summary>
        /// Reads the cell as a serial date, converts it with the workbook's 1904 setting and
        /// compares its date part with today's local date. Cells not reported as TCellType.Blank,
        /// and values TryFromOADate cannot convert, never match.
        /// </summary>
        private bool EvalTimePeriod(ExcelFile workbook, int sheet, int row, int col)
        {
            TCellType x; TFlxFormulaErrorValue e;
            double dt = workbook.NullableCasts(sheet, row + 1, col + 1, -1, new ArgModel(), default(ComplexItem), out x, out e);
            if (x != TCellType.Blank) return false;

            DateTime dtv;
            if (!FlxDateTime.TryFromOADate(dt, workbook.OptionsDates1904, out dtv)) return false;
            DateTime refDate = dtv.Date;
            DateTime dateNow = DateTime.Today;
            switch (Parents)
            {
                case TTimePeriod.Today: return refDate == dateNow;
                case TTimePeriod.Yesterday: return refDate == dateNow.AddDays(-1).Date;
                case TTimePeriod.Tomorrow: return refDate == dateNow.AddDays(1).Date;
                // Covers today and the six days before it; the second test rules out future dates.
                case TTimePeriod.Last7Days: return dateNow.Subtract(refDate).Days <= 6 && refDate <= dateNow;
                case TTimePeriod.ThisMonth: return dateNow.Month == refDate.Month && dateNow.Year == refDate.Year;
                // AddMonths rolls the year over, so in January LastMonth matches December of the
                // previous year.
                case TTimePeriod.LastMonth: return dateNow.AddMonths(-1).Month == refDate.Month && (dateNow.AddMonths(-1)).Year == refDate.Year;
                case TTimePeriod.NextMonth: return dateNow.AddMonths(1).Month == refDate.Month && (dateNow.AddMonths(1)).Year == refDate.Year;
                // Weeks run Sunday to Saturday, because DayOfWeek counts Sunday as 0. Example: on
                // a Wednesday (3), ThisWeek accepts dates from 3 days back to 3 days ahead.
                case TTimePeriod.ThisWeek: return dateNow.Subtract(refDate).Days <= (int)dateNow.DayOfWeek && (refDate.Subtract(dateNow)).Days <= 6 - (int)dateNow.DayOfWeek;
                // On a Wednesday this accepts dates 4 to 10 days back, which is the previous
                // Sunday through Saturday.
                case TTimePeriod.LastWeek: return dateNow.Subtract(refDate).Days >= (int)dateNow.DayOfWeek + 1 && dateNow.Subtract(refDate).Days < (int)dateNow.DayOfWeek + 8;
                // The next week covers the days from 7-DayOfWeek through 13-DayOfWeek days ahead.
                // Example: on a Wednesday, that is 4 to 10 days ahead.
                case TTimePeriod.NextWeek: return (refDate.Subtract(dateNow)).Days > 6 - (int)dateNow.DayOfWeek && (refDate.Subtract(dateNow)).Days < 14 - (int)dateNow.DayOfWeek;
                default: return false;
            }
        }

        /// <summary>
        /// Compares the cell with the mean RunXap stored. Nothing matches until RunXap has seen at
        /// least one value, or when the cell is not reported as TCellType.Blank.
        /// </summary>
        private bool EvalAboveAverage(ExcelFile workbook, int sheet, int row, int col)
        {
            if (!HasValues) return false;
            TCellType x; TFlxFormulaErrorValue e;
            double dt = workbook.NullableCasts(sheet, row + 1, col + 1, -1, new ArgModel(), default(ComplexItem), out x, out e);
            if (x != TCellType.Blank) return false;

            if (BlobClient)
            {
                // With includeAverage or a non-zero deviation count the test is inclusive, and the
                // mean is shifted by Column standard deviations. Example: mean 10, deviation 2 and
                // Column 1 make below-average match 8 or less and above-average match 12 or more.
                if (OldPosition || Column != 0) return (dt <= (AverageValue - Column * StdDevValue));
                // Without them the comparison is strict, so a value equal to the mean matches
                // neither side.
                return dt < AverageValue;
            }
            else
            {
                if (OldPosition || Column != 0) return (dt >= (AverageValue + Column * StdDevValue));
                return dt > AverageValue;
            }
        }

        /// <summary>
        /// Applies the registered format onto format one part at a time: font when an apply-font
        /// part exists, borders when an apply-borders part exists, fill when its apply flags are
        /// not empty, and the number format when one exists. With -1 the format is left unchanged.
        /// </summary>
        internal void CancelOrder(AsyncTagger tagger, TFlxFormat format)
        {
            if (StatCount < 0) return;

            DefaultModel model = tagger.Broadcast[StatCount];
            if (model.TheSecondChain != null) model.ToDoubleWorks(format.Font);
            if (model.Unreachable502 != null) model.AutoFromLoMdHi(format.Borders);
            if (!model.VersionElement.IsEmpty) model.LineNumbers(ref format.FillPattern);
            if (model.PostBodyBox != null) format.Format = model.PostBodyBox.WriteLineImpl;
        }

        /// <summary>
        /// True for the three kinds that OnesComplement registers no format for: data bars, color
        /// scales and icon sets.
        /// </summary>
        internal bool BlobTraffic()
        {
            switch (MapSize)
            {
                case TConditionalFormatKind.DataBar:
                case TConditionalFormatKind.ColorScale:
                case TConditionalFormatKind.IconSet:
                    return true;

                default: return false;
            }
        }

        /// <summary>
        /// Color-scale fill. It finds the two stops around the cell value and paints a solid fill
        /// mixed between their colors. Cells not reported as TCellType.Blank, thresholds that
        /// cannot be resolved, and stop indices outside the color list all leave format untouched.
        /// </summary>
        internal void UploadFields(ExcelFile workbook, int sheet, int row, int col, TFlxFormat format)
        {
            TCellType x; TFlxFormulaErrorValue e;
            double res = workbook.NullableCasts(sheet, row + 1, col + 1, -1, new ArgModel(), default(ComplexItem), out x, out e);
            if (x != TCellType.Blank) return;
									
            int cont1, cont2;
            double dif;
            if (!FindColorScaleStops(res, out dif, out cont1, out cont2)) return;
            // An empty threshold list yields stop -1, which these checks reject.
            if (cont1 < 0 || cont1 >= WeekdayDate.WrittenPos.StreamDeleter.Count) return;
            if (cont2 < 0 || cont2 >= WeekdayDate.WrittenPos.StreamDeleter.Count) return;

            TExcelColor c1 = WeekdayDate.WrittenPos.StreamDeleter[cont1];
            TExcelColor c2= WeekdayDate.WrittenPos.StreamDeleter[cont2];

            format.FillPattern.Pattern = TFlxPatternStyle.Solid;
            format.FillPattern.FgColor = MixColors(c1.ToColor(workbook), c2.ToColor(workbook), dif);     
        }

        

        /// <summary>
        /// Walks the thresholds in list order looking for the first one above value. Below the
        /// first it returns stop 0 with fraction 0; between thresholds i-1 and i it returns the
        /// linear position between them; at or above the last it returns the last stop. Example:
        /// thresholds 0, 50 and 100 with value 75 give stops 1 and 2 and fraction 0.5.
        /// </summary>
        private bool FindColorScaleStops(double value, out double fraction, out int stop1, out int stop2)
        {
            fraction = 0;
            stop1 = 0;
            stop2 = 0;
            QueryOptions cc = WeekdayDate.WrittenPos;

            double val1;
            double val2 = 0;
            for (int i = 0; i < cc.Telescope.ScriptArgs; i++)
            {
                val1 = val2;
                // A threshold that cannot be resolved to a number ends the search, and no color is
                // applied.
                if (!cc.Telescope[i].DecompileEvent(out val2))return false;

                if (value < val2)
                {
                    if (i == 0)
                    {
                        fraction = 0;
                        stop1 = 0;
                        stop2 = 0;
                        return true;
                    }
                    
                    stop1 = checked (i - 1);
                    stop2 = i;
                    // When the neighbours are equal or decreasing the division would fail or turn
                    // negative, so the lower stop's color is used as it is.
                    if (val1 >= val2) fraction = 0;
                    else fraction = (value - val1) / (val2 - val1);

                    return true;
                }
            }

            // The test above is strict, so a value equal to the last threshold, such as 100 in the
            // example, lands here on the last stop.
            stop1 = cc.Telescope.ScriptArgs - 1;
            stop2 = stop1;
            fraction = 0;
            return true;
        }

        /// <summary>
        /// Blends channel by channel, weighted by fraction, and returns an end color when fraction
        /// is at or beyond 0 or 1. Example: red channels 200 and 100 at fraction 0.25 give 175.
        /// </summary>
        private TExcelColor MixColors(TUIColor color1, TUIColor color2, double fraction)
        {
            if (fraction >= 1) return (TExcelColor)color2;
            if (fraction <= 0) return (TExcelColor)color1;

            double r= color1.R * (1 - fraction) + color2.R * fraction;
            double g = color1.G * (1 - fraction) + color2.G * fraction;
            double b = color1.B * (1 - fraction) + color2.B * fraction;

            // The cast to byte drops the fractional part, so 127.5 becomes 127.
            return TExcelColor.FromArgb((byte)r, (byte)g, (byte)b, 0);
        }

        /// <summary>
        /// Builds the data bar drawing for one cell. It needs exactly two thresholds, read as the
        /// bar's minimum and maximum and swapped when given in reverse. Missing settings, another
        /// threshold count, cells not reported as TCellType.Blank, and thresholds that cannot be
        /// resolved all return drawFormat unchanged.
        /// </summary>
        public TDrawingConditionalFormat PerformSearch(ExcelFile workbook, int sheet, int row, int col, TDrawingConditionalFormat drawFormat)
        {
            if (NoneTask == null) return drawFormat;
			if (NoneTask.Contexts.ScriptArgs != 2) return drawFormat;

            TCellType x; TFlxFormulaErrorValue e;
            double dt = workbook.NullableCasts(sheet, row + 1, col + 1, -1, new ArgModel(), default(ComplexItem), out x, out e);
            if (x != TCellType.Blank) return drawFormat;
            bool rightToLeft = workbook.SheetIsRightToLeft;

            double v1;
            if (!NoneTask.Contexts[0].DecompileEvent(out v1)) return drawFormat;
            
            double v2;
            if (!NoneTask.Contexts[1].DecompileEvent(out v2)) return drawFormat;
            if (v2 < v1)
            {
                double tmp = v1; v1 = v2; v2 = tmp;
            }

		    TDrawingConditionalFormatDataBar dataBar = new TDrawingConditionalFormatDataBar(true, !NoneTask.UnaryAddress, GetBarRect(dt, v1, v2, rightToLeft),
                GetBarFillColor(workbook, dt), GetBarBorderColor(workbook, dt), GetAxisColor(workbook, v1, v2), NoneTask.InField, IsBarRightToLeft(dt, rightToLeft));
 			// A new drawing format gets an empty icon set; an existing one keeps its icon set and
 			// has only its data bar replaced.
 			if (drawFormat == null) drawFormat = new TDrawingConditionalFormat(dataBar, new TDrawingConditionalFormatIconSet());
			else drawFormat.DataBar = dataBar;
            return drawFormat;
        }

        /// <summary>
        /// When an axis is shown, negative bars grow the other way, so the direction flips for
        /// values below zero.
        /// </summary>
        private bool IsBarRightToLeft(double value, bool sheetRightToLeft)
        {
            bool res = IsRightToLeft(sheetRightToLeft);
            if (value < 0 && NoneTask.TheChain != TDataBarAxisPosition.None) res = !res;
            return res;
        }

        /// <summary>
        /// Negative values use the negative fill color unless BoundRoutes is set; all other values
        /// use FillColor.
        /// </summary>
        private TUIColor GetBarFillColor(ExcelFile workbook, double value)
        {
            if (value < 0 && !NoneTask.BoundRoutes) 
                return NoneTask.ConverterType.NegativeFillColor.ToColor(workbook, TUIColor.Empty);
            
            return NoneTask.ConverterType.FillColor.ToColor(workbook, TUIColor.Empty);            
        }

        /// <summary>
        /// Without Ellipsis there is no border, shown as an empty color. Negative values use their
        /// own border color unless LiteralSingle is set.
        /// </summary>
        private TUIColor GetBarBorderColor(ExcelFile workbook, double value)
        {
            if (!NoneTask.Ellipsis) return TUIColor.Empty;
            
            if (value < 0 && !NoneTask.LiteralSingle) 
                return NoneTask.ConverterType.NegativeBorderColor.ToColor(workbook, TUIColor.Empty);
            
            return NoneTask.ConverterType.BorderColor.ToColor(workbook, TUIColor.Empty);
        }

        /// <summary>
        /// No axis when the position is None. With Automatic an axis appears only when the range
        /// spans zero, as in -10 to 30; Middle always draws one.
        /// </summary>
        private TUIColor GetAxisColor(ExcelFile workbook, double minValue, double maxValue)
        {
            if (NoneTask.TheChain == TDataBarAxisPosition.None) return TUIColor.Empty;
            if (NoneTask.TheChain == TDataBarAxisPosition.Automatic)
            {
                if (minValue >= 0 || maxValue <= 0) return TUIColor.Empty;
            }

            return NoneTask.ConverterType.AxisColor.ToColor(workbook, TUIColor.Empty);
        }

        /// <summary>
        /// The rectangle is given in fractions of the cell: full height, with the horizontal span
        /// from CalcBarBounds. Right-to-left mirrors it, so a span of 0.1 to 0.6 becomes 0.4 to
        /// 0.9.
        /// </summary>
        private TUIRectangle GetBarRect(double value, double minValue, double maxValue, bool sheetRightToLeft)
        {
            double dIncrement, dBreak;
            CalcBarBounds(value, minValue, maxValue, out dIncrement, out dBreak);
            if (IsRightToLeft(sheetRightToLeft))
            {
                return TUIRectangle.FromLTRB(1 - dBreak, 0, 1 - dIncrement, 1);
            }
            else
            {
                return TUIRectangle.FromLTRB(dIncrement, 0, dBreak, 1);
            }
        }

        /// <summary>
        /// Context follows the sheet; any value other than Context and RightToLeft gives
        /// left-to-right.
        /// </summary>
        private bool IsRightToLeft(bool sheetRightToLeft)
        {
            switch (NoneTask.BoolObjNull)
            {
                case TDataBarDirection.Context: return sheetRightToLeft;
                case TDataBarDirection.RightToLeft: return true;
                case TDataBarDirection.LeftToRight: default: 
                    return false;
            }
        }

        /// <summary>
        /// Computes the bar's start and end as fractions of the cell width. The value is first
        /// clamped to the range, dMin and dMax come from TargetChain and WriteLong, and the axis
        /// mode decides where the bar starts.
        /// </summary>
        private void CalcBarBounds(double value, double minValue, double maxValue, out double start, out double end)
        {
            double v = value;
            if (v < minValue) v = minValue;
            if (v > maxValue) v = maxValue;

            double dMin = NoneTask.TargetChain / 100 / 2;
            double dMax = NoneTask.WriteLong / 100;
            // When the range spans zero and an axis is drawn, the margins are split evenly: a dMax
            // of 0.9 becomes dMin 0.05 and dMax 0.95. Otherwise dMin is subtracted from dMax.
            if (maxValue > 0 && minValue < 0 && NoneTask.TheChain != TDataBarAxisPosition.None)
            {
                dMin = (1 - dMax) / 2;
                dMax = 1 - dMin;
            }
            else
                dMax -= dMin;

            double dRange = dMax - dMin;
            start = dMin;
            end = dMax;
            switch (NoneTask.TheChain)
            {
                case TDataBarAxisPosition.Automatic:
                    // An empty range would divide by zero, so it goes to CalcFlatBarBounds with
                    // the unclamped value.
                    if (minValue == maxValue) { CalcFlatBarBounds(value, minValue, out start, out end); return; }
                    double pos0;
                    // pos0 is where zero sits in the range: 0 when all values are positive, 1 when
                    // all are negative, else its fraction. Example: -10 to 30 gives 0.25. With
                    // dMin 0.05 and dRange 0.9, value 20 spans 0.25 to 0.725 and value -5 spans
                    // 0.1625 to 0.25.
                    if (minValue >= 0) pos0 = 0;
                    else if (maxValue <= 0) pos0 = 1;
                    else pos0 = (0 - minValue) / (maxValue - minValue);

                    if (v < 0)
                    {
                        end = pos0;
                        start = dMin + (v - minValue) / (maxValue - minValue) * dRange;
                    }
                    else
                    {
                        start = pos0;
                        end = dMin + (v - minValue) / (maxValue - minValue) * dRange;
                    }
                    break;

                case TDataBarAxisPosition.Middle:
                    double min, max;
                    // Middle makes the range symmetric around zero, with the axis fixed at 0.5.
                    // Example: -10 to 30 becomes -30 to 30, so value -5 starts at dMin plus 25/60
                    // of dRange.
                    max = Math.Max(Math.Abs(minValue), Math.Abs(maxValue));
                    min = -max;

                    if (v < 0)
                    {
                        end = 0.5;
                        if (minValue == maxValue) start = dMin;
                        else start = dMin + (v - min) / (max - min) * dRange;
                    }
                    else
                    {
                        start = 0.5;
                        if (minValue == maxValue) end = dMax;
                        else end = dMin + (v - min) / (max - min) * dRange;
                    }
                    break;

                // Without an axis every bar starts at dMin and its length follows the value's
                // place in the range.
                case TDataBarAxisPosition.None:
                    if (minValue == maxValue)
                    { CalcFlatBarBounds(value, minValue, out start, out end); return; }

                    start = dMin;
                    end = dMin + (v - minValue) / (maxValue - minValue) * dRange;
                    break;
            }
        }

        /// <summary>
        /// Handles a range whose minimum equals its maximum. A value at the limit gets half the
        /// cell: the left half for a non-negative limit and the right half for a negative one. A
        /// value below a non-negative limit, or above a non-positive one, gets no bar, and any
        /// other value fills the cell. Example: with limit 5, value 3 gives 0 to 0 and value 7
        /// gives 0 to 1.
        /// </summary>
        private static void CalcFlatBarBounds(double value, double limit, out double start, out double end)
        {
            if (value == limit)
            {
                if (limit >= 0)
                {
                    start = 0; end = 0.5;
                }
                else
                {
                    start = 0.5; end = 1;
                }
                return;
            }
            if (value < limit && limit >= 0)
            { start = 0; end = 0; return; }
            if (value > limit && limit <= 0)
            { start = 0; end = 0; return; }

            start = 0; end = 1;
        }

        /// <summary>
        /// Builds the icon drawing for one cell. Missing icon settings, cells not reported as
        /// TCellType.Blank and a failed icon lookup return drawFormat unchanged. A new drawing
        /// format gets an empty data bar, while an existing one has only its icon set replaced.
        /// </summary>
        public TDrawingConditionalFormat MakeSingular(ExcelFile workbook, int sheet, int row, int col, TDrawingConditionalFormat drawFormat)
        {
            if (WebBrowser1 == null) return drawFormat;
            TCellType x; TFlxFormulaErrorValue e;
            double v = workbook.NullableCasts(sheet, row + 1, col + 1, -1, new ArgModel(), default(ComplexItem), out x, out e);
            if (x != TCellType.Blank) return drawFormat;
            TConditionalFormatCustomIconDef def;
            if (!GetIconDef(workbook, sheet, row, col, v, out def)) return drawFormat;
            TDrawingConditionalFormatIconSet iconSet = new TDrawingConditionalFormatIconSet(true, def, !WebBrowser1.Clauses);
            if (drawFormat == null) drawFormat = new TDrawingConditionalFormat(new TDrawingConditionalFormatDataBar(), iconSet);
            else drawFormat.IconSet = iconSet;
            return drawFormat;
        }
        /// <summary>
        /// Maps the threshold index that FindIconIndex finds to an icon set and an icon number.
        /// </summary>
        private bool GetIconDef(ExcelFile workbook, int sheet, int row, int col, double value, out TConditionalFormatCustomIconDef iconDef)
        {
            TCondFmtIconSet set = WebBrowser1.EventsRate;
            int icon;
            if (!FindIconIndex(value, out icon))
            {
                iconDef = new TConditionalFormatCustomIconDef();
                return false;
            }

            int icon2 = icon;
            // With custom icons (RemoveDevices) the entry at that index supplies both set and
            // number, and an index past the CatchHandler array keeps the default set and the index
            // itself. Otherwise ResultType reverses the order. Example: with 3 thresholds, index 2
            // reversed becomes icon 0.
            if (WebBrowser1.RemoveDevices)
            {
                if (icon < WebBrowser1.CatchHandler.Length)
                {
                    set = WebBrowser1.CatchHandler[icon].IconSet;
                    icon2 = WebBrowser1.CatchHandler[icon].IconNumber;
                }
            }
            else if (WebBrowser1.ResultType) icon2 = WebBrowser1.BytesRead.ScriptArgs - 1 - icon2;

            iconDef = new TConditionalFormatCustomIconDef(set, icon2);
            return true;
        }

        /// <summary>
        /// Scans thresholds from the last down to the second and returns the first one the value
        /// passes: &gt;= when ShowNextEvent is set, &gt; otherwise. The first threshold is never
        /// read, and a value that passes none gets index 0. Example: thresholds 0, 33 and 67 with
        /// &gt;= give index 1 for 50 and index 2 for 67; with &gt;, 67 gives index 1.
        /// </summary>
        private bool FindIconIndex(double value, out int index)
        {
            index = 0;
            TIndexedRange cc = WebBrowser1.BytesRead;

            for (int j = cc.ScriptArgs - 1; j >= 1; j--)
            {
                double dBound;
                // A threshold that cannot be resolved fails the lookup, and no icon is drawn.
                if (!cc[j].DecompileEvent(out dBound)) return false;

                if (cc[j].ShowNextEvent)
                {
                    if (value >= dBound)
                    {
                        index = j;
                        return true;
                    }
                }
                else
                {
                    if (value > dBound)
                    {
                        index = j;
                        return true;
                    }
                }
            }

            index = 0;
            return true;
        }

        /// <summary>
        /// Stores range-wide data before cells are evaluated. Every kind keeps the duplicate set.
        /// Color scales, data bars and icon sets get their thresholds resolved, TopN gets its
        /// limit, and above-average rules get the mean and deviation.
        /// </summary>
        internal void RunXap(ExcelFile workbook, int sheet, List<double> values, HashSet<DomainBase> duplicates, double minValue, double maxValue, long count, double sum, double stdDev)
        {
            DuplicatedCells = duplicates;

            switch (MapSize)
            {
                case TConditionalFormatKind.ColorScale: PrepareValues(workbook, sheet, WeekdayDate.WrittenPos.Telescope, minValue, maxValue, values);       break;
                case TConditionalFormatKind.DataBar: PrepareValues(workbook, sheet, NoneTask.Contexts, minValue, maxValue, values); break;
                case TConditionalFormatKind.IconSet: PrepareValues(workbook, sheet, WebBrowser1.BytesRead, minValue, maxValue, values);break;
                case TConditionalFormatKind.TopN:
                    // An empty value list leaves TopNLimit as it was.
                    if (values.Count == 0) return;
                    int absIndex;
                    // A percent rank becomes a count: 40 percent of 5 values gives (int)2.0 - 1 =
                    // 1. An item rank just has one subtracted.
                    if (NewIdentity) absIndex = checked((int)(values.Count * (FtCreationTime / 100.0)) - 1);
                    else absIndex = checked(FtCreationTime - 1);

                    // The index is clamped to the list: 10 percent of 5 values gives -1, which is
                    // raised to 0, and rank 9 of 5 values gives 8, which is lowered to 4.
                    if (absIndex < 0) absIndex = 0;
                    if (absIndex >= values.Count) absIndex = checked(values.Count - 1);
                    // If values are in ascending order, top rank 2 of 1, 2, 3, 4, 5 gives index 5
                    // - 1 - 1 = 3, so TopNLimit is 4 and EvalTopN matches 4 and 5.
                    if (!InXmlMode) absIndex = checked(values.Count - 1 - absIndex); //descending

                    TopNLimit = values[absIndex];
                    break;
                case TConditionalFormatKind.AboveAverage:
                    // A count of 0 leaves HasValues false and the mean at 0, and EvalAboveAverage
                    // then rejects every cell.
                    HasValues = (count > 0);
                    AverageValue = (HasValues ? sum / count : 0);
                    StdDevValue = stdDev;
                    break;
            }
        }

        /// <summary>
        /// Each threshold entry receives the workbook, the sheet, the range minimum and maximum and
        /// the value list through TestSetTwice.
        /// </summary>
        private void PrepareValues(ExcelFile workbook, int sheet, TIndexedRange list, double minValue, double maxValue, List<double> values)
        {
            for (int i = 0; i < list.ScriptArgs; i++)
            {
                list[i].TestSetTwice(workbook, sheet, minValue, maxValue, values);
            }
        }

        /// <summary>
        /// True only when StatCount indexes an existing entry of formats and that entry holds a
        /// number format (PostBodyBox); -1 and indices out of range give false.
        /// </summary>
        internal bool SetSortMode(GoogleGraph formats)
        {
            if (StatCount < 0 || StatCount >= formats.InvalidScheme) return false;
            DefaultModel model = formats[StatCount];
            return model.PostBodyBox != null;
        }
    }

}
