using System;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// One page break: the row (or column) it comes after, and the first and last column (or row)
	/// it spans. The break lists keep these sorted by position.
	/// </summary>
	internal class TPageBreak: PartialClass, IComparable
	{
		#region Variables
		/// <summary>The row or column the break comes after (0 based).</summary>
		internal int HistogramInput;
		private readonly int FStart;
		private readonly int FEnd;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a break. With <paramref name="fromFile"/> the last column or row is the one an xls
		/// file gives, and the xls file's last column (255) or last row (65535) stands for the last
		/// of the sheet.
		/// </summary>
		internal TPageBreak(int position, int rangeStart, int rangeEnd, bool fromFile, bool goesAfter): base(goesAfter)
		{
			HistogramInput = position;
			FStart = rangeStart;
			FEnd = fromFile ? TIndexChecks.Test3Keys(TIndexChecks.Repeat1(rangeEnd)) : rangeEnd;
		}
		#endregion

		#region PartialClass
		internal override int Position { get { return HistogramInput; } }
		internal override int RangeStart { get { return FStart; } }
		internal override int RangeEnd { get { return FEnd; } }

		protected override int Split2()
		{
			return HistogramInput;
		}

		protected override void GetExtensions(int value)
		{
			HistogramInput = value;
		}

		/// <summary>
		/// The break as the xls file keeps it: position, first and last, 16 bits each. A last column
		/// or row past what the file can hold is written as the file's last one.
		/// </summary>
		internal override byte[] PromoteTypes()
		{
			byte[] result = new byte[DataSize];
			FlexCel.Core.ByteArrayConverter.SetUInt16(result, 0, Math.Min(HistogramInput, FlxConsts.Max_Rows97_2003));
			FlexCel.Core.ByteArrayConverter.SetUInt16(result, 2, Math.Min(FStart, FlxConsts.Max_Rows97_2003));
			int last = FEnd;
			if (last == FlxConsts.Max_Columns) last = FlxConsts.Max_Columns97_2003;
			else if (last > FlxConsts.Max_Rows97_2003) last = FlxConsts.Max_Rows97_2003;
			FlexCel.Core.ByteArrayConverter.SetUInt16(result, 4, last);
			return result;
		}
		#endregion

		/// <summary>
		/// A new break with the same values.
		/// </summary>
		internal TPageBreak InspectPackage()
		{
			return new TPageBreak(HistogramInput, FStart, FEnd, false, BlendColor);
		}

		/// <summary>
		/// Orders breaks by position.
		/// </summary>
		public int CompareTo(object obj)
		{
			TPageBreak other = obj as TPageBreak;
			if (other == null) return 1;
			return HistogramInput.CompareTo(other.HistogramInput);
		}
	}
}
