/*
 * Reads an error bar chart record: byte 0 gives both the direction and the side drawn, byte 1 the
 * error type, byte 2 whether it is enabled, and the double at 4 the amount.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;


namespace FlexCel.XlsAdapter
{
	internal class TErrorBarRecord : TChartDataRecord
	{
		internal TErrorBarRecord(int maxStack, byte[] expressionArray, TContinueRecord table)
			: base(maxStack, expressionArray, table)
		{
		}

		public TChartErrorBarDirection WaEdit
		{
			get
			{
				// Codes 1 and 2 are horizontal; every other code is vertical.
				switch(RecordData[0])
				{
					case 1:
					case 2:
						return TChartErrorBarDirection.Horizontal;
					default:
						return TChartErrorBarDirection.Vertical;
				}
			}
		}
		public TChartErrorBarErrorType Result
		{
			get
			{
				return (TChartErrorBarErrorType)RecordData[1];
			}
		}
		public bool IsEnabled
		{
			get
			{
				return RecordData[2] != 0;
			} 
		}

        public double IntegerPromote
		{
			get
			{
	            // BitConverter reads the 8 bytes in the machine's byte order.
	            return BitConverter.ToDouble(RecordData, 4);
			}
		}

		public TChartErrorBarBarType FromKeyExpression
		{
			get
			{
                // Example: code 3 gives Plus, and through WaEdit Vertical; code 2 gives Minus and
                // Horizontal; 0, or any code above 4, gives None.
                return RecordData[0] switch
                {
                    1 or 3 => TChartErrorBarBarType.Plus,
                    2 or 4 => TChartErrorBarBarType.Minus,
                    _ => TChartErrorBarBarType.None
                };
            }
		}

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal TChartErrorBarDirection kff12acca60334904b525f533b8846ce3 { get { return WaEdit; } }
		internal TChartErrorBarBarType yec35a2aca81c4a10a57badd615d8f519 { get { return FromKeyExpression; } }
		internal TChartErrorBarErrorType rd5ae6687698a437e983617b16378881b { get { return Result; } }
		internal bool qf329d63dda774730bb05750bad613a03 { get { return IsEnabled; } }
		internal double vc39c8f32023646cbaf9dc758f5f9512e { get { return IntegerPromote; } }
		#endregion
	}
}
