using Thread2 = FlexCel.XlsAdapter.Client2;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Holds only a string, an int and flags, so a memberwise clone is enough to copy it.
    /// </summary>
    internal class ResolveContext
    {
        internal string AccessKey;
		internal int CreateResource;
        internal BitVector16 SetterFn;

        internal ResolveContext Activate()
        {
            return (ResolveContext) MemberwiseClone();
        }
    }
}
