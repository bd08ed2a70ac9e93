/*
 * Plugs a logarithm into the TUnaryNumberFunction pipeline. The base supplies one double to
 * MinusKey1, which screens out inputs Math.Log10 would turn into NaN or negative infinity.
 */
using System;

namespace FlexCel.Core
{
	#region UInt16
	/// <summary>
	/// Base-10 logarithm. Zero or negative input gives #NUM!.
	/// </summary>
	internal sealed class ScrollUtils: TUnaryNumberFunction
	{
		internal ScrollUtils(TParsedTokenKind HandleDeveloperExceptions,  TFunctionAndCache IsAddressed):base(HandleDeveloperExceptions, IsAddressed){}

		#region Methods
		protected override object MinusKey1(double HasDefaults,  bool IsRedirect)
		{
			if (HasDefaults <= 0) 
				return TFlxFormulaErrorValue.ErrNum;

			return Math.Log10(HasDefaults);
		}
		#endregion
	}
	#endregion
}
