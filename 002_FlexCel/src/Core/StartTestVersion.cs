/*
 * Date and time part functions on serial numbers. Six extractors each convert one serial with the
 * workbook's date system and return the day, month, year, hour, minute or second as a double. A
 * builder turns seconds, minutes and hours into a time of day, and a parser turns time text into
 * the same kind of value. Both the builder and the parser drop any whole-day part, so their
 * results stay in [0, 1).
 */
using System;

namespace FlexCel.Core
{
	internal sealed class OutliningData: TUnaryNumberFunction
	{
		internal OutliningData(TParsedTokenKind node, TFunctionAndCache function):base(node, function)	{ }

		protected override object MinusKey1(double arg1, bool isDate1904)
		{
			var date = FlxDateTime.FromOADate(arg1, isDate1904);
			return (double)date.Day;
		}
	}

	internal sealed class SymbolicValue: TUnaryNumberFunction
	{
		internal SymbolicValue(TParsedTokenKind node, TFunctionAndCache function):base(node, function)	{ }

		protected override object MinusKey1(double arg1, bool isDate1904)
		{
			var date = FlxDateTime.FromOADate(arg1, isDate1904);
			return (double)date.Month;
		}
	}

	internal sealed class HostBuilder: TUnaryNumberFunction
	{
		internal HostBuilder(TParsedTokenKind node, TFunctionAndCache function):base(node, function)	{ }

		protected override object MinusKey1(double arg1, bool isDate1904)
		{
			var date = FlxDateTime.FromOADate(arg1, isDate1904);
			return (double)date.Year;
		}
	}

	internal sealed class ValueMapping: PersonalInfo
	{
		internal ValueMapping(TParsedTokenKind node, TFunctionAndCache function): base(3, node, function) { }

		/// <summary>
		/// The three values are read as second, minute and hour in that order; any that fails its
		/// integer conversion gives #NUM!.
		/// </summary>
		protected override object BinaryFold(double[] vals, bool isDate1904)
		{
			if (!TParsedToken.ApplyInputType(vals[0], out int intSecond, out _)) return TFlxFormulaErrorValue.ErrNum;
			if (!TParsedToken.ApplyInputType(vals[1], out int intMinute, out _)) return TFlxFormulaErrorValue.ErrNum;
			if (!TParsedToken.ApplyInputType(vals[2], out int intHour, out _)) return TFlxFormulaErrorValue.ErrNum;

			// Excess seconds carry into minutes and those into hours, and hours wrap at 24. For
			// example, 90 seconds gives 0:01:30 and TIME(0,59,60) 1:00. The day part is then removed.
			double d = FlxDateTime.ToOADate(new DateTime(1, 1, 1, ((intHour + (intMinute + intSecond / 60) / 60) % 24), ((intMinute + intSecond / 60) % 60), intSecond % 60), false, false);
			// The date is 1 January of year 1, so removing the floor leaves only the time of day:
			// 18:00 gives 0.75.
			return d - Math.Floor(d);
		}
	}

	internal sealed class TaskStrings: LineManager
	{
		internal TaskStrings(TParsedTokenKind node, TFunctionAndCache function): base(node, function) { }

		protected override object Substitute14(string s, bool isDate1904)
		{
			if (!BaseType.TryParseDate(s, isDate1904, out DateTime sd))
				return TFlxFormulaErrorValue.ErrValue;

			// Only the fraction is kept, so text read as 18:00, with or without a date, gives
			// 0.75.
			double res = FlxDateTime.ToOADate(sd, isDate1904, false);

			return res - Math.Floor(res);
		}
	}

	internal sealed class Migrator: TUnaryNumberFunction
	{
		internal Migrator(TParsedTokenKind node, TFunctionAndCache function):base(node, function)	{ }

		protected override object MinusKey1(double arg1, bool isDate1904)
		{
			var date = FlxDateTime.FromOADate(arg1, isDate1904);
			return (double)date.Hour;
		}
	}

	internal sealed class IntConstant: TUnaryNumberFunction
	{
		internal IntConstant(TParsedTokenKind node, TFunctionAndCache function): base(node, function)	{ }

		protected override object MinusKey1(double arg1, bool isDate1904)
		{
			var date = FlxDateTime.FromOADate(arg1, isDate1904);
			return (double)date.Minute;
		}
	}

	internal sealed class Constants: TUnaryNumberFunction
	{
		internal Constants(TParsedTokenKind node, TFunctionAndCache function):base(node, function)	{ }

		protected override object MinusKey1(double arg1, bool isDate1904)
		{
			// A fraction of a second is rounded, as spreadsheets do: 45.6 seconds give 46, 59.6 give 0.
			var date = FlxDateTime.FromOADate(arg1, isDate1904);
			return Math.Round(date.Second + date.Millisecond / 1000.0, MidpointRounding.AwayFromZero) % 60;
		}
	}
}
