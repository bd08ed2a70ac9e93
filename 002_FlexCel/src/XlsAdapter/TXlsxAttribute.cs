/*
 * Groups four strings into one value, and the constructor sets each field from the argument in the
 * same position.
 */
namespace FlexCel.XlsAdapter;

/// <summary>
/// As a struct, a default instance leaves all four fields null.
/// </summary>
internal struct TXlsxAttribute
{
    public string LineFeed;
    public string Child1;
    public string Declined;
    public string NetModule;

    public TXlsxAttribute(string lineFeed, string child1, string declined,
        string netModule)
    {
        LineFeed = lineFeed;
        Child1 = child1;
        Declined = declined;
        NetModule = netModule;
    }
}
