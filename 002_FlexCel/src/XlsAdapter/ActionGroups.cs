/*
 * Converts row, column and format-index values between the internal grid and the limits of the
 * BIFF8 file format: 65536 rows, 256 columns, and format indexes 0..4000. Unless
 * FlxConsts.BeginLine is set, the last BIFF8 row or column maps to the last internal one and back.
 * Out-of-range values are reported through InputArg.TransformUri with the 1-based position and the
 * limit.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal static class ActionGroups
    {
        internal static int FromBiff8Row(int row)
        {
            if (row == 65535 && !FlxConsts.BeginLine) return FlxConsts.Max_Rows;
            return row;
        }

        internal static int FromBiff8Col(int col)
        {
            if (col == 255 && !FlxConsts.BeginLine) return FlxConsts.Max_Columns;
            return col;
        }

        /// <summary>
        /// Clamps xf to 0..4000 and sets value to 0 whenever clamping happens.
        /// </summary>
        internal static void FixXF(ref int xf, ref int value)
        {
            if (xf < 0)
            {
                xf = 0;
                value = 0;
            }
            if (xf > 4000)
            {
                xf = 4000;
                value = 0;
            }
        }

        internal static void CheckRow(int row)
        {
            if (row < 0 || row > 65535) InputArg.TransformUri(XlsErr.ErrTooManyRows, new object[] { row + 1, 65536 });
        }

        internal static void CheckCol(int col)
        {
            if (col < 0 || col > 255) InputArg.TransformUri(XlsErr.ErrTooManyColumns, new object[] { col + 1, 256 });
        }

        internal static void CheckXF(int xf)
        {
            if (xf < 0 || xf > 4000) InputArg.TransformUri(XlsErr.ErrTooManyXFDefs, Array.Empty<object>());
        }

        internal static int ToBiff8Row(int row)
        {
            if (row == 1048575 && !FlxConsts.BeginLine) return 65535;
            CheckRow(row);
            return row;
        }

        internal static int ToBiff8Col(int col)
        {
            if (col == 16383 && !FlxConsts.BeginLine) return 255;
            CheckCol(col);
            return col;
        }

        /// <summary>
        /// Accepts offsets from -32768 to 32766 and stores them as 16-bit two's complement, so -1
        /// becomes 65535.
        /// </summary>
        internal static int RelativeRowToBiff8(int row)
        {
            if (row >= 32767 || row < -32768) InputArg.TransformUri(XlsErr.ErrTooManyRows, new object[] { row, 65536 });
            return (ushort)row;
        }

        /// <summary>
        /// Accepts offsets from -128 to 126 as one byte, so -1 becomes 255.
        /// </summary>
        internal static int RelativeColToBiff8(int col)
        {
            if (col >= 127 || col < -128) InputArg.TransformUri(XlsErr.ErrTooManyColumns, new object[] { col, 256 });
            return (byte)col;
        }
    }
}
