#region Using directives

using FlexCel.Core;
#endregion 

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Pairs a TXlsxManualLayout with a VenuePage. Both are public fields and are set only by the
    /// constructor.
    /// </summary>
    internal class WithMode
    {
        #region Variables
        [BorrowerAttribute]
		public TXlsxManualLayout ReferenceStart;

        [BorrowerAttribute]
        public VenuePage StateDeleted;

        #endregion

		public WithMode(TXlsxManualLayout LastWarning, VenuePage ParseUseMaster)
        {
			this.ReferenceStart = LastWarning;
            this.StateDeleted = ParseUseMaster;
        }
    }
}
