/*
 * Supports report generation with actions, formats, lookups and values. Range actions run against
 * an ExcelFile once their coordinates are known. TDeleteRange removes cells and shrinks the band
 * that holds them. TFormatRange resolves a format name through TFormatDictionaries and applies the
 * result. Config formats are checked first, then user formats, and a config format adds its XF to
 * the file only on first use. TReportValue carries an evaluated value, its format and shared lists
 * between evaluations, and formula parsing lets report tags appear as custom formula tokens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Deletes a range of cells in the generated file and adjusts the band that contains it.
	/// </summary>
	internal class TDeleteRange : TRangeAction
	{
		internal TDeleteRange(TOneCellValue value, TRangeActionKind kind, int row, int col) : base(value, kind, row, col)
		{
		}

		/// <summary>
		/// Works out the absolute corners from the waiting coordinates, deletes the cells, and then
		/// shrinks the band. For example, deleting rows 4..6 with a shift-down mode gives a range
		/// of 3 rows, so the band's rows move up by 3 and band.RowCount drops by 3.
		/// </summary>
		internal override void Execute(ExcelFile xls, TWaitingCoords coords, TBand band)
		{
			int row1, col1, row2, col2;
			GetCoords(coords, out row1, out col1, out row2, out col2);

			TFlxInsertMode mode;
			TXlsCellRange range;
			GetDeleteRange(row1, col1, row2, col2, out mode, out range);
			// Only the four shift modes handled in GetDeleteRange produce a range; any other mode
			// deletes nothing and leaves the band as it is.
			if (range == null) return;

			// A non-positive Sheet1 or Sheet2 means the delete applies to the active sheet only;
			// otherwise it spans the sheets Sheet1..Sheet2.
			if (Sheet1 <= 0 || Sheet2 <= 0)
			{
				xls.DeleteRange(range, mode);
			}
			else
			{
				xls.DeleteRange(Sheet1, Sheet2, range, mode);
			}

			// The band only describes the active sheet, so it is adjusted only when the deleted
			// sheets include the active one.
			if (Sheet1 <= 0 || Sheet2 <= 0 || (Sheet1 <= xls.ActiveSheet && Sheet2 >= xls.ActiveSheet))
			{
				if (band != null)
				{
					// The band is tested against the original InsertMode, not the translated mode,
					// so whole-row and range deletes both shrink rows. The column bounds passed to
					// MoveRows are shifted by the band's column offset.
					if (InsertMode == TFlxInsertMode.ShiftRangeDown || InsertMode == TFlxInsertMode.ShiftRowDown)
					{
						band.MoveRows(-range.RowCount, Left + coords.ColOffset, Left + coords.ColOffset + range.ColCount - 1, coords.ColOffset);
						band.RowCount -= range.RowCount;
						// Returns here so that a row delete never also runs the column adjustment
						// below.
						return;
					}

					if (InsertMode == TFlxInsertMode.ShiftColRight || InsertMode == TFlxInsertMode.ShiftRangeRight)
					{
						band.MoveCols(-range.ColCount, Top + coords.RowOffset, Top + coords.RowOffset + range.RowCount - 1, coords.RowOffset);
						band.ColCount -= range.ColCount;
					}
				}
			}
		}

		/// <summary>
		/// Turns InsertMode into the mode and range that ExcelFile.DeleteRange expects. Whole-row
		/// and whole-column deletes become range deletes that span every column or every row.
		/// </summary>
		private void GetDeleteRange(int row1, int col1, int row2, int col2, out TFlxInsertMode mode, out TXlsCellRange range)
		{
			mode = InsertMode;
			range = null;
			switch (InsertMode)
			{
				case TFlxInsertMode.ShiftRowDown:
					mode = TFlxInsertMode.ShiftRangeDown;
					// Covers columns 1 to Max_Columns + 1 for rows row1..row2, so all cells in
					// those rows are removed and the cells below shift up.
					range = new TXlsCellRange(row1, 1, row2, FlxConsts.Max_Columns + 1);
					break;

				case TFlxInsertMode.ShiftColRight:
					mode = TFlxInsertMode.ShiftRangeRight;
					range = new TXlsCellRange(1, col1, FlxConsts.Max_Rows + 1, col2);
					break;

				case TFlxInsertMode.ShiftRangeDown:
				case TFlxInsertMode.ShiftRangeRight:
					range = new TXlsCellRange(row1, col1, row2, col2);
					break;
			}
		}
	}

	/// <summary>
	/// A list of deferred actions that can be sorted before they are executed.
	/// </summary>
	internal class TDeferredActionList
	{
		/// <summary>
		/// Holds actions in the order they were added until Sort is called.
		/// </summary>
		private readonly List<TDeferredAction> Items;

		internal TDeferredActionList()
		{
			Items = new List<TDeferredAction>();
		}

		internal void Add(TDeferredAction action)
		{
			Items.Add(action);
		}

		internal int Count
		{
			get
			{
				return Items.Count;
			}
		}

		internal TDeferredAction this[int index]
		{
			get
			{
				return Items[index];
			}
		}

		/// <summary>
		/// List&lt;T&gt;.Sort is not stable, so actions that the comparer ranks as equal may end up
		/// in any relative order.
		/// </summary>
		internal void Sort()
		{
			TDeferredActionComparer comparer = new TDeferredActionComparer();
			Items.Sort(comparer);
		}
	}

	/// <summary>
	/// Applies a named or user-defined format to a range of cells.
	/// </summary>
	internal class TFormatRange : TRangeAction
	{
		private TFormatDictionaries Formats;
		private TOneCellValue FormatName;
		private TOneCellValue[] Params;

		internal TFormatRange(TFormatDictionaries formats, TOneCellValue value, TOneCellValue formatName, TOneCellValue[] formatParams, int row, int col) : base(value, TRangeActionKind.Format, row, col)
		{
			Formats = formats;
			FormatName = formatName;
			Params = formatParams;
		}

		/// <summary>
		/// The two corners may come in either order. Min and max put them in order, so rows 5 and 3
		/// become the range 3..5.
		/// </summary>
		internal override void Execute(ExcelFile xls, TWaitingCoords coords, TBand band)
		{
			int row1, col1, row2, col2;
			GetCoords(coords, out row1, out col1, out row2, out col2);

			int firstRow = Math.Min(row1, row2);
			int firstCol = Math.Min(col1, col2);
			int lastRow = Math.Max(row1, row2);
			int lastCol = Math.Max(col1, col2);

			TReportValue value = new TReportValue();
			value.Xls = xls;
			// The format name is itself an expression, evaluated at RowPos - 1, ColPos - 1 with no
			// offsets. The same position is used for the parameters below, so user formats see
			// consistent arguments.
			FormatName.Evaluate(RowPos - 1, ColPos - 1, 0, 0, value);

			TXlsCellRange range = new TXlsCellRange(firstRow, firstCol, lastRow, lastCol);
			object[] args = TFormatDictionaries.EvaluateParams(xls, RowPos - 1, ColPos - 1, 0, 0, Params);
			TConfigFormat fmt = Formats.FindFormat(FlxConvert.ToString(value.Value), xls, range, args);

			// With no ApplyFormat, the whole XF replaces the cell formats. With an ApplyFormat,
			// only the selected parts of the format are applied, together with the ExternalBorders
			// flag.
			if (fmt.ApplyFormat == null)
			{
				if (fmt.HasFormat())
				{
					xls.SetCellFormat(firstRow, firstCol, lastRow, lastCol, fmt.GetXF(xls));
				}
			}
			else if (fmt.HasFormat())
			{
				xls.SetCellFormat(firstRow, firstCol, lastRow, lastCol, fmt.GetFormat(xls), fmt.ApplyFormat, fmt.ExternalBorders);
			}
		}

		/// <summary>
		/// MemberwiseClone copies references, so a clone shares its FormatName, Params and Formats
		/// with the source; only the position fields become independent once SetPosition is called.
		/// </summary>
		internal TFormatRange Clone()
		{
			return (TFormatRange)MemberwiseClone();
		}

		/// <summary>
		/// Collapses the range to the single cell (row, col).
		/// </summary>
		internal void SetPosition(int row, int col)
		{
			Row1 = row;
			Row2 = row;
			Col1 = col;
			Col2 = col;
		}

		/// <summary>
		/// Runs the format on one cell with zero offsets and no band, so no band adjustment is
		/// involved.
		/// </summary>
		internal void ExecuteAt(ExcelFile xls, int row, int col)
		{
			Execute(xls, new TWaitingCoords(row, col, 0, 0, 0, 0), null);
		}

		/// <summary>
		/// Disposes the name expression and each non-null parameter, then clears the references so
		/// a second Dispose call skips them.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (FormatName != null)
				{
					FormatName.Dispose();
				}
				FormatName = null;

				if (Params != null)
				{
					for (int i = 0; i < Params.Length; i++)
					{
						if (Params[i] != null)
						{
							Params[i].Dispose();
						}
					}
					Params = null;
				}
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// A list of format ranges. New ranges are placed at a position when they are first seen.
	/// </summary>
	internal class TFormatRangeList : IEnumerable, IEnumerable<TFormatRange>
	{
		private readonly List<TFormatRange> Items;
		/// <summary>
		/// Index of the first item that has not been given a position yet; every item before it has
		/// been placed.
		/// </summary>
		private int FirstUnplaced;

		internal TFormatRangeList()
		{
			Items = new List<TFormatRange>();
			FirstUnplaced = 0;
		}

		/// <summary>
		/// Stores a clone, so later SetPosition calls on the list items do not change the range the
		/// caller passed in.
		/// </summary>
		internal void Add(TFormatRange range)
		{
			Items.Add(range.Clone());
		}

		/// <summary>
		/// Positions only the items added since the previous call. For example, after adding 3
		/// ranges, PlaceNew(5, 2) places items 0..2 and sets FirstUnplaced to 3. After one more
		/// Add, PlaceNew(6, 2) moves only item 3.
		/// </summary>
		internal void PlaceNew(int row, int col)
		{
			int count = Items.Count;
			for (int i = FirstUnplaced; i < count; i++)
			{
				Items[i].SetPosition(row, col);
			}
			FirstUnplaced = count;
		}

		public IEnumerator GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		IEnumerator<TFormatRange> IEnumerable<TFormatRange>.GetEnumerator()
		{
			return Items.GetEnumerator();
		}
	}

	/// <summary>
	/// Size parameters for an image.
	/// </summary>
	internal class TImageSize
	{
		internal TImageSizeMode WidthMode;
		internal TImageSizeMode HeightMode;
		internal TOneCellValue Width;
		internal TOneCellValue Height;

		internal TImageSize(TImageSizeMode widthMode, TImageSizeMode heightMode, TOneCellValue width, TOneCellValue height)
		{
			WidthMode = widthMode;
			HeightMode = heightMode;
			Width = width;
			Height = height;
		}

		/// <summary>
		/// Returns 0 for a missing expression. Otherwise it evaluates the expression at position
		/// 0,0 and converts the result with the current culture, so text such as "1,5" is read with
		/// that culture's decimal separator.
		/// </summary>
		internal static double EvalDouble(ExcelFile xls, TOneCellValue value)
		{
			if (value == null)
			{
				return 0;
			}

			TReportValue v = new TReportValue();
			v.Xls = xls;
			value.Evaluate(0, 0, 0, 0, v);
			return Convert.ToDouble(v.Value, CultureInfo.CurrentCulture);
		}
	}

	/// <summary>
	/// A path split in its names, together with the data it refers to.
	/// </summary>
	internal class TDataPath
	{
		internal string[] Names;
		internal object Data;
		internal bool Resolved;

		public TDataPath(string[] names, object data)
		{
			Names = names;
			Data = data;
			Resolved = false;
		}

		public TDataPath(string[] names, object data, bool resolved)
		{
			Names = names;
			Data = data;
			Resolved = resolved;
		}

		/// <summary>
		/// Returns a new path that shares the same Names array and Data and is marked as resolved;
		/// the original instance keeps its Resolved value.
		/// </summary>
		internal TDataPath AsResolved()
		{
			return new TDataPath(Names, Data, true);
		}
	}

	internal static class TStringSplitter
	{
		/// <summary>
		/// Splits text on an ordinal separator. A null text or an empty or null separator gives an
		/// empty array. "a;;b" gives "a", "", "b". A trailing separator adds no empty piece, so
		/// "a;" gives just "a". An empty text gives one empty string.
		/// </summary>
		internal static string[] Split(string text, string separator)
		{
			if (text == null || separator == null || separator.Length == 0)
			{
				return new string[0];
			}

			List<string> result = new List<string>();
			int start = 0;
			do
			{
				int pos = text.IndexOf(separator, start, StringComparison.Ordinal);
				if (pos < 0)
				{
					pos = text.Length;
				}
				result.Add(text.Substring(start, pos - start));
				start = pos + separator.Length;
			}
			while (start < text.Length);

			return result.ToArray();
		}
	}

	internal struct TObjectIdList
	{
		internal int Count;
		internal TExcelObjectList Objects;

		/// <summary>
		/// The tag argument is not used; it only lets the struct have a constructor that sets Count
		/// to 0 and creates the object list.
		/// </summary>
		internal TObjectIdList(int tag)
		{
			Count = 0;
			Objects = new TExcelObjectList(true);
		}

		internal long[] GetIds()
		{
			// Passes Count through, so the ids come from the first Count objects as
			// TExcelObjectList.GetIds defines them.
			return Objects.GetIds(Count);
		}
	}

	/// <summary>
	/// Autofit settings for a cell.
	/// </summary>
	internal class TAutofitInfo
	{
		internal TAutofitType AutofitType;
		internal double Adjustment;
		internal int AdjustmentFixed;
		internal bool KeepSizes;
		internal TAutofitMerged MergedMode;

		/// <summary>
		/// AdjustmentFixed keeps its default of 0.
		/// </summary>
		internal TAutofitInfo()
		{
			AutofitType = TAutofitType.None;
			Adjustment = 1;
			KeepSizes = true;
			MergedMode = TAutofitMerged.OnLastCell;
		}
	}

	/// <summary>
	/// A format defined in the config sheet. It is added to the file only when needed.
	/// </summary>
	internal class TConfigFormat
	{
		/// <summary>
		/// A negative XF means the format has not been added to the file yet; the TFlxFormat
		/// constructor sets it to -1.
		/// </summary>
		internal int XF;
		internal TFlxFormat Format;
		internal TFlxApplyFormat ApplyFormat;
		internal bool ExternalBorders;
		internal bool Temporary;

		internal TConfigFormat(int xf, TFlxApplyFormat applyFormat, bool externalBorders)
		{
			XF = xf;
			Format = null;
			ApplyFormat = applyFormat;
			ExternalBorders = externalBorders;
			Temporary = false;
		}

		internal TConfigFormat(TFlxFormat format, TFlxApplyFormat applyFormat, bool externalBorders, bool temporary)
		{
			XF = -1;
			Format = format;
			ApplyFormat = applyFormat;
			ExternalBorders = externalBorders;
			Temporary = temporary;
		}

		/// <summary>
		/// Lazily adds Format to the file on the first call and caches the index, so later calls
		/// reuse the same XF and do not add duplicates.
		/// </summary>
		internal int GetXF(ExcelFile xls)
		{
			if (XF < 0)
			{
				XF = xls.AddFormat(Format);
			}
			return XF;
		}

		/// <summary>
		/// Reads the format back from the file when only an XF is known, and caches it.
		/// </summary>
		internal TFlxFormat GetFormat(ExcelFile xls)
		{
			if (Format == null)
			{
				Format = xls.GetFormat(XF);
			}
			return Format;
		}

		/// <summary>
		/// True when either form of the format is available, so GetXF or GetFormat can produce a
		/// result.
		/// </summary>
		internal bool HasFormat()
		{
			return Format != null || XF >= 0;
		}
	}

	internal sealed class TConfigFormatDictionary : Dictionary<string, TConfigFormat>
	{
		public TConfigFormatDictionary() : base(StringComparer.OrdinalIgnoreCase)
		{
		}

		/// <summary>
		/// Lookups ignore case, and a missing name raises ErrInvalidFormat instead of returning
		/// null.
		/// </summary>
		public TConfigFormat GetFormat(string formatName)
		{
			TConfigFormat result;
			if (!TryGetValue(formatName, out result))
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, formatName);
			}
			return result;
		}
	}

	internal sealed class TUserFormatDictionary : Dictionary<string, TFlexCelUserFormat>
	{
		public TUserFormatDictionary() : base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}

	/// <summary>
	/// Config formats and user-defined formats, searched together by name.
	/// </summary>
	internal struct TFormatDictionaries
	{
		public TConfigFormatDictionary ConfigFormats;
		public TUserFormatDictionary UserFormats;

		public TFormatDictionaries(TConfigFormatDictionary configFormats, TUserFormatDictionary userFormats)
		{
			ConfigFormats = configFormats;
			UserFormats = userFormats;
		}

		internal bool ContainsFormat(string formatName)
		{
			if (ConfigFormats != null && ConfigFormats.ContainsKey(formatName))
			{
				return true;
			}

			if (UserFormats != null && UserFormats.ContainsKey(formatName))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Config formats win over user formats that have the same name. A user format is evaluated
		/// each time against the target range and arguments, and the result is wrapped in a new
		/// TConfigFormat that is not marked temporary.
		/// </summary>
		internal TConfigFormat FindFormat(string formatName, ExcelFile xls, TXlsCellRange range, object[] args)
		{
			TConfigFormat configFormat;
			if (ConfigFormats != null && ConfigFormats.TryGetValue(formatName, out configFormat))
			{
				return configFormat;
			}

			TFlexCelUserFormat userFormat;
			if (UserFormats != null && UserFormats.TryGetValue(formatName, out userFormat))
			{
				// A user format name that is present but maps to null is reported as
				// ErrUndefinedUserFormat.
				if (userFormat == null)
				{
					FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFormat, formatName);
				}

				TFlxPartialFormat partial = userFormat.Evaluate(xls, range, args);
				return new TConfigFormat(partial.Format, partial.Apply, partial.ExternalBorders, false);
			}

			// An unknown name raises ErrInvalidFormat only when config formats exist; with no
			// config dictionary the method returns null.
			if (ConfigFormats != null)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, formatName);
			}

			return null;
		}

		/// <summary>
		/// Evaluates each parameter at the same position and offsets and returns the values in
		/// order; a null array gives an empty array.
		/// </summary>
		internal static object[] EvaluateParams(ExcelFile xls, int row, int col, int rowOffset, int colOffset, TOneCellValue[] formatParams)
		{
			if (formatParams == null)
			{
				return new object[0];
			}

			object[] result = new object[formatParams.Length];
			for (int i = 0; i < formatParams.Length; i++)
			{
				TReportValue v = new TReportValue();
				v.Xls = xls;
				formatParams[i].Evaluate(row, col, rowOffset, colOffset, v);
				result[i] = v.Value;
			}

			return result;
		}
	}

	internal sealed class TExpressionDictionary : Dictionary<string, TOneCellValue>
	{
		public TExpressionDictionary() : base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}

	internal sealed class TUserFunctionDictionary : Dictionary<string, TFlexCelUserFunction>
	{
		public TUserFunctionDictionary() : base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}

	internal sealed class TDataPathDictionary : Dictionary<string, TDataPath>
	{
		public TDataPathDictionary() : base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}

	internal class TLevelExpressions
	{
		internal int Level;
		internal TExpressionDictionary Expressions;

		internal TLevelExpressions(int level, TExpressionDictionary expressions)
		{
			Level = level;
			Expressions = expressions;
		}
	}

	internal class TDataAdapterInfo
	{
		internal IDbDataAdapter Adapter;
		internal CultureInfo Locale;
		internal bool DisposeAdapter;

		internal TDataAdapterInfo(IDbDataAdapter adapter, CultureInfo locale, bool disposeAdapter)
		{
			Adapter = adapter;
			Locale = locale;
			DisposeAdapter = disposeAdapter;
		}
	}

	internal class TDataAdapterDictionary : IEnumerable<string>, IEnumerable
	{
		private readonly Dictionary<string, TDataAdapterInfo> Adapters;

		internal TDataAdapterDictionary()
		{
			Adapters = new Dictionary<string, TDataAdapterInfo>(StringComparer.OrdinalIgnoreCase);
		}

		internal void Clear()
		{
			Adapters.Clear();
		}

		/// <summary>
		/// Adding a name that already exists replaces the stored adapter, and lookups ignore case.
		/// </summary>
		internal void Add(string name, TDataAdapterInfo adapter)
		{
			Adapters[name] = adapter;
		}

		/// <summary>
		/// A missing name returns null here, while the SQL parameter lookup below raises an error.
		/// </summary>
		internal TDataAdapterInfo this[string name]
		{
			get
			{
				TDataAdapterInfo result = null;
				if (Adapters.TryGetValue(name, out result))
				{
					return result;
				}
				return null;
			}
		}

		internal int Count
		{
			get
			{
				return Adapters.Count;
			}
		}

		IEnumerator<string> IEnumerable<string>.GetEnumerator()
		{
			return Adapters.Keys.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Adapters.Keys.GetEnumerator();
		}
	}

	internal class TSqlParameterDictionary : IEnumerable, IEnumerable<string>
	{
		private readonly Dictionary<string, IDbDataParameter> Parameters;

		internal TSqlParameterDictionary()
		{
			Parameters = new Dictionary<string, IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
		}

		internal void Clear()
		{
			Parameters.Clear();
		}

		internal void Add(string name, IDbDataParameter parameter)
		{
			Parameters[name] = parameter;
		}

		/// <summary>
		/// A missing name raises ErrSqlParameterNotFound.
		/// </summary>
		internal IDbDataParameter this[string name]
		{
			get
			{
				IDbDataParameter result = null;
				if (!Parameters.TryGetValue(name, out result))
				{
					FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, name);
				}
				return result;
			}
		}

		internal int Count
		{
			get
			{
				return Parameters.Count;
			}
		}

		public IEnumerator<string> GetEnumerator()
		{
			return Parameters.Keys.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Parameters.Keys.GetEnumerator();
		}
	}

	/// <summary>
	/// A formula token that evaluates a report expression.
	/// </summary>
	internal class TReportExpressionToken : TCustomToken
	{
		private readonly TOneCellValue Expression;

		internal TReportExpressionToken(TOneCellValue expression) : base(0)
		{
			Expression = expression;
		}

		internal override TTokenKind Kind
		{
			get
			{
				return TTokenKind.Custom;
			}
		}

		/// <summary>
		/// Evaluates the embedded expression at the cell, sheet and offsets held by the calculation
		/// state, then converts the value with the state's result options.
		/// </summary>
		internal override object Evaluate(TFormula formula, TCalcState state, TCalcStack stack, TWorkbookInfo workbookInfo, TEvalOptions options)
		{
			TReportValue value = new TReportValue();
			value.SheetIndex = state.Sheet;
			value.Xls = state.Xls;
			value.FormulaContext = state.FormulaContext;
			Expression.Evaluate(state.Row, state.Col, state.RowOffset, state.ColOffset, value);
			return TCustomToken.ConvertResult(value.Value, state.ResultOptions);
		}

		/// <summary>
		/// Always reports no match, so this token is never treated as equal to another token.
		/// </summary>
		internal override bool SameAs(TCustomToken token)
		{
			return false;
		}

		internal TOneCellValue GetExpression()
		{
			return Expression;
		}
	}

	/// <summary>
	/// A formula parser that also accepts report tags inside the formula.
	/// </summary>
	internal class TReportFormulaParser : TFormulaParser
	{
		[Borrower]
		private readonly TBand Band;
		[Borrower]
		private readonly FlexCelReport Report;
		[Borrower]
		private readonly TLevelExpressions Expressions;

		internal TReportFormulaParser(ExcelFile xls, string formula, TBand band, FlexCelReport report, TLevelExpressions expressions) : base(xls, xls.ActiveSheet, false, formula, true)
		{
			// MaxLevel is raised to 65535.
			MaxLevel = 65535;
			Band = band;
			Report = report;
			Expressions = expressions;
		}

		/// <summary>
		/// Gives the base parser the first chance to handle the character. Otherwise it checks
		/// whether the remaining text starts a report tag that is longer than an empty open-close
		/// pair. It parses that tag into an expression, consumes every character of the tag, and
		/// adds one custom token in its place.
		/// </summary>
		protected override bool ParseExtra(char c)
		{
			if (base.ParseExtra(c))
			{
				return true;
			}

			string text = RemainingFormula;
			int tagEnd = 0;
			if (text.Length > ReportTag.StrOpen.Length + ReportTag.StrClose.Length && text.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
			{
				TTagParser.FindTagEnd(text, ref tagEnd, true);
				// tagEnd is the index of the tag's last character, so the substring and the
				// NextChar loop both cover tagEnd + 1 characters.
				TOneCellValue expression = TTagParser.ParseTag(text.Substring(0, tagEnd + 1), Xls, Expressions, -1, Band, Report);
				for (int i = 0; i < tagEnd + 1; i++)
				{
					NextChar();
				}

				AddToken(new TReportExpressionToken(expression));
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// The value of a report expression, together with the format and extra information that goes with it.
	/// </summary>
	[TranslatedType("Object", "TReportValue")]
	internal class TReportValue
	{
		internal int XF;
		internal TConfigFormat Format;
		internal TConfigFormat FullFormat;
		internal object Value;
		internal TValueType ValueType;
		internal int SheetIndex;
		internal int Depth;
		[Borrower]
		internal TImageData Image;
		[Borrower]
		internal THyperLinkData HyperLink;
		[Borrower]
		internal TImageSize ImageSize;
		internal bool Marked;
		internal bool Processed;
		internal TValueAction Action;
		[Borrower]
		internal TAutofitInfo Autofit;
		[Borrower]
		internal TFormulaContext FormulaContext;
		internal int FormatRow;
		internal int FormatCol;
		[Borrower]
		internal ExcelFile Xls;
		[Borrower]
		internal TDeferredActionList DeferredActions;
		[Borrower]
		internal TFormatRangeList PendingFormats;
		[Borrower]
		internal TFormatRangeList AppliedFormats;

		/// <summary>
		/// Beyond the fields that Clear resets, the shared lists and the file are set to null;
		/// callers that need them assign them after construction.
		/// </summary>
		internal TReportValue()
		{
			Clear();
			DeferredActions = null;
			PendingFormats = null;
			AppliedFormats = null;
			Xls = null;
		}

		internal TReportValue(TFormulaContext formulaContext) : this()
		{
			FormulaContext = formulaContext;
		}

		/// <summary>
		/// Resets the per-evaluation result to the state of "no value, no format". It leaves the
		/// file, the shared lists, FormulaContext, HyperLink, ImageSize, Autofit and Marked
		/// unchanged, so one instance can be reused across evaluations in the same context.
		/// </summary>
		internal void Clear()
		{
			FormatRow = -1;
			FormatCol = -1;
			XF = -1;
			Format = null;
			FullFormat = null;
			Value = null;
			ValueType = TValueType.Comment;
			SheetIndex = 0;
			Depth = 0;
			Image = null;
			Processed = false;
			Action = TValueAction.None;
		}
	}
}
