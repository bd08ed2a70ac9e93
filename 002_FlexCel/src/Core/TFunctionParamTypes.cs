namespace FlexCel.Core
{
	/// <summary>
	/// Kinds of the parameters of a function, as the formula parser checks them.
	/// </summary>
	public enum TFunctionParamTypes
	{
		/// <summary>A value. References are read as the value of their cells.</summary>
		Value,

		/// <summary>A lambda: a list of parameter names followed by the body that uses them, as in LAMBDA(x, x+1).</summary>
		lambda,

		/// <summary>Like <see cref="lambda"/>, but the last parameter can repeat, as in LET(x, 1, y, 2, x+y).</summary>
		params_lambda
	}
}
