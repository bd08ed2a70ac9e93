/*
 * Declares OpCodeNames, four sequential codes numbered 0 to 3.
 */
namespace FlexCel.Report
{
    internal enum OpCodeNames
    {
        NoCheckpoints = 0x0,
        BindingType = 0x1,
        Visual = 0x2,
        Label4 = 0x3
    }
}
