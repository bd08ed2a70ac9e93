/*
 * Exposes one read-only integer, SubCategory, which is the value CreateMatch returns for offset 0.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class TypeNameKey : SourceFoo
    {
        internal TypeNameKey(int Maximumspeed, byte[] IsReplicaSet, BindingInit NickNames)
            : base(Maximumspeed, IsReplicaSet, NickNames)
        {
        }

        internal int SubCategory
        {
            get { return CreateMatch(0); }
        }
    }
}
