/*
 * Holds four font-unit values and writes them out, scaled to a 1000-unit em, as a space-separated
 * string.
 */
using FlexCel.Core;
using System.Globalization;

 namespace FlexCel.Pdf
{
    /// <summary>
    /// This struct holds a rectangle in font units.
    /// </summary>
    internal struct GoogleGraph
    {
        #region Variables
        internal int BytesRead;
        internal int FStatement;
        internal int LineTop; 
        internal int Expected;
        #endregion

        #region Public Methods
        internal GoogleGraph(int charWidth, int charHeight, int xMin, int xMax)
        {
            BytesRead = charWidth;
            LineTop = xMin;
            FStatement = charHeight;
            Expected = xMax;
        }
        #endregion

        /// <summary>
        /// Each value is multiplied by 1000, divided by unitsPerEm and truncated toward zero, in
        /// the order BytesRead, FStatement, LineTop, Expected. Example with unitsPerEm 2048: 1024
        /// gives 500 and -100 gives -48.
        /// </summary>
        internal string GetParamProps(int unitsPerEm)
        {
            return
            ((int)(BytesRead * 1000.0 /unitsPerEm)).ToString(CultureInfo.InvariantCulture) + " " +
            ((int)(FStatement * 1000.0/unitsPerEm)).ToString(CultureInfo.InvariantCulture) + " " +
            ((int)(LineTop * 1000.0/unitsPerEm)).ToString(CultureInfo.InvariantCulture) + " " +
            ((int)(Expected * 1000.0/unitsPerEm)).ToString(CultureInfo.InvariantCulture);
        }
    }
}
