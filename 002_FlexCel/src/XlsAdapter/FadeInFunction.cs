/*
 * Holds a record with id 2187 for sheet view settings: a zoom value at offset 12 and three flags
 * in bits 0 to 2 of byte 14. Properties read and change the record bytes in place, so every set
 * acts on the same RecordData that is later saved. The second constructor builds a new 16-byte
 * record from the values directly.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class FadeInFunction : TXlsRecord
    {
        internal FadeInFunction(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
        {

        }

        /// <summary>
        /// Zoom uses offset 12, where the constructor stores it as a 16-bit value; the setter keeps
        /// 0 as is and clamps others to 10..400, so 5 stores 10 and 500 stores 400.
        /// </summary>
        internal int Zoom
        {
            get { return GenericEnum(12); }
            set
            {
                if (value == 0)
                {
                    IsTable(12, 0);
                    return;
                }

                if (value < 10)
                {
                    IsTable(12, 10);
                    return;
                }
                
                if (value > 400)
                {
                    IsTable(12, 400);
                    return;
                }
                
                IsTable(12, value);
            }
        }

        /// <summary>
        /// Bit 0 of byte 14.
        /// </summary>
        internal bool PageLayoutView
        {
            get { return (RecordData[14] & 0x01) != 0; }
            set
            {
                if (!value)
                {
                    // 254 is every bit but bit 0, so only this flag is cleared.
                    RecordData[14] &= 254;
                    return;
                }
                RecordData[14] |= 1;
            }
        }

        /// <summary>
        /// Bit 1 of byte 14.
        /// </summary>
        /// <summary>The ruler shows in page layout view (<see cref="RulerVisible"/>), as the xlsx writer writes showRuler.</summary>
        internal bool ShowRuler { get { return RulerVisible; } }

        /// <summary>The white space around pages shows (<see cref="WhitespaceVisible"/>), as the xlsx writer writes showWhiteSpace.</summary>
        internal bool ShowWhiteSpace { get { return WhitespaceVisible; } }

        /// <summary>
        /// Bit 1 of byte 14; ShowRuler reads through this.
        /// </summary>
        internal bool RulerVisible
        {
            get { return (RecordData[14] & 0x02) != 0; }
            set
            {
                if (!value)
                {
                    // 253 clears only bit 1.
                    RecordData[14] &= 253;
                    return;
                }
                RecordData[14] |= 2;
            }
        }

        /// <summary>
        /// Inverted sense: bit 2 of byte 14 set means the white space is hidden, so a set bit reads
        /// as false.
        /// </summary>
        internal bool WhitespaceVisible
        {
            get { return (RecordData[14] & 4) == 0; }
            set
            {
                if (value)
                {
                    // 251 clears only bit 2, which marks the white space as shown.
                    RecordData[14] &= 251;
                    return;
                }
                RecordData[14] |= 4;
            }
        }

        /// <summary>
        /// The last flag is in the hidden sense, matching the inverted bit that WhitespaceVisible
        /// reads.
        /// </summary>
        internal FadeInFunction(int zoom, bool pageLayoutView, bool rulerVisible, bool whitespaceHidden) : base(2187, new byte[16], null)
        {
            // The id is written into the first two bytes of the data as well.
            FlexCel.Core.ByteArrayConverter.SetUInt16(RecordData, 0, 2187);
            FlexCel.Core.ByteArrayConverter.SetUInt16(RecordData, 12, zoom);
            // The flags are given in bit order, bit 0 first, the same bits the properties read.
            RecordData[14] = checked((byte)FlexCel.Core.ByteArrayConverter.PackFlags(new bool[] { pageLayoutView, rulerVisible, whitespaceHidden }));
        }
    }
}
