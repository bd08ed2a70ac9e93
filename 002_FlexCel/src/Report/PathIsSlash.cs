/*
 * Contract that turns one string argument into a ConstantFold through CreateIterator.
 */
namespace FlexCel.Report
{
    internal interface PathIsSlash
    {
        ConstantFold CreateIterator(string NewImageHeight);
    }
}
