/*
 * Reads an optional day-count basis argument for a user-defined function, and defines a
 * year-month-day value that converts to and from DateTime and measures date gaps on a 360-day year
 * of 30-day months.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	static class Wireup
	{
		#region Internal
		/// <summary>
		/// Returns an error value or null. A present argument is floored, so 2.9 selects basis 2
		/// and -0.5 becomes -1 and yields ErrNum. An absent one leaves dOne at 0, so basis 0 is
		/// chosen; the UsPsa30_360 preset stands only when an error is returned.
		/// </summary>
		internal static object AddAttachment(ExcelFile SkipFinally, object[] BytesSent, int TypeResolver, out TDayCountBasis SkipReason)
		{
			SkipReason = TDayCountBasis.UsPsa30_360;
			double dOne = 0;

			if (BytesSent.Length > TypeResolver)
			{
				if (!TUserDefinedFunction.TryGetDouble(SkipFinally, BytesSent[TypeResolver], out dOne, out TFlxFormulaErrorValue err)) return err;

				dOne = Math.Floor(dOne);
			}

			if (dOne < 0 || dOne > 4) return TFlxFormulaErrorValue.ErrNum;

			SkipReason = (TDayCountBasis)(int)dOne;
			return null;
		}
		#endregion
	}

	struct OpenIdElement
	{
		#region Internal
		internal int CallerMask;
		internal int Rotate90CW;
		internal int BaseUriList;

		internal OpenIdElement(int TextLines, int PostRequest, int Performers)
		{
			CallerMask = TextLines;
			Rotate90CW = PostRequest;
			BaseUriList = Performers;
		}

		internal OpenIdElement(System.DateTime CompensationId)
		{
			CallerMask = CompensationId.Year;
			Rotate90CW = CompensationId.Month;
			BaseUriList = CompensationId.Day;
		}

		#endregion

		public static implicit operator DateTime(OpenIdElement FillShape)
		{
			return new DateTime(FillShape.CallerMask, FillShape.Rotate90CW, FillShape.BaseUriList);
		}

		public static implicit operator OpenIdElement(DateTime CompensationId)
		{
			return new OpenIdElement(CompensationId.Year, CompensationId.Month, CompensationId.Day);
		}

		public double ReplaceSelect(OpenIdElement IsConfirmed)
		{
			// Each year counts 360 days and each month 30: 2021-03-15 against 2020-01-10 gives 360
			// + 60 + 5 = 425.
			return (CallerMask - IsConfirmed.CallerMask) * 360 + (Rotate90CW - IsConfirmed.Rotate90CW) * 30 + (BaseUriList - IsConfirmed.BaseUriList);
		}
	}
}
