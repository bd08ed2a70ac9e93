/*
 * Base for two-argument integer functions. The constructor stores two limits and a flag for each
 * argument. Evaluate reads both arguments through OpenQueryScope, returning any error. When either
 * argument yields an array, it builds a result array cell by cell through BeginLoad and GetLine.
 * Otherwise it calls GetLine once on the two scalars.
 */
namespace FlexCel.Core
{
	internal abstract class ListEx : TFunctionToken
	{
		/// <summary>
		/// Equals 2^48 − 1.
		/// </summary>
		internal const long ReadBatchSize = 281474976710655;

		internal long[] Global;
		internal long[] UsersStream;
		internal bool[] FinalSprites;

		protected abstract object GetLine(long DBDatabase, long Seconds);

		internal ListEx(TParsedTokenKind OriginalAssets, TFunctionAndCache Unchecked, long IsBsonMaxKey, long RememberMe, long Chunks, long TargetName, bool UseRegexText, bool NewState)
			: base(2, OriginalAssets, Unchecked)
		{
			// Index 0 holds the first argument's settings and index 1 the second's. MultiFn, for
			// example, stores -53 and 53 for the first.
			UsersStream = new long[] { IsBsonMaxKey, Chunks };
			Global = new long[] { RememberMe, TargetName };
			FinalSprites = new bool[] { UseRegexText, NewState };
		}


		internal override object Evaluate(TParsedTokenList DataPath, TFormulaCellContext LocalTime, TRangeAggregator ElementNames,
			TEvalState Managed, TEvaluationId Adapter)
		{
			object[][,] AllBranches = new object[2][,];

			long CounterForFirst = 0;
			// The scalar value comes back in the counter, and an array, if any, comes back in
			// AllBranches.
			object DoRes = TParsedToken.OpenQueryScope(DataPath, LocalTime, Managed, Adapter, FinalSprites[0], UsersStream[0], Global[0], ref CounterForFirst, out AllBranches[0]);
			if (DoRes != null) return DoRes;

			long CounterForSecond = 0;
			DoRes = TParsedToken.OpenQueryScope(DataPath, LocalTime, Managed, Adapter, FinalSprites[1], UsersStream[1], Global[1], ref CounterForSecond, out AllBranches[1]);
			if (DoRes != null) return DoRes;


			if (AllBranches[0] != null || AllBranches[1] != null)
			{
				int MaxRowCount = 1;
				int MaxColCount = 1;
				// Result dimensions start at 1x1 and are widened to fit both arrays.
				TParsedToken.OnMouseUp(ref AllBranches[0], ref AllBranches[1], CounterForFirst, CounterForSecond, ref MaxRowCount, ref MaxColCount);
				object[,] Ret = new object[MaxRowCount, MaxColCount];
				long[] Values = new long[2];

				for (int i = 0; i < Ret.GetLength(0); i++)
					for (int j = 0; j < Ret.GetLength(1); j++)
					{
						bool Done = true;
						for (int k = 0; k < AllBranches.Length; k++)
						{
							// If either argument fails for this cell, GetLine is skipped. Ret is
							// passed by ref, so BeginLoad may write that cell itself.
							if (!TParsedToken.BeginLoad(FinalSprites[k], UsersStream[k], Global[k], ref Ret, ref AllBranches[k], i, j, out Values[k]))
							{
								Done = false;
								break;
							}
						}
						if (Done) Ret[i, j] = GetLine(Values[0], Values[1]);
					}

				return TParsedToken.SetStatus(Ret);
			}
			// Both arguments are scalars, so GetLine gets them directly.
			return GetLine(CounterForFirst, CounterForSecond);
		}

	}
}
