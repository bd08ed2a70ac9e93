using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A reference operator (range, union or intersection) that acts on the two references before it.
	/// </summary>
	public class TTokenRangeOp: TToken
	{
		#region Variables
		private TRangeOp FOperator;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a new TTokenRangeOp.
		/// </summary>
		/// <param name="aOperator">Operator of the token.</param>
		public TTokenRangeOp(TRangeOp aOperator)
			: base(TTokenType.RangeOp)
		{
			FOperator = aOperator;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Operator of the token.
		/// </summary>
		public TRangeOp Operator { get { return FOperator; } set { FOperator = value; } }
		#endregion
	}
}
