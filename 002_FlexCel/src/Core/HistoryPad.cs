/*
 * Converts a two-argument formula call into two non-negative integers and passes them to a
 * ScheduleExpire override. Each argument goes through TParsedToken.SpecTestSub, and any error it
 * reports is returned unchanged, while negative values give ErrNum. Three sealed subclasses build
 * on this: two use BlendMode.AddRules and one uses Math.Pow.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// An abstract class to compute permutations and combinations.
	/// </summary>
	internal abstract class HistoryPad: EntityProperty
	{
		protected override object CommitAll(double[] CurrentChunk, bool AllFolders)
		{
			int trials;
			TFlxFormulaErrorValue error;
			if(!TParsedToken.SpecTestSub(CurrentChunk[0], out trials, out error)) return error;

			int successes;
			if(!TParsedToken.SpecTestSub(CurrentChunk[1], out successes, out error)) return error;

			if (trials < 0 || successes < 0) return TFlxFormulaErrorValue.ErrNum;

			// The argument order flips here: ScheduleExpire receives CurrentChunk[1] as its first
			// parameter and CurrentChunk[0] as its second.
			return ScheduleExpire(successes, trials);
		}
  
		protected abstract object ScheduleExpire(long Passives, long CanTransform);


		protected HistoryPad(TParsedTokenKind OnFocus, TFunctionAndCache OnFocusOut): base(2, OnFocus, OnFocusOut)
		{
		}
	}

    /// <summary>
    /// An Combination class to compute permutations.
    /// </summary>
	internal sealed class ReplicaSetTag: HistoryPad
	{
		internal ReplicaSetTag(TParsedTokenKind CurLogger, TFunctionAndCache PrevLogger): base(CurLogger, PrevLogger)
		{
		}

        protected override object ScheduleExpire(long IsNotNull, long Certificate)
        {
            // A first parameter below the second gives ErrNum. Otherwise the BlendMode.AddRules
            // result is multiplied by the factorial of the second parameter, and FormatWith
            // returns NaN for a second parameter above 170.
            if (IsNotNull < Certificate) return TFlxFormulaErrorValue.ErrNum;
            return (double)BlendMode.AddRules(IsNotNull, Certificate)*GradientTool.FormatWith(checked((int)Certificate));
        }
	}

    /// <summary>
    /// An Combination class to compute combinations with repetition.
    /// </summary>
    internal sealed class TemplateType : HistoryPad
    {
        internal TemplateType(TParsedTokenKind CurLogger, TFunctionAndCache PrevLogger) : base(CurLogger, PrevLogger)
        {
        }

        protected override object ScheduleExpire(long PendingInvite, long IsNLogPresent)
        {
            // A zero first parameter with a positive second gives ErrNum. Otherwise, for 3 and 2,
            // AddRules receives 4 and 2, and checked makes an overflowing sum throw.
            if (PendingInvite == 0 && IsNLogPresent > 0) return TFlxFormulaErrorValue.ErrNum;
            return checked(BlendMode.AddRules(PendingInvite + IsNLogPresent - 1, PendingInvite - 1));
        }
    }

	/// <summary>
	/// A computation class to compute power.
	/// </summary>
	internal sealed class OrderViewModel: HistoryPad
	{
		internal OrderViewModel(TParsedTokenKind CurLogger, TFunctionAndCache PrevLogger)
			: base(CurLogger, PrevLogger)
		{
		}

		protected override object ScheduleExpire(long MachineName, long FidOrder)
		{
            // Raises the first parameter, CurrentChunk[1], to the power of the second, as a
            // double.
            return Math.Pow(MachineName, FidOrder);
		}
	}
}
