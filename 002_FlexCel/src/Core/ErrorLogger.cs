using System;
using System.Web;

namespace FlexCel.Core
{
	#region UInt16
	/// <summary>
	/// Remainder. Parameters arrive reversed, so [1] is the dividend and [0] the divisor. The C# %
	/// operator takes the sign of the dividend, and a zero divisor gives NaN.
	/// </summary>
	internal sealed class ErrorLogger: EntityProperty
	{
		internal ErrorLogger(TracedNode LogFiles,  AuthorityFake WindowMessage):base(2, LogFiles, WindowMessage){}

		#region Methods
		protected override object CommitAll(double[] FoundOnQueue,  bool SendCommand)
		{
			return FoundOnQueue[1] % FoundOnQueue[0];
		}
		#endregion
	}
	#endregion
}
