/*
 * Evaluates through the inherited IsLink, passing EffectHelper.DefaultSource in place of the
 * caller's ThingTwo argument and false as the final flag.
 */
namespace FlexCel.Core
{
    internal sealed class SimpleSource : CV_cookietype
    {
        internal SimpleSource(int SubProperty2, TComparisonToken IsPreserveSig, InstanceCache PhysicalPaths)
            : base(SubProperty2, IsPreserveSig, PhysicalPaths, 0, false, false){}

        internal override object EvalTop(FromString LastLineNumber, RouteBuilder ListName, ThingTwo ScriptArgs, MetroWindow SourceColumn, SampleSignaler IsFromFile)
        {
            return IsLink(LastLineNumber, ListName, EffectHelper.DefaultSource, SourceColumn, IsFromFile, false);
        }
    }
}
