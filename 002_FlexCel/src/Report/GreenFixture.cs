/*
 * Five report values numbered 0 to 4, with SetterBinder last.
 */
namespace FlexCel.Report
{
    internal enum GreenFixture
    {
        IsRemote,
        OptionWidth,
        ResourceXslt,
        ThirdEvent,
        SetterBinder
    }
}
