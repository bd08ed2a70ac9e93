/*
 * Holds a string and a SpinFunction; IsRelativePath returns a shallow copy that subclasses can
 * extend.
 */
namespace FlexCel.Core
{
    internal class IntersectNode
    {
        internal string ServerLock;
        internal SpinFunction MetadataSystem;

        internal virtual IntersectNode IsRelativePath()
        {
            return (IntersectNode)MemberwiseClone();
        }
    }
}
