/*
 * Exposes a data label's show flags and its separator text as read-only views over the record
 * buffer. RootDialog.Test1744 copies these values onto a label's options when such a record is
 * among its child records.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class BulkInserter : TChartDataRecord
    {

        

        #region Public methods
        internal BulkInserter(int dataSourceAssetId, byte[] state, TContinueRecord type) : base(dataSourceAssetId, state, type)
        {
        }


        /// <summary>
        /// Each flag is one bit of byte 12. A buffer of 12 bytes or fewer has no such byte, so
        /// every flag reads false. Bit 1 is this flag, bit 2 is ShowPoint, bit 4 ShowValues, bit 8
        /// ShowPercent and bit 16 ShowBubbles.
        /// </summary>
        internal bool ShowCategoryName { get {
            return (RecordData.Length > 12 && ((RecordData[12] & 1) != 0));
        }}
 
        internal bool ShowPercent {
            get {
               return (RecordData.Length > 12 && ((RecordData[12] & 8) != 0));
            }
        }
 
        internal bool ShowValues {
            get {
              return (RecordData.Length > 12 && ((RecordData[12] & 4) != 0));
            }
        }


        internal bool ShowPoint {
            get {
                return (RecordData.Length > 12 && ((RecordData[12] & 2) != 0));
            }
        }

        internal bool ShowBubbles {
            get {
                return (RecordData.Length > 12 && ((RecordData[12] & 16) != 0));
            }
        }

        /// <summary>
        /// Null when the buffer is 16 bytes or shorter. Otherwise it is the string stored from
        /// offset 14, read by TRecordStrings.GetSession, and the position it outputs is dropped.
        /// </summary>
        internal string Separator {
            get {
                if (RecordData.Length <= 16) return null;
                string b2;
                long pos;
                TRecordStrings.GetSession(true, RecordData, 14, false, 0, out b2, out pos);
                return b2;
            }
        }

       
        #endregion
    }
}
