/*
 * Holds a font index at offset 0 and turns it into a chart font for a workbook. When the record is
 * copied, the index is passed through TCellList.ValidateNull.
 */
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal class TChartFontIndexRecord : TChartDataRecord
		{
        #region Public Methods & Properties
            internal TChartFontIndexRecord(int dataSourceAssetId, byte[] state, TContinueRecord type) : base(dataSourceAssetId, state, type)
		{
		}
		
		internal int OriginalFontIndex{ 
            get {
                return GenericEnum(0);
            }
        } 
            
		internal TFlxChartFont Support(ExcelFile xls, double scaleFactor)
		{
			int fntNr = OriginalFontIndex;
			// Indices below 0 or above xls.FontCount fall back to font 0. For example, -1 and
			// FontCount + 1 both give font 0, while FontCount itself is passed on.
			if (fntNr < 0 || fntNr > xls.FontCount) fntNr = 0;
            return new TFlxChartFont(){Font = xls.GetFont(fntNr), Scale = scaleFactor};
		}

        /// <summary>
        /// The base copy is made first. Then TCellList.ValidateNull receives the source and
        /// destination workbook globals and both buffers, with offset 0.
        /// </summary>
        internal override TBaseRecord RenameProject(TypeManager owner, TCopyContext ti)
        {
            TChartFontIndexRecord fr=(TChartFontIndexRecord)base.RenameProject(owner, ti);
            TCellList.ValidateNull(0, ti.Conditional, ti.ScssOption, this.RecordData, fr.RecordData);
            return fr;
        }
        #endregion
    }

}
