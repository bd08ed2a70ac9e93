using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The call of a lambda: the lambda and its arguments are the operands before it.
	/// </summary>
	public class TTokenLambdaCallName: TToken
	{
		#region Variables
		private int FArgumentCount;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a new TTokenLambdaCallName.
		/// </summary>
		/// <param name="aArgumentCount">Number of operands of the call, counting the lambda itself.</param>
		public TTokenLambdaCallName(int aArgumentCount)
			: base(TTokenType.LambdaCallName)
		{
			FArgumentCount = aArgumentCount;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Number of operands of the call, counting the lambda itself.
		/// </summary>
		public int ArgumentCount { get { return FArgumentCount; } set { FArgumentCount = value; } }
		#endregion
	}
}
