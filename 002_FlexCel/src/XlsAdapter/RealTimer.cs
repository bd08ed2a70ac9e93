using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class RealTimer : LinearBase
{
    [Borrower]
    private readonly NulloResponse FakeEnvelope;

    internal RealTimer(int recordId, byte[] data, NulloResponse mapper, EnumClass next)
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
}
