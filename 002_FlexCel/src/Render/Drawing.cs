/*
 * Turns cell fill patterns, gradients and font styles into brushes and text offsets, and keeps
 * per-render bookkeeping for cell formats, cell ranges and clip regions. SplatterBrush picks a
 * solid, hatch or gradient brush for each pattern, resolving gradient stop colors through the
 * palette. Topics finds a cell's format: it decides visibility from row height and column width,
 * caches formats by id and, while a range cache is set, stores per-cell results in it.
 * IconBarManager keeps cell ranges that can be searched by cell and pruned by row. TextResponse is
 * a canvas that paints nothing; it pushes each measured string's corners through its own affine
 * matrix to grow a bounding box. HttpHelpers gives each distinct AsyncEndpoint a numbered name.
 */
namespace FlexCel.Render
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Collections;
	using System.Security;
	using System.Collections.Generic;

	using FlexCel.Core;
    
    /// <summary>
    /// Stateless; each call builds a new brush from its arguments alone.
    /// </summary>
    internal static class SplatterBrush
    {
        /// <summary>
        /// Returns null for None, so callers must treat a null brush as "no fill". Solid fills use
        /// only fgColor, and hatches paint fgColor over bgColor.
        /// </summary>
        internal static TUIBrush BuildCtor(TFlxPatternStyle pattern, TUIColor fgColor, TUIColor bgColor, TExcelGradient gradient, TUIRectangle cellRect, IFlexCelPalette palette)
        {
            switch (pattern)
            {
                case(TFlxPatternStyle.None):
                    return null;

                case(TFlxPatternStyle.Solid):
                    return TUISolidBrush.Create(fgColor);

                case(TFlxPatternStyle.Gray50):
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent50, fgColor, bgColor);

                case(TFlxPatternStyle.Gray75):
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent75, fgColor, bgColor);

                case(TFlxPatternStyle.Gray25):
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent25, fgColor, bgColor);

                case(TFlxPatternStyle.Horizontal):
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, fgColor, bgColor);

                case(TFlxPatternStyle.Vertical):
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, fgColor, bgColor);

                case(TFlxPatternStyle.Down):
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, fgColor, bgColor);

                case(TFlxPatternStyle.Up):
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkUpwardDiagonal, fgColor, bgColor);

                case(TFlxPatternStyle.Checker):
                    return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, fgColor, bgColor);

                // Several styles map to hatch styles with a different name: SemiGray75 uses
                // Percent70, CrissCross Percent60, Gray16 Percent10 and Gray8 Percent05. Changing
                // one of these cases changes the density that gets drawn.
                case(TFlxPatternStyle.SemiGray75):
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent70, fgColor, bgColor);

                case(TFlxPatternStyle.LightHorizontal):
                    return TUIHatchBrush.Create(TUIHatchStyle.LightHorizontal, fgColor, bgColor);

                case(TFlxPatternStyle.LightVertical):
                    return TUIHatchBrush.Create(TUIHatchStyle.LightVertical, fgColor, bgColor);

                case(TFlxPatternStyle.LightDown):
                    return TUIHatchBrush.Create(TUIHatchStyle.LightDownwardDiagonal, fgColor, bgColor);

                case(TFlxPatternStyle.LightUp):
                    return TUIHatchBrush.Create(TUIHatchStyle.LightUpwardDiagonal, fgColor, bgColor);

                case(TFlxPatternStyle.Grid):
                    return TUIHatchBrush.Create(TUIHatchStyle.SmallGrid, fgColor, bgColor);

                case(TFlxPatternStyle.CrissCross):
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent60, fgColor, bgColor);

                case(TFlxPatternStyle.Gray16):
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent10, fgColor, bgColor);

                case(TFlxPatternStyle.Gray8):
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent05, fgColor, bgColor);

                case(TFlxPatternStyle.Gradient):
                    return CreateGradientBrush(fgColor, bgColor, gradient, cellRect, palette);

                // Any pattern value without a case fills with the background color, not the
                // foreground.
                default:
                    return TUISolidBrush.Create(bgColor);
            }
        }

        /// <summary>
        /// cellRect sets the gradient's extent, so each cell gets its own brush sized to that cell.
        /// </summary>
        private static TUIBrush CreateGradientBrush(TUIColor fgColor, TUIColor bgColor, TExcelGradient gradient, TUIRectangle cellRect, IFlexCelPalette palette)
        {
            // With no gradient data there is nothing to interpolate, so the cell is filled with
            // the plain foreground color.
            if (gradient == null) return TUISolidBrush.Create(fgColor);

            TUIColor startCol = fgColor;
            TUIColor endCol = bgColor;

            // When stops exist, the first and last stop colors replace fgColor and bgColor as the
            // gradient's ends. With no stops the two cell colors are used.
            if (gradient.Stops != null && gradient.Stops.Length > 0)
            {
                startCol = gradient.Stops[0].Color.ToColor(palette);
                endCol = gradient.Stops[gradient.Stops.Length - 1].Color.ToColor(palette);
            }

            switch (gradient.GradientType)
            {
                case(TGradientType.Linear):
                    TExcelLinearGradient linear = gradient as TExcelLinearGradient;
                    TUILinearGradientBrush brush = TUILinearGradientBrush.Create(cellRect, startCol, endCol, linear.RotationAngle, true);
                    TUIColorBlend cb = CreateColorBlend(startCol, endCol, palette, linear, false);
                    if (cb != null) brush.InterpolationColors = cb;
                    return brush;
					
                case(TGradientType.Rectangular):
                    TExcelRectangularGradient rect = gradient as TExcelRectangularGradient;
                    TUIPathGradientBrush pb = TUIPathGradientBrush.TestDBRef(cellRect);
                    // Left and Top are fractions of the cell. For example, a cell at (10, 20)
                    // sized 100 by 50 with Left 0.5 and Top 0.5 gets its center at (60, 45).
                    pb.CenterPoint = new TPointF(cellRect.Left + rect.Left * cellRect.Width, cellRect.Top + rect.Top * cellRect.Height);
                    pb.CenterColor = startCol;
                    pb.SurroundColor = endCol;
                    // invert is true only for this path brush, so its stop list is reversed
                    // compared with the linear brush built from the same stops.
                    TUIColorBlend cb2 = CreateColorBlend(startCol, endCol, palette, rect, true);
                    if (cb2 != null) pb.InterpolationColors = cb2;
                    return pb;

                default:
                    return TUISolidBrush.Create(fgColor);
            }
        }

        /// <summary>
        /// Returns null when there are no stops, and the callers then keep the brush's plain
        /// two-color interpolation. Otherwise it builds one blend entry per stop, in stop order,
        /// with each color resolved through the palette.
        /// </summary>
        private static TUIColorBlend CreateColorBlend(TUIColor startCol, TUIColor endCol, IFlexCelPalette palette, TExcelGradient gradient, bool invert)
        {
            TUIColorBlend cb = null;
            if (gradient.Stops != null && gradient.Stops.Length > 0)
            {
                cb = new TUIColorBlend(gradient.Stops.Length);
                for (int i = 0; i < gradient.Stops.Length; i++)
                {
                    cb[i] = new TUIGradientStop(gradient.Stops[i].Position, gradient.Stops[i].Color.ToColor(palette));
                }
                // The start and end colors are passed so the blend can fix up its end entries
                // before any inversion.
                cb.EnsureMinimumAndMaximum(startCol, endCol);
                if (invert) cb.InvertColorBlend();
            }
            return cb;
        }
    }
    /// <summary>
    /// Holds a font-size factor and a divisor for the vertical offset of subscript or superscript
    /// text.
    /// </summary>
    internal struct Authorize
    {
        internal double Keyword;
        internal double AfterInsertion;

       internal Authorize(TFlxFontStyles style)
        {
            // Subscript is tested first, so a style with both flags set is treated as subscript.
            if ((style & TFlxFontStyles.Subscript) != 0)
            {
                Keyword = 2.0 / 3.0;
                AfterInsertion = 8;
                return;
            }

            if ((style & TFlxFontStyles.Superscript) != 0)
            {
                Keyword = 2.0 / 3.0;
                AfterInsertion = -1.5;
                return;
            }

            // Plain text keeps full size, and a zero divisor tells NewNonce to apply no offset.
            Keyword = 1;
            AfterInsertion = 0;
        }
		
        /// <summary>
        /// Measures a sample string on the given canvas and divides its height by the stored
        /// divisor. For a height of 12, subscript gives 12 / 8 = 1.5 and superscript gives 12 /
        /// -1.5 = -8, so the two offsets have opposite signs.
        /// </summary>
        internal double NewNonce(EmittedLinkTo canvas, TUIFont font)
        {
            if (AfterInsertion != 0) return canvas.GeoNearAs(LocalMinima.DbBinaryType, font, null).Height / AfterInsertion;
            return 0;
        }
         
    }
    /// <summary>
    /// Not reset between workbooks on its own: Test2x0x0 must be called to drop cached formats, and
    /// AddArgs to drop the range cache.
    /// </summary>
    internal class Topics
    {
        private MyClass cellCache;
        /// <summary>
        /// Format ids mapped to the format read from the workbook, so each id is fetched only once
        /// until Test2x0x0 clears the map.
        /// </summary>
        private Dictionary<int, TFlxFormat> hashedFormats;

        public Topics()
        {
            hashedFormats = new Dictionary<int, TFlxFormat>();
        }

        /// <summary>
        /// Returns true only when both the row and the column have a size greater than zero.
        /// Visibility codes are 0 for not yet known, 1 for visible and 2 for zero size.
        /// </summary>
        private bool BuildOrQuery(ExcelFile workbook, int Row, int Col)
        {
            byte RowHidden = 0;
            byte ColHidden = 0;
            bool Merged = false;

            // A cell the range cache accepts can hold earlier results for its row and column, so
            // the workbook is asked again only for codes that are still 0.
            if (cellCache != null && cellCache.ExtensionTest2(Row, Col))
            {
                RowHidden = cellCache.GetSentences1(Row);
                ColHidden = cellCache.SetTextEffects(Col);
                Merged = true;
            }

            // A freshly computed code is written back to the cache only when the cell was accepted
            // above, so later cells in the same row or column skip the workbook call.
            if (RowHidden == 0)
            {
                if (workbook.GetRowHeight(Row, true) > 0) RowHidden = 1; else RowHidden = 2;
                if (Merged) cellCache.UnscaleSize(Row, RowHidden);
            }

            if (ColHidden == 0)
            {
                if (workbook.GetColWidth(Col, true) > 0) ColHidden = 1; else ColHidden = 2;
                if (Merged) cellCache.GetGacPaths(Col, ColHidden);
            }

            return ColHidden == 1 && RowHidden == 1;
        }

        public TFlxFormat TestCompareTo(ExcelFile workbook, int Row, int Col, bool includeHidden)
        {
            TDrawingConditionalFormat conditionalFormat;
            return UnloadModule(workbook, Row, Col, includeHidden, true, out conditionalFormat);
        }

        /// <summary>
        /// A hidden cell (when includeHidden is false) gets the workbook's default format and no
        /// conditional format. A visible cell returns the cached result when the range cache
        /// already has one for it.
        /// </summary>
        public TFlxFormat UnloadModule(ExcelFile workbook, int Row, int Col, bool includeHidden, bool applyConditionalFormats, out TDrawingConditionalFormat conditionalFormat)
        {
            conditionalFormat = null;
            int formatId = workbook.DefaultFormatId;
            // includeHidden skips the size checks entirely, so hidden rows and columns are treated
            // as visible.
            bool visible = includeHidden || BuildOrQuery(workbook, Row, Col);
            if (visible)
            {
                if (cellCache != null && cellCache.WriteObject(Row, Col))
                {
                    conditionalFormat = cellCache.NormalizeY(Row, Col);
                    return cellCache.TestDateUTC(Row, Col);
                }

                formatId = workbook.GetCellVisibleFormat(Row, Col);
            }

            TFlxFormat f;
            // The format is cached by id before any conditional change, so a conditional result
            // never gets shared through this map with other cells.
            if (!hashedFormats.TryGetValue(formatId, out f))
            {
                f = workbook.GetFormat(formatId);
                hashedFormats[formatId] = f;
            }

            // While a range cache is set, conditional formats are evaluated even when
            // applyConditionalFormats is false, so the cached per-cell result includes them.
            if (applyConditionalFormats || cellCache != null)
            {
                if (visible)
                {
                    TFlxFormat fCond = workbook.ConditionallyModifyFormat(f, Row, Col, true, out conditionalFormat);
                    // A conditional match can return only a format, only a conditional-format
                    // object, or both; each non-null one is stored in the cache separately.
                    if (fCond != null || conditionalFormat != null)
                    {
                        if (cellCache != null && visible)
                        {
                            if (fCond != null) cellCache.FindTypeMapFor(Row, Col, fCond);
                            if (conditionalFormat != null) cellCache.PutTimeout(Row, Col, conditionalFormat);
                        }
                        
                        if (fCond != null) return fCond;
                    }
                }
            }
            
            // Reached when no conditional format replaced the format. The plain format is then
            // cached for the cell so the next lookup returns it directly.
            if (cellCache != null && visible) cellCache.FindTypeMapFor(Row, Col, f);

            return f; 
        }

        public void Test2x0x0()
        {
            hashedFormats.Clear();
        }
        
        /// <summary>
        /// Replaces any earlier cache, so results for cells outside the new range are no longer
        /// kept.
        /// </summary>
        public void UpdateJobData(TXlsCellRange range)
        {
            cellCache = new MyClass(range.Top, range.Left, range.RowCount, range.ColCount);
        }

        public void AddArgs()
        {
            cellCache = null;
        }
    }
    internal class IconBarManager
    {
        /// <summary>
        /// Ranges in the order they were added; lookups start from the end, so the most recently
        /// added range wins where ranges overlap.
        /// </summary>
        private List<TXlsCellRange> _partitionCols;

        internal IconBarManager()
        {
            _partitionCols = new List<TXlsCellRange>();
        }

        /// <summary>
        /// On a miss, index is -1. On a hit, index is a position in the list and stays valid until
        /// FieldAttr removes earlier entries.
        /// </summary>
        internal bool ComputeHashKey(int realLine, int realCol, out int index)
        {
            for (int i = _partitionCols.Count - 1; i >= 0; i--)
            {
                TXlsCellRange cr = _partitionCols[i];
                if (cr.HasRow(realLine) && cr.HasCol(realCol))
                {
                    index = i;
                    return true;
                }
            }

            index = -1;
            return false;
        }

        internal bool FromObjectUri(int realRow, int realCol)
		{
           int index;
           return ComputeHashKey(realRow, realCol, out index);
		}

        /// <summary>
        /// Example: realRight 5 and realBottom 7 are stored as 4 and 6.
        /// </summary>
        internal void SetCaret(int realTop, int realLeft, int realRight, int realBottom)
        {
            _partitionCols.Add(new TXlsCellRange(realTop, realLeft, realRight - 1, realBottom - 1)); //right and bottom are exclusive.
        }

        /// <summary>
        /// Drops every range that ends above realRow, which is meant for rows processed in
        /// increasing order.
        /// </summary>
        internal void FieldAttr(int realRow)
        {
            // The loop runs backwards so RemoveAt does not shift entries that have not been
            // checked yet.
            for (int i = _partitionCols.Count - 1; i >= 0; i--)
            {
                if (_partitionCols[i].Bottom < realRow)
                {
                    _partitionCols.RemoveAt(i);
                }
            }
        }

        internal TXlsCellRange this[int index] { get { return _partitionCols[index]; } }
    }
    /// <summary>
    /// Implements the canvas interface with drawing calls that do nothing and brush or pen
    /// properties that return null. Only the text calls and the transform calls do work, so the
    /// class can be used to find where text would land.
    /// </summary>
    internal class TextResponse : EmittedLinkTo
    {
        private EmittedLinkTo linkTo;
        private double minX;
        private double minY;
        private double maxX;
        private double maxY;
        private bool hasBounds;
        /// <summary>
        /// Affine matrix [a, b, c, d, e, f], which maps (x, y) to (a·x + c·y + e, b·x + d·y + f).
        /// It starts as the identity.
        /// </summary>
        private double[] ts = new double[] { 1, 0, 0, 1, 0, 0 };
        /// <summary>
        /// Saved copies of the matrix. Each pop must match an earlier push, or Stack.Pop throws on
        /// an empty stack.
        /// </summary>
        private Stack<double[]> ss = new Stack<double[]>();

        public TextResponse(EmittedLinkTo toLink)
            : base()
        {
            this.linkTo = toLink;
            // -1 is the value of the bounding box while no string has been measured yet.
            minX = -1;
            minY = -1;
            maxX = -1;
            maxY = -1;
        }

		public TUIBrush CanInvoke {get {return null;}}
		public TUIBrush ImageId{get {return null;}}
		public TUIRectangle IsConfigurable {get {return linkTo.IsConfigurable;}}
		public int CommandType {get {return -1;}}
		public TUIPen TokenManager {get {return null;}}
		public bool OptionValues {get {return false;}}

		public void DeleteAlice(double x, double y, double width, double height, string text)
        {
        }

		public void Values(double x, double y, double width, double height, string name, string typeAttr)
        {
        }

		public void MatchStloc(double x, double y, double width, double height, int previousIndex, double numberWidth, double centeringFactor)
        {
        }

		public void TriggerJob()
        {
        }

		public void ParseGuid()
		{
        }

		public void InvocableRule2(TUIPen pen, TUIBrush brush, TPointF[] pos)
		{
		}

		public void ResetValues(TUIPen pen, TUIBrush brush, TPointF[] pos, TClippingStyle cs)
		{
		}

		public void TestAndWithAll(TUIPen pen, TUIBrush brush, TPointF[][] pos, TClippingStyle cs)
		{
		}

		public void VisitSource(TUIPen pen, TUIBrush brush, TPointF[] pos)
		{
		}

		public void AddPutRoute(TUIPen pen, TUIBrush brush, TPointF[] pos, TClippingStyle cs)
		{
		}

		public void SetHoleState(TUIPen pen, TUIBrush brush, double x, double y, double width, double height)
		{
		}

		public void TestDistinctId(TUIImage image, TUIRectangle targetRect, TUIRectangle crop, long alpha, int imgBytes, int imgOff, int imgLen, TUIColor background,  Stream gifStream)
		{
		}

		public void AliasesAre(TUIPen pen, double x, double y, double width, double height)
		{
		}

		public void IsTask(TUIPen pen, TPointF[] pos)
		{
		}

		public void GetNextHi(TUIPen pen, double x, double y, double width, double height)
		{
		}

        /// <summary>
        /// Nothing is drawn: the text is measured and its box is merged into the running bounds.
        /// </summary>
        public void WrapResult(LocalMinima text, TUIFont font, TUITextDecoration decoration, TUIBrush strokingColor, ref double x, double y, bool endLine, double lineScroll, HttpEndSend stringFormat)
        {
            // The size comes from the linked canvas without any transform, because the corners
            // below are transformed here. Using this class's own GeoNearAs would transform them
            // twice.
            TUISize cell = linkTo.GeoNearAs(text, font, stringFormat);
            // y is taken as the text's bottom edge, so the box spans y - height to y before the
            // transform.
            TPointF topL = new TPointF(x, y - cell.Height);
            TPointF bottomL = new TPointF(x, y);
            TPointF topR = new TPointF(x + cell.Width, y - cell.Height);
            TPointF bottomR = new TPointF(x + cell.Width, y);

            topL = ConvertTo(topL);
            bottomL = ConvertTo(bottomL);
            topR = ConvertTo(topR);
            bottomR = ConvertTo(bottomR);

            // All four corners are needed because under rotation any corner can become the extreme
            // one.
            double newMinX = Math.Min(Math.Min(Math.Min(topL.X, bottomL.X), topR.X), bottomR.X);
            double newMinY = Math.Min(Math.Min(Math.Min(topL.Y, bottomL.Y), topR.Y), bottomR.Y);
            double newMaxX = Math.Max(Math.Max(Math.Max(topL.X, bottomL.X), topR.X), bottomR.X);
            double newMaxY = Math.Max(Math.Max(Math.Max(topL.Y, bottomL.Y), topR.Y), bottomR.Y);

            // The first measured string sets the box; later strings widen it.
            if (!hasBounds)
            {
                hasBounds = true;
                minX = newMinX;
                minY = newMinY;
                maxX = newMaxX;
                maxY = newMaxY;
            }
            else 
            {
                if (newMinX < minX) minX = newMinX;
                if (newMinY < minY) minY = newMinY;
                if (newMaxX > maxX) maxX = newMaxX;
                if (newMaxY > maxY) maxY = newMaxY;
            }
            // Only when endLine is true does x move past the string, so the next string on the
            // line starts after it.
            if (endLine) x += cell.Width;
        }

        /// <summary>
        /// Returns the width unchanged for every reading order.
        /// </summary>
        public double TestStructName(double width, TFlxReadingOrder readingOrder)
        {
            return width;
        }

		/// <summary>
		/// Only the linear part of the matrix is applied to the size vector: the transformed origin
		/// is subtracted. Under rotation the components can come out negative.
		/// </summary>
		private TUISize TransformSize(TUISize size)
        {            
            TPointF p = ConvertTo(new TPointF(size.Width, size.Height));
            TPointF o = ConvertTo(TPointF.Empty);
            return new TUISize(p.X - o.X, p.Y - o.Y);
        }

        public void EndOfWord6(LocalMinima text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush strokingColor, ref double x, double y, bool endLine, double lineScroll, HttpEndSend stringFormat)
        {
            WrapResult(text, font, decoration, strokingColor, ref x, y, endLine, lineScroll, stringFormat);
        }

        public void DependsOnIis(TUIBrush brush, TUIRectangle rect)
        {
        }

        public void AddFields(TUIBrush brush, TUIRectangle rect, TClippingStyle cs)
        {
        }

        public void IsZero(TUIBrush brush, double x, double y, double width, double height)
        {
        }

        public double DeserializeId(TUIFont font)
        {
            return font.FontDescent();
        }

        public double GetLoggerFor(TUIFont font)
        {
            return font.FontLinespacing();
        }

        /// <summary>
        /// Returns the live array, not a copy, so writing to it changes this canvas's transform.
        /// </summary>
        public double[] ProcessNext()
        {
            return ts;
        }

        /// <summary>
        /// Measures at the origin and returns the size in transformed space; components can be
        /// negative under rotation.
        /// </summary>
        public TUISize GeoNearAs(LocalMinima text, TUIFont font, HttpEndSend stringFormat)
        {            
            return Stopping(text, font,TPointF.Empty, stringFormat);
        }

        public TUISize Stopping(LocalMinima text, TUIFont font, TPointF origin, HttpEndSend stringFormat)
        {
            return TransformSize(linkTo.Stopping(text, font, origin, stringFormat));
        }

        public TUISize SetArguments(LocalMinima text, TUIFont font, HttpEndSend stringFormat)
        {
            return TransformSize(linkTo.SetArguments(text, font, stringFormat));
        }

        public void TestParam()
        {
        }

        public void DownloadData()
        {
        }

        public void ReadComment()
        {
            FormatType();
        }

        /// <summary>
        /// Restores the matrix saved by the last EndpointForNew or InitCollection.
        /// </summary>
        public void FormatType()
        {
            ts = ss.Pop();
        }

        /// <summary>
        /// Rotates about (x, y) by moving that point to the origin, rotating by -angle and moving
        /// it back. The matrix is changed in place.
        /// </summary>
        public void WriteRaw(double x, double y, double angle)
        {
            Translate(x, y);
            Rotate(-angle);
            Translate(-x, -y);
        }

        public void ReadAcceptType(double x, double y, double scaleX, double scaleY)
        {
            Translate(x, y);
            FetchPage(scaleX, scaleY);
            Translate(-x, -y);
        }

        /// <summary>
        /// Scales the x column (a, b) and the y column (c, d), leaving the translation alone. Later
        /// points are scaled before the current transform is applied.
        /// </summary>
        public void FetchPage(double scaleX, double scaleY)
        {
            ts[0] *= scaleX;
            ts[1] *= scaleX;

            ts[2] *= scaleY;
            ts[3] *= scaleY;
        }

        /// <summary>
        /// The offset is applied in current coordinates. For example, after FetchPage(2, 1) a
        /// Translate(3, 0) adds 6 to e.
        /// </summary>
        private void Translate(double x, double y)
        {
            ts[4] += x * ts[0] + y * ts[2];
            ts[5] += x * ts[1] + y * ts[3];
        }

        /// <summary>
        /// angle is in degrees. For example, 90 turns the identity into [0, 1, -1, 0], which maps
        /// (1, 0) to (0, 1).
        /// </summary>
        private void Rotate(double angle)
        {
            double angleR = angle * Math.PI / 180.0;
            double cosa = Math.Cos(angleR);
            double sina = Math.Sin(angleR);

            double it;
            // Each pass updates one row of the 2x2 part. it holds the new value so the old one is
            // still available for the second formula.
            for (int i = 0; i < 2; i++)
            {
                it = ts[i] * cosa + ts[2 + i] * sina;
                ts[2 + i] = -ts[i] * sina + ts[2 + i] * cosa;
                ts[i] = it;
            }
        }

        /// <summary>
        /// A clone is pushed because ts is changed in place afterwards; pushing the array itself
        /// would let later changes alter the saved state.
        /// </summary>
        public void EndpointForNew()
        {
            ss.Push((double[])this.ts.Clone());
        }

        public void InitCollection()
        {
            EndpointForNew();
        }

        public void CloseContainer(TUIRectangle rect)
        {
        }

        public void AlreadyTracked(TUIRectangle rect)
        {
        }

        public void UrlRegex(int first, int second)
        {
        }

        public void DoSomeBigTests(TcpStats stats, string text)
        {
        }

        public void VisitIndented()
        {
        }

        public void MoveCaretDown2(int first, int second)
        {
        }

        /// <summary>
        /// Maps a point from drawing coordinates into the coordinates of the bounding box.
        /// </summary>
        public TPointF ConvertTo(TPointF pt)
        {
            return PostXml(pt, ts);
        }

        public TPointF PostXml(TPointF pt, double[] matrix)
        {
            return new TPointF(matrix[0] * pt.X + matrix[2] * pt.Y + matrix[4], matrix[1] * pt.X + matrix[3] * pt.Y + matrix[5]);
        }

        /// <summary>
        /// Gives the box in transformed coordinates built from the stored bounds.
        /// </summary>
        internal TUIRectangle ShouldHandle()
        {
            return TUIRectangle.FromLTRB(minX, minY, maxX, maxY);
        }
    }
	/// <summary>
	/// Pairs the int and the double array passed to the constructor; the array is stored, not
	/// copied.
	/// </summary>
	internal struct LeafPad
	{
		public int Aspect34;
		public double[] Embedded;

		public LeafPad(int cf, double[] cm)
		{
			this.Aspect34 = cf;
			this.Embedded = cm;			
		}
	}
    /// <summary>
    /// Used as a dictionary key by HttpHelpers. Equality compares Settings and the point arrays,
    /// but not ModeImpl.
    /// </summary>
    internal struct AsyncEndpoint
    {
        public BulkInserter Settings;
        public TClippingStyle ModeImpl;
        public TPointF[][] Underline;

        public AsyncEndpoint(BulkInserter path, TClippingStyle cs, TPointF[][] cp)
        {
            Settings = path;
            ModeImpl = cs;
            Underline = cp;
        }

        /// <summary>
        /// Wraps a single point array as a one-element jagged array, so it equals a key built from
        /// a jagged array that holds the same array instance.
        /// </summary>
        public AsyncEndpoint(BulkInserter path, TClippingStyle cs, TPointF[] cp)
            : this(path, cs, new TPointF[1][] { cp })
        {
        }

        public static bool operator ==(AsyncEndpoint c1, AsyncEndpoint c2)
        {
            if (c1.Settings != c2.Settings) return false;
            if (c1.Underline.Length != c2.Underline.Length) return false;
            for (int i = 0; i < c1.Underline.Length; i++)
            {
                // Array != compares references, so two keys with identical points in different
                // arrays are not equal.
                if (c1.Underline[i] != c2.Underline[i]) return false;
            }

            return true;
        }

        public static bool operator !=(AsyncEndpoint c1, AsyncEndpoint c2)
        {
            return !(c1 == c2);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is AsyncEndpoint)) return false;
            return (AsyncEndpoint)obj == this;
        }

        public override int GetHashCode()
        {
            // The hash combines the point arrays and Settings cast to int, and leaves out
            // ModeImpl, just as the equality does.
            return FlexCel.Core.NoOpJob.AddPInvokeInfo(new int[] { FlexCel.Core.NoOpJob.ShowDialog(Underline), (int)Settings });
        }
    }
    /// <summary>
    /// Gives each distinct AsyncEndpoint a name made of the prefix, "clip" and a number counted
    /// from 1, and keeps the keys in the order they were first seen.
    /// </summary>
    internal class HttpHelpers
    {
        private string prefix;

        private Dictionary<AsyncEndpoint, int> _internalClips = new Dictionary<AsyncEndpoint, int>();
        private List<AsyncEndpoint> _clips = new List<AsyncEndpoint>();

        internal HttpHelpers(string aPrefix)
        {
            // A null prefix becomes an empty string, so names then start directly with "clip".
            if (aPrefix == null)
            {
                prefix = "";
            }
            else
            {
                prefix = aPrefix;
            }
        }

        /// <summary>
        /// An endpoint already seen gets its existing name back, so a repeated clip is named only
        /// once.
        /// </summary>
        internal string AddSupportedIn(AsyncEndpoint cp)
        {
            int i;
            if (_internalClips.TryGetValue(cp, out i))
            {
                return EchoTableEntry(i);
            }
            else
            {
                _clips.Add(cp);
                // The stored number is the count after the add, so numbers start at 1. Name n
                // corresponds to this[n - 1].
                _internalClips[cp] = _clips.Count;
                return EchoTableEntry(_clips.Count);
            }
        }

        /// <summary>
        /// "00" pads to at least two digits: 1 gives "clip01" and 123 gives "clip123".
        /// </summary>
        public string EchoTableEntry(int index)
        {
            return prefix + "clip" + index.ToString("00");
        }

        /// <summary>
        /// The number of distinct clips named so far, which is also the highest number handed out.
        /// </summary>
        public int ConsumerSecret { get { return _clips.Count; } }
        public AsyncEndpoint this[int index] { get { return _clips[index]; } }
    }

}
