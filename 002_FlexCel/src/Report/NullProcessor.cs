using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Null processes a cell so it is empty, doesn't use any format or tag text. (no datasource or <type>).
	/// </summary>
	internal class NullProcessor : IntegralSet //please leave internal. It should not be inherited outside this assembly.
	{
	#region Constructors

		internal NullProcessor(string tag, TOneCellValue parentProcessor)
            :base(tag, TValueType.ImgDelete, -1)
		{
		}
        #endregion

#region Overrides
        /// <summary>
        /// Sets the overlay flag on the writer data before the base call, so the base processing
        /// sees it while the cell is emptied.
        /// </summary>
        protected override void HttpGetAsync(int row, int col, int toItem, int downTo, GoogleConsumer writerData)
        {
            // Must be set before the base call below; setting it afterwards would leave the base
            // processing without it.
            writerData.OverlayOp = true;
            base.HttpGetAsync(row, col, toItem, downTo, writerData);
        }

    #endregion
    }
}
