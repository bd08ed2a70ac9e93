/*
 * Checks the lookup helpers for formula text. It covers token strings and characters, error
 * literals in both directions, and how numbers are written and parsed.
 */
using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	public class TFormulaMessagesTests
	{
		[Fact]
		public void TokensComeFromTheFormulaTable()
		{
			Assert.Equal("TRUE", TFormulaMessages.TokenString(TFormulaToken.fmTrue));
			Assert.Equal("<>", TFormulaMessages.TokenString(TFormulaToken.fmNE));
			Assert.Equal('!', TFormulaMessages.TokenChar(TFormulaToken.fmExternalRef));
			// The table holds the intersection operator as an empty string; formulas write it as a space.
			Assert.Equal(" ", TFormulaMessages.TokenString(TFormulaToken.fmIntersect));
		}

		[Fact]
		public void ErrorLiteralsReadBackInAnyCase()
		{
			Assert.Equal("#DIV/0!", TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrDiv0));
			// The lowercase "#n/a" still gives ErrNA, so error literals are matched without regard
			// to case.
			Assert.Equal(TFlxFormulaErrorValue.ErrNA, TFormulaMessages.StringToErrorValue("#n/a", true));

			TFlxFormulaErrorValue err;
			Assert.True(TFormulaMessages.TryStringToErrorValue("#ref!", out err));
			Assert.Equal(TFlxFormulaErrorValue.ErrRef, err);
			// An unknown literal makes the Try form return false without throwing, while the same
			// text passed to StringToErrorValue with true throws.
			Assert.False(TFormulaMessages.TryStringToErrorValue("#FOO!", out err));
			Assert.ThrowsAny<System.Exception>(() => TFormulaMessages.StringToErrorValue("#FOO!", true));
		}

		[Fact]
		public void NumbersUseTheInvariantFormulaFormat()
		{
			// Writing must give "1.5" with a dot, and parsing that text gives 1.5 back, so the two
			// directions agree.
			Assert.Equal("1.5", TFormulaMessages.FloatToString(1.5));
			Assert.Equal(1.5, TFormulaMessages.StringToFloat("1.5"));
		}
	}
}
