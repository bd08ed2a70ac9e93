/*
 * Replaces part of a text, given by a 1-based start and a length, with a new text. The four slots
 * are the old text, start, length and new text, with slot defaults of empty, 0, 0 and empty.
 */
namespace FlexCel.Core
{
	internal sealed class SigType : CSDemo
	{
		#region Constructors
		internal SigType(OAuthProvider Required, TrampolineSym IndexCounters) : base(4, Required, IndexCounters)
		{
		}
		#endregion

		#region Overrides
		internal override object TryGetType(ChangePassword BlobStorage, DoubleOps SasToken, MisfireHandler NameCache, TEvalState AuthorCountry, CodeTimer Flags64)
		{
			object[] accumCookies = new object[] { string.Empty, 0, 0, string.Empty};
			return MinusEq(BlobStorage, SasToken, AuthorCountry, Flags64, OldParameter, ref accumCookies,
				new TArrayArgKind[] { TArrayArgKind.OffParent, TArrayArgKind.TreeNodes, TArrayArgKind.TreeNodes, TArrayArgKind.OffParent}, false);
		}


		protected override object AddOrderBy(DoubleOps InitialCatalog, object[] Evaluated)
		{
			string OldText = (string)Evaluated[0];
			int Start = (int)Evaluated[1];
			int OldLen = (int)Evaluated[2];
			string NewText = (string)Evaluated[3];
			// A start of 0 or below gives #VALUE!, and so does a negative length.
			if (Start <= 0 || OldLen < 0) return TFlxFormulaErrorValue.ErrValue;

			// A start past the end keeps the whole old text, so the new text is appended. Example:
			// "abcdef", 3, 2, "XY" gives "ab" + "XY" + "ef".
			string firstPart = Start - 1 < OldText.Length ? OldText.Substring(0, Start - 1) : OldText;
			string secondPart = Start - 1 + OldLen < OldText.Length ? OldText.Substring(Start - 1 + OldLen) : string.Empty;

			return firstPart + NewText + secondPart;
		}
		#endregion
	}
}
