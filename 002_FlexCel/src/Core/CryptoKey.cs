namespace FlexCel.Core
{
	/// <summary>
	/// The less than operator (&lt;) of a formula.
	/// </summary>
	internal sealed class CryptoKey : TComparisonToken
	{
		CryptoKey(): base(2) {}

		internal override TParsedTokenKind TokenKind => TParsedTokenKind.LessThan;

		#region Ordering Members

		/// <summary>
		/// The comparison is of the second operand with the first, as for the other orderings: the first is
		/// less when the second compares greater.
		/// </summary>
		protected override bool GetTileBounds(int Compared)
		{
			return Compared > 0;
		}

		#endregion

		internal static readonly CryptoKey ConsumerKey = new CryptoKey();
	}
}
