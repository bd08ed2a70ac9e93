/*
 * Abstract base for two-argument tokens that turn both arguments into longs and combine them
 * through EqualsNullSafe. The per-argument settings sit in three parallel two-element arrays,
 * indexed by the order in which the arguments are resolved. Evaluate resolves each argument with
 * ResolveAll. If either comes back as an array, both are spread over one result array and
 * EqualsNullSafe runs per cell; otherwise it runs once on the two scalars.
 */
namespace FlexCel.Core
{
	internal abstract class IndexerSpec: TFunctionToken
	{
		internal const long TfEofPosition = 0xFFFFFFFFFFFFL;
		internal long[] CopyAborted;
		internal long[] Unnecessary;
		internal bool[] Dereference;

		#region Constructors
		internal IndexerSpec(TParsedTokenKind ArgExpr, TFunctionAndCache WriteRole, long CurrentPage, long CurrentLocale, long DefaultWidth, long IsAuthorized, bool ProxyType, bool CurrentContent):base(2, ArgExpr, WriteRole)
		{
			// Index 0 of each array belongs to the value resolved first and index 1 to the second;
			// subclasses pass one lower-style and one upper-style bound per argument.
			Unnecessary = new long[2] {CurrentPage, DefaultWidth};
			CopyAborted = new long[2] {CurrentLocale, IsAuthorized};
			Dereference = new bool[2] {ProxyType, CurrentContent};
		}
		#endregion

		internal override object Evaluate(TParsedTokenList DomainWildcard, TFormulaCellContext PrivateWrite, TRangeAggregator LastLineNumber, TEvalState CanSetText, TEvaluationId TestStreamName)
		{
			object[][,] importStackAt = new object[2][,];
			long PopulateRoadmap = 0;
			// A non-null return ends evaluation with that value. Otherwise the scalar lands in
			// PopulateRoadmap, or the array in importStackAt[0].
			object o = TParsedToken.ResolveAll(DomainWildcard, PrivateWrite, CanSetText, TestStreamName, Dereference[0], Unnecessary[0], CopyAborted[0], ref PopulateRoadmap, out importStackAt[0]);
			if (o != null) return o;
			long NeverReturn = 0;
			o = TParsedToken.ResolveAll(DomainWildcard, PrivateWrite, CanSetText, TestStreamName, Dereference[1], Unnecessary[1], CopyAborted[1], ref NeverReturn, out importStackAt[1]);
			if (o != null) return o;
			if (importStackAt[0] != null || importStackAt[1] != null)
			{
				int customDateTime = 1;
				int EncoderFriendly = 1;
				// The output size starts at 1x1 and is settled by ProblemsFor. The arrays are also
				// passed by ref, so they may be replaced there.
				TParsedToken.ProblemsFor(ref importStackAt[0], ref importStackAt[1], PopulateRoadmap, NeverReturn, ref customDateTime, ref EncoderFriendly);
				object[,] ApplyForWorkerState = new object[customDateTime, EncoderFriendly];
				long[] preHigh = new long[2];
				for (int i = 0; i < ApplyForWorkerState.GetLength(0); i++)
				{
					for (int j = 0; j < ApplyForWorkerState.GetLength(1); j++)
					{
						// If TestUpdateMany fails for either argument, EqualsNullSafe is skipped
						// for this cell, which stays as TestUpdateMany left it.
						bool flag = true;
						for (int f = 0; f < importStackAt.Length; f++)
						{
							if(!TParsedToken.TestUpdateMany(Dereference[f], Unnecessary[f], CopyAborted[f], ref ApplyForWorkerState, ref importStackAt[f], i, j, out preHigh[f]))
							{
								flag= false;
								break;
							}
						}
						if (flag) ApplyForWorkerState[i, j] = EqualsNullSafe(preHigh[0], preHigh[1]);
					}
				}
				// Array results go through SetFullName, while the scalar path below returns
				// EqualsNullSafe's value directly.
				return TParsedToken.SetFullName(ApplyForWorkerState);
			}
			return EqualsNullSafe(PopulateRoadmap, NeverReturn);
		}

		protected abstract object EqualsNullSafe(long Location, long SessionHandle);
	}
}
