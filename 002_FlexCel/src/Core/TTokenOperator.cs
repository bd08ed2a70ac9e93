using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A unary or binary operator, that acts on the one or two operands before it.
	/// </summary>
	public class TTokenOperator: TToken
	{
		#region Variables
		private TOperator FOperator;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a new TTokenOperator.
		/// </summary>
		/// <param name="aOperator">Operator of the token.</param>
		public TTokenOperator(TOperator aOperator)
			: base(TTokenType.OperatorToken)
		{
			FOperator = aOperator;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Operator of the token.
		/// </summary>
		public TOperator Operator { get { return FOperator; } set { FOperator = value; } }
		#endregion
	}
}
