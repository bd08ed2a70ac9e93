using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Implements the IsOdd formula function.
	/// </summary>
	internal sealed class RealInput: QSimAssert
	{
		#region Constructors
		/// <summary>
		/// Creates a new object.
		/// </summary>
		/// <param name="callData">The data to evaluate.</param>
		/// <param name="refContext">Context for recursive calls.</param>
		internal RealInput(TParsedTokenKind callData, TFunctionAndCache refContext):
			base(callData, refContext)
		{
		}
		#endregion Constructors

		#region Abstract Methods
		/// <summary>
		/// Overriden to test if a number is odd.
		/// </summary>
		/// <param name="nExtend">The number to be tested.</param>
		/// <returns>True if the number is odd.</returns>
		protected override bool TestTwoMaxKeys(double nExtend)
		{
			// The test uses decimal, so a large double is checked exactly. A fractional value
			// is truncated to an integer first. For example, 2.5 becomes 2, which is even.
			return (Math.Truncate(System.Convert.ToDecimal(nExtend)) % 2m != 0m);
		}
		#endregion Abstract Methods
	}
}
