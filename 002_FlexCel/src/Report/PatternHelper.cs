/*
 * Contract that gives implementers two read-only integers, Following and ViewBag.
 */
namespace FlexCel.Report
{
    internal interface PatternHelper
    {
        int Following
        {
            get;
        }
        int ViewBag
        {
            get;
        }

    }
}
