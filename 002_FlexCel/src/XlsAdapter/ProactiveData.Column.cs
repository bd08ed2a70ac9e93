/*
 * Measures text for a workbook so that row heights and anchor sizes can be derived from it. The
 * constructor fills two parallel caches with one entry per cell format: the format's font and a
 * base height. TestParseDates starts from the cached height and measures the cell's text on a
 * private canvas only when the format's flag is set, the text is vertical, or the text is rotated.
 * VisitColor fits an anchor's height to the text at its current width, and FindPreferred
 * repeatedly reshapes that anchor toward a requested ratio. The canvas is created and disposed
 * here, while the workbook globals are only borrowed.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter;

internal class ProactiveData : IDisposable
{
    /// <summary>
    /// Base height per cell format, taken from ExcelMetrics.IsGroupingKey on that format's font; it
    /// has the same length and indexing as Steps.
    /// </summary>
    private int[] SeqRange4;
    private TFlxFont[] Steps;
    /// <summary>
    /// Passed in by the constructor and never disposed here: Dispose releases only Filedata.
    /// </summary>
    [Borrower]
    private readonly TWorkbookGlobals LastStatsCount;
    private readonly TMeasuringCanvas Filedata;

    internal ProactiveData(TWorkbookGlobals owner)
    {
        LastStatsCount = owner;
        Filedata = new TMeasuringCanvas();

        // Must run before any measuring call, since TestParseDates and VisitColor index the arrays
        // it fills.
        TryGetService();
    }

    /// <summary>
    /// For each cell format, resolves its font record and stores the font and its height. The
    /// arrays reflect the formats and fonts at the moment this runs, and the constructor is its
    /// only caller.
    /// </summary>
    private void TryGetService()
    {
        SeqRange4 = new int[LastStatsCount.CellFormats.h3afd4e0c73584368a0ef42f3ce351f21];
        Steps = new TFlxFont[SeqRange4.Length];
        for (int i = 0; i < SeqRange4.Length; i = checked (i + 1))
        {
            int fontStatIndex = LastStatsCount.CellFormats[i].GoPartial(LastStatsCount.FontList);

            TFontRecord fontStats = LastStatsCount.FontList[fontStatIndex];
            Steps[i] = fontStats.EnterBusy();
            SeqRange4[i] = ExcelMetrics.IsGroupingKey(Steps[i]);
        }
    }

    internal int TestParseDates(
        int row,
        int col,
        TRichString text,
        int formatIndex,
        ExcelFile workbook,
        double scale,
        double widthDivisor,
        TextAnalysis mergedCells
    )
    {
        // An out-of-range format index gets the fixed value 255 and is never measured.
        if (formatIndex < 0) { return 255; }
        if (formatIndex >= SeqRange4.Length) { return 255; }

        int newHeight = SeqRange4[formatIndex];
        int oldHeight = newHeight;

        if (text == null) { return newHeight; }
        TXFRecord format = LastStatsCount.CellFormats[formatIndex];
        bool vertical;
        double angle = TRenderEngine.GetTextRotationAngle(format.z7613793f598c44c08aafe6bded6f22f1, out vertical, workbook.SheetIsRightToLeft);
        if (FlxUtils.IsSubnormal(angle)) { angle = 0; }
        // With the flag off, no vertical text and no rotation, the cached font height is the
        // answer and no text is laid out.
        if (!format.e4f0fd71dd36b49c9bfbd4ebaa5c1f7ca && !vertical && angle == 0) { return newHeight; }

        TUIFont font = Filedata.FontCache.OpenIfClosed(Steps[formatIndex], 1);
        TUIRectangle userBounds;
        userBounds = new TUIRectangle();
        TXlsCellRange mergedRange = workbook.CellMergedBounds(row, col);

        // The available width is the sum of every column in the merged range, so a one-cell
        // "range" adds just this column.
        for (int i = mergedRange.Left; i <= mergedRange.Right; i = checked (i + 1))
        {
            userBounds.Width += workbook.GetColWidth(i, true) / widthDivisor;
        }

        TTextLines lines = new TTextLines();
        TLineDescents options = new TLineDescents();
        // Example: a CellMarginFactor of 2 gives a margin of 1.44, which is applied on both sides.
        double margin = workbook.CellMarginFactor * 72 / 100;

        double userBoundsX;
        double indent = 0;
        if (format.wd7fcfbc777404904ad89ca11ea404de3 != 0)
        {
            // Example: an indent level of 2 gives 6 times the width of a space in font 0, scaled
            // by 0.743.
            indent = checked (format.wd7fcfbc777404904ad89ca11ea404de3 * 3) * ExcelMetrics.GetFont0SpaceWidth(workbook) * 0.743;
        }

        if (angle == 0)
        {
            userBoundsX = userBounds.Right - userBounds.Left - 2 * margin - indent;
        }
        else
        {
            // Rotated text is laid out against this huge width instead of the column width.
            userBoundsX = 1000000;
        }

        TTextAndUnicodeInfo textInfo = new TTextAndUnicodeInfo(text, (TFlxReadingOrder)format.j635491ac704942e8b3c814f94d2c0504);
        TTextWrapper.SplitLines(Filedata.Canvas, Filedata.FontCache, 1, textInfo, font, userBoundsX, lines, out _, vertical, options, null);

        if (lines.Count <= 0) { return newHeight; }
        double width = 0;
        double height = 0;

        // Accumulates the sum of the line heights and the largest line width.
        for (int i = 0; i < lines.Count; i = checked (i + 1))
        {
            width += lines[i].Height;
            if (lines[i].Width > height)
            {
                height = lines[i].Width;
            }
        }

        if (angle != 0)
        {
            double cos = Math.Sin(angle * Math.PI / 180);
            double den = Math.Cos(angle * Math.PI / 180);
            // Projects the text block onto the vertical. At 90 degrees the sine is 1 and the
            // cosine 0, so the extent is the widest line. At 0 degrees it stays the summed line
            // height.
            width = (width * den) + (height * Math.Abs(cos));
        }
        // Example: an extent of 30, a margin of 1.44 and a scale of 1 give Ceiling(32.88) = 33.
        newHeight = checked ((int)Math.Ceiling(scale * (width + (2 * margin))));

        // Text in a merged range spanning several rows is reported through mergedCells, when
        // mergedCells is given, and the row keeps its cached height. This keeps one row from
        // absorbing the whole merged height.
        if (mergedRange.RowCount > 1)
        {
            mergedCells?.Add(new TMergedRangeSize(mergedRange, newHeight));
            return oldHeight;
        }

        if (newHeight < 0)
        {
            newHeight = 0;
        }

        return newHeight;
    }

    /// <summary>
    /// Repeats the sizing up to 5 times. Each pass fits the height to the text, then rescales the
    /// width by f = Sqrt(aspectRatio * height / width) and the height by 1/f. This keeps width
    /// times height while making width/height equal aspectRatio. Example: for 200x50 with a ratio
    /// of 1, f = 0.5, giving 100x100, after which the next pass refits the height to the text.
    /// </summary>
    internal TClientAnchor FindPreferred(
        ExcelFile workbook, TRichString text,
        double aspectRatio, bool keepSize,
        double heightFactor, double extraHeight, TClientAnchor anchor)
    {
        double origWidth = 0;
        double origHeight = 0;
        anchor.CalcImageCoords(ref origHeight, ref origWidth, workbook);

        TClientAnchor result = anchor;
        for (int t = 0; t < 5; t = checked (t + 1))
        {
            result = VisitColor(workbook, text, keepSize, heightFactor, extraHeight, result, origHeight);

            double height = 0;
            double width = 0;
            result.CalcImageCoords(ref height, ref width, workbook);

            // A zero aspectRatio means only the text fit is wanted, so the loop stops after one
            // pass.
            if (aspectRatio == 0 || width <= 0 || height <= 0)
            {
                break;
            }

            double ratio = (aspectRatio * height / width);

            if (ratio <= 0)
            {
                break;
            }

            double factor = Math.Sqrt(ratio);
            double newWidth = (width * factor);

            // The loop converges when the width would change by less than 30.
            if (factor <= 0 || Math.Abs(newWidth - width) < 30)
            {
                break;
            }

            // With keepSize, the width never shrinks below the anchor's starting width.
            if (keepSize && newWidth < origWidth)
            {
                newWidth = origWidth;
            }

            result = checked (new TClientAnchor(result.AnchorType, result.Row1, result.Dy1Pix(workbook), result.Col1,
                result.Dx1Pix(workbook), (int)(height / factor), (int)newWidth, workbook));
        }

        return result;
    }

    /// <summary>
    /// Fits the anchor's height to the text wrapped in font 0 at the anchor's current width,
    /// keeping its position and width. This needs at least one cell format, because it reads
    /// Steps[0].
    /// </summary>
    internal TClientAnchor VisitColor(ExcelFile workbook, TRichString text,
        bool keepMinHeight, double heightFactor,
        double extraHeight, TClientAnchor anchor, double minHeight)
    {
        TTextLines lines = new TTextLines();
        TLineDescents options = new TLineDescents();
        double margin = workbook.CellMarginFactor * 72 / 100;

        TUIFont defFont = Filedata.FontCache.OpenIfClosed(Steps[0], 1);
        double width = 0;
        double height = 0;
        anchor.CalcImageCoords(ref height, ref width, workbook);
        // The width is scaled by 72/96 before measuring, and the result is scaled back by 96/72.
        double textWidth = (width * 72 / 96) - 2 * margin;

        TTextWrapper.SplitLines(Filedata.Canvas, Filedata.FontCache, 1,
            new TTextAndUnicodeInfo(text, TFlxReadingOrder.Context),
            defFont, textWidth, lines, out TUISize size, false, options, null);

        // Example: a measured height of 36 gives 36/72*96 = 48, then * 1.2 = 57.6. With
        // heightFactor 1 and extraHeight 0 that rounds up to 58.
        int newHeight = checked ((int)Math.Ceiling((size.Height / 72) * 96 * 1.2 * heightFactor + extraHeight));

        // With keepMinHeight, the text fit can grow the anchor beyond minHeight but never shrink
        // it below.
        if (keepMinHeight && newHeight < minHeight)
        {
            newHeight = checked ((int)Math.Ceiling(minHeight));
        }

        return checked(new TClientAnchor(anchor.AnchorType, anchor.Row1, anchor.Dy1Pix(workbook), anchor.Col1,
            anchor.Dx1Pix(workbook), newHeight, (int)width, workbook));
    }

    public void Dispose()
    {
        Filedata.Dispose();
        GC.SuppressFinalize(this);
    }
}
