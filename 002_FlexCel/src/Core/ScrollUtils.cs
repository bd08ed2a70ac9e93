using System;

namespace FlexCel.Core
{
	#region UInt16
	/// <summary>
	/// Base-10 logarithm. Negative input gives #NUM!, while zero is passed to Log10 and gives
	/// negative infinity.
	/// </summary>
	internal sealed class ScrollUtils: PowerManagment
	{
		internal ScrollUtils(TracedNode HandleDeveloperExceptions,  AuthorityFake IsAddressed):base(HandleDeveloperExceptions, IsAddressed){}

		#region Methods
		protected override object MinusKey1(double HasDefaults,  bool IsRedirect)
		{
			if (HasDefaults < 0) 
				return TFlxFormulaErrorValue.ErrNum;

			return Math.Log10(HasDefaults);
		}
		#endregion
	}
	#endregion
}
