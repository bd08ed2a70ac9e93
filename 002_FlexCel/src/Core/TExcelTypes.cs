using System;
using System.Globalization;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Conversions between .NET values and the values a cell can hold: numbers (as double), strings and rich strings,
/// booleans, error values, formulas and nothing (null).
/// </summary>
public static class TExcelTypes
{
	/// <summary>
	/// The no-error value that <see cref="GetDouble"/> reports for values that are not errors.
	/// </summary>
	private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

	/// <summary>
	/// Converts a .NET value to one a cell can hold. Every numeric type becomes a double, a date becomes its serial
	/// number in the date system of the workbook (1904 or 1900), a time span becomes days, a char becomes a string
	/// and DBNull becomes null. Strings, rich strings, booleans, error values and formulas are kept; any other object
	/// becomes its text.
	/// </summary>
	public static object ConvertToAllowedObject(object value, bool dates1904)
	{
		if (value == null || value is DBNull) return null;
		if (value is double || value is string || value is bool || value is TRichString || value is TFlxFormulaErrorValue || value is TFormula) return value;
		if (value is DateTime) return FlxDateTime.ToOADate((DateTime)value, dates1904);
		if (value is TimeSpan) return ((TimeSpan)value).TotalDays;
		if (value is char) return value.ToString();

		switch (Type.GetTypeCode(value.GetType()))
		{
			case TypeCode.Byte:
			case TypeCode.SByte:
			case TypeCode.Int16:
			case TypeCode.UInt16:
			case TypeCode.Int32:
			case TypeCode.UInt32:
			case TypeCode.Int64:
			case TypeCode.UInt64:
			case TypeCode.Single:
			case TypeCode.Decimal:
				if (value is Enum) break;
				return Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}

		return Convert.ToString(value, CultureInfo.CurrentCulture);
	}

	/// <summary>
	/// The kind of a cell value, as <see cref="ConvertToAllowedObject"/> returns them. Any other number type is a
	/// number too, and a date is a date time; other objects are unknown.
	/// </summary>
	public static TCellType ObjectToCellType(object value)
	{
		if (value == null) return TCellType.Empty;
		if (value is string || value is TRichString) return TCellType.String;
		if (value is bool) return TCellType.Bool;
		if (value is TFlxFormulaErrorValue) return TCellType.Error;
		if (value is TFormula) return TCellType.Formula;
		if (value is DateTime) return TCellType.DateTime;
		if (value is Enum) return TCellType.Unknown;
		switch (Type.GetTypeCode(value.GetType()))
		{
			case TypeCode.Double:
			case TypeCode.Byte:
			case TypeCode.SByte:
			case TypeCode.Int16:
			case TypeCode.UInt16:
			case TypeCode.Int32:
			case TypeCode.UInt32:
			case TypeCode.Int64:
			case TypeCode.UInt64:
			case TypeCode.Single:
			case TypeCode.Decimal:
				return TCellType.Number;
		}
		return TCellType.Unknown;
	}

	/// <summary>
	/// Reads a cell value as a number for a calculation. Numbers give themselves and booleans 1 or 0; strings give 1,
	/// or 0 when empty (as the string cells do: COUNTBLANK takes a string of 0 for ""); empty cells and other values
	/// give 0. valueType tells which kind the value was, and errorValue holds the error when it was one (else the
	/// no-error value 255).
	/// </summary>
	public static double GetDouble(object value, out TCellType valueType, out TFlxFormulaErrorValue errorValue)
	{
		errorValue = NoError;
		valueType = ObjectToCellType(value);
		switch (valueType)
		{
			case TCellType.Number:
				return Convert.ToDouble(value, CultureInfo.InvariantCulture);
			case TCellType.Bool:
				return (bool)value ? 1 : 0;
			case TCellType.Error:
				errorValue = (TFlxFormulaErrorValue)value;
				return 0;
			case TCellType.DateTime:
				valueType = TCellType.Number;
				return FlxDateTime.ToOADate((DateTime)value, false);
			case TCellType.String:
				return value.ToString().Length > 0 ? 1 : 0;
			default:
				return 0;
		}
	}

	/// <summary>
	/// The value a formula result shows in its cell: the first element when the result is an array, else the result.
	/// </summary>
	public static object FormulaResultValue(object result)
	{
		object[,] arr = result as object[,];
		if (arr == null) return result;
		if (arr.GetLength(0) == 0 || arr.GetLength(1) == 0) return null;
		return arr[0, 0];
	}

	#region Other names
	/// <summary>Same as <see cref="GetDouble"/>.</summary>
	public static double ToggleOption(object value, out TCellType valueType, out TFlxFormulaErrorValue errorValue) { return GetDouble(value, out valueType, out errorValue); }
	/// <summary>Same as <see cref="GetDouble"/>.</summary>
	public static double ListBlobsImpl(object value, out TCellType valueType, out TFlxFormulaErrorValue errorValue) { return GetDouble(value, out valueType, out errorValue); }
	/// <summary>Same as <see cref="GetDouble"/>.</summary>
	public static double AdjustForScale(object value, out TCellType valueType, out TFlxFormulaErrorValue errorValue) { return GetDouble(value, out valueType, out errorValue); }
	/// <summary>Same as <see cref="FormulaResultValue"/>.</summary>
	public static object AdjustTag(object result) { return FormulaResultValue(result); }
	/// <summary>Same as <see cref="FormulaResultValue"/>.</summary>
	public static object OnResumed(object result) { return FormulaResultValue(result); }
	/// <summary>Same as <see cref="FormulaResultValue"/>.</summary>
	public static object OnLeave1(object result) { return FormulaResultValue(result); }
	/// <summary>Same as <see cref="FormulaResultValue"/>.</summary>
	public static object DualIdentifier(object result) { return FormulaResultValue(result); }
	/// <summary>Same as <see cref="FormulaResultValue"/>.</summary>
	public static object ArrayShort(object result) { return FormulaResultValue(result); }
	#endregion
}
