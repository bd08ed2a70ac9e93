using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Implements the Rand formula function.
	/// </summary>
	internal sealed class ManyRegSym: TFunctionToken
	{
		#region Fields
		/// <summary>
		/// One generator is kept per instance and reused, so repeated calls continue a single
		/// sequence instead of each call seeding a new one.
		/// </summary>
		internal readonly Random rand = new Random();
		#endregion Fields

		#region Constructors
		/// <summary>
		/// Creates a new object.
		/// </summary>
		/// <param name="config">The data to evaluate.</param>
		/// <param name="err">Context for recursive calls.</param>
		internal ManyRegSym(TParsedTokenKind config, TFunctionAndCache err):
			base(0, config, err)
		{
		}
		#endregion Constructors

		#region Methods
		/// <summary>
		/// Called when evaluating the variable to get a random number.
		/// </summary>
		/// <param name="g">A class that contains the variable values and execution context.</param>
		/// <param name="anEndpoint">Indicates the current internal row where the test is performed.</param>
		/// <param name="st">The state of the stack and other items at this point in the execution.</param>
		/// <param name="fb">Object containing data block reference and other environment settings.</param>
		/// <param name="iteratorAllowWhitespace">The object containing the current block and test.</param>
		/// <returns>A random number between 0 and 1.</returns>
		internal override object Evaluate(TParsedTokenList g, TFormulaCellContext anEndpoint, TRangeAggregator st, TEvalState fb, TEvaluationId iteratorAllowWhitespace)
		{
			// The result is in the range 0 inclusive to 1 exclusive. A new value is produced on
			// every evaluation.
			return rand.NextDouble();
		}
		#endregion Methods
	}
}
