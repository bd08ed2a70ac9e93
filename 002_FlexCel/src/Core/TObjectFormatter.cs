/*
 * String helpers for UTF-16 text and single-byte text. FakePolicy2 adjusts cut lengths so they
 * don't split a surrogate pair and picks a break point at whitespace. It maps code points to
 * single bytes and back, using 32-entry tables for bytes 128–159, and builds strings from code
 * points, giving "?" for invalid ones. LessServices bundles an evaluation state with an evaluation
 * id.
 */
using System;

namespace FlexCel.Core
{
#pragma warning disable 1591

internal static class FakePolicy2
{
    /// <summary>
    /// When the last character inside the cut, at anchor + nCatch - 1, begins a surrogate pair, the
    /// length shrinks by one so the pair is not split. For example, anchor 0, nCatch 4 and a high
    /// surrogate at 3 give 3.
    /// </summary>
    public static void Unindent(string Jam, int anchor, ref int nCatch)
    {
        int InitDnsWith2 = anchor + nCatch - 1;
        if (Jam == null || InitDnsWith2 < 1 || InitDnsWith2 >= Jam.Length)
        {
            return;
        }

        if (OnInlineSingle(Jam, InitDnsWith2))
            nCatch -= 1;
    }

    /// <summary>
    /// Same check, but it grows the length by one to take in the low surrogate instead.
    /// </summary>
    public static void ThenOutputIs(string HasPermissions, int ReturnException, ref int MyField)
    {
        int SecondPos = ReturnException + MyField - 1;
        if (HasPermissions == null || SecondPos < 0 || SecondPos + 1 >= HasPermissions.Length)
        {
            return;
        }
        if (OnInlineSingle(HasPermissions, SecondPos))
        {
            MyField++;
        }
    }

    /// <summary>
    /// True when MonitorEnter falls between the two halves of a pair; it must lie after CacheValue.
    /// </summary>
    public static bool GetPageDetails(string MaxLines, int MonitorEnter, int CacheValue)
    {
        if (MaxLines == null || MonitorEnter < CacheValue + 1 || MonitorEnter >= MaxLines.Length)
        {
            return false;
        }
        return OnInlineSingle(MaxLines, MonitorEnter - 1);
    }

    /// <summary>
    /// The bounds check returns false instead of letting char.IsSurrogatePair throw.
    /// </summary>
    public static bool OnInlineSingle(string NewCommand, int AddPos)
    {
        if (AddPos < 0 || AddPos >= NewCommand.Length)
        {
            return false;
        }

        return char.IsSurrogatePair(NewCommand, AddPos);
    }


    /// <summary>
    /// When the rest of the text fits in nObject, that length is returned. Otherwise it scans back
    /// at most 500 characters for whitespace and keeps it in the result. For example, SetProperty
    /// 0, nObject 10 and a space at 6 give 7. With no whitespace, nObject is trimmed so it doesn't
    /// split a pair.
    /// </summary>
    public static int ParseValuePair(string TargetServer, int SetProperty, int ObjectValue, int nObject)
    {
        if (ObjectValue - SetProperty <= nObject) return ObjectValue - SetProperty;
        for (int i = nObject - 1; i >= Math.Max(0, nObject - 500); i--)
        {
            if (char.IsWhiteSpace(TargetServer[SetProperty + i])) return i + 1;
        }

        int db = nObject;
        Unindent(TargetServer, SetProperty, ref db);
        return db;
    }


    /// <summary>
    /// Gives the full code point for a surrogate pair, otherwise the single UTF-16 unit.
    /// </summary>
    public static int CountDown(string PathInfo, int S02)
    {
        if (char.IsSurrogatePair(PathInfo, S02))
            return char.ConvertToUtf32(PathInfo, S02);
        return PathInfo[S02];
    }

    private const byte LOG_ANY = 32;

    /// <summary>
    /// Below 32 gives false. 32–127, 160–255 and the listed higher code points give true.
    /// Everything else, including 128–159, gives false.
    /// </summary>
    public static bool ProcessOrder(int SubLink)
    {
        switch (SubLink)
        {
            case < LOG_ANY:
                return false;
            case <= 127:
            case >= 160 and <= 255:
            case 338:
            case 339:
            case 352:
            case 353:
            case 376:
            case 381:
            case 382:
            case 402:
            case 710:
            case 732:
            case 8211:
            case 8212:
            case 8216:
            case 8217:
            case 8218:
            case 8220:
            case 8221:
            case 8222:
            case 8224:
            case 8225:
            case 8226:
            case 8230:
            case 8240:
            case 8249:
            case 8250:
            case 8364:
            case 8482:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Listed code points map to bytes 128–159. 127, 129, 141, 143, 144 and 157 become 32, and any
    /// other value below 32 or above 255 also becomes 32. Remaining values are cast directly: 8364
    /// gives 128, 65 gives 65 and 20013 gives 32.
    /// </summary>
    public static byte SkipAndTake(int FindTest)
    {
        switch (FindTest)
        {
            case 127:
                return 32;
            case 8364:
                return 128;
            case 129:
                return 32;
            case 8218:
                return 130;
            case 402:
                return 131;
            case 8222:
                return 132;
            case 8230:
                return 133;
            case 8224:
                return 134;
            case 8225:
                return 135;
            case 710:
                return 136;
            case 8240:
                return 137;
            case 352:
                return 138;
            case 8249:
                return 139;
            case 338:
                return 140;
            case 141:
                return 32;
            case 381:
                return 142;
            case 143:
                return 32;
            case 144:
                return 32;
            case 8216:
                return 145;
            case 8217:
                return 146;
            case 8220:
                return 147;
            case 8221:
                return 148;
            case 8226:
                return 149;
            case 8211:
                return 150;
            case 8212:
                return 151;
            case 732:
                return 152;
            case 8482:
                return 153;
            case 353:
                return 154;
            case 8250:
                return 155;
            case 339:
                return 156;
            case 157:
                return 32;
            case 382:
                return 158;
            case 376:
                return 159;
        }

        if (FindTest is < LOG_ANY or > 255) return LOG_ANY;
        return (byte)FindTest;
    }

    /// <summary>
    /// Works per UTF-16 unit, so each half of a surrogate pair is above 255 and becomes 32.
    /// </summary>
    public static byte[] ToIPEndPoint(string DeviceId, int SubProject, int IsDryRun)
    {
        byte[] inherit = new byte[IsDryRun];
        for (int i = SubProject; i < SubProject + IsDryRun; i++)
        {
            int c = DeviceId[i];
            inherit[i - SubProject] = SkipAndTake(c);
        }

        return inherit;
    }

    #region Convert ANSI to Unicode
    /// <summary>
    /// Entry i holds the code point for byte 128 + i.
    /// </summary>
    static readonly int[] ColumnWidths = new[]{0x20ac, 0x0081, 0x201a, 0x0192, 0x201e, 0x2026, 0x2020, 0x2021, 0x02c6, 0x2030, 0x0160, 0x2039, 0x0152, 0x008d, 0x017d, 0x008f, 0x0090, 0x2018, 0x2019, 0x201c, 0x201d, 0x2022, 0x2013, 0x2014, 0x02dc, 0x2122, 0x0161, 0x203a, 0x0153, 0x009d, 0x017e, 0x0178};

    public static char DequeueAsync(byte HasGet)
    {
        // Only bytes 128–159 go through the table; every other byte is returned as its own value.
        if (HasGet >= 128 && HasGet - 128 < ColumnWidths.Length)
            return (char)ColumnWidths[HasGet - 128];
        return (char)HasGet;
    }
    #endregion Convert ANSI to Unicode


    #region Convert ANSI to printable Unicode
    /// <summary>
    /// Same layout as ColumnWidths, but some slots hold 0x0020 instead.
    /// </summary>
    static readonly int[] Remote = new[]{0x20ac, 0x0020, 0x201a, 0x0192, 0x201e, 0x2026, 0x2020, 0x2021, 0x02c6, 0x2030, 0x0160, 0x2039, 0x0152, 0x0020, 0x017d, 0x0020, 0x0020, 0x2018, 0x2019, 0x201c, 0x201d, 0x2022, 0x2013, 0x2014, 0x02dc, 0x2122, 0x0161, 0x203a, 0x0153, 0x0020, 0x017e, 0x0178};

    public static char NodeAt(byte HasGet)
    {
        // Bytes below 32 become 31.
        if (HasGet < 32)
            return (char)31;
        if (HasGet >= 128 && HasGet - 128 < Remote.Length)
        {
            return (char)Remote[HasGet - 128];
        }
        return (char)HasGet;
    }
    #endregion Convert ANSI to printable Unicode

    private const int MaxCodePoint = 0x10FFFF;
    internal const int EventStream = 0xD800;
    internal const int PostLiteral = 0xDC00;
    internal const int LineNumberSize = 0xDFFF;
    internal static string AssertPoint(int getInOut)
    {
        // Negative values, values above the maximum and lone surrogate values cannot be encoded,
        // so "?" is returned. Code points above 0xFFFF give a two-character string.
        if ((getInOut is < 0 or > MaxCodePoint) ||
            (getInOut is >= EventStream and <= LineNumberSize))
            return "?";
        return char.ConvertFromUtf32(getInOut);
    }
}

internal struct LessServices
{
    public TEvalState TryCatch;
    public TEvaluationId Client;

    public LessServices(TEvalState AllDayLower, TEvaluationId FilePattern)
    {
        TryCatch = AllDayLower;
        Client = FilePattern;
    }
}

#pragma warning restore 1591
}
