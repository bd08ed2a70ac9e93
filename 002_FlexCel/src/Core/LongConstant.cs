/*
 * Shared helpers for statistical function tokens. LineDown2 folds a number of arguments into one
 * MemberType that holds a running total and a count, and stops at the first error. The other three
 * walk two 2-D arrays in step and use only the pairs in which both cells are doubles.
 * WithinPolygon finds the pair count and both means, IsSimpleWord sums the products of deviations
 * from given means, and EndInvoke sums the squared deviations on each side.
 */
namespace FlexCel.Core
{
	#region using


	#endregion

	#region LongConstant
	internal abstract class LongConstant: TFunctionToken
	{
		#region Constructors (1)


		internal LongConstant(int Department, TParsedTokenKind FormKey, TFunctionAndCache NewNode)
			: base(Department, FormKey, NewNode)
		{}
		#endregion
        #region Methods
        /// <summary>
        /// Reviews is the number of arguments to read. An error value, or an argument that can't
        /// become a number, sets ReplicaSet and DoneEvent and ends the loop.
        /// </summary>
        internal static MemberType LineDown2(int Reviews, TParsedTokenList NameTable, TFormulaCellContext EnableRunAs, TRangeAggregator IsSharedKey, TEvalState BackgroundFill, TEvaluationId LinePosition, bool Pooled)
        {
            MemberType Funcs = new MemberType(0, 0);
            for (int n = 0; n < Reviews; n++)
            {
                object v = NameTable.EvaluateNextWith(EnableRunAs, IsSharedKey, BackgroundFill, LinePosition);
                if (v is TFlxFormulaErrorValue)
                {
                    Funcs.ReplicaSet = true;
                    Funcs.DoneEvent = (TFlxFormulaErrorValue)v;
                    return Funcs;
                }

                object[,] vArr = v as object[,];
                // The aggregator turns an array into a MemberType, which is then merged by adding
                // its total and count.
                if (vArr != null) v = IsSharedKey.BoundedLength(vArr);
                MemberType MemberNumber = v as MemberType;

                if (MemberNumber != null)
                {
                    Funcs.ContentControl += MemberNumber.ContentControl;
                    Funcs.Count += MemberNumber.Count;
                }
                else
                {
                    v = TParsedToken.RestartService(v, EnableRunAs.Dates1904);
                    // After RestartService, a boolean becomes 1 or 0 and is added like any number;
                    // any other non-double value ends the loop with ErrValue.
                    if (v is bool)
                    {
                        if ((bool)v == true) v = 1d;
                        else v = 0d;
                    }
                    if (v is double)
                    {
                        IsSharedKey.ShouldBeSameAs(Funcs, (double)v);
                    }
                    else
                    {
                        Funcs.ReplicaSet = true;
                        Funcs.DoneEvent = TFlxFormulaErrorValue.ErrValue;
                        return Funcs;
                    }
                }
            }
            return Funcs;
        }

        internal static object IsSimpleWord(object[,] EntryPoint, object[,] ModuleCompiled, double AutoHideSize, double AllVariables, int CanAdd, int FileBasename, int ServerInstance, int ConfigManager)
        {
            // The four indices choose which dimension of each array must match. With (0,0,1,1) the
            // shapes must be equal, while (0,1,1,0) lets a column line up with a row. A mismatch
            // gives ErrNA.
            if (EntryPoint.GetLength(CanAdd) != ModuleCompiled.GetLength(FileBasename) || EntryPoint.GetLength(ServerInstance) != ModuleCompiled.GetLength(ConfigManager)) return TFlxFormulaErrorValue.ErrNA;
            double ConfigSection = 0;

            // ModuleCompiled is read as one sequence from its last cell backwards, row by row,
            // while EntryPoint runs back through its rows and columns. For example, a 2x1 column
            // {a;b} against a 1x2 row {c,d} pairs b with d, then a with c.
            int X = ModuleCompiled.GetLength(1);
            int nx = X - 1;
            int ny = ModuleCompiled.GetLength(0) - 1;

            for (int CompiledType = EntryPoint.GetLength(CanAdd) - 1; CompiledType >= 0; CompiledType--)
            {
                for (int IsVar = EntryPoint.GetLength(ServerInstance) - 1; IsVar >= 0; IsVar--)
                {
                    // A pair counts only when both cells hold doubles. nx still steps after a
                    // skipped pair, so the two arrays stay aligned.
                    if (EntryPoint[CompiledType, IsVar] is double && ModuleCompiled[ny, nx] is double)
                    {
                        ConfigSection += ((double)EntryPoint[CompiledType, IsVar] - AutoHideSize) * ((double)ModuleCompiled[ny, nx] - AllVariables);
                    }
                    nx--;
                    if (nx < 0)
                    {
                        nx = X - 1;
                        ny--;
                    }
                }
            }
            return ConfigSection;
        }

        internal static object WithinPolygon(object[,] HasCreatorMaps, object[,] Available, out double EpochNumber, out double Classification, out double PartitionKey, int DataUri, int ClientUsername, int GitCommitId, int TrimWhiteSpace)
        {
            EpochNumber = 0; Classification = 0; PartitionKey = 0;

            if (HasCreatorMaps.GetLength(DataUri) != Available.GetLength(ClientUsername) || HasCreatorMaps.GetLength(GitCommitId) != Available.GetLength(TrimWhiteSpace)) return TFlxFormulaErrorValue.ErrNA;

            int X = Available.GetLength(1);
            int nx = X - 1;
            int ny = Available.GetLength(0) - 1;

            for (int cellRow = HasCreatorMaps.GetLength(DataUri) - 1; cellRow >= 0; cellRow--)
            {
                for (int CellCol = HasCreatorMaps.GetLength(GitCommitId) - 1; CellCol >= 0; CellCol--)
                {
                    if (HasCreatorMaps[cellRow, CellCol] is double && Available[ny, nx] is double)
                    {
                        Classification += (double)HasCreatorMaps[cellRow, CellCol];
                        PartitionKey += (double)Available[ny, nx];
                        EpochNumber++;
                    }

                    nx--;
                    if (nx < 0) { nx = X - 1; ny--; }
                }
            }

            // With no pair of numbers the means are undefined, so the result is ErrDiv0. Null
            // means success, with the means in Classification and PartitionKey.
            if (EpochNumber <= 0) return TFlxFormulaErrorValue.ErrDiv0;

            Classification /= EpochNumber;
            PartitionKey /= EpochNumber;
            return null;
        }

        /// <summary>
        /// Uses the same pairing and double filter as WithinPolygon, so means found there fit here.
        /// Summary and Signum receive the sums of squared deviations of the first and the second
        /// array.
        /// </summary>
        internal static object EndInvoke(object[,] SpriteList, object[,] NoElement, double LocalVariable, double IsSilhouette, out double Summary, out double Signum, int Repeatcount, int PreRequestHook, int LogOnMode, int InvalidSlug)
        {
            Summary = 0;
            Signum = 0;
            if (SpriteList.GetLength(Repeatcount) != NoElement.GetLength(PreRequestHook) || SpriteList.GetLength(LogOnMode) != NoElement.GetLength(InvalidSlug)) return TFlxFormulaErrorValue.ErrNA;

            int X = NoElement.GetLength(1);
            int nx = X - 1;
            int ny = NoElement.GetLength(0) - 1;

            for (int CompiledType = SpriteList.GetLength(Repeatcount) - 1; CompiledType >= 0; CompiledType--)
            {
                for (int IsVar = SpriteList.GetLength(LogOnMode) - 1; IsVar >= 0; IsVar--)
                {
                    if (SpriteList[CompiledType, IsVar] is double && NoElement[ny, nx] is double)
                    {
                        double x = (double)SpriteList[CompiledType, IsVar] - LocalVariable;
                        Summary += x * x;
                        double y = (double)NoElement[ny, nx] - IsSilhouette;
                        Signum += y * y;
                    }

                    nx--;
                    if (nx < 0) { nx = X - 1; ny--; }
                }
            }

            return null;
        }
        #endregion

	}
	#endregion
}
