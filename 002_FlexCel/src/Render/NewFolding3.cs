/*
 * Draws the broken lines of one cell's text inside a slot. TrickyCast6 stops early when the cell
 * does not overlap the slot horizontally or sRect does not intersect it. It then sets a clip and
 * draws each break: unrotated lines that are distributed, or justified with the FINALLY flag set,
 * go through DrawJustifiedLine, and all others go through ParseGuid after ChildQuery reorders
 * them.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal static partial class NewFolding
    {

        internal static void TrickyCast6(ExcelFile xls, IFlxGraphics graph, UdtSym gr, double Hdpi, bool useColScaling, TUIRectangle uRect, TUIRectangle theSlot, TUIRectangle sRect,
             TUIRectangle cellRect, double margin, THFlxAlignment ha, TVFlxAlignment va, double centerRotation, TUIColor textColor,
            SQLite3 zoomScale, TUISize originalSize, EnumerableShim breaks, TUIFont font, TUITextDecoration td, Publicize centers, double[] horzPos, double[] vertPos, double fontScale)
        {
            TUIRectangle u = uRect;
            if (cellRect.Right <= theSlot.Left || cellRect.Left >= theSlot.Right) return;
            if (!IntersectRectangles(sRect, theSlot, out u)) return;

            double varOffset = 0;
            int count = breaks.Count;
            // Justified or distributed vertical alignment spreads the spare height between lines.
            // Example: uRect height 100, text height 70, margin 2 and 4 lines give (100 - 70 - 4)
            // / 3 ≈ 8.67 extra per line.
            if (va == TVFlxAlignment.justify || va == TVFlxAlignment.distributed)
            {
                if (count > 1) varOffset = (uRect.Height - originalSize.Height - 2 * margin) / (count - 1);
            }


            // When sRect covers the whole cell (within 0.0001), the clip is the slot. Text at 0°
            // or 90° clips to the intersection. Any other angle clips to the slot's width with the
            // intersection's height.
            if (sRect.Left - 0.0001 <= cellRect.Left &&
                 sRect.Right + 0.0001 >= cellRect.Right &&
                 sRect.Top - 0.0001 <= cellRect.Top &&
                  sRect.Bottom + 0.0001 >= cellRect.Bottom)
                graph.SetClipReplace(theSlot);
            else if (centerRotation == 0 || centerRotation == 90) graph.SetClipReplace(u);
            else
            {
                graph.SetClipReplace(TUIRectangle.FromLTRB(theSlot.Left, u.Top, theSlot.Right, u.Bottom));
            }



            double vertMove = 0;

            for (int i = 0; i < count; i++)
            {
                UsingNamespace xyz = breaks[i];
                // Only unrotated lines are drawn word by word: distributed lines always, justified
                // lines only when their FINALLY flag is set.
                if (centerRotation == 0 && (ha == THFlxAlignment.justify && xyz.FINALLY || ha == THFlxAlignment.distributed))
                {
                    // The clip is reset to the intersection before a word-by-word line, and it
                    // stays that way for the lines after it.
                    graph.SetClipReplace(u);
                    // The y offset comes from zoomScale.FindNextTool for the cell font. The
                    // break's TabPage2 width is passed as the whole line width used to compute
                    // word gaps.
                    DrawJustifiedLine(xls, graph, gr, Hdpi, useColScaling, font, td, textColor, vertPos[i] + vertMove, zoomScale.FindNextTool(graph, font), uRect, margin, xyz.AlphaBlending, xyz.TabPage2, centers[i], ha == THFlxAlignment.distributed, xyz.Explicit);
                }
                else
                    ParseGuid(xls, graph, gr, Hdpi, font, td, textColor, horzPos[i], xyz.TabPage2, vertPos[i] + vertMove, zoomScale.FindNextTool(graph, font), ChildQuery(xyz.AlphaBlending, useColScaling, xls, font, td, textColor, 1.0 / Hdpi), centerRotation, centers[i], xyz.Explicit, fontScale);

                // Each later line moves down by one more varOffset, so line i is shifted by
                // i·varOffset.
                vertMove += varOffset;
            }
        }
    }
}
