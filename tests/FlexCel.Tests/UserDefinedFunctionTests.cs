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
	}
}
