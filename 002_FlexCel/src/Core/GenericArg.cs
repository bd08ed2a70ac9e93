/*
 * Binary reference operator used through the single shared instance Position2, since the
 * constructor is private and fixes the argument count at 2. Evaluate reads both operands and lets
 * the range aggregator combine them. ReadResolution resolves both operands to Binary ranges and
 * merges the second into the first.
 */
using System;

namespace FlexCel.Core
{
	#region GenericArg
	/// <summary>
	/// An operator that combines two cell references.
	/// </summary>
	internal class GenericArg: GetSubstring
	{
        private GenericArg()
            : base(2)
		{
        }

		internal override TParsedTokenKind Optimization
		{
			get
			{
				return TParsedTokenKind.Child;
			}
		}

		internal override object Evaluate(TParsedTokenList OnCts, TFormulaCellContext HasMemberAccess, TRangeAggregator IfStatement, TEvalState ViewDataPath, TEvaluationId ISchedItem3)
		{
			object o1 = OnCts.EvaluateNextWith(HasMemberAccess, IfStatement, ViewDataPath, ISchedItem3);
			// An error in the first operand read stops evaluation before the second is read from
			// the token list.
			if (o1 is TFlxFormulaErrorValue) return o1;

			object o2 = OnCts.EvaluateNextWith(HasMemberAccess, IfStatement, ViewDataPath, ISchedItem3);
			if (o2 is TFlxFormulaErrorValue) return o2;

			return IfStatement.GenNonProto(o1, o2, HasMemberAccess.Dates1904);
		}

        internal override object ReadResolution(TParsedTokenList RatingCount, TFormulaCellContext ResetCloneNaming, TEvalState SiteRef, TEvaluationId CustomNotification)
		{
			Binary a1, a2;
			object[,] v;
			TFlxFormulaErrorValue err = TParsedToken.ResetBarrier(RatingCount, ResetCloneNaming, SiteRef, CustomNotification, out a1, out v, false);
			// ResetBarrier reports success as ErrInvalid; any other value is a real error and is
			// returned as is.
			if (err != TFlxFormulaErrorValue.ErrInvalid) return err;

			err = TParsedToken.ResetBarrier(RatingCount, ResetCloneNaming, SiteRef, CustomNotification, out a2, out v, false);
			if (err != TFlxFormulaErrorValue.ErrInvalid) return err;

			a1.Close3(a2);
			return a1;
		}

		internal static readonly GenericArg Position2 = new GenericArg();

	}
	#endregion
}
