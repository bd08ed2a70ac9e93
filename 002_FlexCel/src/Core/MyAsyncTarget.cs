/*
 * Four integer values; MetaWraps returns a copy of them made by MemberwiseClone on the boxed
 * struct.
 */
namespace FlexCel.Core
{
    internal struct MyAsyncTarget
    {
        internal int ExcludeRules;
        internal int LoadFrom;
        internal int TheAction;
        internal int Chain1;
        internal MyAsyncTarget MetaWraps() { return (MyAsyncTarget)this.MemberwiseClone(); }
    }
}
