/*
 * Evaluates several spreadsheet financial functions built on TFinancialFunction. In each one,
 * Evaluate takes its arguments off the token list and hands plain numbers to a static helper that
 * does the arithmetic. DocFileBuilder and ArrayQuantity both read their arguments through
 * ReadLoanArgs and differ only in the closed-form formula they apply. NancyViewData discounts a
 * series of values taken from arrays, references and scalars; LogMessage, TestRelative and
 * FixupData share a running sum, divisor and count by ref. CFLAGSYM_FLAGS collects one or two
 * lists of numbers and an optional guess, then passes them to ReadAcceptType.
 */
using System;
using System.Linq;

#pragma warning disable CS1591

namespace FlexCel.Core
{
	internal sealed class DocFileBuilder : TFinancialFunction
	{
		internal DocFileBuilder(int validated_output, TParsedTokenKind json_decode, TFunctionAndCache m_value)
			: base(validated_output, json_decode, m_value)
		{
		}

		/// <summary>
		/// Returns the first error ReadLoanArgs reports. Otherwise it passes the rate, period
		/// count, payment, fifth value and timing flag to GetPassword.
		/// </summary>
		internal override object Evaluate(TParsedTokenList output_elem, TFormulaCellContext else_body, TRangeAggregator data_size, TEvalState image_formatter, TEvaluationId results)
		{
			double amount;
			double tilt;
			double rowWidths;
			double baseLength;
			double lineWidth;
			int fillWidths;

			object error = ReadLoanArgs(output_elem, else_body, image_formatter, results, false, out amount, out tilt, out rowWidths, out baseLength, out lineWidth, out fillWidths);
			if (error != null) return error;
			return GetPassword(amount, rowWidths, baseLength, lineWidth, fillWidths);
		}

		/// <summary>
		/// Discounts lineWidth and rowWidths payments of baseLength back over rowWidths periods at
		/// rate amount, with the sign flipped. Example: amount 0.1, rowWidths 2, baseLength 100,
		/// lineWidth 0 and fillWidths 0 give t0 = 1.21 and 100*0.21/0.1 = 210, so the result is
		/// -210/1.21 ≈ -173.55.
		/// </summary>
		internal static object GetPassword(double amount, double rowWidths, double baseLength, double lineWidth, int fillWidths)
		{
			// With a zero rate the general formula would divide by zero, so it uses the
			// undiscounted total: payments times periods plus lineWidth, negated.
			if (amount == 0) //Avoid div by 0.
			{
				return -lineWidth - (baseLength * rowWidths);
			}
			// Any non-zero fillWidths moves payments to the start of each period, which scales
			// every payment by one more factor of 1 + amount.
			double bedtime = fillWidths != 0 ? 1 + amount : 1; //Begin of period.
			var t0 = Math.Pow(1 + amount, rowWidths);
			return -(lineWidth + baseLength * bedtime * (t0 - 1) / amount) / t0;
		}
	}

	internal sealed class ArrayQuantity : TFinancialFunction
	{
		internal ArrayQuantity(int index2, TParsedTokenKind self, TFunctionAndCache dbcResults)
			: base(index2, self, dbcResults)
		{
		}

		internal override object Evaluate(TParsedTokenList data_address, TFormulaCellContext source_data, TRangeAggregator parse_bool, TEvalState shader_program, TEvaluationId data_in)
		{
			double q;
			double b;
			double h;
			double sum;
			double x;
			int idx;

			object error = ReadLoanArgs(data_address, source_data, shader_program, data_in, false, out q, out b, out h, out sum, out x, out idx);
			if (error != null) return error;
			return DeleteBlob(q, h, sum, x, idx);
		}

		/// <summary>
		/// Compounds x forward over h periods and adds the compounded value of h payments of sum,
		/// all negated. Example: q 0.1, h 2, sum 100, x 0 and idx 0 give t0 = 1.21 and
		/// -100/0.1*0.21 = -210. With idx 1 the payment term becomes -231.
		/// </summary>
		internal static object DeleteBlob(double q, double h, double sum, double x, int idx)
		{
			// A zero rate falls back to the plain sum of x and h payments, negated, which avoids
			// dividing by q.
			if (q == 0) //Avoid div by 0.
			{
				return -x - (h * sum);
			}
			double set_opts = idx != 0 ? 1 + q : 1; //Begin of period.
			var t0 = Math.Pow(1 + q, h);
			return -(x * t0) - set_opts * sum / q * (t0 - 1);
		}
	}

	internal sealed  class NancyViewData : TFinancialFunction
	{
		internal NancyViewData(int newSelection, TParsedTokenKind segments, TFunctionAndCache displayText)
			: base(newSelection, segments, displayText)
		{
		}

		/// <summary>
		/// Every argument except one is evaluated first, and values is filled from the back because
		/// the token list yields arguments last to first. The token evaluated last is therefore the
		/// first argument, and it becomes the discount rate. FirstClass.Adaptor makes every number
		/// count.
		/// </summary>
		internal override object Evaluate(TParsedTokenList colInt, TFormulaCellContext availableRecords, TRangeAggregator depthTest, TEvalState serialised, TEvaluationId data_create)
		{
			var values = new object[FArgCount-1];
			var isConst = new bool[FArgCount-1];
			for (int i = FArgCount-1; i > 0; i--)
			{
				values[i-1] = ShowView(colInt, availableRecords, serialised, data_create, out isConst[i-1]);
				if (values[i-1] is TFlxFormulaErrorValue) return values[i-1];
			}

			//We get the last value.
			var error = colInt.EvaluateNext(availableRecords, serialised, data_create);
			if (error is TFlxFormulaErrorValue) return error;

			double decorationStyle;
			// The rate must convert to a number; otherwise the result is #VALUE!.
			if (!TParsedToken.Whitespace(error, out decorationStyle, availableRecords.Dates1904))
				return TFlxFormulaErrorValue.ErrValue;

			long n;
			return TestJobBuilder(availableRecords.Workbook, decorationStyle, values, isConst, serialised, data_create, FirstClass.Adaptor, out n);
		}

		/// <summary>
		/// ItemQuestion1 returns ErrInternal to signal that it filled Values or refValue instead of
		/// producing a final value. Any other result, error or not, is returned as is. An array
		/// takes precedence over a reference, and a reference flagged as a static result gives
		/// #VALUE!.
		/// </summary>
		internal static object ShowView(TParsedTokenList pt, TFormulaCellContext wn, TEvalState ai, TEvaluationId mode, out bool isConstant)
		{
			isConstant = false;
			ParserService refValue = null;
			object[,] Values = null;
			
			var errorValue = TParsedToken.ItemQuestion1(pt, wn, ai, mode, out refValue, out Values, TFlxFormulaErrorValue.ErrValue, true, true, true, out isConstant, wn.Dates1904);
			if (errorValue != TFlxFormulaErrorValue.ErrInternal) return errorValue; 

			if (Values != null) return Values;

			if (refValue.IsStaticResult()) return TFlxFormulaErrorValue.ErrValue;
			return refValue;
		}

		/// <summary>
		/// Adds each number divided by (1 + rate) raised to its position, with positions counted
		/// across all arguments in order. N reports how many numbers were seen. Example: rate 0.1
		/// with 110 and 121 gives 110/1.1 + 121/1.21 = 200.
		/// </summary>
		internal static object TestJobBuilder(ExcelFile path, double discount_, object[] seen, bool[] constant, TEvalState ft, TEvaluationId mrs, FirstClass period_format, out long N)
		{
			N = 0;
			// A rate of -1 would make the first divisor zero.
			if (discount_ == -1)
				return TFlxFormulaErrorValue.ErrDiv0;
			
			var p0 = 0D;
			// divisor holds (1 + rate)^k for the position k of the next value, starting at k = 1.
			var divisor = 1 + discount_;


			for (int i = 0; i < seen.Length; i++)
			{
				var error = LogMessage(path, seen[i], constant[i], discount_, ref p0, ref divisor, ref N, ft, mrs, period_format);
				if (error != null) return error;
			}
			
			// When no numbers were seen, the result is 0 if at least one argument was not
			// constant, and #VALUE! if every argument was a constant.
			if (N <= 0)
				return WriteDocument(constant) ? (object) 0 : TFlxFormulaErrorValue.ErrValue;

			return p0;
		}

		/// <summary>
		/// Returns true as soon as any entry is false, and false for an empty array.
		/// </summary>
		private static bool WriteDocument(bool[] rows)
		{
			for (int i = 0; i < rows.Length; i++)
				if (!rows[i]) return true;
			return false;
		}

		/// <summary>
		/// Handles one argument according to its shape: a 2D array, a ParserService reference or a
		/// scalar. Returns the first error met, or null.
		/// </summary>
		private static object LogMessage(ExcelFile workbook, object entity, bool is_valid, double discount_, ref double p0, ref double divisor, ref long n, TEvalState id1, TEvaluationId mode, FirstClass period_format)
		{
			var arr = entity as object[,];
			if (arr != null)
			{
				// Cells are visited row by row. An error cell ends the evaluation, numbers are
				// discounted in this order, and other values are skipped, except that a string in
				// a constant argument gives #VALUE!.
				for (int j = 0; j < arr.GetLength(0); j++)
				{
					for (int i = 0; i < arr.GetLength(1); i++)
					{
						if (arr[j, i] is TFlxFormulaErrorValue)
						{
							return arr[j, i];
						}

						if (arr[j, i] is double)
						{
							FixupData((double)arr[j, i], discount_, ref p0, ref divisor, ref n, period_format);
						}

						if (is_valid && arr[j, i] is string)
						{
							return TFlxFormulaErrorValue.ErrValue;
						}
					}
				}
				return null;
			}

			var refResult = entity as ParserService;
			if (refResult != null)
			{
				// Ranges are walked from the last index down to 0, and this order decides which
				// values receive the earlier periods.
				for (int i = refResult.PaddingLeft-1; i >= 0; i--)
				{
					var error = TestRelative(workbook, refResult[i], discount_, ref p0, ref divisor, ref n, id1, mode, period_format);
					if (error != null) return error;
				}
				return null;
			}

			double val;
			// A scalar that does not convert to a number is skipped and does not use up a period.
			if (TParsedToken.Whitespace(entity, out val, workbook.OptionsDates1904))
			{
				FixupData(val, discount_, ref p0, ref divisor, ref n, period_format);
			}

			return null;
		}

		/// <summary>
		/// Accepts a single cell or a pair of corners. Any other count gives #VALUE!, a null corner
		/// gives #N/A, and corners whose Defaulto or FireMethod differ give #REF!.
		/// </summary>
		private static object TestRelative(ExcelFile path, TCellRef[] daily, double discount_, ref double p0, ref double divisor, ref long n, TEvalState id1, TEvaluationId mode, FirstClass period_format)
		{
			if (daily.Length < 1 || daily.Length > 2)
				return TFlxFormulaErrorValue.ErrValue;

			var endpoint1 = daily[0];
			var endpoint2 = endpoint1;
			if (daily.Length > 1)
				endpoint2 = daily[1];

			if (endpoint1 == null || endpoint2 == null)
				return TFlxFormulaErrorValue.ErrNA;

			if (endpoint1.Defaulto != endpoint2.Defaulto || endpoint1.FireMethod != endpoint2.FireMethod)
				return TFlxFormulaErrorValue.ErrRef;

			// The corners may come in either order, so the min and max of each coordinate form the
			// bounding box. GetterRole drives the outer loop and Scrollable the inner one.
			var bodyFirst = Math.Min(endpoint1.GetterRole, endpoint2.GetterRole);
			var body_last = Math.Min(endpoint1.Scrollable, endpoint2.Scrollable);
			var node = Math.Max(endpoint1.GetterRole, endpoint2.GetterRole);
			var year = Math.Max(endpoint1.Scrollable, endpoint2.Scrollable);

			for (int relDir = bodyFirst; relDir <= node; relDir++)
				for (int absDir = body_last; absDir <= year; absDir++)
				{
					// Each cell is read through Defaulto.Adjust and ReadFile. An error value stops
					// the walk, numbers are discounted and anything else is skipped.
					var val = ReadFile((object)endpoint1.Defaulto.Adjust(endpoint1.FireMethod, relDir, absDir, -1, id1, mode), path.OptionsDates1904);
					var error = val as TFlxFormulaErrorValue?;
					if (error != null)
						return error;

					if (val is double)
						FixupData((double)val, discount_, ref p0, ref divisor, ref n, period_format);

				}

			return null;
		}

		/// <summary>
		/// Dense counts only values at or below zero, LargeHeapSize only values at or above zero,
		/// and Adaptor counts all values. The divisor and n advance for every value, so a value
		/// that is left out still uses up its period. Example: with rate 0.1 and Dense, the values
		/// 50 and then -121 give -121/1.21 = -100.
		/// </summary>
		private static void FixupData(double val, double discount_, ref double p0, ref double divisor, ref long n, FirstClass period_format)
		{
			if ((period_format == FirstClass.Dense && val <= 0) ||
				period_format == FirstClass.Adaptor ||
				(period_format == FirstClass.LargeHeapSize && val >= 0))
				p0 += val / divisor;
			divisor *= 1 + discount_;
			n++;
		}
	}

	internal sealed partial class CFLAGSYM_FLAGS : TFinancialFunction
	{
		/// <summary>
		/// Number of list arguments read before the optional guess; an FArgCount above it means a
		/// guess was supplied.
		/// </summary>
		private readonly int StatePressed;

		internal CFLAGSYM_FLAGS(int oampol, TParsedTokenKind f_utexture, TFunctionAndCache buildableChain, int value)
			: base(oampol, f_utexture, buildableChain)
		{
			StatePressed = value;
		}

		internal override object Evaluate(TParsedTokenList wall, TFormulaCellContext data_send, TRangeAggregator topic, TEvalState x1, TEvaluationId flag_label)
		{
			// The guess defaults to 0.1. Because arguments come off the list last to first, a
			// supplied guess is read before the lists.
			var guess = 0.1;
			double[] values;
			double[] rates;
			if (FArgCount > StatePressed)
			{
				var error = wall.EvaluateNext(data_send, x1, flag_label);
				if (error is TFlxFormulaErrorValue) return error;

				if (!TParsedToken.Whitespace(error, out guess, data_send.Dates1904))
					return TFlxFormulaErrorValue.ErrValue;
			}

			// A guess at or below -1 is rejected with #VALUE!.
			if (guess <= -1)
				return TFlxFormulaErrorValue.ErrValue;

			values = null;
			// With more than one list argument, the later list is read first into values and must
			// hold at least two numbers. With only one list argument, values stays null when
			// passed to ReadAcceptType.
			if (StatePressed > 1)
			{
				var error2 = IListSyncRoot(wall, data_send, out values, x1, flag_label);
				if (error2 != null) return error2;
				if (values == null || values.Length < 2)
					return TFlxFormulaErrorValue.ErrNum;
			}

			// rates comes from the earlier argument and also needs at least two numbers, otherwise
			// the result is #NUM!.
			var error3 = IListSyncRoot(wall, data_send, out rates, x1, flag_label);
			if (error3 != null) return error3;
			if (rates == null || rates.Length < 2)
				return TFlxFormulaErrorValue.ErrNum;
			
			return ReadAcceptType(guess, values, rates);
		}

		/// <summary>
		/// Turns one argument into a flat array of numbers, relying on the same ErrInternal signal
		/// from ItemQuestion1 as ShowView.
		/// </summary>
		private static object IListSyncRoot(TParsedTokenList prev, TFormulaCellContext outgoingKeys, out double[] x, TEvalState x1, TEvaluationId flag_label)
		{
			x = null;
			ParserService read = null;
			object[,] vals = null;
			bool isConstant;

			var alignItems = TParsedToken.ItemQuestion1(prev, outgoingKeys, x1, flag_label, out read, out vals, TFlxFormulaErrorValue.ErrValue, true, true, true, out isConstant, outgoingKeys.Dates1904);
			if (alignItems != TFlxFormulaErrorValue.ErrInternal) return alignItems;

			// A constant that is a single string gives #VALUE! instead of an empty list.
			if (isConstant && vals.GetLength(0) == 1 && vals.GetLength(1) == 1 && vals[0, 0] is string)
				return TFlxFormulaErrorValue.ErrValue;

			if (vals != null) //We read from an array:
			{
				double[] tmp;
				var error4 = ParsePaths(vals, out tmp);
				if (error4 != null) return error4;
				x = tmp;
				return null;
			}
			
			if (read.IsStaticResult())
				return TFlxFormulaErrorValue.ErrValue;

            var error2 = GetTestCase(outgoingKeys.Workbook, read, out x, x1, flag_label);
			return error2;
		}

		/// <summary>
		/// Collects numbers row by row and ignores other values. The first error cell is returned,
		/// and x stays null in that case.
		/// </summary>
		private static object ParsePaths(object[,] invalid, out double[] x)
		{
			x = null;
			var errVal = new System.Collections.Generic.List<double>();
			for (int i = 0; i < invalid.GetLength(0); i++)
			{
				for (int j = 0; j < invalid.GetLength(1); j++)
				{
					if (invalid[i, j] is TFlxFormulaErrorValue)
						return invalid[i, j];
					if (invalid[i, j] is double)
						errVal.Add((double)invalid[i, j]);
				}
			}

			x = errVal.ToArray();
			return null;
		}
		
		/// <summary>
		/// Gathers numbers from every range, last index first, into a ListComparer, then takes the
		/// resulting array from GetLastEpoch.
		/// </summary>
		private static object GetTestCase(ExcelFile path, ParserService script_content, out double[] x, TEvalState x1, TEvaluationId flag_label)
		{
			x = null;
			var config = new ListComparer();

			for (int i = script_content.PaddingLeft-1; i >= 0; i--)
			{
				var error = SetGroups(path, script_content[i], config, x1, flag_label);
				if (error != null) return error;
			}

			x = config.GetLastEpoch();
			return null;
		}

		/// <summary>
		/// Uses the same corner checks and bounding-box walk as TestRelative, but hands numbers to
		/// the collector instead of discounting them. Errors stop the walk and other values are
		/// skipped.
		/// </summary>
		private static object SetGroups(ExcelFile path, TCellRef[] by, ListComparer addcallback, TEvalState x1, TEvaluationId flag_label)
		{
			if (by.Length < 1 || by.Length > 2)
				return TFlxFormulaErrorValue.ErrValue;

			var endpoint1 = by[0];
			var endpoint2 = endpoint1;
			if (by.Length > 1)
				endpoint2 = by[1];

			if (endpoint1 == null || endpoint2 == null)
				return TFlxFormulaErrorValue.ErrNA;

			if (endpoint1.Defaulto != endpoint2.Defaulto || endpoint1.FireMethod != endpoint2.FireMethod)
				return TFlxFormulaErrorValue.ErrRef;

			var bodyFirst = Math.Min(endpoint1.GetterRole, endpoint2.GetterRole);
			var body_last = Math.Min(endpoint1.Scrollable, endpoint2.Scrollable);
			var node = Math.Max(endpoint1.GetterRole, endpoint2.GetterRole);
			var year = Math.Max(endpoint1.Scrollable, endpoint2.Scrollable);

			for (int relDir = bodyFirst; relDir <= node; relDir++)
				for (int absDir = body_last; absDir <= year; absDir++)
				{
					var val = ReadFile((object)endpoint1.Defaulto.Adjust(endpoint1.FireMethod, relDir, absDir, -1, x1, flag_label), path.OptionsDates1904);
					var error = val as TFlxFormulaErrorValue?;
					if (error != null)
						return error;

                    if (val is double)
                        addcallback.CreateCodeWiki((double)val);
				}

			return null;
		}
	}
}
