/*
 * Equality operator token of a formula: its comparison test passes only when the compared result
 * is exactly zero.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// The equal operator (=) of a formula.
	/// </summary>
	internal sealed class TEqualToken : TComparisonToken
	{
		TEqualToken(): base(2) {}

		internal override TParsedTokenKind TokenKind => TParsedTokenKind.Equal;

		#region Comparison Members

		protected override bool GetTileBounds(int Compared)
		{
			return Compared == 0;
		}

		#endregion

		/// <summary>
		/// The single instance, since the constructor is private.
		/// </summary>
		internal static readonly TEqualToken PackManager = new TEqualToken();
	}
}
