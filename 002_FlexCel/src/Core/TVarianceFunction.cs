/*
 * Computes a variance in two passes. PropertyKey.TestMySql65 totals the arguments to give the
 * mean, then the list is rewound and each argument is re-evaluated against that mean to sum
 * squared deviations. The sum is divided by the count less DerivedClass when Evaluate calls it, or
 * less CalendarBase for direct callers such as BsonSymbol.
 */
namespace FlexCel.Core;

internal sealed class TVarianceFunction : PropertyKey
{
	private readonly int DerivedClass;

	internal TVarianceFunction(int NullOne, TParsedTokenKind MoreOptions, TFunctionAndCache ImportFromFile, int BeginCount, bool Points)
		: base(NullOne, MoreOptions, ImportFromFile, 0, Points, false)
	{
		DerivedClass = BeginCount;
	}

	internal override object Evaluate(TParsedTokenList PreviousLevel, TFormulaCellContext AggregateType, TRangeAggregator UseRegexText, TEvalState PurgingStorage, TEvaluationId OpenConnection)
	{
		return GetFakePeoples(FArgCount, CurrentTotal, EncMap, Policies, DerivedClass, PreviousLevel, AggregateType, PurgingStorage, OpenConnection);
	}

	internal static object GetFakePeoples(int Opener, int ParsedName, bool SerializeJson, bool MainAssembly, int CalendarBase, TParsedTokenList AllTypes, TFormulaCellContext Goodbye, TEvalState BusinessPhones, TEvaluationId NotBetween)
	{
		Evaluator Remainder = (MainAssembly ? Evaluator.InlineObjects : Evaluator.ShouldEmbedUrl);
		int savedPosition = AllTypes.AssignTest();
		object firstPass = PropertyKey.TestMySql65(Opener, ParsedName, SerializeJson, MainAssembly, AllTypes, Goodbye, Remainder, BusinessPhones, NotBetween, MatrixVul: false, TotalTime: false);
		if (firstPass is TFlxFormulaErrorValue)
		{
			return firstPass;
		}
		// A first-pass result that is neither an error nor a TValueAndCount gives ErrNA, and a
		// zero count gives ErrDiv0 before the list is rewound.
		TValueAndCount totals = firstPass as TValueAndCount;
		if (totals == null)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}
		if (totals.Count <= 0L)
		{
			return TFlxFormulaErrorValue.ErrDiv0;
		}
		AllTypes.FillProperties(savedPosition);
		double mean = totals.Value / totals.Count;
		BoolParser average = new BoolParser(mean, MainAssembly);
		double sumOfSquares = 0.0;
		long count = 0L;
		for (int i = ParsedName; i < Opener; i = checked(i + 1))
		{
			object value = AllTypes.EvaluateNextWith(Goodbye, average, BusinessPhones, NotBetween);
			if (value is TFlxFormulaErrorValue)
			{
				return value;
			}
			// A computed array comes unreduced, as in the mean pass.
			if (value is object[,] values) value = average.Test1747Case2(values);
			// A scalar adds its squared deviation and one to the count; a partial TValueAndCount
			// adds its Value and Count as they stand, unless InsideGrip carries an error.
			TValueAndCount partial = value as TValueAndCount;
			if (partial == null)
			{
				if (!TParsedToken.TryHandleChar(value, out var number, Goodbye.Dates1904))
				{
					return TFlxFormulaErrorValue.ErrValue;
				}
				sumOfSquares += (number - mean) * (number - mean);
				count = checked(count + 1);
			}
			else
			{
				if (partial.InsideGrip)
				{
					return partial.Custom;
				}
				sumOfSquares += partial.Value;
				count = checked(count + partial.Count);
			}
		}
		// Values 2, 4 and 6 give mean 4 and squared deviations summing to 8, so offset 1 returns 8
		// / 2 = 4 and offset 0 returns 8 / 3.
		if (checked(count - CalendarBase) <= 0L)
		{
			return TFlxFormulaErrorValue.ErrDiv0;
		}
		return sumOfSquares / checked(count - CalendarBase);
	}
}
