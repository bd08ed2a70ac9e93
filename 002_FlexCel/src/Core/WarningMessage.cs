/*
 * Computes a per-position amount that shrinks geometrically. Evaluate reads an optional count of 1
 * to 12 (default 12), then four numbers through ShouldExist with sign checks. It validates the
 * position and hands off to CheckBorderStyle.
 */
using System.Diagnostics.CodeAnalysis;
using System;

namespace FlexCel.Core
{
	sealed class WarningMessage : PointData
	{
		internal WarningMessage(int argCount, TParsedTokenKind cacheKey, TFunctionAndCache extensions)
			: base(argCount, cacheKey, extensions)
		{

		}

		internal override object Evaluate(TParsedTokenList script, TFormulaCellContext state, TRangeAggregator report, TEvalState core, TEvaluationId manifest)
		{
			int itemCount = 12;
			if (FArgCount > 4)
			{
				object err = script.EvaluateNext(state, core, manifest);
				if (err is TFlxFormulaErrorValue) return err;
				TFlxFormulaErrorValue countErr;
				if (!TParsedToken.SpecTestSub(err, out itemCount, out countErr)) return countErr;

				if (itemCount < 1 || itemCount > 12) return TFlxFormulaErrorValue.ErrNum;
			}

			double liveCount;
			double shownCount;
			double logStartTime;
			double itemType;
			object err2 = ShouldExist(script, state, core, manifest, true, out logStartTime, out shownCount, out liveCount, out itemType);
			if (err2 != null) return err2;

			if (itemType < 0) return TFlxFormulaErrorValue.ErrNum;

			int shownCountPos = (int)logStartTime;
			// The position is truncated to an integer, and 0, which includes an absent argument,
			// means position 1.
			if (shownCountPos == 0) shownCountPos = 1;

			// Positions may run one past shownCount only when itemCount is below 12, which leaves
			// a leftover share.
			if (shownCountPos > shownCount + 1 || itemCount == 12 && shownCountPos > shownCount)
				return TFlxFormulaErrorValue.ErrNum;

			if (itemType == 0) return 0;

			return CheckBorderStyle(itemType, liveCount, shownCount, shownCountPos, itemCount);
		}

		private static object CheckBorderStyle(double itemTotal, double list2Count, double shownCount, int shownCountPos, int itemCount)
		{
			// Example: total 1000, list2Count 100 and shownCount 2 give r = round(1 - sqrt(0.1),
			// 3) = 0.684. Position 1 with count 12 then yields 684, and position 2 yields (1000 -
			// 684) * 0.684 = 216.144.
			double r = Math.Round(1 - Math.Pow(list2Count / itemTotal, 1 / shownCount), 3);

			double remainingProb = itemTotal * r * itemCount / 12;
			double totalProb = remainingProb;
			for (int i = Math.Min(shownCountPos, (int)shownCount); i > 1; i--)
			{
				remainingProb = (itemTotal - totalProb) * r;
				totalProb += remainingProb;
			}
			// Past the last counted position, the remaining share is scaled by the (12 -
			// itemCount) / 12 fraction.
			if (shownCountPos > (int)shownCount)
				remainingProb = (itemTotal - totalProb) * r * (12 - itemCount) / 12;

			return remainingProb;
		}
	}
}
