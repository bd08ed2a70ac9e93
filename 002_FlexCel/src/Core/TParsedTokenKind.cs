namespace FlexCel.Core
{
	/// <summary>
	/// Kinds of the tokens of a parsed formula, as the formula reader and writer of this namespace
	/// name them. Positive values are the codes the tokens have in a stored formula, with the class
	/// bits of reference, value or array cleared (see TParsedToken.HasAggregates). Negative values
	/// are tokens that only exist in memory.
	/// </summary>
	internal enum TParsedTokenKind
	{
		/// <summary>No stored token: a token that only the report's formulas hold, as the report tag a formula calls.</summary>
		None = 0,
		/// <summary>Part of a shared or array formula: points to the cell that holds it.</summary>
		SharedFormulaLink = 0x01,
		/// <summary>A cell of a what-if table.</summary>
		WhatIfTableCell = 0x02,
		/// <summary>Addition.</summary>
		Add = 0x03,
		/// <summary>Subtraction.</summary>
		Subtract = 0x04,
		/// <summary>Multiplication.</summary>
		Multiply = 0x05,
		/// <summary>Division.</summary>
		Divide = 0x06,
		/// <summary>Exponentiation.</summary>
		Power = 0x07,
		/// <summary>Concatenation.</summary>
		Concat = 0x08,
		/// <summary>Less than.</summary>
		LessThan = 0x09,
		/// <summary>Less than or equal.</summary>
		LessOrEqual = 0x0A,
		/// <summary>Equal.</summary>
		Equal = 0x0B,
		/// <summary>Greater than or equal.</summary>
		GreaterOrEqual = 0x0C,
		/// <summary>Greater than.</summary>
		GreaterThan = 0x0D,
		/// <summary>Not equal.</summary>
		NotEqual = 0x0E,
		/// <summary>Intersection of references.</summary>
		Intersect = 0x0F,
		/// <summary>Union of references.</summary>
		Union = 0x10,
		/// <summary>Range of references.</summary>
		Range = 0x11,
		/// <summary>Unary plus.</summary>
		UnaryPlus = 0x12,
		/// <summary>Unary minus.</summary>
		UnaryMinus = 0x13,
		/// <summary>Percent.</summary>
		Percent = 0x14,
		/// <summary>Parentheses.</summary>
		Parentheses = 0x15,
		/// <summary>Missing argument.</summary>
		MissingArg = 0x16,
		/// <summary>String constant.</summary>
		StringConst = 0x17,
		/// <summary>Attribute: whitespace, and the jumps of IF and CHOOSE.</summary>
		Attribute = 0x19,
		/// <summary>Start of a sheet (not used by current files).</summary>
		SheetStart = 0x1A,
		/// <summary>End of a sheet (not used by current files).</summary>
		SheetEnd = 0x1B,
		/// <summary>Error constant.</summary>
		ErrorConst = 0x1C,
		/// <summary>Boolean constant.</summary>
		BoolConst = 0x1D,
		/// <summary>Integer constant.</summary>
		IntConst = 0x1E,
		/// <summary>Number constant.</summary>
		NumberConst = 0x1F,
		/// <summary>Array constant.</summary>
		ArrayConst = 0x20,
		/// <summary>Function with a fixed number of arguments.</summary>
		Func = 0x21,
		/// <summary>Function with a variable number of arguments.</summary>
		FuncVar = 0x22,
		/// <summary>Defined name.</summary>
		Name = 0x23,
		/// <summary>Cell reference.</summary>
		CellReference = 0x24,
		/// <summary>Range reference.</summary>
		RangeReference = 0x25,
		/// <summary>Start of a sub-expression whose area list follows the formula (6 bytes: 4 unused, the size of the sub-expression).</summary>
		SubExprArea = 0x26,
		/// <summary>Sub-expression that gives an error (6 bytes: the error, 3 unused, the size of the sub-expression).</summary>
		SubExprError = 0x27,
		/// <summary>Sub-expression whose area could not be worked out (6 bytes: 4 unused, the size of the sub-expression).</summary>
		SubExprNoArea = 0x28,
		/// <summary>Sub-expression that gives a reference (2 bytes: its size).</summary>
		SubExprReference = 0x29,
		/// <summary>Sub-expression of a name or shared formula that gives an area (2 bytes: its size).</summary>
		SubExprNameArea = 0x2E,
		/// <summary>Sub-expression of a name or shared formula whose area could not be worked out (2 bytes: its size).</summary>
		SubExprNameNoArea = 0x2F,
		/// <summary>Invalid cell reference.</summary>
		InvalidCellReference = 0x2A,
		/// <summary>Invalid range reference.</summary>
		InvalidRangeReference = 0x2B,
		/// <summary>Cell reference relative to the formula cell.</summary>
		RelativeCellReference = 0x2C,
		/// <summary>Range reference relative to the formula cell.</summary>
		RelativeRangeReference = 0x2D,
		/// <summary>Name of another workbook, or of an add-in function.</summary>
		ExternalName = 0x39,
		/// <summary>Cell reference with a sheet.</summary>
		CellReference3d = 0x3A,
		/// <summary>Range reference with sheets.</summary>
		RangeReference3d = 0x3B,
		/// <summary>Invalid cell reference with a sheet.</summary>
		InvalidCellReference3d = 0x3C,
		/// <summary>Invalid range reference with sheets.</summary>
		InvalidRangeReference3d = 0x3D,

		/// <summary>Structured reference to a table.</summary>
		TableReference = -1,
		/// <summary>A reference token that exists only in memory.</summary>
		MemoryReference = -2,
		/// <summary>Use of a lambda parameter.</summary>
		LambdaParamUse = -3,
		/// <summary>Definition of a lambda parameter.</summary>
		LambdaParamDef = -4,
		/// <summary>Use of a lambda parameter, second form.</summary>
		LambdaParamUse2 = -5,
		/// <summary>A reference the parser could not read, kept when errors are not thrown.</summary>
		UnreadableReference = -6,

		// The reference tokens under the names the formula walks of PixelateEffect test them by: those walks
		// move or resolve the relative form of a shared formula, whose 2-D tokens (Model11, CacheItem) are
		// the relative cell and range references.
		/// <summary>Relative cell reference (<see cref="RelativeCellReference"/>).</summary>
		CellRef = RelativeCellReference,
		/// <summary>Relative range reference (<see cref="RelativeRangeReference"/>).</summary>
		Area = RelativeRangeReference,
		/// <summary>Cell reference with a sheet (<see cref="CellReference3d"/>).</summary>
		CellRef3d = CellReference3d,
		/// <summary>Range reference with sheets (<see cref="RangeReference3d"/>).</summary>
		Area3d = RangeReference3d
	}
}
