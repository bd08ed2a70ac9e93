/*
 * Replaces text found inside other text, either every match or only the nth one. Evaluate reads
 * the arguments in this order: an occurrence number (only when FArgCount is above 3), then the
 * replacement, the text to find and the source text. Each is converted with
 * ReactiveList.ValueToText, and an error in any of them is returned at once.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class HostInstaller:TFunctionToken
	{
		internal HostInstaller(int HaulageLevel, TParsedTokenKind S1, TFunctionAndCache Kp1):base(HaulageLevel, S1, Kp1)
		{}

        internal override object Evaluate(TParsedTokenList NSteps, TFormulaCellContext ContentFormat, TRangeAggregator UserOption, TEvalState Time3, TEvaluationId OnPrint)
		{
			int Ocurrence = 0;
			if (FArgCount > 3)
			{
				object Test0 = NSteps.EvaluateNext(ContentFormat, Time3, OnPrint);
				if (Test0 is TFlxFormulaErrorValue) return Test0;
				TFlxFormulaErrorValue Text;
                if (!TParsedToken.ApplyInputType(Test0, out Ocurrence, out Text)) return Text;
				// The occurrence must be a positive whole number; 0 or less gives #VALUE!.
				if (Ocurrence <= 0) return TFlxFormulaErrorValue.ErrValue;
			}
			object Param1 = NSteps.EvaluateNext(ContentFormat, Time3, OnPrint);
			if (Param1 is TFlxFormulaErrorValue) return Param1;
			string ReString = ReactiveList.ValueToText(Param1);
			
			object Param2 = NSteps.EvaluateNext(ContentFormat, Time3, OnPrint);
			if (Param2 is TFlxFormulaErrorValue) return Param2;
			string OldText = ReactiveList.ValueToText(Param2);

			object Param3 = NSteps.EvaluateNext(ContentFormat, Time3, OnPrint);
			if (Param3 is TFlxFormulaErrorValue) return Param3;
			string Base = ReactiveList.ValueToText(Param3);

			// Empty text to search for changes nothing. Without an occurrence number, every match is
			// replaced.
			if (OldText.Length == 0) return Base;
			if (FArgCount <= 3) return Base.Replace(OldText, ReString);

			//if Ocurrence is specified replace only that occurrence of Text.
			int nIx = -1;

			// Each pass searches from one past the previous match, ordinal and case-sensitive, so
			// overlapping matches count. Example: "aa" in "aaaa" with occurrence 2 is found at
			// index 1.
			for (int i = 0; i < Ocurrence; i = checked(i + 1))
			{
				nIx = Base.IndexOf(OldText, checked(nIx + 1), System.StringComparison.Ordinal);
				// If there are fewer matches than the occurrence number, the source is returned
				// unchanged.
				if (nIx < 0) return Base;
			}
			if (nIx >= 0)
				return Base.Substring(0, nIx) + ReString + Base.Substring(nIx + OldText.Length);
			return Base;
		}
	}
}
