/*
 * Wraps a record whose only exposed value, seqnumValue, is read by GenericEnum at byte offset 0.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class JsonArray : TChartDataRecord
		{
        #region Public methods & Properties

        internal JsonArray(int dataSourceAssetId, byte[] state, TContinueRecord type) : base(dataSourceAssetId, state, type)
		{
		}

            internal int seqnumValue {
                get {
                    return GenericEnum(0);
                }
            }

		#endregion
	}
}
