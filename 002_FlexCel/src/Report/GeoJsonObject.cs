/*
 * Names three consecutive integer values, 0 to 2, in a small enum.
 */
namespace FlexCel.Report
{
    internal enum GeoJsonObject
    {
        Openid = 0,
        ShowModuleName = 1,
        TextDocument = 2
    }
}
