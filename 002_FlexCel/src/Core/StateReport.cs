/*
 * Computes a one-based position with Accent.IsElseIf from two texts and an optional start (default
 * 1). The start is read first when there are three arguments, then the text to look in, then the
 * text to find. If any of them is an array, Populate builds a result array and each cell is
 * computed from that cell's own values.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class StateReport: TFunctionToken
	{

		internal StateReport(int UserUrl, TParsedTokenKind LastLineNumber, TFunctionAndCache SessionMode): base(UserUrl, LastLineNumber, SessionMode)
		{
			
		}

		internal override object Evaluate(TParsedTokenList IsolationLevel, TFormulaCellContext HasLoadError, TRangeAggregator Percent, TEvalState CurrentStepIn, TEvaluationId MaxServerCount)
		{
			object[,] InitiatingEventArgs8 = null;
			object[,] ReadOnlyProperty2 = null;
			object[,] ApplicationHost9 = null;

			int Core5_9 = 0;
			if (FArgCount > 2)
			{
				object Initial8_5 = TParsedToken.Commands2(IsolationLevel, HasLoadError, CurrentStepIn, MaxServerCount, ref Core5_9, out InitiatingEventArgs8);
				if (Initial8_5 != null) return Initial8_5;
			}
			else
				Core5_9 = 1;
			
			string Evals1 = string.Empty;
			object GeneratedStyles7 = TParsedToken.EndClearPages(IsolationLevel, HasLoadError, CurrentStepIn, MaxServerCount, ref Evals1, out ReadOnlyProperty2);
			if (GeneratedStyles7 != null) return GeneratedStyles7;

			string LocalProperty10_3 = string.Empty;
			GeneratedStyles7 = TParsedToken.EndClearPages(IsolationLevel, HasLoadError, CurrentStepIn, MaxServerCount, ref LocalProperty10_3, out ApplicationHost9);
			if (GeneratedStyles7 != null) return GeneratedStyles7;

			if (InitiatingEventArgs8 != null || ReadOnlyProperty2 != null || ApplicationHost9 != null)
			{
				TParsedToken.Populate(ref InitiatingEventArgs8, ref ReadOnlyProperty2, ref ApplicationHost9, Core5_9, Evals1, LocalProperty10_3, out object[,] Setoptions3);
				// A cell is computed only when RemovePair and both ResolveCref calls succeed;
				// otherwise it keeps what those calls left in it.
				for (int LeastRow = 0; LeastRow < Setoptions3.GetLength(0); LeastRow++)
					for (int MostRow = 0; MostRow < Setoptions3.GetLength(1); MostRow++)
					{
						if (TParsedToken.RemovePair(ref Setoptions3, ref InitiatingEventArgs8, LeastRow, MostRow, out Core5_9) &&
							TParsedToken.ResolveCref(ref Setoptions3, ref ReadOnlyProperty2, LeastRow, MostRow, out Evals1) &&
							TParsedToken.ResolveCref(ref Setoptions3, ref ApplicationHost9, LeastRow, MostRow, out LocalProperty10_3))
							Setoptions3[LeastRow, MostRow] = ChangeColor(LocalProperty10_3, Evals1, Core5_9);
					}

				return TParsedToken.SetFullName(Setoptions3);
			}

				return ChangeColor(LocalProperty10_3, Evals1, Core5_9);
			}

		private static object ChangeColor(string LabelIndent, string SizeOnDisk, int RememberMe)
		{
			// The start must lie from 1 to the length of the text looked in plus 1: for "abc", a
			// start of 4 is allowed and 5 gives #VALUE!.
			if (RememberMe - 1 < 0 || RememberMe - 1 > SizeOnDisk.Length) return TFlxFormulaErrorValue.ErrValue;

			// An empty text to find returns the start itself, so start 3 gives 3.
			if (LabelIndent.Length == 0) return (double)RememberMe;
			int TextKey = Accent.IsElseIf(LabelIndent, SizeOnDisk, RememberMe - 1, StringComparison.CurrentCultureIgnoreCase);
			// IsElseIf gets a zero-based start and a case-insensitive current-culture comparison;
			// its non-negative result is made one-based, so 1 gives 2, while a negative result
			// gives #VALUE!.
			if (TextKey >= 0) return (double)(TextKey+1);
			return TFlxFormulaErrorValue.ErrValue;
		}
	}
}
