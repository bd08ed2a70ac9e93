/*
 * Holds one rectangular cell range as first and last row and column. It converts the range to and
 * from an 8-byte record of four 16-bit values and to and from TXlsCellRange, and it tests cells
 * and other ranges against it. Split1 reads the record and RenderCell writes it, both in the order
 * first row, last row, first column, last column. The constructor instead takes first row, first
 * column, last row, last column. Bounds are inclusive in every containment and overlap test.
 */
namespace FlexCel.XlsAdapter;


internal class TCellRangeRecord
{
    #region Fields
    internal int FirstRow;

    internal int LastRow;

    internal int FirstCol;

    internal int LastCol;


    internal bool AzureOptions;
    #endregion

	#region Constructor
	internal TCellRangeRecord() { }

    /// <summary>
    /// Arguments come row, column, row, column; passing them in record order would silently swap
    /// bounds.
    /// </summary>
    internal TCellRangeRecord(int firstRow, int firstCol, int lastRow, int lastCol)
	{
        FirstRow = firstRow;
        FirstCol = firstCol;
        LastRow = lastRow;
        LastCol = lastCol;
    }
	#endregion

    #region Read/Write
    /// <summary>
    /// TestPullTwice sizes its buffer from this value, and RenderCell writes exactly this many
    /// bytes starting at offset.
    /// </summary>
    internal static int RecordSize
    {
        get
        {
            return 8;
        }
    }



    /// <summary>
    /// Reads from the start of data, which must hold at least 8 bytes; each value is unsigned, so
    /// bounds come back in 0..65535.
    /// </summary>
    internal void Split1(byte[] data, bool adjustLimits)
    {
        FirstRow = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 0);
        LastRow = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 2);
        FirstCol = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 4);
        LastCol = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 6);

        if (adjustLimits)
        {
            checked
            {
                // When adjustLimits is set, the last row or last column is passed through
                // TIndexChecks conversions only while the first bound lies below the file-format
                // maximum.
                if (FirstRow < 65535)
                {
                    LastRow = TIndexChecks.Test3Keys(LastRow);
                }

                if (FirstCol < 255)
                {
                    LastCol = TIndexChecks.Repeat1(LastCol);
                }
            }
        }
    }

    internal byte[] TestPullTwice(bool clampToLimits)
    {
        byte[] result = new byte[RecordSize];
        RenderCell(clampToLimits, result, 0);
        return result;
    }

    public void RenderCell(bool clampToLimits, byte[] data, int offset)
    {
        int firstRow = FirstRow;
        int lastRow = LastRow;
        int firstCol = FirstCol;
        int lastCol = LastCol;
        if (clampToLimits)
        {
            // Clamping works on local copies, so the fields keep their values: a LastRow of
            // 1048575 is written as 65535 and a LastCol of 16383 as 255.
            if (firstRow > 65535)
            {
                firstRow = 65535;
            }

            if (lastRow > 65535)
            {
                lastRow = 65535;
            }

            if (firstCol > 255)
            {
                firstCol = 255;
            }

            if (lastCol > 255)
            {
                lastCol = 255;
            }
        }

        // Bounds are passed to the TIndexChecks row and column checks before any bytes are written.
        TIndexChecks.ToLinkedList(firstRow);
        TIndexChecks.ToLinkedList(lastRow);
        TIndexChecks.BuildPartial(firstCol);
        TIndexChecks.BuildPartial(lastCol);
        FlexCel.Core.ByteArrayConverter.SetUInt16(data, offset, firstRow);

        checked
        {
            FlexCel.Core.ByteArrayConverter.SetUInt16(data, 2 + offset, lastRow);
            FlexCel.Core.ByteArrayConverter.SetUInt16(data, 4 + offset, firstCol);
            FlexCel.Core.ByteArrayConverter.SetUInt16(data, 6 + offset, lastCol);
        }
    }

    internal bool IsCollapsed
    {
        get
        {
            // The test uses < rather than !=, so a range whose first bound exceeds its last, such
            // as rows 5 to 4, also counts as collapsed.
            if (FirstRow < LastRow)
            {
                return false;
            }

            if (FirstCol < LastCol)
            {
                return false;
            }

            return true;
        }
    }
    /// <summary>True when the range covers a single cell: the same as IsCollapsed, as the range lists read it.</summary>
    internal bool j89d722d6e429480ebe590bf5afbd0099 => IsCollapsed;
	#endregion

	#region Clone

	/// <summary>
	/// MemberwiseClone copies every field, and all of them are value types, so the copy shares no
	/// state with the original; callers cast the object result.
	/// </summary>
	public virtual object TestFindAll()
	{
		return MemberwiseClone();
	}

	#endregion

    internal FlexCel.Core.TXlsCellRange EmitScanField(bool oneBased)
    {
        // One-based output adds 1 to each bound: FirstRow 0 and FirstCol 2 become Top 1 and Left
        // 3.
        if (oneBased)
        {
            checked
            {
                return new FlexCel.Core.TXlsCellRange(FirstRow + 1, FirstCol + 1, LastRow + 1, LastCol + 1);
            }
        }

        return new FlexCel.Core.TXlsCellRange(FirstRow, FirstCol, LastRow, LastCol);
    }

    internal static TCellRangeRecord BindParameter(FlexCel.Core.TXlsCellRange range, bool oneBased)
    {
        // Reverses EmitScanField: with oneBased, Top 1 becomes FirstRow 0, so a round trip with
        // the same flag returns the same bounds.
        int delta = (oneBased ? (-1) : 0);

        checked
        {
            return new TCellRangeRecord(range.Top + delta, range.Left + delta, range.Bottom + delta, range.Right + delta);
        }
    }

    /// <summary>
    /// True when the cell lies within the range, edges included: for rows 2 to 4, row 4 is inside
    /// and row 5 is not.
    /// </summary>
    internal bool GetElement(int row, int col)
    {
        checked
        {
            if (row > LastRow)
            {
                return false;
            }

            if (row < FirstRow)
            {
                return false;
            }

            if (col > LastCol)
            {
                return false;
            }

            if (col < FirstCol)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// True when the two ranges share at least one cell, and ranges that meet only at an edge
    /// count: rows 0 to 3 and rows 3 to 6 share row 3. It returns false as soon as other lies
    /// wholly beyond one side.
    /// </summary>
    internal bool UrlEncoded(TCellRangeRecord other)
    {
        if (other.FirstRow > LastRow)
        {
            return false;
        }

        if (other.LastRow < FirstRow)
        {
            return false;
        }

        if (other.FirstCol > LastCol)
        {
            return false;
        }

        if (other.LastCol < FirstCol)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Applies the same overlap test as UrlEncoded to bounds passed as numbers.
    /// </summary>
    internal bool NotOutputJson2(int firstRow, int firstCol, int lastRow, int lastCol)
    {
        if (firstRow > LastRow)
        {
            return false;
        }

        if (lastRow < FirstRow)
        {
            return false;
        }

        if (firstCol > LastCol)
        {
            return false;
        }

        if (lastCol < FirstCol)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True when this range lies wholly inside the given bounds, not the other way round: rows 2 to
    /// 4 pass against bounds 1 to 10.
    /// </summary>
    internal bool GetManagedCopy(int firstRow, int firstCol, int lastRow, int lastCol)
    {
        if (LastRow > lastRow)
        {
            return false;
        }

        if (FirstRow < firstRow)
        {
            return false;
        }

        if (LastCol > lastCol)
        {
            return false;
        }

        if (FirstCol < firstCol)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// mustBeInside requires this range to lie wholly inside the bounds; otherwise any shared cell
    /// is enough.
    /// </summary>
    internal bool PrecedenceTest(int firstRow, int firstCol, int lastRow, int lastCol, bool mustBeInside)
    {
        if (mustBeInside)
        {
            return GetManagedCopy(firstRow, firstCol, lastRow, lastCol);
        }

        return NotOutputJson2(firstRow, firstCol, lastRow, lastCol);
    }
}
