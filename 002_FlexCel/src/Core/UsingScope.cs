/*
 * Counts the days between two dates on a 30-day-month basis and returns the first date read minus
 * the second. An optional flag, read first, selects the European rule. FindBaseEvents reads each
 * date, parsing text as a date or converting a number as a serial under the workbook's Dates1904
 * setting; anything else gives the value error.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Returns the number of days between two dates based on a 360-day year.
	/// </summary>
	internal sealed class UsingScope: TFunctionToken
	{
		internal UsingScope(int CatchToken, TParsedTokenKind IntendedFiles, TFunctionAndCache ArgExpr)
			: base (CatchToken, IntendedFiles, ArgExpr)
		{
		}

		internal override object Evaluate(TParsedTokenList LastIndexSize, TFormulaCellContext Translation, TRangeAggregator CacheDecorator, TEvalState IsRoot, TEvaluationId PreField)
		{
			bool useEuroMethod = false;
			if (FArgCount > 2) 
			{
				object methodObj = LastIndexSize.EvaluateNext(Translation, IsRoot, PreField);
				if (methodObj is TFlxFormulaErrorValue) return methodObj;

				if (!TParsedToken.UpdateSeats(methodObj, out useEuroMethod)) return TFlxFormulaErrorValue.ErrValue;
			}
			object o = FindBaseEvents(LastIndexSize, Translation, IsRoot, PreField);
			if (o is TFlxFormulaErrorValue) return o;
			DateTime sDate = (DateTime)o;


			object o2 = FindBaseEvents(LastIndexSize, Translation, IsRoot, PreField);
			if (o2 is TFlxFormulaErrorValue) return o2;
			DateTime eDate = (DateTime)o2;

			int months = sDate.Month - eDate.Month + 12 * (sDate.Year - eDate.Year);

			int sDay = sDate.Day;
			int eDay = eDate.Day;
			if (eDay > 30) eDay = 30;

			// Under the default rule, the last day of February in the second date counts as day
			// 30.
			if (!useEuroMethod && eDate.Month == 2)
			{
				if (eDate.Day == 29 || (eDate.Day == 28 && !DateTime.IsLeapYear(eDate.Year))) eDay = 30;
			}
			// A day 31 in the first date always becomes 30 under the European rule, but under the
			// default rule only when the second date's day is already 30.
			if (sDay > 30)
			{
				if (!useEuroMethod)
				{
					if (eDay >= 30) sDay = 30;
				}
				else sDay = 30;
			}

			// Example, default rule, non-leap year: a first date of March 31 and a second of
			// February 28 give 1*30 + 30 - 30 = 30.
			return months * 30 + sDay - eDay;
		}

		private static object FindBaseEvents(TParsedTokenList Question, TFormulaCellContext AdoOptions, TEvalState DirectionToken, TEvaluationId IsOnlyOneWord)
		{
			object s = Question.EvaluateNext(AdoOptions, DirectionToken, IsOnlyOneWord);
			if (s is TFlxFormulaErrorValue) return s;

			DateTime res;

			string sArg = s as string;
			if (sArg != null)
			{
				if (!BaseType.TryParseDate(sArg, AdoOptions.Dates1904, out res)) return TFlxFormulaErrorValue.ErrValue;
				return res;
			}

			double dt;
			if (!TParsedToken.Whitespace(s, out dt, AdoOptions.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			return FlxDateTime.FromOADate(dt, AdoOptions.Dates1904);
		}


	}
}
