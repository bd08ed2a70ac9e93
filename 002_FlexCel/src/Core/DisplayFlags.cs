/*
 * A two-argument IndexerSpec that ORs both integers together, passing 0 and 0xFFFFFFFFFFFF as the
 * bounds for each; for example, 5 and 3 give 7.
 */
namespace FlexCel.Core
{
	internal class DisplayFlags: IndexerSpec
	{
		internal DisplayFlags(TParsedTokenKind CacheEnabled, TFunctionAndCache ConferenceId):base (CacheEnabled, ConferenceId, 0, 0xFFFFFFFFFFFFL, 0, 0xFFFFFFFFFFFFL, false, false){}

		protected override object EqualsNullSafe(long Trigger, long Representation)
		{
			return Trigger | Representation;
		}
	}
}
