using System;
using System.Web;

namespace FlexCel.Core
{
	#region UInt16
	/// <summary>
	/// Remainder. Parameters arrive reversed, so [1] is the dividend and [0] the divisor. The result
	/// takes the sign of the divisor (n - d*INT(n/d)), and a zero divisor gives #DIV/0!.
	/// </summary>
	internal sealed class ErrorLogger: EntityProperty
	{
		internal ErrorLogger(TParsedTokenKind LogFiles,  TFunctionAndCache WindowMessage):base(2, LogFiles, WindowMessage){}

		#region Methods
		protected override object CommitAll(double[] FoundOnQueue,  bool SendCommand)
		{
			if (FoundOnQueue[0] == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return FoundOnQueue[1] - FoundOnQueue[0] * Math.Floor(FoundOnQueue[1] / FoundOnQueue[0]);
		}
		#endregion
	}
	#endregion
}
