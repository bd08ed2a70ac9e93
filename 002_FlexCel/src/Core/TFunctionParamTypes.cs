namespace FlexCel.Core
{
	/// <summary>
	/// Ids of the functions whose arguments the formula parser reads in a special way.
	/// </summary>
	internal static class TFunctionParamTypes
	{
		/// <summary>
		/// The generic entry of user-defined functions and lambda calls: any number of arguments,
		/// each read as a value.
		/// </summary>
		internal const int Value = 255;

		/// <summary>
		/// LAMBDA: every argument but the last one is the name of a parameter.
		/// </summary>
		internal const int lambda = 612;

		/// <summary>
		/// LET: names and values alternate, and the last argument is the body.
		/// </summary>
		internal const int params_lambda = 613;
	}
}
