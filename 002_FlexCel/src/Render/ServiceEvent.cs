/*
 * Names three consecutive integer values, 0 to 2, in a small enum.
 */
namespace FlexCel.Render
{
    internal enum ServiceEvent
    {
        IntResult = 0,
        Pipelines = 1,
        ConfirmCreate = 2,
    }
}
