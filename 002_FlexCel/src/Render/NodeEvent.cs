/*
 * Records rectangular cell ranges as AARole entries in a dictionary keyed by integer, and later
 * answers which range covers a given cell. PageData drops inverted and single-cell ranges before
 * StoreRange files them. ZoomToSpan looks up the entry for the column and falls back to a one-cell
 * range when there is none.
 */
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Render;

internal class NodeEvent
{
    internal Dictionary<int, AARole> GitCommitHash;

    internal NodeEvent()
    {
        GitCommitHash = [];
    }

    internal void PageData(int row1, int col1, int row2, int col2)
    {
        if (row2 < row1 || col2 < col1) return;
        // A single cell needs no entry, because ZoomToSpan already returns a one-cell range when
        // the column has no entry.
        if (row1 == row2 && col1 == col2) return;

        RotateZoomData range = new(row1, col1, row2, col2);
        StoreRange(range);
    }

    private bool TryGetEntry(int key, out AARole entry)
    {
        return GitCommitHash.TryGetValue(key, out entry);
    }


    private void StoreRange(RotateZoomData range)
    {
        RotateZoomData previous;
        // ModPow takes the range by ref and may change it, so the key span is walked again until a
        // whole pass leaves the range equal to what it was at the start of that pass.
        do
        {
            previous = range;

            //store in dictionary.
            for (int key = range.SegmentLength; key <= range.IconProperty; key++)
            {
                if (!TryGetEntry(key, out var k)) //key present?
                {
                    k = new AARole();
                    GitCommitHash.Add(key, k);
                }

                k.ModPow(ref range);
            }
        }
        while (previous != range);
    }

    internal TXlsCellRange ZoomToSpan(int row, int col)
    {
        // With no entry for the column, the cell is its own one-cell range.
        if (!TryGetEntry(col, out var k)) return new TXlsCellRange(row, col, row, col);

        return k.InsertScanbeam(row, col);
    }
}
