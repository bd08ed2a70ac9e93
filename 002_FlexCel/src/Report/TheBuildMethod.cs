/*
 * Internal interface exposing two read-only integer properties for implementers to supply.
 */
namespace FlexCel.Report
{
    internal interface TheBuildMethod
    {
        int KeyUpdates
        {
            get;
        }
        int LabelToken
        {
            get;
        }
    }
}
