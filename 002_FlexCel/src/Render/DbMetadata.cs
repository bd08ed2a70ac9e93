/*
 * Scans one series' values, tracks their lowest and highest after IsMapped truncates each, by
 * mode, to a day, month start or year start, and maps each numeric value's index to its ascending
 * rank and back. HandleAsync fills that state. Before it runs, GetPosition and ReadCLIHeader
 * return their argument unchanged. The static helpers step an OLE date by days, months or years,
 * or give a fixed day count per unit.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	#region DbMetadata
	internal class DbMetadata
	{
		#region Variables
        /// <summary>
        /// Maps an original index to its rank among the numeric values, or -1 for null and
        /// non-double slots.
        /// </summary>
        int[] ObjectCreation;
        /// <summary>
        /// Maps a rank back to its original index; ranks past the count of numeric values stay -1.
        /// </summary>
        int[] FlushTimer;
        ExcelFile SearchService;

        internal double Expanded;
        internal double IsShadowing;
		#endregion

		internal DbMetadata(ExcelFile RequestGender)
		{
			this.SearchService = RequestGender;
		}

        internal bool HandleAsync(ChartSeries IsWindows, AtomicBoolean HoistedVariant, object[] StringA)
		{
			// Null input leaves the maps and range untouched, and input with no doubles leaves
			// Expanded and IsShadowing at their previous values.
			if (StringA == null) return false;
			bool onlyNumbers = true;

			System.Collections.Generic.List<LeafUQuad> sorted = new System.Collections.Generic.List<LeafUQuad>(StringA.Length);
			bool first = true;
			for (int i = 0; i < StringA.Length; i++)
			{
				if (StringA[i] == null) continue;

				if (!(StringA[i] is double)) {onlyNumbers = false; continue;}

				double conv = (double)StringA[i];
				sorted.Add(new LeafUQuad(i, conv));
				if (first)
				{
					Expanded = IsMapped(conv, HoistedVariant); 
					IsShadowing = Expanded;
					first = false;
				}
				else
				{
					double q = IsMapped(conv, HoistedVariant); 
					if (q < Expanded) Expanded = q;
					if (q > IsShadowing) IsShadowing = q;
				}
			}

			// Orders by value through LeafUQuad.CompareTo; List.Sort is not stable, so equal
			// values may take either rank.
			sorted.Sort();

			ObjectCreation = new int[StringA.Length];
			FlushTimer= new int[StringA.Length];
			// Slots with no entry hold -1, which the lookups treat as "keep the given
			// index".
			for (int i = 0; i < ObjectCreation.Length; i++) {ObjectCreation[i] = -1; FlushTimer[i] = -1;}
			// Example: values [3.0, null, 1.0] sort to (2,1.0),(0,3.0), giving FlushTimer [2,0,-1]
			// and ObjectCreation [1,-1,0], so GetPosition(0) is 2 and ReadCLIHeader(0) is 1.
			for (int i = 0; i < sorted.Count; i++)
			{
				FlushTimer[i] = sorted[i].ElseExpr;
				ObjectCreation[sorted[i].ElseExpr] = i;
			}

			return onlyNumbers;
		}

		internal int GetPosition(int InvokeAccessor)
		{
			if (FlushTimer == null) return InvokeAccessor;
			if (InvokeAccessor >= FlushTimer.Length) return InvokeAccessor;
			if (FlushTimer[InvokeAccessor]< 0) return InvokeAccessor;

			return FlushTimer[InvokeAccessor];
		}

		internal int ReadCLIHeader(int MinifyOutput)
		{
			if (ObjectCreation == null) return MinifyOutput;
			if (MinifyOutput >= ObjectCreation.Length) return MinifyOutput;
			if (ObjectCreation[MinifyOutput]< 0) return MinifyOutput;

			return ObjectCreation[MinifyOutput];
		}

		internal double FieldCount
		{
			get
			{
				return IsShadowing - Expanded;
			}
		}
		

		#region DateConversion
		internal double IsMapped(double SubMissing, AtomicBoolean IsRecurContext)
		{
			switch(IsRecurContext)
			{
				case AtomicBoolean.Pinvoke:
					// Example: 45000.75 becomes 45000; modes not listed return the value
					// unchanged.
					return Math.Floor(SubMissing);
				case AtomicBoolean.Optype:
                    // Converting with the workbook's 1904 setting both ways keeps the month start
                    // in the same serial system as the input.
                    DateTime dt = FlxDateTime.FromOADate(SubMissing, SearchService.OptionsDates1904);
                    return FlxDateTime.ToOADate(new DateTime(dt.Year, dt.Month, 1), SearchService.OptionsDates1904);
				case AtomicBoolean.Startsym:
                    DateTime dt2 = FlxDateTime.FromOADate(SubMissing, SearchService.OptionsDates1904);
                    return FlxDateTime.ToOADate(new DateTime(dt2.Year, 1, 1), SearchService.OptionsDates1904);
			}

			return SubMissing;
		}

		internal static double SegmentEquals(double LeaseId, AtomicBoolean RegexType, int BindingContext, bool MergeLayerDown)
		{
			switch(RegexType)
			{
				case AtomicBoolean.Pinvoke:
                    DateTime dt = FlxDateTime.FromOADate(LeaseId, MergeLayerDown);
                    return FlxDateTime.ToOADate(dt.AddDays(BindingContext), MergeLayerDown);
				case AtomicBoolean.Optype:
					DateTime dt1 = FlxDateTime.FromOADate(LeaseId, MergeLayerDown);
					return FlxDateTime.ToOADate(dt1.AddMonths(BindingContext), MergeLayerDown);
				case AtomicBoolean.Startsym:
                    return FlxDateTime.ToOADate(FlxDateTime.FromOADate(LeaseId, MergeLayerDown).AddYears(BindingContext), MergeLayerDown);
			}

			return LeaseId;
		}


		internal static int NoLayoutsTest(AtomicBoolean NewToken)
		{
			switch(NewToken)
			{
                case AtomicBoolean.Optype:
					return 30;
				case AtomicBoolean.Startsym:
					return 365;
				default:
					return 1;
			}
		}
		#endregion
	}
	#endregion
}
