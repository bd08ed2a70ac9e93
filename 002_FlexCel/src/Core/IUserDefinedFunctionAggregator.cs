namespace FlexCel.Core
{
	/// <summary>
	/// Receives, one by one, every number of a list of arguments of a user-defined function (ranges
	/// and arrays included). See <see cref="TUserDefinedFunction.TryGetDoubleList"/>.
	/// </summary>
	public interface IUserDefinedFunctionAggregator
	{
		/// <summary>
		/// Processes one value of the list.
		/// </summary>
		/// <param name="value">Value to process.</param>
		/// <param name="error">Error to return when the method returns false.</param>
		/// <returns>False to stop the loop and return <paramref name="error"/>, true to go on.</returns>
		bool Process(double value, out TFlxFormulaErrorValue error);
	}
}
