/*
 * Caches, per column index, the font character set taken from an ExcelFile format or style, and
 * holds one pushed charset-to-Encoding pair that NextStage returns only for that same charset.
 */
#nullable disable
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class DatabaseRunner
{
	[Borrower]
	private readonly TXFIndexMap Source;

	public DatabaseRunner(TXFIndexMap core)
	{
		Source = core;
	}

    internal void TestPushEach(byte charSet, Encoding encoding)
    {
	    PushedCharSet = charSet;
	    PushedEncoding = encoding;
    }

    internal bool NextStage(byte charSet, out Encoding encoding)
    {
	    if (PushedCharSet == charSet)
	    {
		    encoding = PushedEncoding;
		    return true;
	    }
	    encoding = null;
	    return false;
    }

    /// <summary>
    /// Starts at -1, which no byte equals, so NextStage returns false until TestPushEach sets a
    /// pair.
    /// </summary>
    private int PushedCharSet = -1;

    private int[] CharSetCache;
    private Encoding PushedEncoding;

    internal byte Search1(ExcelFile xls, int colIndex)
    {
	    CharSetCache ??= new int[Source.te516ed4f6b7b483c94efded039ff261b];

	    // Out-of-range indexes return 0 and are not cached.
	    if (colIndex < 0 || colIndex >= CharSetCache.Length) return 0;

	    //It will be stored -1 indexed
	    if (CharSetCache[colIndex] > 0)
		    return checked((byte)(CharSetCache[colIndex] - 1));

	    var formatIndex = Source.GetUsedFields(colIndex, out var header);
	    var format = header ? xls.GetStyle(checked(formatIndex + 1)) : xls.GetFormat(formatIndex);

	    // For example, charset 0 is stored as 1, so a stored 0 still means not looked up yet.
	    CharSetCache[colIndex] = checked(format.Font.CharSet + 1);
	    return checked((byte)(CharSetCache[colIndex] - 1));
    }

}
