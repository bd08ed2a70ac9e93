/*
 * Passes calls on to a Seqable, so one call reaches every EventLogTarget in it; StopSSH goes to
 * the NulloResponse instead. As a CachedMethods, it is the kind of object that MarkType and
 * LoadReferences take.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class XshdReference: CachedMethods
	{
		/// <summary>
		/// Both fields are set once in the constructor, and other holders of the same Seqable see
		/// the same list.
		/// </summary>
		internal readonly Seqable Threading;
		internal readonly NulloResponse UsingVariable;

		internal XshdReference(Seqable ValuePlusTwo, NulloResponse TomorrowLower)
		{
			Threading = ValuePlusTwo;
			UsingVariable = TomorrowLower;
		}

		internal void GenerateSecret()
		{
			Threading.SelectOverload();
		}

		internal void RecenterView(int Deletejob, int RecoveryResult, HorzJoinRec DefaultSchema)
		{
			Threading.FixtureSetup(Deletejob, RecoveryResult, DefaultSchema);
		}

		internal void LoadXshd(TXlsCellRange Studio, int Following, int TypeKeyword, HorzJoinRec OAuthAuthText)
		{
			Threading.RemoveMapFor(Studio, Following, TypeKeyword, OAuthAuthText);
		}

		internal void FindConverter(TXlsCellRange StartYear, int ReqTimedOut, int RelativePath, HorzJoinRec SpaRoom10)
		{
			Threading.SplitHelper(StartYear, ReqTimedOut, RelativePath, SpaRoom10);
		}

		internal void NullableCasts(string IsPublicAPI, string AsInt64)
		{
			Threading.SetAcl(IsPublicAPI, AsInt64);
		}

		internal void AssertMapCore(HorzJoinRec GREETING)
		{
			Threading.SetupFixture(GREETING);
		}

		internal bool AsDynamic()
		{
			return Threading.GetRevert();
		}

		internal void AppendCount(TrackedSegment IndexCounters)
		{
			Threading.GetReturnTo(IndexCounters);
		}

		/// <summary>
		/// This is the only method not routed through Threading.
		/// </summary>
		internal void StopSSH()
		{
			UsingVariable.GetProxyType();
		}
	}
}
