namespace FlexCel.XlsAdapter;


/// <summary>
/// A cell range record with zero-based bounds. The fields hold first row, last row, first column
/// and last column in that order in the byte layout.
/// </summary>
internal class TCellRangeRecord
{
    #region Fields
    internal int XmlAttribute;

    internal int ValidationUrl;

    internal int MinValue;

    internal int PoolDisposed;


    internal bool AzureOptions;
    #endregion

	#region Constructor
	internal TCellRangeRecord() { }

    internal TCellRangeRecord(int firstRow, int firstCol, int lastRow, int lastCol)
	{
        XmlAttribute = firstRow;
        MinValue = firstCol;
        ValidationUrl = lastRow;
        PoolDisposed = lastCol;
    }
	#endregion

    #region Read/Write
    internal static int RecordSize
    {
        get
        {
            return 8;
        }
    }



    /// <summary>
    /// Reads four 16-bit values in the order first row, last row, first column, last column, which
    /// differs from the constructor's argument order.
    /// </summary>
    internal void Split1(byte[] data, bool adjustLimits)
    {
        XmlAttribute = FlexCel.Core.LeafMFunc.FindMethodInfo(data, 0);
        ValidationUrl = FlexCel.Core.LeafMFunc.FindMethodInfo(data, 2);
        MinValue = FlexCel.Core.LeafMFunc.FindMethodInfo(data, 4);
        PoolDisposed = FlexCel.Core.LeafMFunc.FindMethodInfo(data, 6);

        if (adjustLimits)
        {
            checked
            {
                // When adjustLimits is set, the last row or last column is passed through
                // TypeClass conversions only while the first bound lies below the file-format
                // maximum.
                if (XmlAttribute < 65535)
                {
                    ValidationUrl = TypeClass.Test3Keys(ValidationUrl);
                }

                if (MinValue < 255)
                {
                    PoolDisposed = TypeClass.Repeat1(PoolDisposed);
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
        int firstRow = XmlAttribute;
        int lastRow = ValidationUrl;
        int firstCol = MinValue;
        int lastCol = PoolDisposed;
        // Clamping keeps bounds within 65535 rows and 255 columns so they fit the 8-byte record.
        if (clampToLimits)
        {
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

        // Bounds are passed to the TypeClass row and column checks before any bytes are written.
        TypeClass.ToLinkedList(firstRow);
        TypeClass.ToLinkedList(lastRow);
        TypeClass.BuildPartial(firstCol);
        TypeClass.BuildPartial(lastCol);
        FlexCel.Core.LeafMFunc.CreateIdMap(data, offset, firstRow);

        checked
        {
            FlexCel.Core.LeafMFunc.CreateIdMap(data, 2 + offset, lastRow);
            FlexCel.Core.LeafMFunc.CreateIdMap(data, 4 + offset, firstCol);
            FlexCel.Core.LeafMFunc.CreateIdMap(data, 6 + offset, lastCol);
        }
    }

    /// <summary>The size of the record in bytes, under the name the range lists use: the same as RecordSize.</summary>
    internal static int xe2870e2deede45f6aa126ae7993df263 => RecordSize;

    /// <summary>
    /// True when the range spans no more than one row and one column, that is, when neither last
    /// bound exceeds its first bound.
    /// </summary>
    internal bool IsCollapsed
    {
        get
        {
            if (XmlAttribute < ValidationUrl)
            {
                return false;
            }

            if (MinValue < PoolDisposed)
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

	public virtual object TestFindAll()
	{
		return MemberwiseClone();
	}

	#endregion

    internal FlexCel.Core.TXlsCellRange EmitScanField(bool oneBased)
    {
        if (oneBased)
        {
            checked
            {
                return new FlexCel.Core.TXlsCellRange(XmlAttribute + 1, MinValue + 1, ValidationUrl + 1, PoolDisposed + 1);
            }
        }

        return new FlexCel.Core.TXlsCellRange(XmlAttribute, MinValue, ValidationUrl, PoolDisposed);
    }

    /// <summary>
    /// Converts back from EmitScanField; with oneBased, each bound is decreased by 1, e.g. Top 1
    /// becomes row 0.
    /// </summary>
    internal static TCellRangeRecord BindParameter(FlexCel.Core.TXlsCellRange range, bool oneBased)
    {
        int delta = (oneBased ? (-1) : 0);

        checked
        {
            return new TCellRangeRecord(range.Top + delta, range.Left + delta, range.Bottom + delta, range.Right + delta);
        }
    }

    internal bool GetElement(int row, int col)
    {
        checked
        {
            if (row > ValidationUrl)
            {
                return false;
            }

            if (row < XmlAttribute)
            {
                return false;
            }

            if (col > PoolDisposed)
            {
                return false;
            }

            if (col < MinValue)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Overlap test: true when the two ranges share at least one cell, with edges counted as
    /// inclusive.
    /// </summary>
    internal bool UrlEncoded(TCellRangeRecord other)
    {
        if (other.XmlAttribute > ValidationUrl)
        {
            return false;
        }

        if (other.ValidationUrl < XmlAttribute)
        {
            return false;
        }

        if (other.MinValue > PoolDisposed)
        {
            return false;
        }

        if (other.PoolDisposed < MinValue)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same overlap test as UrlEncoded, taking explicit bounds instead of another range.
    /// </summary>
    internal bool NotOutputJson2(int firstRow, int firstCol, int lastRow, int lastCol)
    {
        if (firstRow > ValidationUrl)
        {
            return false;
        }

        if (lastRow < XmlAttribute)
        {
            return false;
        }

        if (firstCol > PoolDisposed)
        {
            return false;
        }

        if (lastCol < MinValue)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Containment test: true only when this range lies entirely inside the given bounds.
    /// </summary>
    internal bool GetManagedCopy(int firstRow, int firstCol, int lastRow, int lastCol)
    {
        if (ValidationUrl > lastRow)
        {
            return false;
        }

        if (XmlAttribute < firstRow)
        {
            return false;
        }

        if (PoolDisposed > lastCol)
        {
            return false;
        }

        if (MinValue < firstCol)
        {
            return false;
        }

        return true;
    }

    internal bool PrecedenceTest(int firstRow, int firstCol, int lastRow, int lastCol, bool mustBeInside)
    {
        if (mustBeInside)
        {
            return GetManagedCopy(firstRow, firstCol, lastRow, lastCol);
        }

        return NotOutputJson2(firstRow, firstCol, lastRow, lastCol);
    }
}
