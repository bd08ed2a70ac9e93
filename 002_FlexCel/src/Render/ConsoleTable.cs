/*
 * Lays out and draws chart data labels: it builds each label's text from series data, measures and
 * anchors the text box, and may relocate or shift automatically placed labels. It can then paint
 * the frame, the text and a line back to the data point. GenericMethod is the entry point.
 * Free-standing labels go through StoreTrigger and per-point labels through SetupProcess, and both
 * end in ConvertToAst. ConvertToAst uses WithConversion (and through it RefreshHandler) for the
 * text, Announce for placement, SetInput for the background and CSharpName for the line. Positions
 * are measured against the inherited Contacts rectangle and drawing goes to ToolbarRight;
 * NodeToEnd and NoRulesTest replace these, and one SectionAuto is shared by all labels of a
 * series.
 */
using System;
using system = System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Render
{
    /// <summary>
    /// Holds the per-series data that label text is read from, an optional table of values that
    /// overrides it, and the ClassWithTitle object used when a SparkleGit has PushedToken set.
    /// Contacts, ToolbarRight, ShowCmd, LPWStr, PlatformTags, ThePredicate and LazyTables come from
    /// GroupByBuilder.
    /// </summary>
    internal class ConsoleTable : GroupByBuilder
    {


        #region Private Fields 

        /// <summary>
        /// Series data indexed by series number. Its length bounds the series indices accepted by
        /// SetupProcess and WithConversion, which reads titles, categories, formats and values from
        /// it.
        /// </summary>
        internal ChartSeries[] AppSettings;
        internal const double NewlineStrings = 5;

        /// <summary>
        /// When non-null, replaces each series' DataValues as the source of value text. It is
        /// indexed first by series, then by point, and the inner array's length bounds the point
        /// index.
        /// </summary>
        object[][] Tests;

        /// <summary>
        /// Receives the LoadMembers and ReadSemantics calls in ConvertToAst; NodeToEnd can swap it.
        /// </summary>
        ClassWithTitle Resolvers;

        #endregion

        #region Constructors 

        /// <summary>
        /// Passes the first eight arguments to GroupByBuilder and keeps the last three as the
        /// series data, the value override table and the ClassWithTitle object.
        /// </summary>
        internal ConsoleTable(NewLineNode Clauses, ExcelFile IsGroupJoin, 
            LocalBinding ConfigManager, ExcelChart KeyString, TUIRectangle SomeValue,
            Watcher UserState, double IsValidCss,
        TChartOptions[] ThrowToken, ChartSeries[] TypeOfToken, object[][] TestStream, ClassWithTitle NullableDouble)
            : base(Clauses, IsGroupJoin,
            ConfigManager, KeyString, SomeValue,
            UserState, IsValidCss, ThrowToken)
        {
            AppSettings = TypeOfToken;
            Tests = TestStream;
            Resolvers = NullableDouble;

        }
        #endregion

        #region Internal Methods 


        /// <summary>
        /// Draws the labels of the chart. GenericList holds labels not tied to data points. For
        /// each series index and its chart options index, Breakpoints supplies the points whose
        /// labels are drawn.
        /// </summary>
        internal void GenericMethod(TDataLabel[] GenericList, OptsHelper Breakpoints, SparkleGit[] EnumBraceStyle, SparkleGit[] KeepConnection)
        {

            if (GenericList != null)
            {
                foreach (TDataLabel TDataLabel in GenericList)
                {
                    // Labels linked as DataLabel are handled per point in the series loop below,
                    // not here.
                    if (TDataLabel.LinkedTo == TLinkOption.DataLabel) continue;
                    StoreTrigger(TDataLabel);
                }
            }

            for (int i = 0; i < AppSettings.Length; i++)
            {
                // A null result skips the series. The cast to object makes the null test a plain
                // reference check that ignores any == operator FieldState may define.
                FieldState PerHelper = Breakpoints.BindSelect(i, AppSettings[i].ChartOptionsIndex);
                if ((object)PerHelper == null) continue;
                // One SectionAuto per series: every label of this series passes through it, while
                // the next series starts with a fresh one.
                SectionAuto TextForeground = new SectionAuto();
                // Defaults to one past the last point index, so when no split point is found the
                // reverse loop below runs zero times.
                int StopIndex = PerHelper.InnerBehavior + 1;

                // Points are drawn in two passes. The forward pass stops at the first point whose
                // HeadOfTf.X is below its ErrMsgFormat.OperatorRole, and the reverse pass runs
                // from the last point down to that one. Example: InnerBehavior 4 with a split at
                // point 2 draws 0 and 1 forward, then 4, 3 and 2. The last argument to
                // SetupProcess tells ConvertToAst which pass is running.
                for (int c = 0; c <= PerHelper.InnerBehavior; c++)
                {
                    General Index = PerHelper[c];
                    if (Index != null && Index.ErrMsgFormat != null && Index.HeadOfTf.X < Index.ErrMsgFormat.OperatorRole)
                    {
                        StopIndex = c;
                        break;
                    }
                    SetupProcess(i, Index, TextForeground, c, true);
                }
                // DefaultSort runs on the series' SectionAuto only when a split happened, before
                // the reverse pass starts.
                if (StopIndex <= PerHelper.InnerBehavior)
                    TextForeground.DefaultSort();

                for (int c = PerHelper.InnerBehavior; c >= StopIndex; c--)
                {
                    General Index = PerHelper[c];
                    SetupProcess(i, Index, TextForeground, c, false);
                }
            }
        }

        /// <summary>
        /// Unpacks one point's layout values into ConvertToAst. IsFrozen is the loop's series
        /// index. It selects the chart options index and replaces the label's own SeriesIndex when
        /// that is negative.
        /// </summary>
        private void SetupProcess(int IsFrozen, General Outputs, SectionAuto TextForeground, 
            int GrantType, bool ModulePath)
        {
            // Skips missing points, deleted labels and series indices beyond AppSettings; a
            // negative index passes this test and is replaced below.
            if (Outputs == null || Outputs.InitArray.LabelOptions.Deleted || Outputs.InitArray.SeriesIndex >= AppSettings.Length) return;
            // The chart's default label font is passed for labels without a font of their own.
            TFlxChartFont DefaultFont = this.PlatformTags.DefaultLabelFont;
            int si = Outputs.InitArray.SeriesIndex;
            if (si < 0) si = IsFrozen;
            ConvertToAst(Outputs.InitArray, si,
            AppSettings[IsFrozen].ChartOptionsIndex, Outputs.TargetChain,
            GrantType, Outputs.WhitelistHosts, Outputs.LockScope, Outputs.Encoders,
            Outputs.TemplateFiles, Outputs.RequestData, Outputs, Outputs.Allocations,
            Outputs.ParameterValue, DefaultFont, TextForeground, ModulePath);
        }

        /// <summary>
        /// Builds the rich text of one label, or null when nothing should be drawn. FormsService is
        /// the series index, IsAnsiClass indexes LazyTables for the chart type, Origin is the point
        /// index and FooterView the point's percent. Whenever RefreshHandler returns null for a
        /// part, the whole label becomes null.
        /// </summary>
        internal TRichString WithConversion(SparkleGit WithHeader, TDataLabel BreakBefore,
           int FormsService, int IsAnsiClass, int Origin, double FooterView)
        {
            // Bar is the fallback when LazyTables is missing or too short; the chart type only
            // matters to RefreshHandler for #N/A values.
            TChartType ChartType = TChartType.Bar;
            if (LazyTables != null && IsAnsiClass < LazyTables.Length)
                ChartType = LazyTables[IsAnsiClass].ChartType;
            TLabelDataValue t = BreakBefore.LabelOptions.DataType;

            switch (t)
            {
                case TLabelDataValue.Manual:
                    object[] mv = BreakBefore.LabelValues;
                    // Manual labels show only their first stored value. A ready rich string is
                    // returned as is, and anything else is formatted with the label's number
                    // format.
                    if (mv == null || mv.Length == 0) return null;
                    TRichString trs = mv[0] as TRichString;
                    if (trs != null) return trs;
                    return RefreshHandler(mv[0], BreakBefore.NumberFormat, ChartType);

                case TLabelDataValue.SeriesInfo:
                    // A label linked to the chart title shows the series TitleValue with no number
                    // format. It shows nothing when the series index is out of range or the title
                    // is null.
                    if (BreakBefore.LinkedTo == TLinkOption.ChartTitle)
                    {
                        object o = null;
                        if (FormsService >= 0 && FormsService < this.AppSettings.Length) o = this.AppSettings[FormsService].TitleValue;
                        if (o != null)
                        {
                            string numberFormat = string.Empty;
                            return RefreshHandler(o, numberFormat, ChartType);
                        }
                        return null;
                    }

                    // Parts are joined with the label's separator, or "; " when none is set. res
                    // stays null until the first part, so separators only fall between parts; with
                    // no part enabled the method returns null.
                    string sep = "; ";
                    if (BreakBefore.LabelOptions.Separator != null) sep = BreakBefore.LabelOptions.Separator;
                    TRichString sepRes = new TRichString(sep);
                    TRichString res = null;

                    if (BreakBefore.LabelOptions.ShowSeriesName)
                    {
                        if (res == null) res = new TRichString();
                        else res += sepRes;

                        object seriesTitle = null;
                        // An out of range series index leaves the title null, so this part adds
                        // only its separator.
                        if (FormsService >= 0 && FormsService < this.AppSettings.Length) seriesTitle = DateRequest.GetIndices(this.AppSettings[FormsService].TitleValue, this.AppSettings[FormsService].SeriesNumber);

                        if (seriesTitle != null)
                        {
                            string format = ScopeDocument.GetPoints7(string.Empty, null, WithHeader);
                            TRichString tr = RefreshHandler(seriesTitle, format, ChartType);
                            if (tr == null) return null;
                            res += tr;
                        }
                    }

                    if (BreakBefore.LabelOptions.ShowCategories)
                    {
                        if (res == null) res = new TRichString();
                        else res += sepRes;

                        if (FormsService >= 0 && FormsService < this.AppSettings.Length)
                        {
                            object[] categs = this.AppSettings[FormsService].CategoriesValues;
                            object val = null;
                            // Without a category array, the category text for this point is
                            // requested from InternalIpCmd instead.
                            if (categs == null)
                            {
                                TUIColor PatternColor = TUIColor.Empty;
                                string catText;
                                InternalIpCmd.IsBackspaceEol(WithHeader, Origin, 1, out PatternColor, out catText);
                                val = catText;
                            }
                            else
                            {
                                if (Origin >= 0 && Origin < categs.Length)
                                    val = categs[Origin];
                            }

                            if (val != null)
                            {
                                string format = null;
                                string[] CatFormats = this.AppSettings[FormsService].CategoriesFormats;
                                // The per-point category format applies only when the array covers
                                // Origin; otherwise format stays null.
                                if (CatFormats != null && Origin >= 0 && Origin < CatFormats.Length)
                                    format = CatFormats[Origin];

                                string numberFormat = null;
                                // With percents shown, numberFormat stays null here and for
                                // values, so the label's NumberFormat only reaches the percent
                                // part.
                                if (!BreakBefore.LabelOptions.ShowPercents)
                                {
                                        numberFormat = ScopeDocument.GetPoints7(BreakBefore.NumberFormat, format, WithHeader);
                                }

                                TRichString tr = RefreshHandler(val, numberFormat, ChartType);
                                if (tr == null) return null;
                                res += tr;
                            }
                        }
                    }

                    bool showValues = BreakBefore.LabelOptions.ShowValues;
                    // && binds tighter than ||, so this block runs when values are shown, or when
                    // percents are shown and the percent is exactly 0. In the latter case the
                    // value is formatted but not appended. Its only effect is that a null result
                    // (an unplotted empty cell, or #N/A outside bar charts) drops the whole label.
                    if (showValues || BreakBefore.LabelOptions.ShowPercents && FooterView == 0)
                    {
                        if (showValues)
                        {
                            if (res == null) res = new TRichString();
                            else res += sepRes;
                        }

                        if (FormsService >= 0 && FormsService < this.AppSettings.Length)
                        {
                            // The override table, when present, wins over the series' own values.
                            object[] Values = Tests != null ? this.Tests[FormsService] : this.AppSettings[FormsService].DataValues;
                            if (Values != null && Origin >= 0 && Origin < Values.Length)
                            {
                                string format = null;
                                string[] DataFormats = this.AppSettings[FormsService].DataFormats;
                                if (DataFormats != null && Origin >= 0 && Origin < DataFormats.Length)
                                    format = DataFormats[Origin];

                                string numberFormat = null;
                                if (!BreakBefore.LabelOptions.ShowPercents)
                                {
                                        numberFormat = ScopeDocument.GetPoints7(BreakBefore.NumberFormat, format, WithHeader);
                                }

                                TRichString tr = RefreshHandler(Values[Origin], numberFormat, ChartType);
                                if (tr == null) return null;
                                if (showValues) res += tr;
                            }
                        }
                    }


                    if (BreakBefore.LabelOptions.ShowPercents)
                    {
                        // With categories but no values, the percent goes on a new line instead of
                        // after the separator; as the first part it gets no separator at all.
                        if (res == null) res = new TRichString();
                        else if (BreakBefore.LabelOptions.ShowCategories && !BreakBefore.LabelOptions.ShowValues)
                            res += new TRichString("\n");
                        else 
                            res += sepRes;

                        string numberFormat = ScopeDocument.GetPoints7(BreakBefore.NumberFormat, null, WithHeader);
                        // An empty or missing format falls back to "0%", so a percent of 0.25
                        // prints as 25%.
                        if (numberFormat == null || numberFormat.Length == 0) numberFormat = "0%";

                        TRichString tr = RefreshHandler(FooterView, numberFormat, ChartType);
                        if (tr == null) return null;
                        res += tr;
                    }

                    return res;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Formats one value with the given number format, or returns null when it must not be
        /// shown. Endtime only matters for #N/A.
        /// </summary>
        private TRichString RefreshHandler(object Bundle, string StockCount, TChartType Endtime)
        {
            TUIColor TextColor = TUIColor.Empty;
            bool IsBar = Endtime == TChartType.Bar;

            if (Bundle == null)
            {
                // Empty cells follow the chart's PlotEmptyCells setting. Not plotted gives no
                // label, zero prints 0 in the given format, and any other setting falls through
                // and formats the null value itself.
                switch (PlatformTags.PlotEmptyCells)
                {
                    case TPlotEmptyCells.NotPlotted:
                        return null;
                    case TPlotEmptyCells.Zero:
                        return TFlxNumberFormat.FormatValue(0, StockCount, ref TextColor, ThePredicate);
                }
            }

            // #N/A yields no label except on bar charts, where it falls through and is formatted
            // as is; every other error value prints as 0.
            if (Bundle is TFlxFormulaErrorValue)
            {
                 TFlxFormulaErrorValue val = (TFlxFormulaErrorValue)Bundle;
                if (val == TFlxFormulaErrorValue.ErrNA)
                {
                    if (!IsBar) return null;
                }
                else 
                {
                    return TFlxNumberFormat.FormatValue(0, StockCount, ref TextColor, ThePredicate);
                } 
            }

            return TFlxNumberFormat.FormatValue(Bundle, StockCount, ref TextColor, ThePredicate);
        }

        /// <summary>
        /// Places a box of the given width and height inside Contacts, taking the label's
        /// TextOptions X and Y in units of 1/4000 of the Contacts size. Example: Left 100, Width
        /// 400 and X 1000 give a left edge of 100 + 400 * 1000 / 4000 = 200.
        /// </summary>
        private TUIRectangle AsyncStepInto(TDataLabel PropInt,
            double HeadRevision, double TimeSeconds)
        {
            TDataLabelPosition p = PropInt.LabelOptions.Position;

            return new TUIRectangle(
            Contacts.Left + Contacts.Width * PropInt.TextOptions.X / 4000.0,
            Contacts.Top + Contacts.Height * PropInt.TextOptions.Y / 4000.0,
            HeadRevision,
            TimeSeconds
            );
        }

        /// <summary>
        /// A fifth of the given width; ConvertToAst uses it as the default width of a label box.
        /// </summary>
        internal static double GetMonthNumber(TUIRectangle CurrentDomain)
        {
            return CurrentDomain.Width / 5.0;
        }

        /// <summary>
        /// Same placement as AsyncStepInto, but the box is a fifth of InnerSteps wide and as tall
        /// as InnerSteps.
        /// </summary>
        internal static TUIRectangle Delete2(TUIRectangle InnerSteps, TDataLabel TypeAttr)
        {
            return new TUIRectangle(
            InnerSteps.Left + InnerSteps.Width * TypeAttr.TextOptions.X / 4000.0,
            InnerSteps.Top + InnerSteps.Height * TypeAttr.TextOptions.Y / 4000.0,
            GetMonthNumber(InnerSteps),
            InnerSteps.Height
            );
        }

        /// <summary>
        /// For labels whose position mode is MDPARENT, moves the point's TargetChain by X1 and Y1
        /// in thousandths of SpriteImage's size. The move is scaled by MissingElement and
        /// Capabilities, then clamped inside LinkMetaData. Example: width 200, X1 500 and factor 1
        /// shift X by 100. Other modes, or InputFile set, return false without moving.
        /// </summary>
        internal static bool TestHttp(TUIRectangle LinkMetaData, TUIRectangle SpriteImage, General SomeBoolean, bool InputFile, double MissingElement, double Capabilities)
        {
            TChartLabelPosition p = SomeBoolean.InitArray.TextOptions.Position;
            switch (p.TopLeftMode)
            {
                case TChartLabelPositionMode.MDPARENT:
                    if (InputFile) return false;
                    SomeBoolean.TargetChain.X += MissingElement * SpriteImage.Width * p.X1 / 1000.0;
                    if (SomeBoolean.TargetChain.X < LinkMetaData.X) SomeBoolean.TargetChain.X = LinkMetaData.X;
                    if (SomeBoolean.TargetChain.X > LinkMetaData.Right) SomeBoolean.TargetChain.X = LinkMetaData.Right;
                    SomeBoolean.TargetChain.Y += Capabilities * SpriteImage.Height * p.Y1 / 1000.0;
                    if (SomeBoolean.TargetChain.Y < LinkMetaData.Y) SomeBoolean.TargetChain.Y = LinkMetaData.Y;
                    if (SomeBoolean.TargetChain.Y > LinkMetaData.Bottom) SomeBoolean.TargetChain.Y = LinkMetaData.Bottom;
                    return true;

                default:
                    return false;
            }
        }

        #endregion

        #region Private Methods 

        /// <summary>
        /// Draws one free-standing label. Its box starts at the TextOptions position and reaches
        /// the right edge of Contacts, and each call gets its own SectionAuto.
        /// </summary>
        internal void StoreTrigger(TDataLabel Expando)
        {
            if (Expando == null) return;
            if (Expando.LabelOptions != null && Expando.LabelOptions.Deleted) return;

            TUIRectangle TierPath = AsyncStepInto(Expando, Contacts.Width, Contacts.Height);
            TierPath.Width = Contacts.Right - TierPath.Left;
            SectionAuto m_TextForeground = new SectionAuto();

            // No point data is passed (NoInlining and both SparkleGit arguments are null). So the
            // sector test, the second shift, the Resolvers step and the line to a point in
            // ConvertToAst are all skipped.
            ConvertToAst(Expando, Expando.SeriesIndex, 0, TierPath,
            0, 0, ListHelper.PeakWorkingSet, IssueMarker.Margin, 0, 0, null, null, null, null,
                m_TextForeground, true);
        }

        /// <summary>
        /// Lays out and draws one label. InMemory is the anchor box. FunctionToken and Scheme pick
        /// horizontal and vertical anchoring, with ParentNode and ControlPoints as fractions of the
        /// box. NoInlining is the data point (null for free-standing labels) and LineEnding the
        /// series' shared SectionAuto.
        /// </summary>
        internal void ConvertToAst(TDataLabel IsMasterResult,
            int DefaultStatus, int Filename,
            TUIRectangle InMemory, int EncodedValue,
            double ScanInterval, ListHelper FunctionToken, IssueMarker Scheme, double ParentNode,
            double ControlPoints, General NoInlining, SparkleGit Lifetime, SparkleGit AdditionalKeys, TFlxChartFont DefaultCreator,
            SectionAuto LineEnding, bool SubProperty1)
        {
            if (IsMasterResult == null) return;

            int Rotation = 0;
            // Unless the anchoring is InlineBase the box is a fifth of Contacts wide, and unless
            // it is Matrix it is as tall as Contacts. The same reset is repeated if the label is
            // relocated below.
            if (FunctionToken != ListHelper.InlineBase) InMemory.Width = GetMonthNumber(Contacts);
            if (Scheme != IssueMarker.Matrix) InMemory.Height = Contacts.Height;
            THFlxAlignment HAlign = THFlxAlignment.center;
            TVFlxAlignment VAlign = TVFlxAlignment.center;
            if (IsMasterResult.TextOptions != null)
            {
                HAlign = IsMasterResult.TextOptions.HAlign;
                VAlign = IsMasterResult.TextOptions.VAlign;
                Rotation = IsMasterResult.TextOptions.Rotation;
            }
            bool finalHAlign;
            TUIFont DrawFont;
            TUITextDecoration deco;

            // Font choice: the label's own font, else DefaultCreator, else the chart's default
            // label font. The size is scaled by LPWStr in all three cases.
            if (IsMasterResult.TextOptions != null)
            {
                if (IsMasterResult.TextOptions.Font != null)
                {
                    DrawFont = this.ShowCmd.TryCacheChunk(IsMasterResult.TextOptions.Font.Font, IsMasterResult.TextOptions.Font.Scale * this.LPWStr);
                    deco = ExcelFont.ConvertTextDecoration(IsMasterResult.TextOptions.Font.Font);
                }
                else
                {
                    TFlxChartFont f = PlatformTags.DefaultLabelFont;
                    if (DefaultCreator != null) f = DefaultCreator;
                    DrawFont = this.ShowCmd.TryCacheChunk(f.Font, f.Scale * this.LPWStr);
                    deco = ExcelFont.ConvertTextDecoration(f.Font);
                }
            }
            else
            {
                TFlxChartFont f = PlatformTags.DefaultLabelFont;
                if (DefaultCreator != null) f = DefaultCreator;
                DrawFont = this.ShowCmd.TryCacheChunk(f.Font, f.Scale * this.LPWStr);
                deco = ExcelFont.ConvertTextDecoration(f.Font);
            }

            // The arguments reach WithConversion as series index, chart options index, point index
            // and percent.
            NumberExpr re = new NumberExpr(WithConversion(null, IsMasterResult, DefaultStatus, Filename, EncodedValue, ScanInterval), TFlxReadingOrder.Context);
      
            // A null RetType ends the call before anything is drawn.
            if (re.RetType == null) return;

            bool m_Vertical;
            // Rotation becomes an angle in degrees plus a vertical-text flag. Sine and cosine are
            // computed once and reused by both layout passes and the Resolvers step.
            double m_Angle = NoopPublisher.RemoveBuffer2(Rotation, out m_Vertical, false);
            double m_SinAngle = Math.Sin(m_Angle * Math.PI / 180);
            double m_CosAngle = Math.Cos(m_Angle * Math.PI / 180);

            StubNode m_Position = StubNode.EntityId;
            ScanMode m_PositionAllowed = ScanMode.InvocableOnly;

            NoopPublisher.ClearInternal(HAlign, ref m_Position, out finalHAlign);
            NoopPublisher.Sorted(VAlign, m_Angle, ref m_PositionAllowed);

            TUISize Size;
            KeywordEntry WrappedText;
            CapturedScope FirstTextBound;

            // Measures and wraps the text inside the anchor box. Size, WrappedText and
            // FirstTextBound feed the layout and the final draw call, and no wrapped line means no
            // label.
            XshdKeywords.TestInsert(ToolbarRight, this.ShowCmd,
            this.LPWStr, InMemory, 0, true, m_Angle, m_Vertical, re, DrawFont, null, out Size,
            out WrappedText, out FirstTextBound);

            if (WrappedText.Count <= 0) return;

            double[] yOffs;
            double[] xOffs;
            TUIRectangle re2;
            double yOffset;
            double xOffset2;

            // First layout pass: re2 becomes the padded text box and InMemory is shifted to the
            // anchoring. The offsets are applied to re2 and then zeroed, so later steps start from
            // zero.
            Announce(ref InMemory, FunctionToken,
            Scheme, ParentNode, ControlPoints,
            VAlign, finalHAlign, re, m_Vertical, m_Angle, m_SinAngle, m_CosAngle, Size,
            WrappedText, ref m_Position, m_PositionAllowed,
            out xOffs, out yOffs, out re2, 
            out yOffset, out xOffset2);

            XshdKeywords.RemoveTriggers(ref re2, xOffs, yOffs, yOffset, xOffset2);
            xOffset2 = 0;
            yOffset = 0;

            bool goodChanged = false;
            // For automatic positions on a point with ErrMsgFormat data, Substitute8 must find all
            // four corners inside the angular range. If not, the label moves to
            // ErrMsgFormat.Authorization and is laid out again with that point's own anchoring
            // values, and goodChanged records the move.
            if (AsCombination(IsMasterResult.LabelOptions.Position)
                && NoInlining != null && NoInlining.ErrMsgFormat != null
                && !Substitute8(re2,
                 NoInlining.ErrMsgFormat.OperatorRole, NoInlining.ErrMsgFormat.Bytes, NoInlining.ErrMsgFormat.WasDragged, NoInlining.ErrMsgFormat.Cnested, NoInlining.ErrMsgFormat.InitOnly))
            {
                InMemory = NoInlining.ErrMsgFormat.Authorization;
                if (FunctionToken != ListHelper.InlineBase) InMemory.Width = GetMonthNumber(Contacts);
                if (Scheme != IssueMarker.Matrix) InMemory.Height = Contacts.Height;
                Announce(ref InMemory,
                NoInlining.ErrMsgFormat.AlphaLower, NoInlining.ErrMsgFormat.Diminfo, NoInlining.ErrMsgFormat.Buckets, NoInlining.ErrMsgFormat.WriteDouble,
                VAlign, finalHAlign, re, m_Vertical, m_Angle, m_SinAngle, m_CosAngle, Size,
                WrappedText, ref m_Position, m_PositionAllowed,
                out xOffs, out yOffs, out re2,
                out yOffset, out xOffset2);
                XshdKeywords.RemoveTriggers(ref re2, xOffs, yOffs, yOffset, xOffset2);
                xOffset2 = 0;
                yOffset = 0;
                goodChanged = true;
            }

            bool disFixedHAlign = false;

            // The further shift applies only to labels already moved above and only when
            // LineEnding accepts this box. IsKnownPath returns the shift: the first offset moves
            // along X, the second along Y.
            if (AsCombination(IsMasterResult.LabelOptions.Position) && LineEnding.ListEvents() && goodChanged && LineEnding.GetBaseMembers(re2))
            {
                LineEnding.IsKnownPath(NoInlining.ErrMsgFormat.OperatorRole, NoInlining.ErrMsgFormat.Bytes, re2, out yOffset, out xOffset2, SubProperty1);

                // Clamped so the box stays inside Contacts, checking left and top before right and
                // bottom. A box wider or taller than Contacts therefore ends up on the right or
                // bottom edge.
                if (re2.X + yOffset < Contacts.X) yOffset = Contacts.X - re2.X;
                if (re2.Y + xOffset2 < Contacts.Y) xOffset2 = Contacts.Y - re2.Y;
                if (re2.Right + yOffset > Contacts.Right) yOffset = Contacts.Right - re2.Right;
                if (re2.Bottom + xOffset2 > Contacts.Bottom) xOffset2 = Contacts.Bottom - re2.Bottom;

                InMemory.X += yOffset;
                InMemory.Y += xOffset2;
                // Lets CSharpName draw the line even when the box ends up close to the point.
                disFixedHAlign = true;
                XshdKeywords.RemoveTriggers(ref re2, xOffs, yOffs, yOffset, xOffset2);
                yOffset = 0;
                xOffset2 = 0;
            }

            // Every label that reaches this point hands its final box to LineEnding, whether or
            // not it was moved.
            LineEnding.ForceSync(re2);

            // && binds tighter than ||: the Resolvers step runs when either SparkleGit is non-null
            // with PushedToken set. It may change the anchor, the box and the line offsets.
            if (Lifetime != null && Lifetime.PushedToken || AdditionalKeys != null && AdditionalKeys.PushedToken)
            {
                this.Resolvers.LoadMembers(Lifetime, AdditionalKeys, ref InMemory);
                this.Resolvers.ReadSemantics(Lifetime, AdditionalKeys, ref re2, ref xOffs, ref yOffs, WrappedText, m_SinAngle, m_CosAngle);
            }

            // Background and frame are painted first, then the text.
            SetInput(re2, IsMasterResult);

            TUIColor textColor = Colors.Black;
            if (IsMasterResult.TextOptions != null && IsMasterResult.TextOptions.TextColor != null) textColor = IsMasterResult.TextOptions.TextColor.FgColor;

            // ToDictionaries and FindAndRemove bracket the text drawing on the same ToolbarRight
            // object and must stay paired.
            this.ToolbarRight.ToDictionaries();
            XshdKeywords.OnInlineInt64(ThePredicate, this.ToolbarRight, this.ShowCmd, this.LPWStr, true, ref InMemory,
                ref Contacts, ref InMemory, ref re2, 0,
            HAlign, VAlign, m_Angle, textColor, new BsonArray( TFlxFontStyles.None), re,
                Size, WrappedText, DrawFont, deco,
                FirstTextBound, xOffs, yOffs, 1);
            this.ToolbarRight.FindAndRemove();

            // The line to the point is drawn only for points flagged First. For automatic
            // positions it is drawn only when the label was relocated.
            if (NoInlining != null && NoInlining.First
                && (!AsCombination(IsMasterResult.LabelOptions.Position) || goodChanged))
                CSharpName(NoInlining, re2, disFixedHAlign, LineEnding);
        }

        /// <summary>
        /// True for the two positions that ConvertToAst treats as automatic.
        /// </summary>
        private bool AsCombination(TDataLabelPosition DatabasePath)
        {
            return DatabasePath == TDataLabelPosition.AutoPie || DatabasePath == TDataLabelPosition.Automatic;
        }

        /// <summary>
        /// Lays out the wrapped text in ProjectContent, returns its padded box in DbPath and moves
        /// ProjectContent to the requested anchoring. Positions and TokenManager return the X and Y
        /// distances from the box's current corner to the moved anchor.
        /// </summary>
        private void Announce(ref TUIRectangle ProjectContent,
            ListHelper IsAssembly, IssueMarker WebMethod, double ChildRules, double HoistedVariant,
            TVFlxAlignment PageCount, bool DbConnection,
            NumberExpr Northing, bool TypeArgument, double TotalAmount,
            double CustomerId, double Mapped3,
            TUISize QuotedValue,
            KeywordEntry TextAlignment, ref StubNode BeforeRequest,
            ScanMode ZoomToWindow,
            out double[] Nested, out double[] ActiveElements, out TUIRectangle DbPath,
            out double Positions, out double TokenManager)
        {
            DbPath = XshdKeywords.AddToTextView(out Nested, out ActiveElements,
                Northing, ZoomToWindow, ref BeforeRequest,
            0, TotalAmount, ProjectContent, 0,
                QuotedValue, DbConnection, TypeArgument,
                CustomerId, Mapped3, TextAlignment,
                ThePredicate.Linespacing, PageCount, false);

            // Pads the text box by 2.5 horizontally and 1.25 vertically before anchoring.
            DbPath.Inflate(2.5, 1.25);

            Positions = 0;
            // InlineVar puts the box fully left of the anchor, ViewRenderers centres it, and other
            // values shift by ChildRules of the width. Example: ViewRenderers, Left 100, box Left
            // 90 and Width 40 give Positions = 100 - 90 - 20 = -10, and X becomes 80.
            switch (IsAssembly)
            {
                case ListHelper.InlineVar:
                    Positions = ProjectContent.Left - DbPath.Left - DbPath.Width;
                    ProjectContent.X -= DbPath.Width;
                    break;

                case ListHelper.ViewRenderers:
                    Positions = ProjectContent.Left - DbPath.Left - DbPath.Width / 2;
                    ProjectContent.X -= DbPath.Width / 2;
                    break;

                default:
                    Positions = ProjectContent.Left - DbPath.Left - DbPath.Width * ChildRules;
                    ProjectContent.X -= DbPath.Width * ChildRules;
                    break;
            }


            TokenManager = 0;
            // Same scheme vertically: Selection puts the box fully above, EndAttributes centres
            // it, and other values shift by HoistedVariant of the height.
            switch (WebMethod)
            {
                case IssueMarker.Selection:
                    TokenManager = ProjectContent.Top - DbPath.Top - DbPath.Height;
                    ProjectContent.Y -= DbPath.Height;
                    break;

                case IssueMarker.EndAttributes:
                    TokenManager = ProjectContent.Top - DbPath.Top - DbPath.Height / 2;
                    ProjectContent.Y -= DbPath.Height / 2;
                    break;

                default:
                    TokenManager = ProjectContent.Top - DbPath.Top - DbPath.Height * HoistedVariant;
                    ProjectContent.Y -= DbPath.Height * HoistedVariant;
                    break;
            }
        }

        /// <summary>
        /// True only when all four corners of the box lie strictly inside the angular range from
        /// ILRange to IsInMemory, measured around the point (PreviousLevel, HasParameters). Stops
        /// at the first corner that fails.
        /// </summary>
        public static bool Substitute8(TUIRectangle OutputCount,
            double PreviousLevel, double HasParameters, double Logger, double ILRange, double IsInMemory)
        {
            if (!SetSparse(PreviousLevel, HasParameters,
                OutputCount.Left, OutputCount.Top, ILRange, IsInMemory)) return false;
            if (!SetSparse(PreviousLevel, HasParameters,
                OutputCount.Right, OutputCount.Top, ILRange, IsInMemory)) return false;
            if (!SetSparse(PreviousLevel, HasParameters,
                OutputCount.Left, OutputCount.Bottom, ILRange, IsInMemory)) return false;
            if (!SetSparse(PreviousLevel, HasParameters,
                OutputCount.Right, OutputCount.Bottom, ILRange, IsInMemory)) return false;

            return true;
        }

        /// <summary>
        /// Tests one corner: the angle from the centre to (IsBsonDateTime, OAuthChannel),
        /// normalised by GetPoints3, must lie strictly between AllModes and InKeyword. A corner
        /// equal to the centre has no angle and fails.
        /// </summary>
        private static bool SetSparse(double SequenceID, double TileHeight,
                double IsBsonDateTime, double OAuthChannel,
                double AllModes, double InKeyword)
        {
            if (SequenceID == IsBsonDateTime && TileHeight == OAuthChannel) return false;
            double tAngle = GetPoints3(Math.Atan2(OAuthChannel - TileHeight, IsBsonDateTime - SequenceID), AllModes, InKeyword);
            return tAngle > AllModes && tAngle < InKeyword;
        }

        /// <summary>
        /// Brings an angle between Angle1 and Angle2 (that represent a range of 2pi)
        /// </summary>
        private static double GetPoints3(double OriginalObject, double SpecialChars, double EraseSelection)
        {
            // Adds 2π until the angle is not below the lower bound, then subtracts 2π while it is
            // above the upper bound. Example: -π/2 with bounds 0 and 2π becomes 3π/2. With bounds
            // less than 2π apart the result can stay outside them, and SetSparse then rejects it.
            double angle = OriginalObject;
            while (angle < SpecialChars) angle += Math.PI * 2;
            while (angle > EraseSelection) angle -= Math.PI * 2;
            return angle;
        }
        
        /// <summary>
        /// Paints the label's background and frame over MyChild from its Frame settings; brush and
        /// pen are disposed afterwards.
        /// </summary>
        private void SetInput(TUIRectangle MyChild, TDataLabel Valuefff)
        {
            using (TUIBrush bk = ScopeDocument.TestFindAll(this.ToolbarRight,
            ThePredicate, MyChild, Valuefff.Frame, TUIColor.Empty))
            {
                using (TUIPen p = InternalIpCmd.FixupData(Valuefff.Frame, TUIColor.Empty))
                {
                    this.ToolbarRight.CreateCache(p, bk, MyChild.X, MyChild.Y, MyChild.Width, MyChild.Height);
                }
            }
        }

        /// <summary>
        /// Squared distance between two points, enough for comparisons without a square root.
        /// </summary>
        private static double TestRelative(TPointF MisfireTime, TPointF SchedulerType)
        {
            return (MisfireTime.X - SchedulerType.X) * (MisfireTime.X - SchedulerType.X)
                + (MisfireTime.Y - SchedulerType.Y) * (MisfireTime.Y - SchedulerType.Y);
        }
        /// <summary>
        /// Draws a line from the data point HeadOfTf to the label box. A horizontal candidate
        /// attaches to the middle of the left or right edge when the box lies fully to one side of
        /// the point. A vertical candidate attaches to the top or bottom edge when the box lies
        /// fully above or below. Each candidate gets a base point 5 units out, clamped by
        /// GetEndOfRun so it never passes the data point.
        /// </summary>
        private void CSharpName(General Folders, TUIRectangle RealInput, bool IsSharedKey, SectionAuto ExceptionCode)
        {
            TPointF TargetPoint = TPointF.Empty;
            TPointF BasePoint1 = TPointF.Empty;
            TPointF TargetPoint2 = TPointF.Empty;
            TPointF BasePoint2 = TPointF.Empty;

            if (RealInput.Left > Folders.HeadOfTf.X)
            {
                TargetPoint = new TPointF(RealInput.Left, (RealInput.Top + RealInput.Bottom) / 2);
                BasePoint1 = new TPointF(TargetPoint.X - 5, TargetPoint.Y);
                BasePoint1.X = GetEndOfRun(Folders.HeadOfTf.X, TargetPoint.X, BasePoint1.X);
            }

            if (RealInput.Right < Folders.HeadOfTf.X)
            {
                TargetPoint = new TPointF(RealInput.Right, (RealInput.Top + RealInput.Bottom) / 2);
                BasePoint1 = new TPointF(TargetPoint.X + 5, TargetPoint.Y);
                BasePoint1.X = GetEndOfRun(Folders.HeadOfTf.X, TargetPoint.X, BasePoint1.X);
            }

            if (RealInput.Top > Folders.HeadOfTf.Y)
            {
                TargetPoint2 = new TPointF((RealInput.Right + RealInput.Left) / 2, RealInput.Top);
                BasePoint2 = new TPointF(TargetPoint2.X, TargetPoint2.Y - 5);
                BasePoint2.Y = GetEndOfRun(Folders.HeadOfTf.Y, TargetPoint2.Y, BasePoint2.Y);
            }

            if (RealInput.Bottom < Folders.HeadOfTf.Y)
            {
                TargetPoint2 = new TPointF((RealInput.Right + RealInput.Left) / 2, RealInput.Bottom);
                BasePoint2 = new TPointF(TargetPoint2.X, TargetPoint2.Y + 5);
                BasePoint2.Y = GetEndOfRun(Folders.HeadOfTf.Y, TargetPoint2.Y, BasePoint2.Y);
            }


            TPointF ToPoint;
            TPointF FromPoint;
            bool outInside;

            // No candidate means the point lies within the box's span on both axes, so nothing is
            // drawn. With both candidates, the lower TryMongo value wins, and on a tie the nearer
            // target wins.
            if (TargetPoint == TPointF.Empty)
            {
                if (TargetPoint2 == TPointF.Empty) return;
                ToPoint = TargetPoint2;
                FromPoint = BasePoint2;
            }
            else if (TargetPoint2 != TPointF.Empty)
            {
                int o1 = ExceptionCode.TryMongo(TargetPoint, Folders.HeadOfTf);
                int o2 = ExceptionCode.TryMongo(TargetPoint2, Folders.HeadOfTf);

                if (o1 < o2)
                {
                    ToPoint = TargetPoint;
                    FromPoint = BasePoint1;
                }
                else if (o1 > o2)
                {
                    ToPoint = TargetPoint2;
                    FromPoint = BasePoint2;
                }
                else if (TestRelative(TargetPoint, Folders.HeadOfTf) < TestRelative(TargetPoint2, Folders.HeadOfTf))
                {
                    ToPoint = TargetPoint;
                    FromPoint = BasePoint1;
                }
                else
                {
                    ToPoint = TargetPoint2;
                    FromPoint = BasePoint2;
                }
            }
            else
            {
                ToPoint = TargetPoint;
                FromPoint = BasePoint1;
            }

            // The line bends through the base point only when the data point is farther from it
            // than the base point is from the edge; otherwise it runs straight.
            outInside = TestRelative(Folders.HeadOfTf, FromPoint) > TestRelative(FromPoint, ToPoint);

            // 196 is 14 squared. Unless the label was shifted by the second shift step, a line
            // shorter than 14 * LPWStr is not drawn.
            if (!IsSharedKey && TestRelative(ToPoint, Folders.HeadOfTf) < 196 * this.LPWStr * this.LPWStr) return;

            // The pen comes from the point's TrueBlock settings and is disposed after drawing.
            using (TUIPen KeyType = InternalIpCmd.TestException(Folders.TrueBlock, null))
            {
                this.ToolbarRight.KeepCursor(KeyType,
                    outInside
                    ? new TPointF[] { Folders.HeadOfTf, FromPoint, ToPoint }
                    : new TPointF[] { Folders.HeadOfTf, ToPoint });
            }
        }

        /// <summary>
        /// Clamps PrimalityTest into the range between the other two values, in either order.
        /// Example: bounds 48 and 50 with value 45 give 48.
        /// </summary>
        private double GetEndOfRun(double RewriteHtml, double ButtonToolTip, double PrimalityTest)
        {
            if (RewriteHtml < ButtonToolTip)
            {
                if (PrimalityTest > ButtonToolTip) return ButtonToolTip;
                if (PrimalityTest < RewriteHtml) return RewriteHtml;
            }
            else
            {
                if (PrimalityTest > RewriteHtml) return RewriteHtml;
                if (PrimalityTest < ButtonToolTip) return ButtonToolTip;
            }
            return PrimalityTest;
        }

        #endregion

        /// <summary>
        /// Replaces the drawing target and the ClassWithTitle object for later calls.
        /// </summary>
        internal void NodeToEnd(LocalBinding ColorInLow, ClassWithTitle AsInt32)
        {
            this.ToolbarRight = ColorInLow;
            this.Resolvers = AsInt32;
        }

        /// <summary>
        /// Replaces the Contacts rectangle that all label positions and clamping are measured
        /// against.
        /// </summary>
        internal void NoRulesTest(TUIRectangle DBUserName)
        {
            base.Contacts = DBUserName;
        }
    }
}
