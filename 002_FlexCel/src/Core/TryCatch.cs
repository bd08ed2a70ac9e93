/*
 * FakeFile only pairs a NewExpr with a TypeRankPair. When evaluated, TryCatch records a
 * MissingFunction issue on the formula context, using the name from LastFlushed.StartTags or
 * "Unknown Function" when that is null, and then returns #N/A.
 */
using System;

namespace FlexCel.Core
{
    internal struct FakeFile
    {
        internal TypeRankPair GetConnection;
        internal NewExpr ContentControl;

        internal FakeFile(NewExpr SpaRoom3, TypeRankPair ParentElement)
        {
            ContentControl = SpaRoom3;
            GetConnection = ParentElement;
        }
    }

    #region TryCatch
    /// <summary>
    /// The result/argument of a function we haven't implemented.
    /// </summary>
    internal sealed class TryCatch: TFunctionToken
	{
        internal TryCatch(int Forward, TParsedTokenKind OnlyInB, TFunctionAndCache Hamiltonian)
            : base(Forward, OnlyInB, Hamiltonian)
		{
		}

		/// <summary>
		/// Its arguments are never read from the token list.
		/// </summary>
		internal override object Evaluate(TParsedTokenList OnCts, TFormulaCellContext HasMemberAccess, TRangeAggregator IfStatement, TEvalState ViewDataPath, TEvaluationId ISchedItem3)
		{
			string s = LastFlushed.StartTags == null ? "Unknown Function" : LastFlushed.StartTags;
			HasMemberAccess.ParseElement(TUnsupportedFormulaErrorType.MissingFunction, s);
			return TFlxFormulaErrorValue.ErrNA;
		}

	}
	#endregion
}
