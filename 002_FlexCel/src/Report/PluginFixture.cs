/*
 * Names four consecutive integer values, 0 to 3, in one enum.
 */
namespace FlexCel.Report
{
    internal enum PluginFixture
    {
        IteratorRole = 0,
        RUNNING = 1,
        VoidMethod = 2,
        CorType = 3
    }
}
