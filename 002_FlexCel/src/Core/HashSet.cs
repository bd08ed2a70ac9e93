/*
 * Converts its single argument to a number. Errors pass through, and an array is converted cell by
 * cell into a new array. Each value goes through ShowInTopPane using the workbook's Dates1904
 * flag.
 */
using System;

namespace FlexCel.Core
{
	#region SumHash
	internal sealed class HashSet: TFunctionToken
	{
		internal HashSet(TParsedTokenKind CacheEnabled, TFunctionAndCache ChunkFooter)
			: base (1, CacheEnabled, ChunkFooter)
		{
		}

		internal override object Evaluate(TParsedTokenList CommitPosition, TFormulaCellContext KeysAsStrings, TRangeAggregator KeyName, TEvalState CommandSuffix, TEvaluationId ContextInfo)
		{
			object o = CommitPosition.EvaluateNext(KeysAsStrings, CommandSuffix, ContextInfo);
			if (o is TFlxFormulaErrorValue) return o;

			object[,] res, args;
			if (TParsedToken.ExecuteView(o, out res, out args))
			{
				for (int i = 0; i < res.GetLength(0); i++)
					for (int j = 0; j < res.GetLength(1); j++)
						res[i,j] = ShowInTopPane(args[i,j], KeysAsStrings.Dates1904);

				return TParsedToken.SetFullName(res);
			}

			return ShowInTopPane(o, KeysAsStrings.Dates1904);
		}

		private static object ShowInTopPane(object NodeValue, bool CanRedo)
		{

			string sarg = NodeValue as string;

			if (sarg != null)
			{
				// Empty text gives the value error rather than zero.
				if (sarg.Length == 0) return TFlxFormulaErrorValue.ErrValue;
				double dblArg = 0;
				// Text is tried as a number in the current culture before it is tried as a date,
				// so "12" yields 12 and date text yields its serial number.
				if (BaseType.TryParseNumber(sarg, System.Globalization.CultureInfo.CurrentCulture, out dblArg)) return dblArg;
				DateTime date;
				if (BaseType.TryParseDate(sarg, CanRedo, out date)) return FlxDateTime.ToOADate(date, CanRedo);

				return TFlxFormulaErrorValue.ErrValue;
			}
			// Booleans are rejected before the general CheckIdle conversion.
			if (NodeValue is bool) return TFlxFormulaErrorValue.ErrValue;
			if (NodeValue is DateTime) return FlxDateTime.ToOADate((DateTime)NodeValue, CanRedo);

			double d = 0;
			if (TParsedToken.CheckIdle(NodeValue, out d, CanRedo)) return d;

			return TFlxFormulaErrorValue.ErrValue;
		}
	}

	#endregion

}
