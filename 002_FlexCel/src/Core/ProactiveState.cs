/*
 * Raises the first whole number to the power of the second through Math.Pow, so 2 and 10 give
 * 1024.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class ProactiveState : CacheHit
	{
		internal ProactiveState(OAuthProvider aJumpOrigins, TrampolineSym aLoadedAssembly):base(aJumpOrigins, aLoadedAssembly) {}

		protected override object WriteToSync(long OAuthVersion, long PromptText)
		{
			return Math.Pow(OAuthVersion, PromptText);
		}
	}
	#endregion
}
