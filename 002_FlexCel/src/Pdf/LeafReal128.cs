using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Contains a bounding box, and implements a method that returns it scaled in the format expected by the PDF output.
    /// </summary>
    internal struct LeafReal128
	{
        internal int MdHideBySig;
        internal int UnlockedValue;
        internal int IsCachePublic;
        internal int DwFlags;

        internal LeafReal128(int aLeft, int aTop, int aRight, int aBottom)
        {
            MdHideBySig = aLeft;
            IsCachePublic = aRight;
            UnlockedValue = aTop;
            DwFlags = aBottom;
        }

        /// <summary>
        /// Scales each side to thousandths of the divisor and truncates toward zero. For example
        /// 500 with a divisor of 2048 gives 244. A divisor of zero gives an undefined integer
        /// conversion.
        /// </summary>
        internal string OnKeyDown(int IsDeleted)
        {
            return ((int)(MdHideBySig * 1000.0 / IsDeleted)).ToString(CultureInfo.InvariantCulture) + " " 
					+ ((int)(UnlockedValue * 1000.0 / IsDeleted)).ToString(CultureInfo.InvariantCulture) + " " 
					+ ((int)(IsCachePublic * 1000.0 / IsDeleted)).ToString(CultureInfo.InvariantCulture) + " " 
					+ ((int)(DwFlags * 1000.0 / IsDeleted)).ToString(CultureInfo.InvariantCulture);
		}
	}
}
