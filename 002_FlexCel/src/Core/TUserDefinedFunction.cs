using System;
using System.Globalization;

namespace FlexCel.Core
{
	/// <summary>
	/// A function that formulas can call by name besides the built-in ones, such as the functions
	/// of an add-in or of a macro module. Derive from this class, override <see cref="Evaluate"/>
	/// and register the function in the workbook. The static helpers read the arguments the way
	/// Excel does.
	/// </summary>
	public abstract partial class TUserDefinedFunction
	{
		#region Variables
		private readonly string FName;
		private readonly string FInternalName;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a function whose name in formula text and in the file are the same.
		/// </summary>
		/// <param name="aName">Name of the function, as in formulas.</param>
		protected TUserDefinedFunction(string aName)
			: this(aName, aName)
		{
		}

		/// <summary>
		/// Creates a function whose name in the file differs from the name formulas show.
		/// </summary>
		/// <param name="aName">Name of the function, as in formulas.</param>
		/// <param name="aInternalName">Name of the function as the file stores it.</param>
		protected TUserDefinedFunction(string aName, string aInternalName)
		{
			FName = aName;
			FInternalName = aInternalName;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Name of the function, as in formulas.
		/// </summary>
		public string Name { get { return FName; } }

		/// <summary>
		/// Name of the function as the file stores it.
		/// </summary>
		public string InternalName { get { return FInternalName; } }
		#endregion

		#region Evaluate
		/// <summary>
		/// Calculates the function.
		/// </summary>
		/// <param name="arguments">The workbook and cell of the formula that calls the function.</param>
		/// <param name="parameters">The arguments of the call: numbers, strings, booleans, errors,
		/// null for empty arguments, <see cref="TXls3DRange"/> for references and object[,] for arrays.</param>
		/// <returns>The result: a number, a string, a boolean, a <see cref="TFlxFormulaErrorValue"/>,
		/// an object[,] array or a <see cref="TXls3DRange"/>.</returns>
		public abstract object Evaluate(TUdfEventArgs arguments, object[] parameters);
		#endregion

		#region Helpers
		/// <summary>
		/// Checks the arguments of a call: their number, and that none of them is an error.
		/// </summary>
		/// <param name="parameters">Arguments of the call.</param>
		/// <param name="expectedCount">Number of arguments the function takes; -1 for any number.</param>
		/// <param name="error">#VALUE! when the number is wrong, or the first argument that is an error.</param>
		/// <returns>True when the arguments are fine.</returns>
		protected static bool CheckParameters(object[] parameters, int expectedCount, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrValue;
			int count = parameters == null ? 0 : parameters.Length;
			if (expectedCount >= 0 && count != expectedCount) return false;

			for (int i = 0; i < count; i++)
			{
				if (parameters[i] is TFlxFormulaErrorValue)
				{
					error = (TFlxFormulaErrorValue)parameters[i];
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Reads an argument as a number, as Excel does: booleans are 1 or 0, an empty argument is
		/// 0, text must be a number or a date, a reference must be a single cell and an array gives
		/// its first item.
		/// </summary>
		/// <param name="xls">Workbook, to read the cells of references.</param>
		/// <param name="value">The argument.</param>
		/// <param name="result">The number.</param>
		/// <param name="error">The error when the method returns false.</param>
		/// <returns>True if the argument is a number.</returns>
		public static bool TryGetDouble(ExcelFile xls, object value, out double result, out TFlxFormulaErrorValue error)
		{
			result = 0;
			value = GetSingleValue(xls, value);
			error = TFlxFormulaErrorValue.ErrValue;

			if (value == null) return true;
			if (value is double)
			{
				result = (double)value;
				return true;
			}
			if (value is bool)
			{
				result = (bool)value ? 1 : 0;
				return true;
			}
			if (value is TFlxFormulaErrorValue)
			{
				error = (TFlxFormulaErrorValue)value;
				return false;
			}
			if (value is DateTime)
			{
				// Dates are serial numbers of the date system of the workbook.
				if (FlxDateTime.TryToOADate((DateTime)value, xls != null && xls.OptionsDates1904, out result)) return true;
				error = TFlxFormulaErrorValue.ErrNum;
				return false;
			}
			if (value is IConvertible && !(value is string) && !(value is char))
			{
				result = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				return true;
			}

			string s = Convert.ToString(value, CultureInfo.CurrentCulture);
			if (s == null) return false;
			s = s.Trim();
			if (s.Length == 0) return false;
			return TParsedToken.TryHandleChar(s, out result, xls != null && xls.OptionsDates1904);
		}

		/// <summary>
		/// Reads an argument as text, as Excel does: numbers are written in the current culture,
		/// booleans as TRUE or FALSE, an empty argument is an empty string, a reference must be a
		/// single cell and an array gives its first item.
		/// </summary>
		/// <param name="xls">Workbook, to read the cells of references.</param>
		/// <param name="value">The argument.</param>
		/// <param name="result">The text.</param>
		/// <param name="error">The error when the method returns false.</param>
		/// <returns>True if the argument can be read as text.</returns>
		public static bool TryGetString(ExcelFile xls, object value, out string result, out TFlxFormulaErrorValue error)
		{
			result = String.Empty;
			value = GetSingleValue(xls, value);
			error = TFlxFormulaErrorValue.ErrValue;

			if (value == null) return true;
			if (value is TFlxFormulaErrorValue)
			{
				error = (TFlxFormulaErrorValue)value;
				return false;
			}
			if (value is bool)
			{
				result = TFormulaMessages.TokenString((bool)value ? TFormulaToken.fmTrue : TFormulaToken.fmFalse);
				return true;
			}
			if (value is double)
			{
				result = ((double)value).ToString(CultureInfo.CurrentCulture);
				return true;
			}
			result = Convert.ToString(value, CultureInfo.CurrentCulture);
			if (result == null) result = String.Empty;
			return true;
		}

		/// <summary>
		/// Reads an argument as a boolean: numbers are true when they are not 0, and the text TRUE
		/// or FALSE is read in any case.
		/// </summary>
		/// <param name="xls">Workbook, to read the cells of references.</param>
		/// <param name="value">The argument.</param>
		/// <param name="result">The boolean.</param>
		/// <param name="error">The error when the method returns false.</param>
		/// <returns>True if the argument can be read as a boolean.</returns>
		public static bool TryGetBoolean(ExcelFile xls, object value, out bool result, out TFlxFormulaErrorValue error)
		{
			result = false;
			value = GetSingleValue(xls, value);
			error = TFlxFormulaErrorValue.ErrValue;

			if (value == null) return true;
			if (value is bool)
			{
				result = (bool)value;
				return true;
			}
			if (value is TFlxFormulaErrorValue)
			{
				error = (TFlxFormulaErrorValue)value;
				return false;
			}
			string s = value as string;
			if (s != null)
			{
				s = s.Trim();
				if (String.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) { result = true; return true; }
				if (String.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) { result = false; return true; }
				return false;
			}

			double d;
			if (!TryGetDouble(xls, value, out d, out error)) return false;
			result = d != 0;
			return true;
		}

		/// <summary>
		/// Feeds every number of a list of arguments to an aggregator, as SUM reads its arguments.
		/// References and arrays give each of their numbers, and skip their text, booleans and
		/// empty cells; an error inside them stops the loop with that error. Arguments written
		/// directly must be numbers (or text, booleans or empty arguments that read as numbers).
		/// </summary>
		/// <param name="xls">Workbook, to read the cells of references.</param>
		/// <param name="parameters">Arguments of the call.</param>
		/// <param name="start">First argument to read.</param>
		/// <param name="end">One past the last argument to read. Values past the end of the arguments mean the end.</param>
		/// <param name="aggregator">What receives the numbers.</param>
		/// <param name="error">The error when the method returns false.</param>
		/// <returns>True when every number was read.</returns>
		public static bool TryGetDoubleList(ExcelFile xls, object[] parameters, int start, int end, IUserDefinedFunctionAggregator aggregator, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrValue;
			if (parameters == null) return true;
			if (end > parameters.Length) end = parameters.Length;

			for (int i = start; i < end; i++)
			{
				object p = parameters[i];

				TXls3DRange range = p as TXls3DRange;
				if (range != null)
				{
					if (!AggregateRange(xls, range, aggregator, out error)) return false;
					continue;
				}

				object[,] arr = p as object[,];
				if (arr != null)
				{
					foreach (object o in arr)
					{
						if (!AggregateListValue(o, aggregator, out error)) return false;
					}
					continue;
				}

				double d;
				if (!TryGetDouble(xls, p, out d, out error)) return false;
				if (!aggregator.Process(d, out error)) return false;
			}
			return true;
		}
		#endregion

		#region Private
		private static bool AggregateRange(ExcelFile xls, TXls3DRange range, IUserDefinedFunctionAggregator aggregator, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrValue;
			if (xls == null) return false;
			for (int sheet = range.Sheet1; sheet <= range.Sheet2; sheet++)
			{
				for (int row = range.Top; row <= range.Bottom; row++)
				{
					for (int col = range.Left; col <= range.Right; col++)
					{
						if (!AggregateListValue(GetCellValue(xls, sheet, row, col), aggregator, out error)) return false;
					}
				}
			}
			return true;
		}

		private static bool AggregateListValue(object value, IUserDefinedFunctionAggregator aggregator, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrValue;
			if (value is TFlxFormulaErrorValue)
			{
				error = (TFlxFormulaErrorValue)value;
				return false;
			}
			if (value is double) return aggregator.Process((double)value, out error);
			// Text, booleans and empty cells inside references and arrays are skipped.
			return true;
		}

		/// <summary>
		/// Reduces a reference to the value of its single cell and an array to its first item. A
		/// reference of more than one cell gives #VALUE!.
		/// </summary>
		private static object GetSingleValue(ExcelFile xls, object value)
		{
			TXls3DRange range = value as TXls3DRange;
			if (range != null)
			{
				if (!range.IsOneCell || xls == null) return TFlxFormulaErrorValue.ErrValue;
				return GetCellValue(xls, range.Sheet1, range.Top, range.Left);
			}

			object[,] arr = value as object[,];
			if (arr != null)
			{
				if (arr.GetLength(0) < 1 || arr.GetLength(1) < 1) return TFlxFormulaErrorValue.ErrValue;
				return arr[0, 0];
			}
			return value;
		}

		/// <summary>
		/// Value of a cell; a formula gives its result.
		/// </summary>
		private static object GetCellValue(ExcelFile xls, int sheet, int row, int col)
		{
			int xf = -1;
			object v = xls.GetCellValue(sheet, row, col, ref xf);
			TFormula f = v as TFormula;
			if (f != null) return f.Result;
			return v;
		}
		#endregion
	}
}
