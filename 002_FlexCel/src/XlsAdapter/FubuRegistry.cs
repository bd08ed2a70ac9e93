/*
 * Wraps one MediaFixture and forwards calls to it. Rotate builds a new wrapper whose fixture is
 * assigned from this one using the given HorzJoinRec, and the other methods read or write through
 * that fixture.
 */
#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class FubuRegistry
	{
		internal MediaFixture AzureOptions;

		#region Public methods
		public FubuRegistry()
		{
			AzureOptions = new MediaFixture();
		}
		#endregion

		internal FubuRegistry Rotate(HorzJoinRec PairwiseUnique)
		{
			FubuRegistry Result = new FubuRegistry();
			Result.AzureOptions.SetAssign(AzureOptions, PairwiseUnique);
			return Result;
		}

		internal void ObtainLock(RenderStatus AppEnv, BsonInfo IntegrityUrl)
		{
			AzureOptions.CompareLambda(AppEnv, IntegrityUrl, 0);
		}

		internal long ShowTaskTest()
		{
			return AzureOptions.LoggedInUser;
		}

		internal int CheckPassword()
		{
			int Result = 0;
			// Counts only the entries whose WaitingForLock equals 176, so an empty fixture gives
			// 0.
			for (int i = 0; i < AzureOptions.NumberUpdated; i++)
				if (AzureOptions[i].WaitingForLock == 176) Result++;

			return Result;
		}
	}
}
