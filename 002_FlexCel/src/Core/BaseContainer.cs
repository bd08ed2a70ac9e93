#if (FRAMEWORK30 || COMPACTFRAMEWORK || WPF || NETCOREAPP)
#endif
namespace FlexCel.Core
{
    internal class NameContainer
    {
        internal Client1[][] Munged;
        internal int Pos;
        internal double ClusterKey;
        internal object Name;
        internal bool RedProgram = true;
    }

    internal class Configurations : NameContainer
    {
        internal double Browser;
        internal double MemberDict;
        internal bool MetaContext = true;
    }
}
