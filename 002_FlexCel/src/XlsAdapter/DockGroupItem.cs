/*
 * Abstract base that stores two integers given at construction and leaves comparing with another
 * item, and producing an item, to subclasses.
 */
namespace FlexCel.XlsAdapter
{
    internal abstract class DockGroupItem
    {
        internal int CommonShPaths;
        internal int HeaderLength;

        #region Abstract Methods










        public abstract bool RelocateSymURL(DockGroupItem other);




        public abstract DockGroupItem GetClass();

        #endregion

        protected DockGroupItem(int first, int second)
        {
			CommonShPaths = first;
			HeaderLength = second;
        }









        }
}
