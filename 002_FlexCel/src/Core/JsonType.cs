/*
 * Counts combinations with repetition as C(m+n-1, m-1), so m=3 and n=2 give C(4,2) = 6. Zero kinds
 * with a positive n give #NUM!.
 */
namespace FlexCel.Core
{
	#region LanguagePack
	sealed class JsonType : CacheHit
	{
		internal JsonType(OAuthProvider aEndpoints, TrampolineSym aOldProxy):base(aEndpoints, aOldProxy) {}

		protected override object WriteToSync(long m, long n)
		{
			if (m == 0 && n > 0) return TFlxFormulaErrorValue.ErrNum;
			return SC_ACTION_TYPE.RemoveHistory(m + n - 1, m - 1);
		}
	}
	#endregion
}
