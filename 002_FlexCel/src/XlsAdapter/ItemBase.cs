/*
 * Measures how much width a cell's rich text needs in the cell's format, scaled by a caller-given
 * factor. The constructor builds a measuring canvas and caches one font per cell format index, so
 * RegisterArray can find the font from the cell's format index. RegisterArray splits the text into
 * lines, takes the widest line, and adjusts that width for text rotation. It then adds margins and
 * indent. Cells merged across several columns return 0, and their width is added to a TextAnalysis
 * list instead. Dispose releases the canvas.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    internal class ItemBase : IDisposable
    {

        /// <summary>
        /// Indexed by cell format index and filled once in LoadFonts; its length is fixed when the
        /// object is built.
        /// </summary>
        private TFlxFont[] Fonts;
        private readonly TWorkbookGlobals Globals;
        private readonly TMeasuringCanvas Renderer;

        internal ItemBase(TWorkbookGlobals globals) 
        {
            Globals = globals;
            Renderer = new TMeasuringCanvas();
            LoadFonts();
        }

        private void LoadFonts()
        {
            Fonts = new TFlxFont[Globals.CellFormats.h3afd4e0c73584368a0ef42f3ce351f21];
            for (int i = 0; i < Fonts.Length; i++)
            {
                // Each format points into the font list; the font is resolved here once rather
                // than on every measurement.
                int j = Globals.CellFormats[i].GoPartial(Globals.FontList);
                TFontRecord fontInfo = Globals.FontList[j];
                Fonts[i] = fontInfo.EnterBusy();
            }
        }

        internal int RegisterArray(int row, int col, TRichString richString, int ixfe, ExcelFile xls, double precalc, double defaultdpi, 
            TextAnalysis atOnce)
        {
            // Missing or empty text needs no width.
            if (richString == null || richString.Length == 0) return 0;
            TXFRecord xf = Globals.CellFormats[ixfe];

            int dr = xf.z7613793f598c44c08aafe6bded6f22f1;
            bool hr;
            double topAngle = TRenderEngine.GetTextRotationAngle(dr, out hr, xls.SheetIsRightToLeft);
            TUIFont defFont = Renderer.FontCache.OpenIfClosed(Fonts[ixfe], 1);

            TXlsCellRange range = xls.CellMergedBounds(row, col);
            TUISize size;

            TTextLines lines = new TTextLines();
            TLineDescents vertices = new TLineDescents();
            // Margin taken as CellMarginFactor percent of 72; a factor of 10 gives 7.2.
            double bord = xls.CellMarginFactor * 72 / 100;
            double maxSize = 0;
            // With the format's flag off and the '\n' check passing, line feeds become '\0' before
            // measuring; this changes the caller's rich string value.
            if (!xf.e4f0fd71dd36b49c9bfbd4ebaa5c1f7ca && richString.Value != null && FlexCel.Core.CV_special.Center(richString.Value, '\n'))
            {
                richString.Value = richString.Value.Replace('\n', '\0');
            }

            // Vertical text with that flag set is limited to the height of the merged rows, each
            // divided by precalc, less top and bottom margins; every other case uses 1000000 as
            // the limit.
            if ((topAngle == 90 || topAngle == -90) && xf.e4f0fd71dd36b49c9bfbd4ebaa5c1f7ca)
            {
                TUIRectangle r = new TUIRectangle();
                for (int i = range.Top; i <= range.Bottom; i++) r.Height += xls.GetRowHeight(i, true) / precalc;
                maxSize = r.Height - 2 * bord;
            }
            else
            {
                maxSize = 1000000;
            }

            TTextAndUnicodeInfo textAndUnicodeInfo = new TTextAndUnicodeInfo(richString, (TFlxReadingOrder) xf.j635491ac704942e8b3c814f94d2c0504);
            TTextWrapper.SplitLines(Renderer.Canvas, Renderer.FontCache, 1, 
                textAndUnicodeInfo, defFont, maxSize,
                lines, out size, hr, vertices, null);

            if (lines.Count <= 0) return 0;
            double totalCursorZoomIn = 0, maxCaseBlocks = 0;
            for (int i = 0; i < lines.Count; i++)
            {
                totalCursorZoomIn += lines[i].Height;
                if (lines[i].Width > maxCaseBlocks) maxCaseBlocks = lines[i].Width;
            }

            // A rotated block spans width*cos + totalHeight*|sin| across: at 90 degrees, a block
            // 50 wide and 30 tall needs 30.
            if (topAngle != 0)
            {

                double sin = Math.Sin(topAngle * Math.PI / 180);
                double cos = Math.Cos(topAngle * Math.PI / 180);
                maxCaseBlocks = maxCaseBlocks * cos + totalCursorZoomIn * Math.Abs(sin);
            }
            double indentSpacing = 0;
            if (xf.wd7fcfbc777404904ad89ca11ea404de3 != 0)
            {
                // Each indent level adds three times the default font's space width, scaled by
                // 0.743.
                indentSpacing = xf.wd7fcfbc777404904ad89ca11ea404de3 * 3 * ExcelMetrics.GetFont0SpaceWidth(xls) * 0.743;
            }

            // Four margins are added to the text width, the sum is scaled by defaultdpi, and
            // Ceiling rounds any fraction up.
            int res = (int)Math.Ceiling(defaultdpi * (maxCaseBlocks + bord * 4 + indentSpacing));

            // One column cannot be fitted to a merge over several columns, so the width is stored
            // with the range when a list is given, and 0 is returned.
            if (range.ColCount > 1)
            {
                if (atOnce != null) atOnce.Add(new TMergedRangeSize(range, res));
                return 0;
            }

            if (res < 0) res = 0;
            return res;
        }

        public void Dispose()
        {
            Renderer.Dispose();
            GC.SuppressFinalize(this);
        }
    }

    internal class TextAnalysis : List<TMergedRangeSize> { }
}
