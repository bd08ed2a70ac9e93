/*
 * Holds four integer box coordinates and formats them as one space-separated line rescaled to a
 * 1000-unit scale.
 */
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Represents the coordinates of a glyph Box, Width or other things like that.
    /// </summary>

    internal struct MongoUrl
    {
        #region Variables
        internal int FinishButton;
        internal int HostControl;
        internal int CharsLine;
        internal int CurLineEnd;
        #endregion

        #region Functions

        /// <summary>
        /// Arguments arrive as xMin, yMin, xMax, yMax, and WriteOutImages emits them in that same
        /// order.
        /// </summary>
        internal MongoUrl(int xMin, int yMin, int xMax, int yMax)
        {
            FinishButton = xMin; 
            CharsLine = xMax; 
            HostControl = yMin;
            CurLineEnd = yMax;
        }


        /// <summary>
        /// Each value is multiplied by 1000/factor and truncated toward zero, so with factor 2048 a
        /// coordinate of 1024 becomes 500 and -1 becomes 0.
        /// </summary>
        internal string WriteOutImages(int factor)
        {
            return ((int)(FinishButton * 1000.0 / factor)).ToString(System.Globalization.CultureInfo.InvariantCulture)
            + " " +
            ((int)(HostControl * 1000.0 / factor)).ToString(System.Globalization.CultureInfo.InvariantCulture)
            + " " +
            ((int)(CharsLine * 1000.0 / factor)).ToString(System.Globalization.CultureInfo.InvariantCulture)
            + " " +
            ((int)(CurLineEnd * 1000.0 / factor)).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        #endregion 
    }
}
