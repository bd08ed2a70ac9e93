namespace FlexCel.Core
{
	/// <summary>
	/// The fixed pieces of formula text: literals, operators and reference punctuation. Use
	/// <see cref="TFormulaMessages.TokenString"/> to get the text of each.
	/// </summary>
	public enum TFormulaToken
	{
		/// <summary>Start of an error literal (#).</summary>
		fmErrStart,
		/// <summary>The boolean true.</summary>
		fmTrue,
		/// <summary>The boolean false.</summary>
		fmFalse,
		/// <summary>Start of a formula (=).</summary>
		fmStartFormula,
		/// <summary>Decimal separator of numbers in formulas.</summary>
		fmFormulaDecimal,
		/// <summary>Thousands separator of numbers in formulas.</summary>
		fmFormulaThousands,
		/// <summary>Separator of function arguments.</summary>
		fmFunctionSep,
		/// <summary>Union of references.</summary>
		fmUnion,
		/// <summary>Intersection of references.</summary>
		fmIntersect,
		/// <summary>Start of an array constant.</summary>
		fmOpenArray,
		/// <summary>End of an array constant.</summary>
		fmCloseArray,
		/// <summary>Opening parenthesis.</summary>
		fmOpenParen,
		/// <summary>Closing parenthesis.</summary>
		fmCloseParen,
		/// <summary>Separator of the rows of an array constant.</summary>
		fmArrayRowSep,
		/// <summary>Separator of the columns of an array constant.</summary>
		fmArrayColSep,
		/// <summary>Mark of an absolute row or column.</summary>
		fmAbsoluteRef,
		/// <summary>Separator of the two corners of a range.</summary>
		fmRangeSep,
		/// <summary>Separator between a sheet and a reference.</summary>
		fmExternalRef,
		/// <summary>Start of the name of another workbook.</summary>
		fmWorkbookOpen,
		/// <summary>End of the name of another workbook.</summary>
		fmWorkbookClose,
		/// <summary>Name of the TABLE function of data tables.</summary>
		fmTableText,
		/// <summary>Addition and unary plus.</summary>
		fmPlus,
		/// <summary>Subtraction and unary minus.</summary>
		fmMinus,
		/// <summary>Multiplication.</summary>
		fmMul,
		/// <summary>Division.</summary>
		fmDiv,
		/// <summary>Exponentiation.</summary>
		fmPower,
		/// <summary>Percent.</summary>
		fmPercent,
		/// <summary>Delimiter of strings.</summary>
		fmStr,
		/// <summary>Concatenation of strings.</summary>
		fmAnd,
		/// <summary>Less than.</summary>
		fmLT,
		/// <summary>Less than or equal.</summary>
		fmLE,
		/// <summary>Equal.</summary>
		fmEQ,
		/// <summary>Greater than or equal.</summary>
		fmGE,
		/// <summary>Greater than.</summary>
		fmGT,
		/// <summary>Not equal.</summary>
		fmNE,
		/// <summary>Delimiter of sheet names with spaces or other special characters.</summary>
		fmSingleQuote,
		/// <summary>Row mark of R1C1 references.</summary>
		fmR1C1_R,
		/// <summary>Column mark of R1C1 references.</summary>
		fmR1C1_C,
		/// <summary>Start of a relative offset in R1C1 references.</summary>
		fmR1C1RelativeRefStart,
		/// <summary>End of a relative offset in R1C1 references.</summary>
		fmR1C1RelativeRefEnd
	}
}
