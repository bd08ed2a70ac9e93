using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Parentheses around the expression that comes before it in the list, as in (A1+B1)*2.
	/// </summary>
	public class TTokenParenthesis: TToken
	{
		#region Constructor
		/// <summary>
		/// Creates a new TTokenParenthesis.
		/// </summary>
		public TTokenParenthesis()
			: base(TTokenType.Parenthesis)
		{
		}
		#endregion
	}
}
