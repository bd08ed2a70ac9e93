/*
 * Supplies a render helper whose chart rectangle is fixed when it is built:
 * CalculateChartRectangle returns it whatever cell range, page bounds or anchor it is given, and
 * BuildFrame does nothing.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Pdf;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;

namespace FlexCel.Render
{
    internal class FileInfoHelper : TFlxRenderHelper
    {
        private TUIRectangle rChartRect;

        /// <summary>
        /// The rect will be multiplied by scalingFactor.
        /// </summary>
        public FileInfoHelper(TUIRectangle InitialPageBounds, double scalingFactor)
        {
            if (scalingFactor == 1)
            {
                this.rChartRect = InitialPageBounds;
                return;
            }
            
			// Only the width and height are scaled, and X and Y keep their values, so a 100x50
			// rectangle with a factor of 2 becomes 200x100 at the same origin.
			rChartRect = new TUIRectangle(InitialPageBounds.X, InitialPageBounds.Y, InitialPageBounds.Width * scalingFactor,
				InitialPageBounds.Height * scalingFactor);
        }

        public override TUIRectangle CalculateChartRectangle(TXlsCellRange cellRange, TUIRectangle pageBounds, TClientAnchor os)
        {
            return this.rChartRect;
        }

        public override void BuildFrame(int maxRows, int maxCols, TFlxFormat maxFormat, FlxRenderStatus renderStatus, ref TUIRectangle frame, ref TUIRectangle maxRect)
        {
        }
    }
}
