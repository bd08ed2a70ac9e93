using System;

namespace FlexCel.Core
{
	/// <summary>
	/// One token of a formula in reverse polish notation (operands first, then the operator or
	/// function that uses them). A formula is a <see cref="TTokenList"/> of them. The concrete kind is
	/// given by <see cref="TokenType"/> and held by the matching descendant class.
	/// </summary>
	public abstract class TToken
	{
		#region Variables
		private readonly TTokenType FTokenType;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a token of the given kind.
		/// </summary>
		protected TToken(TTokenType aTokenType)
		{
			FTokenType = aTokenType;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Kind of the token. Cast the token to the class of that kind to read its data.
		/// </summary>
		public TTokenType TokenType { get { return FTokenType; } }
		#endregion

		#region Methods
		/// <summary>
		/// Returns a copy of the token. Tokens that hold mutable data (arrays) copy it too.
		/// </summary>
		public virtual TToken Clone()
		{
			return (TToken)MemberwiseClone();
		}

		/// <summary>
		/// Returns the kind of the token and its data, for debugging.
		/// </summary>
		public override string ToString()
		{
			return FTokenType.ToString();
		}
		#endregion
	}
}
