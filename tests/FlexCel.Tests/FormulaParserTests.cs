using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>
	/// The formula parser (TFormulaParser over TBaseFormulaParser) turns formula text into the tokens of a parsed formula, in
	/// reverse Polish order, each with its BIFF token id (class bits included). The classes are internal, so they are
	/// reached by name.
	/// </summary>
	public class FormulaParserTests
	{
		private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		private static readonly Assembly FlexCelAssembly = typeof(ExcelFile).Assembly;
		private static readonly Type ParserType = FlexCelAssembly.GetType("FlexCel.Core.TFormulaParser", true);
		private static readonly Type ModeType = FlexCelAssembly.GetType("FlexCel.Core.TParseErrorMode", true);
		private static readonly Type TokenType = FlexCelAssembly.GetType("FlexCel.Core.TParsedToken", true);

		/// <summary>
		/// Parses Text with no workbook, with errors raised, and gives the parsed formula's tokens. (Function calls,
		/// strings and spaces take the workbook's token cache and options, and no workbook builds yet.)
		/// </summary>
		private static List<object> Parse(string text)
		{
			object mode = Enum.GetValues(ModeType).GetValue(0);
			object parser = Activator.CreateInstance(ParserType, Any, null, new object[] { null, false, 1, true, text, mode }, null);
			try
			{
				ParserType.GetMethod("Parse", Any).Invoke(parser, null);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			var tokens = (IEnumerable)ParserType.GetMethod("GetParsedTokens", Any).Invoke(parser, null);
			return tokens.Cast<object>().ToList();
		}

		private static byte Id(object token)
		{
			return Convert.ToByte(TokenType.GetProperty("TokenKind", Any).GetValue(token));
		}

		[Fact]
		public void ParsesOperatorsByPrecedenceIntoReversePolishTokens()
		{
			// 1+2*3: the three integers (ptgInt 0x1E), then the product (ptgMul 0x05), then the sum (ptgAdd 0x03).
			Assert.Equal(new byte[] { 0x1E, 0x1E, 0x1E, 0x05, 0x03 }, Parse("=1+2*3").Select(Id).ToArray());
			// Parentheses change the order and stay as a token of their own (ptgParen 0x15).
			Assert.Equal(new byte[] { 0x1E, 0x1E, 0x03, 0x15, 0x1E, 0x05 }, Parse("=(1+2)*3").Select(Id).ToArray());
		}

		[Fact]
		public void GivesConstantsAndReferencesTheTokenClassOfTheirPlace()
		{
			// Alone or under an operator a reference is read as a value (ptgRefV 0x44, ptgAreaV 0x45); the operands of
			// an intersection (ptgIsect 0x0F) stay references (ptgRef 0x24).
			Assert.Equal(new byte[] { 0x44, 0x44, 0x03 }, Parse("=$A$1+B2").Select(Id).ToArray());
			Assert.Equal(new byte[] { 0x45 }, Parse("=A1:B2").Select(Id).ToArray());
			Assert.Equal(new byte[] { 0x24, 0x24, 0x0F }, Parse("=A1 B2").Select(Id).ToArray());
			// Unary minus (0x13) and percent (0x14) follow their operand; comparisons are tokens of their own.
			Assert.Equal(new byte[] { 0x44, 0x13 }, Parse("=-A1").Select(Id).ToArray());
			Assert.Equal(new byte[] { 0x1E, 0x14 }, Parse("=10%").Select(Id).ToArray());
			Assert.Equal(new byte[] { 0x1E, 0x1E, 0x0E }, Parse("=1<>2").Select(Id).ToArray());
			// A boolean (ptgBool 0x1D), an error (ptgErr 0x1C), a number that is no small integer (ptgNum 0x1F) and
			// an array constant (ptgArray, value class 0x40).
			Assert.Equal(new byte[] { 0x1D }, Parse("=TRUE").Select(Id).ToArray());
			Assert.Equal(new byte[] { 0x1C }, Parse("=#N/A").Select(Id).ToArray());
			Assert.Equal(new byte[] { 0x1F }, Parse("=2.5").Select(Id).ToArray());
			Assert.Equal(new byte[] { 0x40 }, Parse("={1,2;3,4}").Select(Id).ToArray());
		}

		[Fact]
		public void RejectsTextThatIsNoFormula()
		{
			Assert.ThrowsAny<FlexCelException>(() => Parse("=1+"));
			Assert.ThrowsAny<FlexCelException>(() => Parse("=(1+2"));
			Assert.ThrowsAny<FlexCelException>(() => Parse("1+2"));
		}

		[Fact]
		public void ReadsTheDefinitionOfANameAsAReferenceFormula()
		{
			// A name's definition is read without its "=" and keeps references as references (ptgArea 0x25, ptgRef
			// 0x24, a list of areas joined by ptgUnion 0x10); a name with no formula is its own range.
			MethodInfo definition = typeof(TXlsNamedRange).GetMethod("TestTryCatch", Any);
			var list = new TXlsNamedRange("Print_Titles", 1, 1, "$1:$2,$A$1");
			var tokens = ((IEnumerable)definition.Invoke(list, new object[] { null, 1 })).Cast<object>();
			Assert.Equal(new byte[] { 0x25, 0x24, 0x10 }, tokens.Select(Id).ToArray());
			var range = new TXlsNamedRange("Area", 0, 0, 2, 1, 5, 3, 0);
			tokens = ((IEnumerable)definition.Invoke(range, new object[] { null, 0 })).Cast<object>();
			Assert.Equal(new byte[] { 0x25 }, tokens.Select(Id).ToArray());
		}
	}
}
