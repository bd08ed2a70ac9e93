using FlexCel.AddinFunctions;
using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	public class UserDefinedFunctionTests
	{
		private static object Call(TUserDefinedFunction f, params object[] parameters)
		{
			// Arguments that are no references don't need a workbook.
			return f.Evaluate(new TUdfEventArgs(null, 1, 1, 1), parameters);
		}

		[Fact]
		public void GcdAndLcmReadEveryNumberOfTheirArguments()
		{
			// Text and booleans inside arrays are skipped, as SUM skips them.
			Assert.Equal(6.0, Call(new GcdImpl(), 12.0, new object[,] { { 18.0, "x", true } }, 24.0));
			Assert.Equal(12.0, Call(new LcmImpl(), 4.0, 6.0));
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new GcdImpl(), -4.0));
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new GcdImpl(), System.Math.Pow(2, 53), 4.0));
			Assert.Equal(TFlxFormulaErrorValue.ErrDiv0, Call(new GcdImpl(), 4.0, new object[,] { { 2.0, TFlxFormulaErrorValue.ErrDiv0 } }));
		}

		[Fact]
		public void ScalarArgumentsAreReadAsNumbers()
		{
			Assert.Equal(3.0, Call(new QuotientImpl(), "7", 2.0));
			Assert.Equal(TFlxFormulaErrorValue.ErrDiv0, Call(new QuotientImpl(), true, false));
			Assert.Equal(TFlxFormulaErrorValue.ErrValue, Call(new QuotientImpl(), "abc", 1.0));
		}

		[Fact]
		public void WrongArgumentCountsAndErrorArgumentsStopTheCall()
		{
			Assert.Equal(TFlxFormulaErrorValue.ErrValue, Call(new QuotientImpl(), 7.0));
			Assert.Equal(TFlxFormulaErrorValue.ErrNA, Call(new QuotientImpl(), TFlxFormulaErrorValue.ErrNA, 2.0));
		}

		[Fact]
		public void BaseConversionsUseTenDigitTwosComplement()
		{
			Assert.Equal(100.0, Call(new Bin2DecImpl(), "1100100"));
			// A number argument is read by its digits.
			Assert.Equal(100.0, Call(new Bin2DecImpl(), 1100100.0));
			Assert.Equal(-512.0, Call(new Bin2DecImpl(), "1000000000"));
			Assert.Equal(-100.0, Call(new Hex2DecImpl(), "FFFFFFFF9C"));
			Assert.Equal("1001", Call(new Dec2BinImpl(), 9.0, 4.0));
			Assert.Equal("1110011100", Call(new Dec2BinImpl(), -100.0));
			Assert.Equal("7777777634", Call(new Dec2OctImpl(), -100.0));
			Assert.Equal("00001111", Call(new Hex2BinImpl(), "f", 8.0));
			Assert.Equal("7777777400", Call(new Hex2OctImpl(), "FFFFFFFF00"));
			Assert.Equal("40", Call(new Oct2HexImpl(), "100"));
			// Out of range, too few places, a bad digit or more than 10 digits give #NUM!.
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new Dec2BinImpl(), 512.0));
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new Dec2HexImpl(), 100.0, 1.0));
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new Bin2DecImpl(), "102"));
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new Hex2DecImpl(), "10000000000"));
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new Hex2BinImpl(), "200"));
		}

		[Fact]
		public void CouponAndDayCountFunctionsFollowTheBasis()
		{
			// Settlement 25-Jan-2011, maturity 15-Nov-2011, semiannual, actual/actual.
			object[] args = { 40568.0, 40862.0, 2.0, 1.0 };
			Assert.Equal(71.0, Call(new CoupDaysBSImpl(), args));
			Assert.Equal(181.0, Call(new CoupDaysImpl(), args));
			Assert.Equal(110.0, Call(new CoupDaysNCImpl(), args));
			Assert.Equal(40678.0, Call(new CoupNCDImpl(), args));
			Assert.Equal(2.0, Call(new CoupNumImpl(), args));
			Assert.Equal(40497.0, Call(new CoupPCDImpl(), args));
			// 30/360 (the default basis): 15-Nov to 25-Jan is 70 days of a 180-day period.
			Assert.Equal(70.0, Call(new CoupDaysBSImpl(), 40568.0, 40862.0, 2.0));
			Assert.Equal(110.0, Call(new CoupDaysNCImpl(), 40568.0, 40862.0, 2.0));
			// A maturity on the last day of a month keeps coupons on month ends: 30-Jun gives 31-Dec.
			Assert.Equal(40543.0, Call(new CoupPCDImpl(), 40558.0, 40724.0, 2.0));
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new CoupNumImpl(), 40568.0, 40862.0, 3.0));
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new CoupNumImpl(), 40862.0, 40568.0, 2.0));
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new CoupNumImpl(), 40568.0, 40862.0, 2.0, 5.0));

			// 1-Jan-2012 to 30-Jul-2012.
			Assert.Equal(0.58055556, (double)Call(new YearFracImpl(), 40909.0, 41120.0), 8);
			Assert.Equal(0.57650273, (double)Call(new YearFracImpl(), 40909.0, 41120.0, 1.0), 8);
			Assert.Equal(0.57808219, (double)Call(new YearFracImpl(), 41120.0, 40909.0, 3.0), 8);

			Assert.Equal(10.9191453, (double)Call(new DurationImpl(false), 43282.0, 54058.0, 0.08, 0.09, 2.0, 1.0), 7);
			Assert.Equal(5.73567, (double)Call(new DurationImpl(true), 39448.0, 42370.0, 0.08, 0.09, 2.0, 1.0), 5);
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new DurationImpl(false), 39448.0, 42370.0, -0.08, 0.09, 2.0, 1.0));
		}

		[Fact]
		public void WorkDaysSkipTheWeekendAndDatesMoveByMonthsAndWeeks()
		{
			// 1-Oct-2012 to 1-Mar-2013, in either order.
			Assert.Equal(110.0, Call(new NetWorkDaysImpl(false), 41183.0, 41334.0));
			Assert.Equal(-110.0, Call(new NetWorkDaysImpl(false), 41334.0, 41183.0));
			// 1-Jan-2006 to 1-Feb-2006 with Friday-Saturday, and with Wednesday-Sunday as weekend.
			Assert.Equal(24.0, Call(new NetWorkDaysImpl(true), 38718.0, 38749.0, 7.0));
			Assert.Equal(22.0, Call(new NetWorkDaysImpl(true), 38718.0, 38749.0, "0010001"));
			Assert.Equal(TFlxFormulaErrorValue.ErrValue, Call(new NetWorkDaysImpl(true), 38718.0, 38749.0, "1111111"));
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new NetWorkDaysImpl(true), 38718.0, 38749.0, 8.0));

			// 151 working days after 1-Oct-2008 is 30-Apr-2009.
			Assert.Equal(39933.0, Call(new WorkDayImpl(false), 39722.0, 151.0));
			Assert.Equal(39722.0, Call(new WorkDayImpl(false), 39933.0, -151.0));
			// From 1-Jan-2012: 90 days with Sunday as weekend, 30 with Saturday.
			Assert.Equal(41013.0, Call(new WorkDayImpl(true), 40909.0, 90.0, 11.0));
			Assert.Equal(40944.0, Call(new WorkDayImpl(true), 40909.0, 30.0, 17.0));
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new WorkDayImpl(true), 40909.0, 30.0, 0.0));

			// EOMONTH from 1-Jan-2011: 28-Feb-2011 and 31-Oct-2010.
			Assert.Equal(40602.0, Call(new EOMonthImpl(), 40544.0, 1.0));
			Assert.Equal(40482.0, Call(new EOMonthImpl(), 40544.0, -3.0));

			// 9-Mar-2012 with weeks from Sunday and from Monday; 1-Jan-2012 is ISO week 52 of 2011.
			Assert.Equal(10.0, Call(new WeekNumImpl(), 40977.0));
			Assert.Equal(11.0, Call(new WeekNumImpl(), 40977.0, 2.0));
			Assert.Equal(52.0, Call(new WeekNumImpl(), 40909.0, 21.0));
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new WeekNumImpl(), 40977.0, 3.0));
		}

		[Fact]
		public void EngineeringAndFinanceFunctionsCheckTheirArguments()
		{
			Assert.Equal(0.0, Call(new DeltaImpl(), 5.0, 4.0));
			Assert.Equal(1.0, Call(new DeltaImpl(), 0.0));
			Assert.Equal(1.0, Call(new GeStepImpl(), -4.0, -5.0));
			Assert.Equal(0.0, Call(new GeStepImpl(), -1.0));

			Assert.Equal(1.125, (double)Call(new DollarDeImpl(), 1.02, 16.0), 10);
			Assert.Equal(1.3125, (double)Call(new DollarDeImpl(), 1.1, 32.0), 10);
			Assert.Equal(1.02, (double)Call(new DollarFrImpl(), 1.125, 16.0), 10);
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new DollarDeImpl(), 1.02, -1.0));
			Assert.Equal(TFlxFormulaErrorValue.ErrDiv0, Call(new DollarFrImpl(), 1.125, 0.5));

			Assert.Equal(0.053542667, (double)Call(new EffectImpl(), 0.0525, 4.0), 9);
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new EffectImpl(), 0.0525, 0.5));

			Assert.Equal(48.0, Call(new FactDoubleImpl(), 6.0));
			Assert.Equal(105.0, Call(new FactDoubleImpl(), 7.9));
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new FactDoubleImpl(), -2.0));

			Assert.Equal(1260.0, Call(new MultinomialImpl(), 2.0, new object[,] { { 3.0, 4.0 } }));
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new MultinomialImpl(), 2.0, -1.0));

			// cos(pi/4) by its series: 1 - x^2/2! + x^4/4! - x^6/6!.
			Assert.Equal(0.707103, (double)Call(new SeriesSumImpl(), System.Math.PI / 4, 0.0, 2.0,
				new object[,] { { 1.0 }, { -1 / 2.0 }, { 1 / 24.0 }, { -1 / 720.0 } }), 6);

			double r = (double)Call(new RandBetweenImpl(), 1.5, 3.5);
			Assert.True(r == 2 || r == 3);
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new RandBetweenImpl(), 5.0, 1.0));
		}

		[Fact]
		public void XirrAndXnpvDiscountDatedCashFlows()
		{
			// Excel's example: -10000 on 1-Jan-2008, then 2750, 4250, 3250, 2750 up to 1-Apr-2009.
			object[,] values = { { -10000.0, 2750.0, 4250.0, 3250.0, 2750.0 } };
			object[,] dates = { { 39448.0, 39508.0, 39751.0, 39859.0, 39904.0 } };
			Assert.Equal(0.373362535, (double)Call(new XIRRImpl(), values, dates), 7);
			Assert.Equal(0.373362535, (double)Call(new XIRRImpl(), values, dates, 0.5), 7);
			Assert.Equal(TFlxFormulaErrorValue.ErrValue, Call(new XIRRImpl(), values));

			Assert.Equal(2086.647602, (double)Call(new XNPVImpl(), 0.09, values, dates), 6);
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new XNPVImpl(), 0.0, values, dates));
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new XNPVImpl(), 0.09, values, new object[,] { { 39448.0 } }));
		}

		[Fact]
		public void MonthsAreTruncatedAndWeeksAndWeekendsFollowTheirCodes()
		{
			// 15-Jan-2011 plus 2.9 months is 15-Mar-2011, less 2.9 months 15-Nov-2010 (EDATE reads the date system).
			TUdfEventArgs args = new TUdfEventArgs(new FlexCel.XlsAdapter.XlsFile(1, TExcelFileFormat.v2019, true), 1, 1, 1);
			Assert.Equal(40617.0, new EDateImpl().Evaluate(args, new object[] { 40558.0, 2.9 }));
			Assert.Equal(40497.0, new EDateImpl().Evaluate(args, new object[] { 40558.0, -2.9 }));
			// 1-Jan-2011 is a Saturday: Tuesday 4-Jan is in week 1 of weeks from Wednesday (13), Friday
			// 7-Jan in week 1 of weeks from Saturday (16); Friday 9-Mar-2012 is in week 10 of those.
			Assert.Equal(1.0, Call(new WeekNumImpl(), 40547.0, 13.0));
			Assert.Equal(1.0, Call(new WeekNumImpl(), 40550.0, 16.0));
			Assert.Equal(10.0, Call(new WeekNumImpl(), 40977.0, 16.0));
			// A weekend text that is no mask of seven 0s and 1s is #VALUE!, even when it reads as a number.
			Assert.Equal(TFlxFormulaErrorValue.ErrValue, Call(new NetWorkDaysImpl(true), 38718.0, 38749.0, "000001"));
			Assert.Equal(TFlxFormulaErrorValue.ErrValue, Call(new WorkDayImpl(true), 40909.0, 30.0, "1"));
		}

		[Fact]
		public void DatesGivenAsTextAreReadAsDates()
		{
			TUdfEventArgs args = new TUdfEventArgs(new FlexCel.XlsAdapter.XlsFile(1, TExcelFileFormat.v2019, true), 1, 1, 1);
			// Text is read as a date of the culture's calendar: these are Gregorian (en-US), not Um al-Qura (ar-SA) or Thai.
			CultureTests.InCulture("en-US", () =>
			{
				Assert.Equal(40589.0, new EDateImpl().Evaluate(args, new object[] { "2011-01-15", 1.0 }));
				// The documented example: 1-Jan to 1-Feb-2006, Friday-Saturday weekend, two Mondays off written as text.
				Assert.Equal(22.0, new NetWorkDaysImpl(true).Evaluate(args, new object[] { 38718.0, 38749.0, 7.0, new object[,] { { "2006/1/2", "2006/1/16" } } }));
			});
		}

		[Fact]
		public void ConvertScalesATemperatureOffsetByTheTargetPrefix()
		{
			Assert.Equal(273150.0, (double)Call(new ConvertImpl(), 0.0, "C", "mK"), 6);
			Assert.Equal(0.37315, (double)Call(new ConvertImpl(), 100.0, "C", "kK"), 10);
		}

		[Fact]
		public void XirrPairsEachFlowWithItsDayAndXnpvDiscountsToTheFirstDate()
		{
			object[,] dates = { { 40000.0, 40365.0 } };
			// A flow without a date, a date before the first, flows of one sign: #NUM!.
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new XIRRImpl(), new object[,] { { -100.0, 110.0, 5.0 } }, dates));
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new XIRRImpl(), new object[,] { { -100.0, 110.0 } }, new object[,] { { 40000.0, 39000.0 } }));
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Call(new XIRRImpl(), new object[,] { { 1.0, 2.0 } }, dates));
			// Times of day are dropped.
			Assert.Equal(0.1, (double)Call(new XIRRImpl(), new object[,] { { -100.0, 110.0 } }, new object[,] { { 40000.7, 40365.2 } }), 9);
			// A zero flow on the first date discounts the rest to that date: 110 a year later at 10% is 100.
			Assert.Equal(100.0, (double)Call(new XNPVImpl(), 0.1, new object[,] { { 0.0, 110.0 } }, dates), 9);
		}

		[Fact]
		public void YearFracOnThirtyOverThreeSixtyKeepsThe31stAfterAFebruaryEnd()
		{
			// 29-Feb to 31-Mar-2024: February's end counts as its 30th, the 31st stays (DAYS360 gives 30).
			Assert.Equal(31 / 360.0, (double)Call(new YearFracImpl(), 45351.0, 45382.0, 0.0), 12);
		}
	}
}
