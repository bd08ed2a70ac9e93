/*
 * Turns parsed report tags into value nodes. Each node has a static factory that splits the tag's
 * arguments with MachineKeyUtil and compiles them into OrderExpired expressions or child values.
 * Each node also overrides CoreCharList1, which writes its value into the SimpleBehavior result
 * passed in, mostly through IsChecked and Priority. The nodes cover dataset captions, constant
 * values, column aggregates, row/column lookups, switch selection, repeated evaluation, cell
 * references and includes. Nodes that own tables or child values release them in Dispose and call
 * base.Dispose in a finally block. Nested evaluation depth is carried in LeafAlias.WriteByte and
 * checked against report.ExpressionRecursionLimit.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 1591 // Missing XML comment for publicly visible type or member

namespace FlexCel.Report
{
	#region Functions
	internal class RestHelper: WeirdEndPoint
	{
		/// <summary>
		/// Owned by this node and disposed in Dispose.
		/// </summary>
		private readonly DockObject dataSource;
		private readonly int columnIndex;
		internal RestHelper(string tag, TOneCellValue parent, string dataSetName, int position, FlexCelReport report, string columnName): base(tag, TValueType.FullDataSetCaptions, position)
		{
			ParameterData dataSetInfo = report.NewCoClass(dataSetName);
				// A missing data set entry and a data set entry with no table both raise the same
				// not-found error, naming the data set.
				if (dataSetInfo == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dataSetName, string.Empty);
			VirtualDataTable table = dataSetInfo.AddedItems;
				if (table == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dataSetName, string.Empty);
			dataSource = new DockObject(dataSetName, table, report.Html4Colors, report.CSharp, null, string.Empty, report);
			// The column name is resolved to an index once, at construction, and that index is
			// reused on every evaluation.
			columnIndex = dataSource.EvaluateTest(columnName);
		}

		protected override void CoreCharList1(int row, int col, int rowOffset, int colOffset, SimpleBehavior result)
		{
			base.CoreCharList1(row, col, rowOffset, colOffset, result);
			// EventBus takes the count from FillCollection for the column. The value is read
			// through RunUpgrade only when that count is positive; otherwise IsChecked is set to
			// null.
			result.EventBus = dataSource.FillCollection(columnIndex);
				if (result.EventBus > 0)  result.IsChecked = dataSource.ShortenThis(dataSource.RunUpgrade(result.Configurators, columnIndex));
				else result.IsChecked = null;
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
						// The base Dispose runs in the finally block, so it is reached even if
						// disposing the table throws.
						if (dataSource != null) dataSource.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}

	internal class BsonTypeMapper: WeirdEndPoint
	{
		/// <summary>
		/// Holds the value fixed at construction; every evaluation returns it unchanged.
		/// </summary>
		internal object AwaitingEtx;
		internal BsonTypeMapper(string tag, TOneCellValue parent, object value, int position): base(tag, TValueType.Property, position)
		{
			object val = value;
			string str = val as string;
				// Carriage returns in string values become spaces and other characters are kept,
				// so "a\r\nb" is stored as "a \nb". Values that are not strings pass through as
				// they are.
				if (str != null && str.IndexOf('\r') >= 0) val = str.Replace('\r', ' ');
			AwaitingEtx = val;
		}
		protected override void CoreCharList1(int row, int col, int rowOffset, int colOffset, SimpleBehavior result)
		{
			result.IsChecked = AwaitingEtx;
			result.Priority = SeqNoComparer;
		}
	}
	internal class EditingMode: IReportDataSets
	{
		private readonly TAggregateType aggregateType;
		private object cachedValue;
		private bool hasCachedValue;
		private readonly bool dates1904;
		/// <summary>
		/// Private; instances are built only by ReOpenDb, which parses the tag text.
		/// </summary>
		private EditingMode(string tag, TOneCellValue parent, MyResources dataSet, int columnIndex, OrderExpired valueExpression, OrderExpired filterExpression, string expressionText, TAggregateType aggType, TValueType valueType, bool isDates1904): base(tag, parent, dataSet, columnIndex, valueExpression, filterExpression, expressionText, valueType)
		{
			aggregateType = aggType; dates1904 = isDates1904;
		}
		internal static WeirdEndPoint ReOpenDb(ExcelFile xls, LeafAlias recursion, int position, TOneCellValue parent, TRichString tagText, TRichString paramText, MyResources dataSets, FlexCelReport report)
		{
			TRichString[] args = new TRichString[4];
			// Splits the parameters into at most four slots: aggregate name, data set and column,
			// optional value expression, optional filter expression. Slots with no argument stay
			// null.
			MachineKeyUtil.GetQueryByName(tagText, paramText, args, true);
			TAggregateType aggType = GetAggregateType(FileTable.FindVariable(args[0]));
			string dataSetName, columnName; TRichString extra;
				// The final flag tells BindConvert whether a value expression was given.
				TableType.BindConvert(args[1], out dataSetName, out columnName, out extra, args[2] != null);
			MyResources dataSet = report.ToNumber(dataSets, dataSetName, (string)tagText);
				OrderExpired valueExpr = null;
			// An argument that is empty or only whitespace counts as absent and leaves its
			// expression null.
			if (args[2] != null && args[2].ToString().Trim().Length > 0) valueExpr = new OrderExpired(args[2].ToString(), xls,  dataSet,  report, recursion);
				OrderExpired filterExpr = null;
			if (args[3] != null && args[3].ToString().Trim().Length > 0) filterExpr = new OrderExpired(args[3].ToString(), xls, dataSet, report, recursion);
				int columnIndex = -1;
			// A column index is looked up only when there is no value expression; otherwise it
			// stays -1.
			if (valueExpr == null) columnIndex = dataSet.VisitorPlugins.TestSave(columnName);
			return new EditingMode (Convert.ToString((string)tagText, CultureInfo.CurrentCulture), parent, dataSet, columnIndex, valueExpr, filterExpr, FileTable.FindVariable(args[2]), aggType, TValueType.Aggregate, xls.OptionsDates1904);
		}
		private static TAggregateType GetAggregateType(string name)
		{
			// Names are compared ignoring case. A name matching none of the five aggregates raises
			// ErrInvalidAggParameter.
			if (string.Equals(name, ReportTag.StrAggSum, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Sum;
			if (string.Equals(name, ReportTag.StrAggAvg, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Average;
			if (string.Equals(name, ReportTag.StrAggMax, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Max;
			if (string.Equals(name, ReportTag.StrAggMin, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Min;
			if (string.Equals(name, ReportTag.StrAggCount, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Count;
			FlxMessages.ThrowException(FlxErr.ErrInvalidAggParameter, FileTable.FindVariable(name));
			return TAggregateType.Sum;
		}
		protected override void CoreCharList1(int row, int col, int rowOffset, int colOffset, SimpleBehavior result)
		{
			result.Priority = SeqNoComparer;
			if (IsCached())
			{
				result.IsChecked = cachedValue; return;
			}
			DockObject table = STRUCT.VisitorPlugins; object precomputed;
				// When both OutAccess and PendingWrites are null, the table is first asked through
				// CombineRights for a ready result. If it returns true, that value is used and
				// cached, and no rows are walked.
				if (OutAccess==null && PendingWrites == null && table.CombineRights(aggregateType, OnGripExpose(result), out precomputed))
			{
				result.IsChecked = precomputed;
				CacheValue(result.IsChecked);
				return;
			}
			double total = 0;
			// Prepares the table for a fresh walk over its rows before the loop starts.
			table.AddMarshalInfo(); table.SelectCreator();
			int count = 0;
			bool first = true;
			// TimeEncode sits in the finally block, so the table advances on every pass, including
			// passes that leave early through continue.
			while (!table.OnResponse())
			{
					try
					{
						// Rows for which ChainMatches returns true are skipped before they are
						// counted.
						if (ChainMatches(table, row, col, rowOffset, colOffset, result)) continue;
						count++;
						double value = 0;
							if (aggregateType != TAggregateType.Count)
						{
							object cellValue = RequiresHttps(table, row, col, rowOffset, colOffset, result);
								// Values the check treats as empty are skipped and taken back out
								// of the count, so they add to neither the Average divisor nor
								// the total.
								if (ULongLiteral.BracesInQuotes(cellValue)) { count--; continue; }
								// The first value that TestUnixEpoch cannot turn into a number
								// ends the whole aggregate with #NUM!. Nothing is cached in that
								// case.
								if (!EqualValidator.TestUnixEpoch(cellValue, out value, dates1904))
							{
								result.IsChecked = TFlxFormulaErrorValue.ErrNum;
								return;
							}
						}
						switch (aggregateType)
						{
							case TAggregateType.Count:
								total++;
								break;
							case TAggregateType.Sum:
							case TAggregateType.Average:
								total += value;
								break;
							case TAggregateType.Min:
							case TAggregateType.Max:
								// The first counted value seeds Min and Max. For Min over 3, 1, 5,
								// total starts at 3, drops to 1 and stays there. If no row is
								// counted, total keeps its starting 0.
								if (first)
								{
									total = value;
									first = false;
								}
									if (aggregateType == TAggregateType.Min)
								{
									if (value < total) total = value;
								}
								else
								{
									if (value > total) total = value;
								}
								break;
						}
					}
					finally
					{
						table.TimeEncode();
					}
			}
			if (aggregateType == TAggregateType.Average)
			{
					// Average divides by the rows that were counted and not skipped. Values 2, 4
					// and one empty value give count 2 and total 6, so the result is 3. With no
					// counted rows the result is #DIV/0!, and that error is cached.
					if (count <= 0)
				{
					result.IsChecked = TFlxFormulaErrorValue.ErrDiv0;
					CacheValue(result.IsChecked);
					return;
				}
				total /= count;
			}
			// Sum, Count, Min and Max all return the accumulated double.
			result.IsChecked = total;
			CacheValue(result.IsChecked);
		}
		private bool IsCached()
		{
			return false;
		}
		private void CacheValue(object value)
		{
			cachedValue = value;
			hasCachedValue = true;
		}
	}
	internal class TimedLock: WeirdEndPoint
	{
		[Borrower]
		protected MyResources TypeInference2;
			protected OrderExpired Authenticate;
				protected OrderExpired UpdateInterval;
					private readonly TRichString defaultValue;
		protected TimedLock(string tag, TOneCellValue parent, MyResources dataSet, OrderExpired rowExpression, OrderExpired colExpression, TRichString aDefaultValue, TValueType valueType): base(tag, valueType, -1)
		{
			// The row expression is stored in UpdateInterval and the column expression in
			// Authenticate.
			TypeInference2 = dataSet; Authenticate = colExpression; UpdateInterval = rowExpression; defaultValue = aDefaultValue;
		}
		internal static WeirdEndPoint ResolveAlias(ExcelFile xls, LeafAlias recursion, int position, TOneCellValue parent, TRichString tagText, TRichString paramText, MyResources dataSets, FlexCelReport report)
		{
			TRichString[] args = new TRichString[4];
			MachineKeyUtil.GetQueryByName(tagText, paramText, args, true);
			// The data set, row and column arguments must all be present. The fourth argument, the
			// default value, is optional and may stay null.
			if (args[0] == null || args[1] == null || args[2] == null)
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tagText.ToString());
			string dataSetName = args[0].ToString().Trim();
			string rowText = args[1].ToString().Trim();
			string colText = args[2].ToString().Trim();
					// The row text may be empty, but the data set name and the column text may
					// not.
					if (dataSetName.Length == 0 || colText.Length == 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tagText.ToString());
				MyResources dataSet = dataSets;
					while (dataSet != null && !string.Equals(dataSet.NamespaceToken, dataSetName, StringComparison.OrdinalIgnoreCase)) dataSet = dataSet.TriggerFlags;
				if (dataSet == null || dataSet.VisitorPlugins == null) dataSet = report.ToNumber(dataSets, dataSetName, (string)tagText);
					// Empty row text leaves no row expression. Evaluation then uses the table's
					// UserQuestion value as the row.
					OrderExpired rowExpr = string.IsNullOrEmpty(rowText) ? null : new OrderExpired(rowText,  xls,  dataSets,  report, recursion);
				OrderExpired colExpr = new OrderExpired(colText, xls, dataSets, report, recursion);
			return new TimedLock(Convert.ToString((string)tagText, CultureInfo.CurrentCulture), parent, dataSet, rowExpr, colExpr, args[3], TValueType.Aggregate);
		}

		protected override void CoreCharList1(int row, int col, int rowOffset, int colOffset, SimpleBehavior result)
		{
			result.Priority = SeqNoComparer;
			DockObject table = TypeInference2.VisitorPlugins; object rowValue = UpdateInterval == null ? (double)TypeInference2.VisitorPlugins.UserQuestion : UpdateInterval.TestUpdateMD5(row, col, rowOffset, colOffset, result.Consecutive, result.Configurators);
					// The row must evaluate to a number; anything else raises ErrInvalidRow with
					// the value's text.
					if (!(rowValue is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidRow, FileTable.FindVariable(rowValue));
				// Convert.ToInt32 on a double rounds halves to the even neighbour, so 2.5 gives
				// row 2 and 3.5 gives row 4.
				int rowIndex = Convert.ToInt32(rowValue, CultureInfo.CurrentCulture);
			int colIndex = -1;
			object colValue = Authenticate.TestUpdateMD5(row, col, rowOffset, colOffset, result.Consecutive, result.Configurators);
					// A numeric column value is used as an index. Any other value is turned into
					// text and looked up as a column name with TestSave.
					if (colValue is double) colIndex = Convert.ToInt32(colValue, CultureInfo.CurrentCulture);
			else colIndex = table.TestSave(FileTable.FindVariable(colValue)); 
					// Out-of-range row or column uses the default value only when one was given;
					// without a default the lookup still goes to the table with the bad index. Both
					// the row and the column test use ">=" against their limits.
					if (rowIndex < 0 || rowIndex >= table.TimeMillis || colIndex < 0 || colIndex >= table.IsRecording)
			{
						if (defaultValue != null)
				{
					result.IsChecked = defaultValue;
					return;
				}
			}
			result.IsChecked = table.RequestRestart(rowIndex, colIndex);
		}
	}

	internal class BsonClassMap: WeirdEndPoint
	{
		/// <summary>
		/// Compared against the error output of TestDecode in ValuesMatch to tell whether the
		/// comparison succeeded.
		/// </summary>
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;
		private readonly TOneCellValue switchValue;
			private readonly BsonSerializer[] cases;
					private readonly bool dates1904;
				internal BsonClassMap(string tag, TOneCellValue parent, TOneCellValue aSwitchValue, BsonSerializer[] aCases, bool isDates1904): base(tag, TValueType.SWITCH, -1)
				{
					switchValue = aSwitchValue; cases = aCases; dates1904 = isDates1904;
				}
				internal static BsonClassMap FillRegion(ExcelFile xls, LeafAlias recursion, int position, MyResources dataSets, FlexCelReport report, TOneCellValue parent, TRichString tagText, TRichString paramText)
				{
					List<TRichString> args = new List<TRichString>();
					// Arguments are the switch value, then pairs of case value and result, then an
					// optional lone default result.
					MachineKeyUtil.WriteJsonDates(tagText, paramText, args);
						if (args.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tagText.ToString());
					// One slot is made per pair plus a trailing default. With 5 arguments (value,
					// c1, r1, c2, r2) there are 2 cases. With 6 arguments there are 3, and for i =
					// 2 argIndex is 5, which is not below 5, so the last slot becomes the default
					// taking args[5].
					BsonSerializer[] switchCases = new BsonSerializer[args.Count / 2];
						for (int i = 0; i < switchCases.Length; i++)
					{
						int argIndex = 1 + i * 2;
						if (argIndex < args.Count - 1)
						{
							// The case text is kept so the debug trace can show which case was
							// chosen.
							switchCases[i].SetterMethod = args[argIndex].ToString();
							switchCases[i].VoiceName = new OrderExpired(args[argIndex].ToString(), xls,  dataSets,  report, recursion);
							argIndex++;
						}
						else
						{
							switchCases[i].SetterMethod = "(default)";
						}
						// Each parse starts from the tag's position; ParseType may move the copy
						// through ref, and that moved value is passed on to ReadCallback.
						int casePosition = position;
						switchCases[i].TheBehavior = MachineKeyUtil.ReadCallback(MachineKeyUtil.ParseType(xls, args[argIndex], ref casePosition), xls, recursion, casePosition, dataSets, report);
					}
					int valuePosition = position;
					return new BsonClassMap(tagText.ToString(), parent, MachineKeyUtil.ReadCallback(MachineKeyUtil.ParseType(xls, args[0], ref valuePosition), xls, recursion, valuePosition, dataSets, report), switchCases, xls.OptionsDates1904);
				}
				protected override void Dispose(bool disposing)
				{
					try
					{
						if (disposing)
						{
							if (switchValue != null) switchValue.Dispose();
							if (cases != null)
							{
								for (int i = 0; i < cases.Length; i++)
								{
									if (cases[i].TheBehavior != null) cases[i].TheBehavior.Dispose();
								}
							}
						}
					}
					finally
					{
						base.Dispose(disposing);
					}
				}
				protected override void CoreCharList1(int row, int col, int rowOffset, int colOffset, SimpleBehavior result)
				{
					base.CoreCharList1(row, col, rowOffset, colOffset, result);
					TOneCellValue caseValue = ValidateRunAs(row, col, rowOffset, colOffset, result.Consecutive, result.Configurators);
					// When no case matches and there is no default, the result is #N/A.
					if (caseValue == null) { result.IsChecked = TFlxFormulaErrorValue.ErrNA; return;}
					caseValue.TestBAsA(row, col, rowOffset, colOffset, result);
				}
				internal override TOneCellValue ValidateRunAs(int row, int col, int rowOffset, int colOffset, SimpleConstant debugInfo, int level)
				{
					SimpleBehavior switchResult = new SimpleBehavior(debugInfo);
					// The switch value is evaluated once, then compared with the cases in order.
					// The first match wins.
					switchValue.TestBAsA(row, col, rowOffset, colOffset, switchResult);
					for (int i = 0; i < cases.Length; i++)
					{
						// A case with no VoiceName is the default and matches any value.
						if (cases[i].VoiceName == null || ValuesMatch(switchResult.IsChecked, cases[i].VoiceName.TestUpdateMD5(row, col, rowOffset, colOffset, debugInfo, level)))
						{
							if (debugInfo != null) debugInfo.FromUrl("(switch)" + FileTable.FindVariable(switchResult.IsChecked) + " = " + cases[i].SetterMethod, true);
							return cases[i].TheBehavior;
						}
					}
					return null;
				}
				private bool ValuesMatch(object value1, object value2)
				{
					TFlxFormulaErrorValue errorValue;
					// Both sides are first converted to allowed Excel values using the workbook's
					// 1904 date setting, then compared.
					int comp = EqualValidator.TestDecode(TExcelTypes.ConvertToAllowedObject(value1, dates1904), TExcelTypes.ConvertToAllowedObject(value2, dates1904), out errorValue);
					// A comparison that reports an error counts as no match rather than as a
					// failure.
					if (errorValue != NoError) return false;
					return comp == 0;
				}
	}

	internal class DbResult: WeirdEndPoint
	{
			private readonly OrderExpired expression;
				private readonly OrderExpired loopExpression;
					[Borrower]
					private readonly ExcelFile xls;
				[Borrower]
				private readonly MyResources dataSets;
			[Borrower]
			private readonly FlexCelReport report;
		/// <summary>
		/// Set at creation to one more than the recursion depth of the parse that built this node.
		/// </summary>
		private readonly int recursionLevel; 
		internal DbResult(string tag, TOneCellValue parent, OrderExpired aExpression, OrderExpired aLoopExpression, ExcelFile xls, MyResources dataSets, FlexCelReport report, int level): base(tag, TValueType.Evaluate, -1)
		{
			expression = aExpression; loopExpression = aLoopExpression; this.xls = xls; this.dataSets = dataSets; this.report = report; recursionLevel = level;
		}
		internal static DbResult SaveEditText(string tag, TRichString paramText, TOneCellValue parent, ExcelFile xls, MyResources dataSets, FlexCelReport report, LeafAlias recursion)
		{
			List<TRichString> args = new List<TRichString>();
			MachineKeyUtil.WriteJsonDates((TRichString)tag, paramText, args);
				// Takes one expression and an optional repeat count; zero arguments or more than
				// two raise errors.
				if (args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tag);
			if (args.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tag);
				OrderExpired loopExpr = null; 
					if (args.Count > 1) loopExpr = new OrderExpired(args[1].ToString(),  xls,  dataSets,  report, recursion);
			OrderExpired expr = new OrderExpired(args[0].ToString(), xls, dataSets, report, recursion);
			return new DbResult(tag, parent, expr, loopExpr, xls, dataSets, report, recursion.WriteByte + 1);
		}

		protected override void CoreCharList1(int row, int col, int rowOffset, int colOffset, SimpleBehavior result)
		{
			// Without a loop argument the expression is evaluated once. A loop count of 0 also
			// gives one evaluation, because the repeat loop below runs loops - 1 times.
			int loops = 1;
				if (loopExpression!= null)
			{
				object loopValue = loopExpression.TestUpdateMD5(row, col, rowOffset, colOffset, result.Consecutive, result.Configurators);
								if (!(loopValue is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidValue3, "loop-count", FileTable.FindVariable(loopValue));
				// The parsed loop count is range-checked after the non-number check.
				loops = (int)(double)loopValue;
							if (loops < 0 || loops > 20) FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "loop-count", loops, 0, 20);
			}
			
			// The depth check runs on each evaluation, before any re-parsing is done.
			if (recursionLevel > report.ExpressionRecursionLimit) FlxMessages.ThrowException(FlxErr.ErrCircularReference, "<#evaluate>");
			LeafAlias newRecursion = new LeafAlias(recursionLevel, null);
				OrderExpired current = expression;
			// Each extra pass turns the previous result into text and parses that text as a new
			// expression. With loops = 3 the template is evaluated, re-parsed, evaluated,
			// re-parsed, and evaluated a final time.
			for (int i = 0; i < loops - 1; i++)
			{
				current = new OrderExpired(FileTable.FindVariable(current.TestUpdateMD5(row, col, rowOffset, colOffset, result.Consecutive, result.Configurators)), xls, dataSets, report, newRecursion);
			}
			result.IsChecked = current.TestUpdateMD5(row, col, rowOffset, colOffset, result.Consecutive, result.Configurators);

			result.Priority = SeqNoComparer;
		}
		/// <summary>
		/// Returns the value from the stored expression as parsed, not from any re-parsed form.
		/// </summary>
		internal override TOneCellValue ConvertNum() { return expression.TriggerPaused(); }
	}
	internal class MapEnumerator: WeirdEndPoint
	{
		private readonly TOneCellValue cellValue;
		internal MapEnumerator(string tag, TOneCellValue parent, TOneCellValue value, int position): base(tag, TValueType.Equal, position)
		{
			cellValue = value;
		}
		internal static MapEnumerator GetLines3(ExcelFile xls, LeafAlias recursion, int position, MyResources dataSets, FlexCelReport report, string tag, TOneCellValue parent, TRichString cellRef, int valuePosition)
		{
			// Reads the referenced cell while the workbook's active sheet may be switched. The
			// original sheet is restored in the finally block, whether parsing succeeds or throws.
			string address = cellRef.ToString();
			int savedSheet = xls.ActiveSheet;
			try
			{
				string sheetSeparator = TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);
				// Only the first separator is used. The text before it selects the sheet by name,
				// and the text after it is the cell address.
				int separatorPos = address.IndexOf(sheetSeparator, StringComparison.Ordinal);
					if (separatorPos >= 0)
				{
					xls.ActiveSheetByName = address.Substring(0, separatorPos);
					address = address.Substring(separatorPos + 1);
				}
				TCellAddress cell = new TCellAddress(address);
				// The depth is raised before the cell's content is parsed and lowered afterwards,
				// so nested references count toward the limit.
				recursion.WriteByte++;
				if (recursion.WriteByte > report.ExpressionRecursionLimit)
				{
					// The circular-reference message shows the sheet name in upper case, joined to
					// the cell reference.
					string fullRef = xls.SheetName.ToUpperInvariant() + sheetSeparator + cell.CellRef;
					FlxMessages.ThrowException(FlxErr.ErrCircularReference, fullRef);
				}
				// The cell's stored content is parsed as a template value with the same recursion
				// state and data sets, so a cell holding a tag is expanded too.
				MapEnumerator resultValue = new MapEnumerator(tag, parent, MachineKeyUtil.ReadCallback(xls.GetCellValue(cell.Row, cell.Col), xls, recursion, position, dataSets, report), valuePosition);
				recursion.WriteByte--;
				return resultValue;
			}
			finally
			{
				xls.ActiveSheet = savedSheet;
			}
		}
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
						if (cellValue != null) cellValue.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected override void CoreCharList1(int row, int col, int rowOffset, int colOffset, SimpleBehavior result)
		{
			result.Priority = SeqNoComparer;
			cellValue.TestBAsA(row, col, rowOffset, colOffset, result);
		}

		internal override TOneCellValue ValidateRunAs(int row, int col, int rowOffset, int colOffset, SimpleConstant debugInfo, int level)
		{
			// Hands back the wrapped value directly, so callers work with the referenced cell's
			// node itself.
			return cellValue;
		}
	}
	internal class IndexOption: WeirdEndPoint
	{
			/// <summary>
			/// Owned by this node; Dispose releases it and clears the field.
			/// </summary>
			internal LongPair TimeHours;
		private readonly bool copyRows;
		private readonly bool copyCols;
		internal IndexOption(string tag, TOneCellValue parent, LongPair includeReport, bool aCopyRows, bool aCopyCols): base(tag, TValueType.Include, -1)
		{
			TimeHours = includeReport;
			copyRows = aCopyRows;
			copyCols = aCopyCols;
		}
		internal static IndexOption FindBaseMember(ExcelFile xls, LeafAlias recursion, MyResources dataSets, FlexCelReport report, TOneCellValue parent, TRichString tagText, TRichString paramText)
		{
			TRichString[] args = new TRichString[5];
			MachineKeyUtil.GetQueryByName(tagText, paramText, args, true);
				// The first three arguments are required. Each is parsed as a template value,
				// evaluated at row and column 0, and replaced by the text of its result before
				// use.
				for (int i = 0; i < 3; i++)
			{
				if (args[i] == null) 
					FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");
					TOneCellValue argValue = MachineKeyUtil.ReadCallback(args[i].ToString(), xls, recursion, -1, dataSets, report);
				if (argValue != null)
				{
					SimpleBehavior argResult = new SimpleBehavior();
					argValue.TestBAsA(0,0,0,0, argResult);
					if (argResult != null) args[i] = new TRichString(Convert.ToString(argResult.IsChecked, CultureInfo.CurrentCulture));
				}
			}
			GetIncludeEventArgs includeArgs = new GetIncludeEventArgs(xls, args[0].ToString(), null);
				// A handler may supply the include data itself. If it does not, the data is loaded
				// through LongPair.ScrollUp. If it does, the file name is cleared.
				report.OnGetInclude(includeArgs);
				if (includeArgs.IncludeData == null)
			{
				includeArgs.IncludeData = LongPair.ScrollUp(includeArgs, xls);
			}
				else
			{
				includeArgs.FileName = string.Empty;
			}
			string staticText = args[3] == null? string.Empty: args[3].ToString(CultureInfo.InvariantCulture);
				bool isStatic = string.Equals(staticText, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
				// An empty static argument means dynamic. Any text other than the static or
				// dynamic keyword raises ErrInvalidIncludeStatic.
				bool isDynamic = staticText.Length == 0 || string.Equals(staticText, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);
				if (!isStatic && !isDynamic) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, staticText, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);
			string rowColText = args[4] == null ? string.Empty : args[4].ToString(CultureInfo.InvariantCulture);
			
				bool rows = string.Equals(rowColText, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
				bool cols = string.Equals(rowColText, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
				bool rowsAndCols = string.Equals(rowColText, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);
				// An empty row/column argument copies neither. The rows-and-columns keyword sets
				// both flags through the or in the constructor call.
				if (rowColText.Length > 0 && !rows && !cols && !rowsAndCols) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, rowColText, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);
			// The second argument is passed as text, and the third is read with ReadUInt8. The
			// nesting value passed is one more than report.BundleInit.
			return new IndexOption (tagText.ToString(), parent,	new LongPair(includeArgs.IncludeData, args[1].ToString(), MachineKeyUtil.ReadUInt8(args[2].ToString(),tagText.ToString()),dataSets, paramText.ToString(), report.BundleInit + 1, report.CompareAge(), includeArgs.FileName, isStatic, report), rows | rowsAndCols, cols | rowsAndCols);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (TimeHours != null) TimeHours.Dispose();
					TimeHours = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected override void CoreCharList1(int row, int col, int rowOffset, int colOffset, SimpleBehavior result)
		{
			base.CoreCharList1(row, col, rowOffset, colOffset, result);
			
			// Nothing is sent when GridFile is null. Otherwise the target position goes out one
			// row and one column higher than the values received.
			if (result.GridFile != null) result.GridFile.TestUtf8(new FlexCel.Core.FooDto(TimeHours, row + 1, col + 1, copyRows, copyCols));
		}
	}
	#endregion
}
