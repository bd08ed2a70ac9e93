/*
 * Holds a fixed 26-byte record in a byte array and exposes its fields as typed properties, each
 * reading or writing through FormattingMode helpers at a fixed offset. Use Extract to create one,
 * because a default DockFrame has a null buffer and any property would fail. Copies of the struct
 * share the same array, so a set through one copy is visible through the others.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{   
	internal struct DockFrame
	{
        /// <summary>
        /// Sum of the field widths: five UInt16, three UInt32 and two more UInt16, giving 26 bytes.
        /// The offsets used by the properties (0 to 24) rely on this layout.
        /// </summary>
        public const int Assets = 2 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 2 + 2;

        /// <summary>
        /// Raw record bytes that every property reads and writes in place.
        /// </summary>
        public byte[] NoContent204;

        /// <summary>
        /// Allocates a zeroed buffer of Assets bytes, so every field starts at 0.
        /// </summary>
        public static DockFrame Extract()
        {
            return new DockFrame() {NoContent204 = new byte[Assets]};
        }

        public UInt16 AddMethod
        {
            get 
            {
                return (UInt16)FormattingMode.RotateRight(NoContent204, 0);
            }
            set 
            {
                FormattingMode.WriteVersion(NoContent204, 0, (UInt16)value);
            }
        }

        public UInt16 Capped
        {
            get 
            {
                return (UInt16)FormattingMode.RotateRight(NoContent204, 2);
            }
            set 
            {
                FormattingMode.WriteVersion(NoContent204, 2, (UInt16)value);
            }
        }

        public UInt16 XrdsAutoAnswer
        {
            get 
            {
                return (UInt16)FormattingMode.RotateRight(NoContent204, 4);
            }
            set 
            {
                FormattingMode.WriteVersion(NoContent204, 4, (UInt16)value);
            }
        }

        public UInt16 AsInt64
        {
            get 
            {
                return (UInt16)FormattingMode.RotateRight(NoContent204, 6);
            }
            set 
            {
                FormattingMode.WriteVersion(NoContent204, 6, (UInt16)value);
            }
        }

        public UInt16 InlineResults
        {
            get 
            {
                return (UInt16)FormattingMode.RotateRight(NoContent204, 8);
            }
            set 
            {
                FormattingMode.WriteVersion(NoContent204, 8, (UInt16)value);
            }
        }

        /// <summary>
        /// The first 32-bit field comes after five 16-bit ones, at offset 10 = 5 × 2.
        /// </summary>
        public UInt32 FillShape
        {
            get 
            {
                return (UInt32)FormattingMode.EvaluateAs(NoContent204, 10);
            }
            set 
            {
                FormattingMode.AddRoute(NoContent204, 10, (UInt32)value);
            }
        }

        public UInt32 YOffset
        {
            get 
            {
                return (UInt32)FormattingMode.EvaluateAs(NoContent204, 14);
            }
            set 
            {
                FormattingMode.AddRoute(NoContent204, 14, (UInt32)value);
            }
        }

        public UInt32 DefaultSize
        {
            get 
            {
                return (UInt32)FormattingMode.EvaluateAs(NoContent204, 18);
            }
            set 
            {
                FormattingMode.AddRoute(NoContent204, 18, (UInt32)value);
            }
        }

        /// <summary>
        /// After the three 32-bit fields at 10, 14 and 18, the 16-bit fields resume at 22.
        /// </summary>
        public UInt16 PageCount
        {
            get 
            {
                return (UInt16)FormattingMode.RotateRight(NoContent204, 22);
            }
            set 
            {
                FormattingMode.WriteVersion(NoContent204, 22, (UInt16)value);
            }
        }

        public UInt16 NumberToTake
        {
            get 
            {
                return (UInt16)FormattingMode.RotateRight(NoContent204, 24);
            }
            set 
            {
                FormattingMode.WriteVersion(NoContent204, 24, (UInt16)value);
            }
        }
	}
}
