/*
 * Holds a single text value stored from byte 2 of the record buffer. IncrementTest builds such a
 * record from a string, and BookmarksFinal reads the string back from that same offset.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
	internal class FileFormat : TChartDataRecord
		{
            #region Public methods & properties
            internal FileFormat(int dataSourceAssetId, byte[] state, TContinueRecord type) : base(dataSourceAssetId, state, type)
		{
		}

            /// <summary>
            /// The buffer is sized as w.OpenReadAsync() plus 2, so the string written at offset 2
            /// fits after two leading bytes that stay zero. The record is created with id 4109 and
            /// no continue record.
            /// </summary>
            internal static FileFormat IncrementTest(string payload)
            {
                TXlsString w = new TXlsString(TStringLengthType.OneByte, payload, (TRTFRun[])null, true);
                FileFormat tag = new FileFormat(4109, new byte[w.OpenReadAsync() + 2], null);
                w.BuildKey(tag.RecordData, 2);
                return tag;
            }

            internal string BookmarksFinal {
                get {       
                TXlsRecord record = this;
                // Offset 2 matches where IncrementTest writes, and the one-byte length type
                // matches how it writes.
                int pos = 2;
                TXlsString key=new TXlsString(TStringLengthType.OneByte, ref record, ref pos);
                    return key.OperatorsMask;
                }
            }

            /// <summary>
            /// The text, under the name the series and text formulas (TChartLinkRecord) read it by.
            /// </summary>
            internal string dd6a7cf1e2c9d44bcb85df0e81e4bb844 => BookmarksFinal;
        #endregion
        }
}
