/*
 * Pairs a user-defined function with its location; the constructor stores both exactly as given.
 */
namespace FlexCel.Core
{
    internal class LazySeq
    {
        internal TUserDefinedFunctionLocation Prepared;
        internal TUserDefinedFunction Enabled;

        internal LazySeq(TUserDefinedFunctionLocation name, TUserDefinedFunction project)
        {
            Prepared = name;
            Enabled = project;
        }
    }
}
