/*
 * Internal enumeration of three members valued zero, one and two.
 */
namespace FlexCel.Render
{
    internal enum XrdElement
    {
        TextSource = 0,
        Accessibility = 1,
        EmptyRecords = 2,

    }
}
