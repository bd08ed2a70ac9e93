namespace FlexCel.Render
{
    internal class Backreference
    {
		internal MyController RaiseEvent;
		internal int TheTracedNode;

        /// <summary>
        /// Stores the given controller and node index as passed, with no checks.
        /// </summary>
        internal Backreference(MyController SpaManiPedi, int CartSuppliers)
        {
            RaiseEvent = SpaManiPedi;
            TheTracedNode = CartSuppliers;
        }
    }
}
