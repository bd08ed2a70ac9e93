/*
 * Maps a cell key, built by AfterPipeline.RefType from row and column, to the index of the
 * hyperlink whose top-left cell lies in the given range.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Data.SqlClient;
using FlexCel.Core;


namespace FlexCel.Render
{
    class SpecialPolicy : System.Collections.Generic.Dictionary<long, int>
    {
        internal void Unlock(ExcelFile RetentionDays, TXlsCellRange ProgressSpeed)
        {
            // Iterates from the last hyperlink down to the first. When two links start in the same
            // cell, the lower index is written last and wins.
            for (int i = RetentionDays.HyperLinkCount; i > 0; i--)
            {
                TXlsCellRange cr = RetentionDays.GetHyperLinkCellRange(i);
                if (cr.Top >= ProgressSpeed.Top && cr.Top <= ProgressSpeed.Bottom && cr.Left >= ProgressSpeed.Left && cr.Left <= ProgressSpeed.Right)
                {
                    base[AfterPipeline.RefType(cr.Top, cr.Left)] = i;
                }
            }
        }
    }
}
