/*
 * Keeps only the hidden bit of byte 16, clears the rest of the first 18 bytes, then exposes that
 * bit and a count read at offset 18.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MyBehavior : TChartDataRecord
		{
        #region Public methods & properties

				internal MyBehavior(int dataSourceAssetId, byte[] state, TContinueRecord type) : base(dataSourceAssetId, state, type)
		{
			int cPos = 0;
			// Clearing happens on the passed buffer before any property is read, so Hidden can
			// only ever see bit 0 of byte 16.
			for (int i = 0; i < 16; i++) RecordData[cPos++] = (byte)0;
			RecordData[16] &= 1;//Hidden
			for (int i = 17; i < 18; i++) RecordData[i] = (byte)0;
		}

            /// <summary>
            /// True if row hidden, false otherwise.
            /// </summary>
		internal bool Hidden { 
            get {
                return ((GenericEnum(16) & 1) == 1);
            }
        }

            internal int FragmentCount {
                get {
                    return GenericEnum(18);
                }
            }
        #endregion
    }
}
