/*
 * Supports date arithmetic for financial add-in functions. StopBuilder holds a year, month and day
 * that convert implicitly to and from DateTime, and measures day differences on a 30/360 scale.
 * JsonCodec reads an optional day-count basis argument and checks that it lies in 0..4.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	struct StopBuilder
	{
		internal int BuildContent;
		internal int ActionEntries;
		internal int LogsDescr;

		internal StopBuilder(int ViewState, int ItemConverter, int FunctionToken)
		{
			BuildContent = ViewState;
			ActionEntries = ItemConverter;
			LogsDescr = FunctionToken;
		}

		internal StopBuilder(DateTime Subtract)
		{
			BuildContent = Subtract.Year;
			ActionEntries = Subtract.Month;
			LogsDescr = Subtract.Day;
		}

		public static implicit operator DateTime(StopBuilder WorkerThreads)
		{
			return new DateTime(WorkerThreads.BuildContent, WorkerThreads.ActionEntries, WorkerThreads.LogsDescr);
		}

		public static implicit operator StopBuilder(DateTime Subtract)
		{
			return new StopBuilder(Subtract.Year, Subtract.Month, Subtract.Day);
		}

		public double GDCTest1(StopBuilder PaddingTop)
		{
			// Each month counts as 30 days and each year as 360, whatever the calendar says; for
			// example 2020-03-15 minus 2019-01-10 gives 360 + 60 + 5 = 425.
			return (BuildContent - PaddingTop.BuildContent) * 360 + (ActionEntries - PaddingTop.ActionEntries) * 30 +(LogsDescr - PaddingTop.LogsDescr);
		}

	}

	static class JsonCodec
	{
		internal static object TestLessThan(ExcelFile MagicDate, object[] IncludeMdc, int RBracketToken, out TDayCountBasis RawValue)
		{
			RawValue = TDayCountBasis.UsPsa30_360;
			double z = 0.0;
			if (IncludeMdc.Length > RBracketToken)
			{
				TFlxFormulaErrorValue FmlToRaw;
				if (!TUserDefinedFunction.TryGetDouble(MagicDate, IncludeMdc[RBracketToken], out z, out FmlToRaw))
				{
					return FmlToRaw;
				}
				// Fractions are dropped, so 2.7 selects basis 2. A missing argument leaves z at 0,
				// which becomes basis 0; on any error RawValue keeps UsPsa30_360 and an error
				// value is returned instead of null.
				z = Math.Floor(z);
			}

			if (z < 0 || z > 4) return TFlxFormulaErrorValue.ErrNum;
			RawValue = (TDayCountBasis)(int)z;
			return null;

		}


	}
}
