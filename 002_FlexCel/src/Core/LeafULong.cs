/*
 * Implements ListItems by returning the last count characters of the text, or the whole text when
 * it is no longer than the count; "Hello" with 3 gives "llo".
 */
namespace FlexCel.Core
{
	internal sealed class LeafULong: CompilerAssign
	{
		#region Constructors

		internal LeafULong(int ZoomCollection, OAuthProvider IndexLocals, TrampolineSym IsArray):
			base(ZoomCollection, IndexLocals, IsArray)
		{
		}
		#endregion

		#region Overrides
		internal override object ListItems(string PrimaryKeySql, int AfterRequest)
		{
			if (PrimaryKeySql.Length <= AfterRequest) return PrimaryKeySql;
			return PrimaryKeySql.Substring(PrimaryKeySql.Length - AfterRequest, AfterRequest);
		}
		#endregion
	}
}
