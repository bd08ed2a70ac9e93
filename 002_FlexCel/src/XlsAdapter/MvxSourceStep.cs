using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Selection of one pane in a sheet.
	/// </summary>
    internal class MvxSourceStep : ComboBoxWidget
    {
        #region Private
        internal MvxSourceStep(int Id, byte[] Data, OptionValue Options)
            : base(Id, Data, Options)
		{
		}

		/// <summary>
		/// Pane where the selection is.
		/// </summary>
		internal TPanePosition IsHoisted
		{
			get {return (TPanePosition)ConsumerId[0];}
            set
            {
                // Pane values outside 0..3 are stored as 3.
                if ((int)value < 0 || (int)value > 3) ConsumerId[0] = 3;
                else ConsumerId[0] = checked((byte)value);
            }
		}

		/// <summary>
		/// Row of the active cell.
		/// </summary>
		internal int CurrentIndent
		{
			get {return RenderZoomIn(1);}
			// Out-of-range rows are ignored and the old value stays.
			set { if (value >=0 && value <= FlxConsts.Max_Rows) VerifyFormat(1, value); }
		}

		/// <summary>
		/// Column of the active cell.
		/// </summary>
		internal int KeyToken
		{
			get {return RenderZoomIn(3);}
			// Out-of-range columns are ignored and the old value stays.
			set { if (value >=0 && value <= FlxConsts.Max_Columns) VerifyFormat(3, value); }
		}

		/// <summary>
		/// Index of the selected range that holds the active cell.
		/// </summary>
		internal int AttendeeCount
		{
			get {return RenderZoomIn(5);}
		}

		/// <summary>
		/// Selected ranges.
		/// </summary>
		internal TXlsCellRange[] PrivateGetter
		{
			get 
			{
				// Layout: a count at offset 7, then 6 bytes per range starting at 9: two 16-bit
				// rows and two 8-bit columns. Example: range 1's top row is at 15.
				TXlsCellRange[] Result = new TXlsCellRange[RenderZoomIn(7)];
				for (int r = 0; r < Result.Length; r++)
				{
					Result[r] = new TXlsCellRange(RenderZoomIn(9 + r * 6), 
                        ConsumerId[13 + r * 6], 
                        RenderZoomIn(11 + r * 6), 
                        ConsumerId[14 + r * 6]);
				}

                return Result;
			}
		}
        #endregion
    }
}
