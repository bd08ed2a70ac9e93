/*
 * Evaluates two-argument numeric functions. LiftExpression reads each argument with the flag and
 * long pair the constructor stored for its position, and the subclass's NormalIf2 combines the two
 * numbers. If either argument is an array, the result is an array whose shape PreOrder sets,
 * filled cell by cell. TextEventArgs supplies a bit shift.
 */
namespace FlexCel.Core
{
	internal abstract class HandlerImpl: TFunctionToken
	{
		/// <summary>
		/// Equals 2^48 - 1, the same value TextEventArgs passes as CurrentVersion.
		/// </summary>
		internal const long HintedFields = 0xFFFFFFFFFFFF;

		internal long[] UnknownBang = null;
		internal long[] FIsAggregated = null;
		internal bool[] Ldexceptions = null;

        protected abstract object NormalIf2(long TwoFactorSms, long PrivateGetter);

        /// <summary>
        /// Values are stored by position: index 0 gets WasDisposed, TestDataFile and UniversalTime,
        /// and index 1 gets FinishTask, CurrentVersion and Frontbrakes.
        /// </summary>
        internal HandlerImpl(TParsedTokenKind ArrayOfArrays, TFunctionAndCache RequireSsl, long WasDisposed, long TestDataFile, long FinishTask, long CurrentVersion, bool UniversalTime, bool Frontbrakes) : base(2, ArrayOfArrays, RequireSsl)
		{
			FIsAggregated = new long[] {WasDisposed, FinishTask};
			UnknownBang = new long[] {TestDataFile, CurrentVersion};
			Ldexceptions = new bool[] {UniversalTime, Frontbrakes};
		}

		
        internal override object Evaluate(TParsedTokenList TileWidth, TFormulaCellContext IsCompiling, TRangeAggregator DefaultTag, TEvalState IsMandatory, TEvaluationId SchemaProvider)
		{
			object[][,] dependantValues = new object[2][,];

			long c = 0;
			object v;

            v = TParsedToken.LiftExpression(TileWidth, IsCompiling, IsMandatory, SchemaProvider, Ldexceptions[0], FIsAggregated[0], UnknownBang[0], ref c, out dependantValues[0]);
            // A non-null result from LiftExpression ends evaluation and is returned unchanged.
            if (v != null) return v;

			long y = 0;
            v = TParsedToken.LiftExpression(TileWidth, IsCompiling, IsMandatory, SchemaProvider, Ldexceptions[1], FIsAggregated[1], UnknownBang[1], ref y, out dependantValues[1]);
            if (v != null) return v;

			if (dependantValues[0] != null || dependantValues[1] != null)
			{
				int rows = 1;
				int cols = 1;
				TParsedToken.PreOrder(ref dependantValues[0], ref dependantValues[1], c, y, ref rows, ref cols);

				object[,] ret = new object[rows, cols];
				long[] nums = new long[2];
				for (int i = 0; i < ret.GetLength(0); i++)
				{
					for (int j = 0; j < ret.GetLength(1); j++)
					{
						bool err = false;
						for (int k = 0; k < dependantValues.Length; k++)
						{
							// GetCursorPos receives ret by ref. If it fails for either argument,
							// NormalIf2 is skipped and the cell keeps whatever it then holds.
							if (!TParsedToken.GetCursorPos(Ldexceptions[k], FIsAggregated[k], UnknownBang[k], ref ret, ref dependantValues[k], i, j, out nums[k]))
							{
								err = true;
								break;
							}
						}
						if (err) continue;
						ret[i, j] = NormalIf2(nums[0], nums[1]);
					}
				}
				return TParsedToken.SetFullName(ret);
			}
			return NormalIf2(c, y);
		}
	}
	
	internal class TextEventArgs: HandlerImpl
	{
		internal TextEventArgs(TParsedTokenKind NextPage, TFunctionAndCache IsProbingOnly): base(NextPage, IsProbingOnly, -53, 53, 0, 0xFFFFFFFFFFFF, true, false){}
        protected override object NormalIf2(long Initializers, long FormattingMode)
        {
            // A negative first value shifts right and any other shifts left: (2, 5) gives 20 and
            // (-1, 5) gives 2.
            return Initializers < 0 ? FormattingMode >> (int)-Initializers : FormattingMode << (int)Initializers;
        }
    }
}
