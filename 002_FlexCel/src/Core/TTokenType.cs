namespace FlexCel.Core
{
	/// <summary>
	/// Kind of a <see cref="TToken"/>. Each kind is held by its own class (for example
	/// <see cref="TTokenType.CellAddress"/> by <see cref="TTokenCellAddress"/>).
	/// </summary>
	public enum TTokenType
	{
		/// <summary>A token this version can't express. See <see cref="TTokenUnsupported"/>.</summary>
		Unsupported,

		/// <summary>A constant value. See <see cref="TTokenData"/>.</summary>
		Data,

		/// <summary>An array constant. See <see cref="TTokenDataArray"/>.</summary>
		DataArray,

		/// <summary>An argument left empty in a function call. See <see cref="TTokenMissingArgument"/>.</summary>
		MissingArgument,

		/// <summary>A unary or binary operator. See <see cref="TTokenOperator"/>.</summary>
		OperatorToken,

		/// <summary>A union, intersection or range operator. See <see cref="TTokenRangeOp"/>.</summary>
		RangeOp,

		/// <summary>A function call. See <see cref="TTokenFunction"/>.</summary>
		FunctionToken,

		/// <summary>Parentheses around the last expression. See <see cref="TTokenParenthesis"/>.</summary>
		Parenthesis,

		/// <summary>Old spelling of <see cref="Parenthesis"/>, kept for <see cref="TTokenParethesis"/>.</summary>
		Parethesis = Parenthesis,

		/// <summary>Spaces or line feeds. See <see cref="TTokenWhitespace"/>.</summary>
		Whitespace,

		/// <summary>A defined name. See <see cref="TTokenName"/>.</summary>
		Name,

		/// <summary>A reference to one cell. See <see cref="TTokenCellAddress"/>.</summary>
		CellAddress,

		/// <summary>A reference to a range of cells. See <see cref="TTokenCellRange"/>.</summary>
		CellRange,

		/// <summary>A cell reference relative to the cell that holds it. See <see cref="TTokenRelativeCellAddress"/>.</summary>
		RelativeCellAddress,

		/// <summary>A range reference relative to the cell that holds it. See <see cref="TTokenRelativeCellRange"/>.</summary>
		RelativeCellRange,

		/// <summary>A reference that became invalid (#REF!). See <see cref="TTokenReferenceError"/>.</summary>
		ReferenceError,

		/// <summary>A reference to a table (Table1[Column]). See <see cref="TTokenStructuredReference"/>.</summary>
		StructuredReference,

		/// <summary>The call of a lambda. See <see cref="TTokenLambdaCallName"/>.</summary>
		LambdaCallName,

		/// <summary>The use of a lambda parameter. See <see cref="TTokenLambdaParameterReference"/>.</summary>
		LambdaParameterReference,

		/// <summary>The definition of a lambda parameter. See <see cref="TTokenLambdaParameterDefinition"/>.</summary>
		LambdaParameterDefinition
	}
}
