/*
 * Classifies single-byte formula tokens and holds named integer constants. Each token class except
 * the operators occurs in three forms spaced 32 apart, such as 36, 68 and 100 for IsRef, so each
 * of those checks tests three exact values. The operator checks each test one inclusive range
 * instead.
 */
namespace FlexCel.XlsAdapter;

internal static class IconCache
{
    internal static bool IsBinaryOperator(byte token)
    {
        return token is >= 3 and <= 17;
    }
    internal static bool IsUnaryOperator(byte token)
    {
        return token is >= 18 and <= 21;
    }

    internal static bool IsFunc(byte token)
    {
        return token is 33 or 65 or 97;
    }
    internal static bool IsFuncVar(byte token)
    {
        return token is 34 or 66 or 98;
    }
    internal static bool IsArray(byte token)
    {
        return token is 32 or 64 or 96;
    }
    internal static bool IsName(byte token)
    {
        return token is 35 or 67 or 99;
    }
    internal static bool IsRef(byte token)
    {
        return token is 36 or 68 or 100;
    }
    internal static bool IsArea(byte token)
    {
        return token is 37 or 69 or 101;
    }
    internal static bool IsRefErr(byte token)
    {
        return token is 42 or 74 or 106;
    }
    internal static bool IsAreaErr(byte token)
    {
        return token is 43 or 75 or 107;
    }
    internal static bool IsRefN(byte token)
    {
        return token is 44 or 76 or 108;
    }
    internal static bool IsAreaN(byte token)
    {
        return token is 45 or 77 or 109;
    }
    internal static bool IsNameX(byte token)
    {
        return token is 57 or 89 or 121;
    }
    internal static bool IsRef3d(byte token)
    {
        return token is 58 or 90 or 122;
    }
    internal static bool IsArea3d(byte token)
    {
        return token is 59 or 91 or 123;
    }
    internal static bool IsRefErr3d(byte token)
    {
        return token is 60 or 92 or 124;
    }
    internal static bool IsAreaErr3d(byte token)
    {
        return token is 61 or 93 or 125;
    }
    /// <summary>
    /// True for any of the twelve reference-like classes. Array tokens are excluded here, which is
    /// how this differs from EmitMethods.
    /// </summary>
    internal static bool IsReference(byte token)
    {
        return
            IsName(token) ||
            IsRef(token) ||
            IsArea(token) ||
            IsRefErr(token) ||
            IsAreaErr(token) ||
            IsRefN(token) ||
            IsAreaN(token) ||
            IsNameX(token) ||
            IsRef3d(token) ||
            IsArea3d(token) ||
            IsRefErr3d(token) ||
            IsAreaErr3d(token);
    }
    /// <summary>
    /// Folds 96..125 down by 64 and 64..93 down by 32 into the 32..61 band, then tests the base
    /// values: 100 becomes 36 and passes, while 98 becomes 34 and fails. Checked case by case, it
    /// gives the same answer as IsArray or IsReference for every byte; 94, 95, 126 and 127 are not
    /// folded and return false.
    /// </summary>
    internal static bool EmitMethods(byte token)
    {
        if (token >= 96 && token <= 125)
            token = checked((byte)(token - 64));
        else if (token >= 64 && token <= 93)
            token = checked((byte)(token - 32));

        switch (token)
        {
            case 32:
            case 35:
            case 36:
            case 37:
            case 42:
            case 43:
            case 44:
            case 45:
            case 57:
            case 58:
            case 59:
            case 60:
            case 61:
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// The values 6, 2 and -2 each appear under two names, so those pairs compare equal.
    /// </summary>
    internal const int WButton = 1;
    internal const int TabPage1 = 2;
    internal const int SessionType = 22;
    internal const int StreamDelete = 23;
    internal const int WcfName = 25;
    internal const int QuotedRegEx = 26;
    internal const int D2sLookupX = 27;
    internal const int InheritDemand = 28;
    internal const int LoopLocalsVar = 29;
    internal const int MsftPersonData = 30;
    internal const int ResetUser = 31;
    internal const int FMSILModule = 38;
    internal const int OutputFile = 39;
    internal const int ClipType = 40;
    internal const int Profile = 41;
    internal const int HourOfDay = 46;
    internal const int VERSION = 47;
    internal const int AllVersion = 6;
    internal const int ProvRsaFull = 6;
    internal const int SequentialScan = 2;
    internal const int TxtPort = 2;

    internal const int AliasKeyword = -2;
    internal const int FormPost = -2;
}
