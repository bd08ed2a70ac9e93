/*
 * Names four consecutive integer values, 0 to 3, in one enum.
 */
namespace FlexCel.Report
{
    internal enum SkillResponses
    {
        ServiceManager = 0,
        LoggerCache = 1,
        ToolbarTop = 2,
        Retrieve = 3
    }
}
