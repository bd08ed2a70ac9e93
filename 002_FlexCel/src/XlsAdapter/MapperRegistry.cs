/*
 * Reads a chart layout record. ScrollTo turns four layout modes and four doubles into a relative
 * rectangle, and other methods read a flag bit and compare expected mode words.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MapperRegistry : TChartDataRecord
	{
		internal MapperRegistry(int p_Refresh_Length, byte[] p_Priority, TContinueRecord p_Update_Length)
			:
			base(p_Refresh_Length, p_Priority, p_Update_Length)
		{
		}

		internal bool BeginLoadState()
		{
			return true;
		}
		public TChartRelativeRectangle ScrollTo()
		{
			// The mode words at 26 to 32 pair with the 8-byte doubles at 34, 42, 50 and 58.
			return new TChartRelativeRectangle(State(26), State(28),State(30), State(32), System.BitConverter.ToDouble(RecordData, 34), System.BitConverter.ToDouble(RecordData, 42), System.BitConverter.ToDouble(RecordData, 50), System.BitConverter.ToDouble(RecordData, 58));
		}

		private TChartLayoutMode State(int v)
		{
			// Any code other than 1 or 2, including 0, falls back to Auto.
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

        public TChartLayoutTarget ReadCallSite()
        {
            // Only the low bit of byte 16 matters: set means Inner, clear means Outer.
            if ((RecordData[16] & 1) == 1)
                return TChartLayoutTarget.Inner;

            return TChartLayoutTarget.Outer;
        }

        public bool GetDbPathHash()
        {
            // Returns true when the 32-bit value at 26 is zero, which covers the first two mode
            // words.
            return TryPeekAnyOf(26) == 0;
        }

        public bool GetNextChunk(int p_Bugs_Length, int p_Comment_Length, int p_Link_Length, int p_AutoMark_Length)
		{
			// Returns true only when all four arguments equal the words at 18, 20, 22 and 24.
			return
				p_Bugs_Length == CalculateSizes(18)
				&&
				p_Comment_Length == CalculateSizes(20)
				&&
				p_Link_Length == CalculateSizes(22)
				&&
				p_AutoMark_Length == CalculateSizes(24);
		}
	}
}
