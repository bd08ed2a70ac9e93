/*
 * Stores a zoom percentage as a numerator at offset 0 and a denominator at offset 2 of the record
 * data. The short constructor builds record 20 * 8 = 160 with a 4-byte payload.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class DateTimeHelper : Scanline
    {
        internal DateTimeHelper(int aRecordId, byte[] aData, ReaderChoice aReader)
            : base(aRecordId, aData, aReader)
        {
        }



        internal DateTimeHelper(int aZoom)
            : base(20 * 8, new byte[4], null)
        {
            Zoom = aZoom;
        }

        #region Properties
        internal int Zoom
        {
            get
            {
                // A zero denominator reads as 100. Otherwise the value is 100 * numerator /
                // denominator, rounded with Math.Round's default to-even rule, so 3/2 gives 150.
                if (Replace1(2) == 0)
                    return 100;
                else
                    return checked((int)Math.Round(100.0 * Replace1(0) / Replace1(2)));
            }
            set
            {
                // The value is clamped to 10..400 and stored over a fixed denominator of 100, so
                // 500 reads back as 400.
                int NewD;
                if (value < 10) NewD = 10;
                else if (value > 400) NewD = 400;
                else NewD = value;

                ArrayLong(0, NewD);
                ArrayLong(2, 100);
            }
        }

        #endregion



    }
}
