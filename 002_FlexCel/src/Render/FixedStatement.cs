/*
 * Three render choices numbered 0 to 2; OptOut is the default.
 */
namespace FlexCel.Render
{
    internal enum FixedStatement
    {
        OptOut = 0,
        Stepper = 1,
        ColumnExpires = 2
    }
}
