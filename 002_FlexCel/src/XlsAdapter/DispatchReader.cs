/*
 * A ComboBoxWidget of kind 0xA0 whose two 16-bit fields store a ratio. IsGroupJoin reads back 100
 * times the first field divided by the second, and stores a clamped value over a fixed second
 * field of 100.
 */
using FlexCel.Core;
using System;

namespace FlexCel.XlsAdapter
{
    internal class DispatchReader: ComboBoxWidget
    {
        internal DispatchReader(int MaximumAge, byte[] BlobEndpoint, OptionValue IsChildContext)
            : base(MaximumAge, BlobEndpoint, IsChildContext)
        {
        }

        internal DispatchReader(int NoEncryption)
            : base(0xA0, new byte[4], null)
        {
            IsGroupJoin = NoEncryption;
        }

        internal int IsGroupJoin
        {
            get
            {
                // A zero second field reads as 100. For example, fields 3 and 4 give
                // Math.Round(75.0), which is 75.
                if (RenderZoomIn(2) == 0) return 100; else return checked ((int)Math.Round(100.0 * RenderZoomIn(0) / RenderZoomIn(2)));
            }
            set
            {
                int i = 0;
                // The value is clamped to 10..400, so 5 is stored as 10 and 500 as 400.
                if (value < 10) i = 10;
                else if (value > 400) i = 400;
                else i = value;

                VerifyFormat(0, i);
                VerifyFormat(2, 100);
            }

        }
    }
}
