/*
 * Report tag handlers that each write their effect into a shared TReportValue for one cell.
 * Evaluate, or AddWidget, asks the value's FormulaContext for an entry keyed by the tag text and
 * current value, runs the virtual DoEvaluate or ChildRulesTest, then stores the resulting Value in
 * that entry and calls SetRangeIL. The base DoEvaluate clears Value and stamps the tag's
 * ValueType. Every derived handler except EqualityUnit first sets one other field, such as an
 * image size, position, fit or delete flag, a format-range check or a queued deletion, and then
 * calls it. Static factories turn tag parameters into handlers and reject unknown keywords.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    #region Parent Classes

    [Alias("Object", "TReportValue")]
    internal class TTagValue: IDisposable
    {
        /// <summary>
        /// Copied into pt.ValueType by ClearValue, so it becomes the cell's reported type after
        /// evaluation.
        /// </summary>
        internal TValueType ValueType;
        /// <summary>
        /// Each derived class here passes -1.
        /// </summary>
        internal int FontIndex;
        /// <summary>
        /// The tag code. It is passed to GetChars together with the cell's current value.
        /// </summary>
        internal string Text;

        internal TTagValue(string code, TValueType type, int index)
        {
            this.Text = code;
            this.ValueType = type;
            this.FontIndex = index;
        }

        /// <summary>
        /// This returns null when debugging is off. Callers use that null to skip recording, so
        /// every evaluation path has to check it before touching pt.FormulaContext again.
        /// </summary>
        private TextAnchor Initialize2(TReportValue pt)
        {
            TextAnchor ci = null;
            if (pt.FormulaContext != null)
            {
                ci = pt.FormulaContext.GetChars(this.Text, pt.Value);
                // ReadFieldType runs whenever a context exists, even if GetChars returned null. In
                // that case the callers still skip the closing step.
                pt.FormulaContext.ReadFieldType();
            }
            return ci;
        }

        /// <summary>
        /// Drops any Value left by an earlier tag and stamps this tag's type. Unless a subclass
        /// writes Value afterwards, pt ends with a null value of this type.
        /// </summary>
        internal void ClearValue(TReportValue pt)
        {
            pt.Value = null;
            pt.ValueType = this.ValueType;
        }

        /// <summary>
        /// Hook called by Evaluate. Derived handlers set their own field of pt before calling this
        /// base. Because that field is never Value, the clearing here leaves their setting in
        /// place.
        /// </summary>
        protected virtual void DoEvaluate(int startRow, int endRow, int startCol, int endCol, TReportValue pt)
        {
            ClearValue(pt);
        }

        /// <summary>
        /// Hook called by AddWidget. By default it yields the #N/A error value with this tag's
        /// type. No derived class here overrides it, so AddWidget on any of them yields that error.
        /// </summary>
        protected virtual void ChildRulesTest(int startRow, int endRow, int startCol, int endCol, TReportValue pt)
        {
            ClearValue(pt);
            pt.Value = TFlxFormulaErrorValue.ErrNA;
        }
        

        internal void Evaluate(int startRow, int endRow, int startCol, int endCol, TReportValue pt)
        {
            // The debug entry is opened before evaluation, so it is keyed by the cell's value as
            // it stood before this tag ran. After the handler runs, the entry is filled with the
            // new Value.
            TextAnchor ci = this.Initialize2(pt);
            DoEvaluate(startRow, endRow, startCol, endCol, pt);
            if (ci != null)
            {
                // This records what the handler left in Value. Any later overwrite of pt
                // will not show up in the debug record.
                ci.ServerName = pt.Value;
                // Runs only when an entry was opened, and only after ServerName is filled, so it
                // closes what Initialize2 opened.
                pt.FormulaContext.SetRangeIL();
            }
        }
        /// <summary>
        /// Follows the same open, run and close sequence as Evaluate, but through ChildRulesTest,
        /// so the recorded ServerName is that hook's result.
        /// </summary>
        internal void AddWidget(int startRow, int endRow, int startCol, int endCol, TReportValue pt)
        {
            TextAnchor ci = this.Initialize2(pt);
            this.ChildRulesTest(startRow, endRow, startCol, endCol, pt);
            if (ci != null)
            {
                ci.ServerName = pt.Value;
                pt.FormulaContext.SetRangeIL();
            }
        }

        internal virtual TOneCellValue FindAllValues(int row, int endRow, int col, int endCol, NewTypeContext var, int repeatingCols)
        {
            return null;
        }


        /// <summary>
        /// Calls FindAllValues with zero bounds, no context and zero repeating columns. No derived
        /// class here overrides either method, so each of them returns null.
        /// </summary>
        internal virtual TOneCellValue FieldTypeOf()
        {
            return FindAllValues(0, 0, 0, 0, null, 0);
        }

        /// <summary>
        /// Returns null on the base class, and no handler here overrides it.
        /// </summary>
        internal virtual TBand GetCallSite()
        {
            return null;
        }


        #region IDisposable Members

        /// <summary>
        /// Uses the usual dispose pattern. Dispose(bool) is empty and not overridden here, so
        /// disposing any of these handlers has no effect beyond suppressing finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion
    }

    #endregion

    #region Derived Classes
    #region EqualityUnit
    /// <summary>
    /// The only handler that does not call base.DoEvaluate. It writes its stored object into Value
    /// with type Const, so the constant reaches pt instead of being cleared.
    /// </summary>
    internal class EqualityUnit : TTagValue
    {
        /// <summary>
        /// The constant itself. The same object is handed to pt on every evaluation.
        /// </summary>
        [Alias("TCellValue")]
        internal object EventAccepted;
        internal EqualityUnit(TOneCellValue parent, object v) : base("Constant", TValueType.Const, -1)
        {
            this.EventAccepted = v;
        }

        protected override void DoEvaluate(int startRow, int endRow, int startCol, int endCol, TReportValue pt)
        {
            pt.Value = this.EventAccepted;
            pt.ValueType = this.ValueType;
        }
    }
    #endregion

    #region AndMatcher
    /// <summary>
    /// Tags a cell with a column format range. If pt carries a column range list, CheckPassword is
    /// called on it with the stored range; without a list only the FormatRange type is set.
    /// </summary>
    internal class AndMatcher : TTagValue
    {
        internal TFormatRange LastUsedQueue;
        internal AndMatcher(string code, TOneCellValue parent, TFormatRange targetMarkerPassword) : base(code, TValueType.FormatRange, -1)
        {
            this.LastUsedQueue = targetMarkerPassword;
        }

        protected override void DoEvaluate(int startRow, int endRow, int startCol, int endCol, TReportValue pt)
        {
            if (pt.ColFormatRanges != null)
                pt.ColFormatRanges.CheckPassword(this.LastUsedQueue);

            base.DoEvaluate(startRow, endRow, startCol, endCol, pt);
        }
    }
    #endregion

    #region CaptureProxy
    /// <summary>
    /// Same as AndMatcher, but checks against RowFormatRanges and reports type FormatCell.
    /// </summary>
    internal class CaptureProxy : TTagValue
    {
        internal TFormatRange SecurityType;
        internal CaptureProxy(string code, TOneCellValue parent, TFormatRange targetMarkerPassword) : base(code, TValueType.FormatCell, -1)
        {
            this.SecurityType = targetMarkerPassword;
        }
        /// <summary>
        /// Factory that only forwards its arguments to the constructor.
        /// </summary>
        internal static CaptureProxy EnumSignatures(string code, TOneCellValue parent, TFormatRange targetMarkerPassword)
        {
            return new CaptureProxy(code, parent, targetMarkerPassword);
        }
        protected override void DoEvaluate(int startRow, int endRow, int startCol, int endCol, TReportValue pt)
        {
            if (pt.RowFormatRanges != null)
                pt.RowFormatRanges.CheckPassword(this.SecurityType);
            base.DoEvaluate(startRow, endRow, startCol, endCol, pt);
        }
    }
    #endregion

    #region MyEndpoints
    /// <summary>
    /// Sets the image size for the cell, either from fixed numbers parsed once or with a width
    /// expression evaluated for each cell.
    /// </summary>
    internal class MyEndpoints : TTagValue
    {
        /// <summary>
        /// The parsed width, height and auto-size flag. When the width is an expression, its width
        /// part stays 0.
        /// </summary>
        internal StdAdoDelegate TheoryData;
        /// <summary>
        /// The width expression, or null when the width was literal or the tag had no parameters.
        /// </summary>
        private readonly TOneCellValue PendingWrites;

        private MyEndpoints(string code, TOneCellValue parent, double width, double height, bool autoSize, TOneCellValue value) : base(code, TValueType.ImgSize, -1)
        {
            this.TheoryData = new StdAdoDelegate(width, height, autoSize);
            this.PendingWrites = value;
        }

        /// <summary>
        /// Builds an ImgSize handler from the tag parameters: either none at all, or a width part
        /// and a height part.
        /// </summary>
        internal static MyEndpoints TestOutMerge(ExcelFile xls, TLevelExpressions opRange, TBand ca, FlexCelReport fr, TOneCellValue parent, TRichString code, TRichString parameters)
        {
            bool autoSize = false;
            TOneCellValue endpoint = null;
            double width = 0;
            double height = 0;

            // Blank parameters select auto size and leave width, height and endpoint at 0, 0 and
            // null, so the split below never runs.
            if (parameters == null || parameters.ToString().Trim().Length == 0)
            {
                autoSize = true;
            }
            else
            {
                // Holds two slots, width text then height text. Both are read below without null
                // checks.
                TRichString[] sp = new TRichString[2];
                TTagParser.ThenIdIs(code, parameters, sp);

                int wi;
                // Width is either a literal integer or an expression evaluated for each cell. When
                // it is a literal, endpoint stays null and DoEvaluate uses the stored size. Height
                // is always parsed as a number in the invariant culture. A height that is not
                // numeric throws here, at parse time.
                if (BaseType.GetContainer(sp[0].ToString(), out wi))
                {
                    width = wi;
                }
                else
                {
                    // AsSingleLine may update endCol by reference before it is passed on to
                    // SetFieldValue.
                    int endCol = -1; 
                    endpoint = TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, sp[0], ref endCol), xls, opRange, endCol, ca, fr);
                }

                height = Convert.ToDouble(sp[1].ToString(), System.Globalization.CultureInfo.InvariantCulture);
            }

            // When GetContainer succeeds, for example giving 100 with a height of 50, the stored
            // size is 100 by 50 with autoSize false and no expression.
            return new MyEndpoints(code.ToString(), parent, width, height, autoSize, endpoint);
        }
        protected override void DoEvaluate(int startRow, int endRow, int startCol, int endCol, TReportValue pt)
        {
            if (this.PendingWrites != null)
            {
                TReportValue ptSize = new TReportValue();
                this.PendingWrites.Evaluate(startRow, endRow, startCol, endCol, ptSize);
                // The size value is evaluated into a fresh TReportValue. Its result therefore never
                // touches the caller's Value or ValueType. The result is converted with
                // the current culture, so a null result gives width 0 and text that is not numeric
                // throws. Height and AutoSize are always taken from the parsed tag.
                pt.Image = new StdAdoDelegate(Convert.ToInt32(ptSize.Value, System.Globalization.CultureInfo.CurrentCulture), this.TheoryData.ActualColumn, this.TheoryData.RoleMask);
            }
            else
                pt.Image = this.TheoryData;

            // Image is set first. The base call then only clears Value and sets ImgSize, so Image
            // survives. With a literal size every cell receives the same TheoryData object.
            base.DoEvaluate(startRow, endRow, startCol, endCol, pt);
        }
    }
    #endregion

    #region RestRequest
    /// <summary>
    /// Places an image within the cell using vertical and horizontal keywords plus optional left
    /// and top expressions. The result is stored in pt.HyperLink.
    /// </summary>
    internal class RestRequest : TTagValue
    {
        internal RopeCacheEntry SegmentMatch;

        private RestRequest(string code, TOneCellValue parent, TImageVAlign vAlign, TImageHAlign hAlign,  TOneCellValue left, TOneCellValue top) : base(code, TValueType.ImgPos, -1)
        {
            this.SegmentMatch = new RopeCacheEntry(vAlign, hAlign, left, top);
        }

        /// <summary>
        /// Splits the parameters into up to four slots: vertical keyword, horizontal keyword, left
        /// expression and top expression. A null slot keeps None or null.
        /// </summary>
        internal static RestRequest GetImageSource(ExcelFile xls, TLevelExpressions opRange, TBand ca, FlexCelReport fr, TOneCellValue parent, TRichString code, TRichString parameters)
        {
            TImageVAlign vAlign = TImageVAlign.None;
            TImageHAlign hAlign = TImageHAlign.None;
            TOneCellValue left = null;
            TOneCellValue top = null;

            TRichString[] sp = new TRichString[4]; 
            TTagParser.GetActiveFrame(code, parameters, sp, true);

            if (sp[0] != null)
                vAlign = ExecuteCopy(sp[0].ToString());

            if (sp[1] != null)
                hAlign = CreatePoints(sp[1].ToString());

            // Left and top each get their own variable passed by reference to AsSingleLine, endCol
            // for left and endRow for top, both starting at -1.
            int endCol = -1; 
            int endRow = -1;
            if (sp[2] != null)
                left = TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, sp[2], ref endCol), xls, opRange, endCol, ca, fr);
            if (sp[3] != null)
                top = TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, sp[3], ref endRow), xls, opRange, endRow, ca, fr);

            return new RestRequest(code.ToString(), parent, vAlign, hAlign, left, top);
        }

        /// <summary>
        /// Maps the vertical keyword with an ordinal, case-insensitive comparison. Only the blank
        /// check trims, so the keyword itself is compared untrimmed. Null or blank gives None.
        /// </summary>
        private static TImageVAlign ExecuteCopy(string value)
        {
            if (value == null || value.Trim().Length == 0)
                return TImageVAlign.None;
            else if (string.Equals(value, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase))
                return TImageVAlign.Top;
            else if (string.Equals(value, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase))
                return TImageVAlign.Center;
            else if (string.Equals(value, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase))
                return TImageVAlign.Bottom;

            // Any other text raises ErrInvalidImgPosParameter, naming the value and the three
            // accepted vertical keywords.
            FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, value, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);
            // Reached only if ThrowException returns.
            return TImageVAlign.None;
        }

        /// <summary>
        /// Horizontal counterpart of ExecuteCopy. Center is matched with the same StrAlignCenter
        /// text in both directions.
        /// </summary>
        private static TImageHAlign CreatePoints(string value)
        {
            if (value == null || value.Trim().Length == 0)
                return TImageHAlign.None;
            else if (string.Equals(value, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase))
                return TImageHAlign.Left;
            else if (string.Equals(value, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase))
                return TImageHAlign.Center;
            else if (string.Equals(value, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase))
                return TImageHAlign.Right;

            FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, value, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);
            return TImageHAlign.None;
        }

        protected override void DoEvaluate(int startRow, int endRow, int startCol, int endCol, TReportValue pt)
        {
            // Every evaluation hands pt the same position object built at parse time.
            pt.HyperLink = this.SegmentMatch;
            base.DoEvaluate(startRow, endRow, startCol, endCol, pt);
        }
    }
    #endregion

    #region LambdaMethod
    /// <summary>
    /// Sets how an image fits the cell in each direction, plus optional left and top expressions.
    /// The result is stored in pt.ImageSize.
    /// </summary>
    internal class LambdaMethod : TTagValue
    {
        internal TImageSize Constructed;
        private LambdaMethod(string code, TOneCellValue parent, TImageSizeMode horizontalOverflow, TImageSizeMode verticalOverflow, TOneCellValue left, TOneCellValue top) : base(code, TValueType.ImgFit, -1)
        {
            this.Constructed = new TImageSize(horizontalOverflow, verticalOverflow, left, top);
        }

        internal static LambdaMethod CreateJObject(ExcelFile xls, TLevelExpressions opRange, TBand ca, FlexCelReport fr, TOneCellValue parent, TRichString code, TRichString parameters)
        {
            TImageSizeMode horizontalOverflow = TImageSizeMode.None; 
            TImageSizeMode verticalOverflow = TImageSizeMode.None;
            TOneCellValue left = null;
            TOneCellValue top = null;

            TRichString[] sp = new TRichString[4]; 
            TTagParser.GetActiveFrame(code, parameters, sp, true);

            if (sp[0] != null)
                horizontalOverflow = BuildCookie(sp[0].ToString());
            if (sp[1] != null)
                verticalOverflow = OddModTwoPow(sp[1].ToString());

            int endCol = -1; 
            int endRow = -1;
            if (sp[2] != null)
                left = TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, sp[2], ref endCol), xls, opRange, endCol, ca, fr);
            if (sp[3] != null)
                top = TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, sp[3], ref endRow), xls, opRange, endRow, ca, fr);

            return new LambdaMethod(code.ToString(), parent, horizontalOverflow, verticalOverflow, left, top);
        }
        /// <summary>
        /// Horizontal mode: StrInRow maps to Fit, while DontGrow and DontShrink map to their own
        /// modes. On an unknown value the error message names only StrInRow.
        /// </summary>
        private static TImageSizeMode BuildCookie(string value)
        {
            if (value == null || value.Trim().Length == 0)
                return TImageSizeMode.None;
            else if (string.Equals(value, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase))
                return TImageSizeMode.Fit;
            else if (string.Equals(value, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
                return TImageSizeMode.DontGrow;
            else if (string.Equals(value, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
                return TImageSizeMode.DontShrink;

            FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, value, ReportTag.StrInRow);
            return TImageSizeMode.None;
        }

        /// <summary>
        /// Vertical mode: the same mapping as BuildCookie, except that Fit is reached through
        /// StrInCol, which is also the only keyword the error names.
        /// </summary>
        private static TImageSizeMode OddModTwoPow(string value)
        {
            if (value == null || value.Trim().Length == 0)
                return TImageSizeMode.None;
            else if (string.Equals(value, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase))
                return TImageSizeMode.Fit;
            else if (string.Equals(value, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
                return TImageSizeMode.DontGrow;
            else if (string.Equals(value, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
                return TImageSizeMode.DontShrink;

            FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, value, ReportTag.StrInCol);
            return TImageSizeMode.None;
        }

        protected override void DoEvaluate(int startRow, int endRow, int startCol, int endCol, TReportValue pt)
        {
            pt.ImageSize = this.Constructed;
            base.DoEvaluate(startRow, endRow, startCol, endCol, pt);
        }
    }
    #endregion

    #region OrderExpired
    internal class OrderExpired : TTagValue
    {
        internal OrderExpired(string code, TOneCellValue parent) : base(code, TValueType.ImgDelete, -1)
        {
        }

        protected override void DoEvaluate(int startRow, int endRow, int startCol, int endCol, TReportValue pt)
        {
            // Clear does not reset this flag, so it stays true on the TReportValue after later
            // Clear calls.
            pt.DeleteImage = true;
            base.DoEvaluate(startRow, endRow, startCol, endCol, pt);
        }
    }
    #endregion

    #region LevelsDialog
    /// <summary>
    /// Queues a row deletion for the cell's range. The deletion is only recorded in
    /// DeferredActions, not carried out here.
    /// </summary>
    internal class LevelsDialog : TTagValue
    {
        private readonly TDeleteRow Setters;
        internal LevelsDialog(string code, TOneCellValue parent, TDeleteRow Setters) : base(code, TValueType.DeleteRow, -1)
        {
            this.Setters = Setters;
        }

        protected override void DoEvaluate(int startRow, int endRow, int startCol, int endCol, TReportValue pt)
        {
            // Without a deferred-action list nothing is queued, and only the type and a null Value
            // are set.
            if (pt.DeferredActions != null)
            {
                // Shifts both rows by one; startRow 4 and endRow 9 give TDeleteRow(5, Col,
                // LastCol, 10). Under checked arithmetic, a row of int.MaxValue throws instead of
                // wrapping.
                TDeleteRow next = checked(new TDeleteRow(startRow + 1, Setters.Col, Setters.LastCol, endRow + 1));
                pt.DeferredActions.Add(next);
            }

            base.DoEvaluate(startRow, endRow, startCol, endCol, pt);
        }
    }
    #endregion

    #region GatherVisitor
    /// <summary>
    /// Queues a column deletion in DeferredActions, using the stored row span.
    /// </summary>
    internal class GatherVisitor : TTagValue
    {
        private readonly TDeleteColumn Dict1;
        internal GatherVisitor(string code, TOneCellValue parent, TDeleteColumn Dict1) : base(code, TValueType.DeleteCol, -1)
        {
            this.Dict1 = Dict1;
        }

        protected override void DoEvaluate(int startRow, int endRow, int startCol, int endCol, TReportValue pt)
        {
            if (pt.DeferredActions != null)
            {
                // The column of the tag (the second argument) is the column deleted, and its row the
                // order, as the row version takes them the other way round. Both are shifted by one
                // under checked arithmetic, so int.MaxValue throws and does not wrap.
                TDeleteColumn next = checked(new TDeleteColumn(endRow + 1, this.Dict1.Row, this.Dict1.LastRow, startRow + 1));
                // With startRow 4 and endRow 9 the queued action is TDeleteColumn(10, Row,
                // LastRow, 5). Nothing is queued when pt has no list.
                pt.DeferredActions.Add(next);
            }

            base.DoEvaluate(startRow, endRow, startCol, endCol, pt);
        }
    }
    #endregion
    #endregion
}
