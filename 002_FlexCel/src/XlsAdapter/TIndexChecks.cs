/*
 * Converts and validates row, column and format indexes. Some methods map a sentinel value to the
 * maximum row or column when FlxConsts.OriginalStream is false. Others clamp into 16-bit row or
 * 8-bit column ranges. The rest throw through XlsMessages when a value falls outside the range the
 * format allows.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Checks and converts row, column and format indexes.
	/// </summary>
    /// <preliminary/>
    static class TIndexChecks
	{
		// ----------------------------------------------------------------- 
        internal static int Test3Keys(int row)
		{
			// The 0xFFFF row sentinel maps to FlxConsts.Max_Rows unless OriginalStream is set; any
			// other value passes through unchanged.
			if (row == 0xFFFF && !FlxConsts.OriginalStream) return FlxConsts.Max_Rows;
			return row;
		}
		// ----------------------------------------------------------------- 
        internal static int Repeat1(int col)
		{
			if (col == 255 && !FlxConsts.OriginalStream) return FlxConsts.Max_Columns;
			return col;
		}
		// ----------------------------------------------------------------- 
        internal static void LoadGeometry(ref int value, ref int other)
		{
			// Clamps value to 0..4000, and resets other to 0 whenever clamping happens, e.g. value
			// 5000 becomes 4000 with other 0.
			if (value < 0) 
			{
				value = 0;
				other = 0;
			}

			if (value > 4000) 
			{
				value = 4000;
				other = 0;
			}
		}
		// ----------------------------------------------------------------- 
        internal static void ToLinkedList(int i)
		{
			// Valid rows are 0..65535; the message gets the 1-based row and the limit 65536.
			if (i < 0 || i > 0xffff) XlsMessages.ThrowException(XlsErr.ErrTooManyRows, checked(i + 1), 0x10000);
		}
		// ----------------------------------------------------------------- 
        internal static int SessionCulture(int row)
		{
			// Clamps instead of throwing, e.g. 70000 gives 65535 and -5 gives 0.
			if (row < 0) return 0;
			if (row > 0xFFFF) return 0xFFFF;
			return row;
		}
		// ----------------------------------------------------------------- 
        internal static int ProcessSend(int col)
		{
			if (col < 0) return 0;
			if (col > 0xFF) return 0xff;
			return col;
		}
		// ----------------------------------------------------------------- 
        internal static void BuildPartial(int dValue)
		{
			if (dValue < 0 || dValue > 0xFF) XlsMessages.ThrowException(XlsErr.ErrTooManyColumns, checked(dValue + 1), 0x100);
		}
		// ----------------------------------------------------------------- 
        internal static void TestIsPixel(int xfID)
		{
			// Format indexes must lie within 0..4050.
			if (xfID < 0 || xfID > 4050) 
				XlsMessages.ThrowException(XlsErr.ErrTooManyXFDefs);
		}
		// ----------------------------------------------------------------- 
        internal static int ApplyChanges(int num)
		{
			// The 0x0FFFFF sentinel becomes 0xFFFF; any other value must pass the row range check.
			if (num == 0x0FFFFF && !FlxConsts.OriginalStream) return 0xFFFF;
			ToLinkedList(num);
			return num;
		}
		// ----------------------------------------------------------------- 
        internal static int TryFocus(int flag)
		{
			// The 0x3FFF sentinel becomes 0xFF; any other value must pass the column range check.
			if (flag == 0x3FFF && !FlxConsts.OriginalStream) return 0xFF;
			BuildPartial(flag);
			return flag;
		}
		// ----------------------------------------------------------------- 
        internal static int Substitute4(int row)
		{
			if (row >= 32767 || row < -32768) 
				XlsMessages.ThrowException(XlsErr.ErrTooManyRows, row, 0x10000);
			// Allowed range is -32768..32766; the ushort cast maps negatives to 16-bit unsigned
			// values, so -1 becomes 65535.
			row = (int)(ushort)row;
			return row;
		}
		// ----------------------------------------------------------------- 
        internal static int GetLockObject(int col)
		{
			if (col >= 127 || col < -128) 
				XlsMessages.ThrowException(XlsErr.ErrTooManyColumns, col, 0x100);
			// Allowed range is -128..126; the byte cast maps -1 to 255.
			col = (int)(byte)col;
			return col;
		}
		// ----------------------------------------------------------------- 
	}
}
