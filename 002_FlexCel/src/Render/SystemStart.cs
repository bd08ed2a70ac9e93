/*
 * Groups rendering data into one struct: two double arrays, a size, a string, two rectangles, a
 * color and two values of other types.
 */
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.Render;
using FlexCel.XlsAdapter;

namespace FlexCel.Render
{
    internal struct SystemStart
    {
        /// <summary>
        /// In a default struct value both arrays and the string start as null, so readers must
        /// check for null first.
        /// </summary>
        internal double[] RightShiftRole, ReconnInfo;
        internal FlexCel.Core.TUISize PostalCode;
        internal string Hostname;
        internal FlexCel.Core.TUIRectangle FreeDelivery, MinBackoff;
        internal FlexCel.Core.TUIColor StartColumn;
        internal NonRequest IndexDir;
        internal StringLiteral CountryLabel;
    }
}
