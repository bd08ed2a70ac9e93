namespace FlexCel.Core
{
	/// <summary>
	/// Base for the functions of two whole numbers n and k (combinations and permutations): both arguments convert
	/// to integers and neither may be negative. It is the twin of HistoryPad and ChainImported, the same base in the
	/// other copies of the function classes.
	/// </summary>
	internal abstract class HeapNode: PersonalInfo
	{
		protected HeapNode(TParsedTokenKind node, TFunctionAndCache info): base(2, node, info)
		{
		}

		/// <summary>
		/// The function of n (the first argument) and k (the second).
		/// </summary>
		protected abstract object TestOneAddress(long n, long k);

		/// <summary>
		/// A conversion error of either argument is returned as it is, and a negative one gives #NUM!.
		/// </summary>
		protected override object BinaryFold(double[] args, bool flag)
		{
			int k;
			TFlxFormulaErrorValue err;
			if (!TParsedToken.SpecTestSub(args[0], out k, out err)) return err;

			int n;
			if (!TParsedToken.SpecTestSub(args[1], out n, out err)) return err;

			if (n < 0 || k < 0) return TFlxFormulaErrorValue.ErrNum;

			// The arguments are read last first, so the first argument of the function is args[1].
			return TestOneAddress(n, k);
		}
	}
}
