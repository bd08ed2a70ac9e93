/*
 * Reads a chart layout record with four mode words at 18 to 24 and four doubles at 26 to 50.
 * FillNode combines all of them into a relative rectangle. TestBookmark uses only the first two
 * modes and the first two doubles.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MockQnAMaker : TChartDataRecord
	{
		internal MockQnAMaker(int p_Mark_Length, byte[] p_State, TContinueRecord p_State_Length)
			:
			base(p_Mark_Length, p_State, p_State_Length)
		{
		}

		internal bool ProcessValue()
		{
			return true;
		}

		public bool GetFakeUsers(int fp_MarkStateToLength, int fp_ElemLen, int fp_ElemType)
		{
			// Each argument is cut to 16 bits before the XOR. For example, 1, 2 and 4 give 7,
			// which must equal the 32-bit value at 12.
			return
				(
			(short)
			(
			(short)
			((short)(0
			^ (short)fp_MarkStateToLength)
			^ (short)fp_ElemLen)
			^ (short)fp_ElemType)
				==
				FlexCel.Core.ByteArrayConverter.GetInt32(RecordData, 12)
				);
		}

		internal int GetMvid()
		{
			// A nonzero word at 18, 20 or 22 forces the result 7. Otherwise bits 1 to 4 of the
			// word at 16 are returned, so 0x0A gives 5.
			if (GenericEnum(18) != 0)
			{
				return 7;
			}

			if (GenericEnum(20) != 0)
			{
				return 7;
			}

			if (GenericEnum(22) != 0)
			{
				return 7;
			}

			if (GenericEnum(22) != 0)
			{
				return 7;
			}

			return (GenericEnum(16) >> 1) & 0xF;
		}

		internal double SeriesColor => System.BitConverter.ToDouble(RecordData, 26);


		internal double IMimeTypeHandlerFactory => System.BitConverter.ToDouble(RecordData, 34);


		internal double createMimeTypeHandlerFactory => System.BitConverter.ToDouble(RecordData, 42);


		internal double CreateMimeTypeHandlerFactory => System.BitConverter.ToDouble(RecordData, 50);


		public TChartLayoutMode AddSeriesStyle => AddValues(18);


		public TChartLayoutMode AddSeriesColor => AddValues(20);


		public TChartLayoutMode AddNodeColor => AddValues(22);


		public TChartLayoutMode AddNodeStyle => AddValues(24);

		private TChartLayoutMode AddValues(int v)
		{
			// Codes 1 and 2 map to Factor and Edge, and any other code maps to Auto.
			switch (CalculateSizes(v))
			{
				case 1:
					return TChartLayoutMode.Factor;
				case 2:
					return TChartLayoutMode.Edge;
				default:
					return TChartLayoutMode.Auto;
			}
		}

		public bool Test2x1x2()
		{
			return AddSeriesStyle == 0 || AddSeriesColor == TChartLayoutMode.Auto;
		}

		public TChartRelativeRectangle TestBookmark()
		{
			// The last two modes are always Auto and the last two values always 0, whatever the
			// record holds.
			return new TChartRelativeRectangle(AddSeriesStyle, AddSeriesColor, TChartLayoutMode.Auto, TChartLayoutMode.Auto, SeriesColor, IMimeTypeHandlerFactory, 0, 0);
		}

		public TChartRelativeRectangle FillNode()
		{
			return new TChartRelativeRectangle(AddSeriesStyle, AddSeriesColor, AddNodeColor, AddNodeStyle, SeriesColor, IMimeTypeHandlerFactory, createMimeTypeHandlerFactory, CreateMimeTypeHandlerFactory);
		}
	}
}
