/*
 * Declares TrackWrapper, a contract of two read-only int properties.
 */
namespace FlexCel.Report
{
    internal interface TrackWrapper
    {
        int TextBox { get; }
        int SetType { get; }
    }
}
