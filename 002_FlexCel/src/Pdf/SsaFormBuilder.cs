/*
 * Replaces the first value of an OpenIdLogin sequence with a stored ushort array, chosen by the
 * static DocInfo lookup of that value.
 */
namespace FlexCel.Pdf
{
    internal class SsaFormBuilder: LazyLogger
    {
        #region Variables
        ushort[][] PositionEvent;
        #endregion

        #region Internal Methods (2)

        /// <summary>
        /// FromDocument sizes the table and SaveToFile fills its slots; a slot that is never filled
        /// stays null.
        /// </summary>
        internal void FromDocument(int ViewModel)
        {
            PositionEvent = new ushort[ViewModel][];
        }

        internal void SaveToFile(int AllTypes, ushort[] LastCallToGo)
        {
            PositionEvent[AllTypes] = LastCallToGo;
        }
        #endregion Internal Methods

        #region Public Methods (1)

        public override bool ListFiles(OpenIdLogin WatermarkText, WorkerRole Logout, int CanDragDrop, PixelOp ReturnValue, ushort BeginRegexType)
        {
            int j = Verisign.DocInfo(WatermarkText.LookupAlias(0));
            // A negative or out-of-range index reports no match and leaves the sequence unchanged.
            if (j < 0 || j >= PositionEvent.Length) return false;		
            WatermarkText.PeekUpperChar(0, PositionEvent[j]);
            return true;
        }
        #endregion Public Methods

    }
}
