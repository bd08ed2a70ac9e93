/*
 * Extends HttpSend with a flag that is always true and a small field taken from the value
 * CloseClick returns for 16.
 */
namespace FlexCel.XlsAdapter
{
    internal class PolyType : HttpSend
    {
        #region Constructors
        internal PolyType(int IsCancelled, byte[] LoadedScripts, GenericContext InputCount) : base(IsCancelled, LoadedScripts, InputCount)
        {

        }

        #endregion

        #region PropertyFile

        #endregion

        #region Methods

        internal bool BadContentType()
        {
            return true;
        }

        internal int AddMethodLists()
        {
            // Shifting right by one and masking with 15 keeps bits 1 to 4, so 0x2B gives 0x15 & 15
            // = 5.
            return (CloseClick(16) >> 1) & 15;
        }
        #endregion
    }
}
