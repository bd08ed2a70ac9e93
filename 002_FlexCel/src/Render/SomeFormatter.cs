/*
 * Three-member render enumeration with values zero, one and two.
 */
namespace FlexCel.Render
{
    internal enum SomeFormatter
    {
        Pack1 = 0,
        IndexMap = 1,
        PageDown = 2,
    }
}
