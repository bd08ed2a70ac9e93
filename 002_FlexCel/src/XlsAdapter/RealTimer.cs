using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class RealTimer : TXlsRecord
{
    [Borrower]
    private readonly TXFIndexMap FakeEnvelope;

    internal RealTimer(int recordId, byte[] data, TXFIndexMap mapper, TContinueRecord next)
        : base(recordId, data, next)
    {
        FakeEnvelope = mapper;
    }

    internal int Word0
    {
        get { return GenericEnum(0); }
    }

    internal int Word2
    {
        get { return GenericEnum(2); }
    }

    internal int Word4
    {
        get { return GenericEnum(4); }
    }

    /// <summary>
    /// Only this word passes through the mapper when one is present; without it the raw value is
    /// returned.
    /// </summary>
    internal int MappedWord6
    {
        get
        {
            if (FakeEnvelope is null) { return GenericEnum(6); }
            return FakeEnvelope.OnSourceEvent(GenericEnum(6));
        }
    }

    internal int Word8
    {
        get { return GenericEnum(8); }
    }

    internal int Word10
    {
        get { return GenericEnum(10); }
    }

    /// <summary>
    /// The six 16-bit words fill bytes 0 to 11, so any further data starts at 12.
    /// </summary>
    internal static int DataOffset
    {
        get { return 12; }
    }

    #region Members under the names the column list reads them by
    // The record is a column block (COLINFO): first and last column, width, format and options.

    /// <summary>The first column of the block (<see cref="Word0"/>).</summary>
    internal int m9b2a583ab78d4f3f828a0a8e85f0b452 => Word0;

    /// <summary>The last column of the block (<see cref="Word2"/>).</summary>
    internal int oec61c4869b1d4f5da016926fc29205e8 => Word2;

    /// <summary>The width of the columns (<see cref="Word4"/>).</summary>
    internal int qff21428d72124f969dad5e5b04a62b15 => Word4;

    /// <summary>The format of the columns, through the mapper when there is one (<see cref="MappedWord6"/>).</summary>
    internal int b602ce6f2e8134b3a8f68d9f00a2c4372 => MappedWord6;

    /// <summary>The options of the columns: hidden, outline level, collapsed (<see cref="Word8"/>).</summary>
    internal int eee90c8fa86a1411cb0acc60603740f5e => Word8;

    /// <summary>The size of the record's data (<see cref="DataOffset"/>), which a written column block has too.</summary>
    internal static int xaf9e30de859b49c0b4eb499648392627 => DataOffset;
    #endregion
}
