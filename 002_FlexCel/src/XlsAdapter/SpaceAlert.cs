using FlexCel.Pdf;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Exposes a mode value stored at offset 0.
	/// </summary>
	internal class SpaceAlert : TChartDataRecord
    {
        #region Interface
        #region Public methods & Properties
            internal SpaceAlert(
                int dataSourceAssetId, 
                byte[] state, 
                TContinueRecord type)
                : base(dataSourceAssetId, state, type)
		{
		}

            internal int Mode { 
                get {
                    return GenericEnum(0);
                }
                set {
                    IsTable(0, value);
                }
            }
		#endregion
        #endregion

		#region Names the chart reader (TChartRecords) uses
		// The AXIS record: the kind of axis at 0.

		/// <summary>The kind of axis (TAxisType: category, value or series).</summary>
		internal int AxisType { get { return Mode; } }
		#endregion
	}
}
