/*
 * Value type pairing a byte array with six doubles. IsLast is the sum of MockDatabase and
 * ShortInlineVar, and ReadRole is the sum of Objects and SuperClassMap.
 */
using FlexCel.Core;

namespace FlexCel.Pdf;

internal struct UserService
{
    public readonly byte[] ShiftLeft;
    public readonly double Cres3;
    public readonly double SelectVarCount;
    public readonly double MockDatabase;
    public readonly double ShortInlineVar;
    public readonly double Objects;
    public readonly double SuperClassMap;

    public double IsLast
    {
        get
        {
            return MockDatabase + ShortInlineVar;
        }
    }

    public double ReadRole
    {
        get
        {
            return Objects + SuperClassMap;
        }
    }

    /// <summary>
    /// Sets only MockDatabase and zeroes every other double. With RangeStop 12.5, IsLast is 12.5
    /// and ReadRole is 0.
    /// </summary>
    public UserService(byte[] IndexLocals, double RangeStop)
    {
        ShiftLeft = IndexLocals;
        Cres3 = 0.0;
        SelectVarCount = 0.0;
        MockDatabase = RangeStop;
        ShortInlineVar = 0.0;
        Objects = 0.0;
        SuperClassMap = 0.0;
    }

    /// <summary>
    /// The six doubles are assigned in field order, from Cres3 through SuperClassMap.
    /// </summary>
    public UserService(byte[] AppVirtualPath, double OldReference, double AllTargets, double AcceptEncoding, double AdjustTime, double IsFailed, double DateOfBirth)
    {
        ShiftLeft = AppVirtualPath;
        Cres3 = OldReference;
        SelectVarCount = AllTargets;
        MockDatabase = AcceptEncoding;
        ShortInlineVar = AdjustTime;
        Objects = IsFailed;
        SuperClassMap = DateOfBirth;
    }
}
