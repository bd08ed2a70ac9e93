/*
 * Holds report tag handlers that each derive from SearchPanel and override IsNullOrZero to fill a
 * DynamicDrop result. Some run actions on the output sheet: merging a range or adding a vertical
 * page break. Others look up a data set column or row position, return a fixed value, call a user
 * function with parsed arguments, or join a column's values across rows. Static factory methods
 * parse the tag text, resolve table names against the chain of MasterWithList groups through
 * ReturnTo, and build the right handler. Handlers that own parsed sub-expressions or tables
 * dispose them.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{

	/// <summary>
	/// Merges a cell range on the output sheet. The range is found at construction when RangeName
	/// names a range in the template. Otherwise RangeName is parsed as an expression into Root,
	/// which is evaluated into a reference each time the tag runs. The Task* fields hold the last
	/// resolved bounds and are overwritten on each evaluation.
	/// </summary>
	internal class TreeTraversal: SearchPanel
	{
		private int TaskRow;
		private int TaskColumn;
		private int TaskMaxRow;
		private int TaskMaxColumn;
		private readonly TOneCellValue Root;

			#region Constructor
			internal TreeTraversal(ExcelFile Xls, MainStrings MainStrings, MasterWithList CurrentGroup, FlexCelReport FlexCelReport, string Src, TOneCellValue Content, string RangeName)
				: base(Src, TValueType.MergeRange, -1)
			{
				// When the name resolves, Root stays null, and evaluation reuses the stored bounds
				// with only the row and column offsets added.
				if (TryGetNamedRange (Xls, RangeName)) return;

                int ParsePos = -1;
                var lru = ActionLog.Listen(Xls, new TRichString(RangeName), ref ParsePos);
                Root = ActionLog.DisableAsync(lru, Xls, MainStrings, ParsePos, CurrentGroup, FlexCelReport);
			}

			/// <summary>
			/// Looks the name up with the active sheet first and then with 0. On success it stores
			/// the range corners in the Task* fields as a side effect.
			/// </summary>
			private bool TryGetNamedRange(ExcelFile Xls, string RangeName)
			{
				TXlsNamedRange FirstNamedRange = Xls.GetNamedRange(RangeName, -1, Xls.ActiveSheet);
				if (FirstNamedRange == null) 
					FirstNamedRange = Xls.GetNamedRange(RangeName, -1, 0);

				if (FirstNamedRange != null)
				{
					TaskRow = FirstNamedRange.Top;
					TaskColumn = FirstNamedRange.Left;

					TaskMaxRow = FirstNamedRange.Bottom;
					TaskMaxColumn = FirstNamedRange.Right;
					return true;
				}
				return false;
			}

			#endregion Constructor

			#region Evaluate

		protected override void IsNullOrZero(int Row, int Col, int RowOffset, int ColOffset, DynamicDrop Result)
			{
				if (Root != null)
				{
					// The expression is evaluated at zero offsets into a scratch drop, so the
					// reference text does not depend on where the tag is copied. The offsets are
					// added afterwards.
					DynamicDrop TmpDD = new DynamicDrop();
					Root.Test2x1x0(Row, Col, 0, 0, TmpDD);
					string StrRef = SearchPane.AddScope(TmpDD.NextRoleIndex);

					// A result that names a range in the output file wins. Only otherwise is the
					// text split on the formula range separator as "Top:Bottom" or a single cell.
					if (Result.RequestPath != null && !TryGetNamedRange (Result.RequestPath, StrRef))
					{
						string[] Parts = StrRef.Split(new char[]{TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep)});
						if (Parts == null || (Parts.Length != 2 && Parts.Length != 1))
						{
							FlxMessages.ThrowException(FlxErr.ErrInvalidRef, StrRef);
						}
						TCellAddress c1 = new TCellAddress(Parts[0]);
						TaskRow = c1.Row;
						TaskColumn = c1.Col;
						// With one part, the max bounds equal the first cell, so a single address
						// merges one cell.
						if (Parts.Length > 1) c1 = new TCellAddress(Parts[1]);
						TaskMaxRow = c1.Row;
						TaskMaxColumn = c1.Col;
					}
				}

				// Every corner is shifted by the same offsets. For example, a stored range of rows
				// 2-3 with RowOffset 10 merges rows 12-13.
				if (Result.RequestPath != null) Result.RequestPath.MergeCells(TaskRow + RowOffset, TaskColumn + ColOffset,TaskMaxRow + RowOffset, TaskMaxColumn + ColOffset);
				base.IsNullOrZero(Row, Col, RowOffset, ColOffset, Result);
			}
			#endregion
	}

	internal class Seqable: SearchPanel
	{
			#region Constructor
			internal Seqable(string Content, TOneCellValue FieldScopes)
				: base(Content, TValueType.VPageBreak, -1)
			{
			}
			#endregion Constructor

			#region Evaluate

		/// <summary>
		/// Adds a vertical page break after the tag's column. The column is shifted by ColOffset
		/// and then by one, so a tag in column 3 with offset 0 breaks at 4.
		/// </summary>
		protected override void IsNullOrZero(int Row, int Col, int RowOffset, int ColOffset, DynamicDrop Result)
			{
				if (Result.RequestPath != null) Result.RequestPath.InsertVPageBreak(Col + 1 + ColOffset, true);
				base.IsNullOrZero(Row, Col, RowOffset, ColOffset, Result);
			}
			#endregion

	}

	/// <summary>
	/// Reads a value from a data set group (Ds). ColumnIndex -1 is used for the row-count column,
	/// -2 for the row-position column and 0 for the full data set. Any other value is a resolved
	/// column index.
	/// </summary>
	internal class UrlNewTarget: SearchPanel
	{
			private readonly int ColumnIndex;
			[Borrower] private readonly MasterWithList Ds;

		#region Constructor
		private UrlNewTarget(string Content, TOneCellValue FieldScopes, MasterWithList Group, int ColIndex, int RowNumber, TValueType ValueType)
				: base(Content, ValueType, RowNumber)
			{
				Ds = Group;
				ColumnIndex = ColIndex;
			}

			/// <summary>
			/// Searches PreviousGroup's SpaRoom2 children, in order, for the first one whose name
			/// matches TableName (ignoring case in the current culture) and which has an
			/// AddressTaken. It returns null when the group or its child list is missing.
			/// </summary>
			internal static MasterWithList TestOneTwo(MasterWithList PreviousGroup, string TableName)
			{
				if (PreviousGroup == null || PreviousGroup.SpaRoom2 == null) return null;

				for (int i = 0; i < PreviousGroup.SpaRoom2.IndentLengths; i++)
				{
					var tmp = PreviousGroup.SpaRoom2[i];

					if (tmp != null && tmp.AddressTaken != null && string.Equals(tmp.HandlerName,TableName, StringComparison.CurrentCultureIgnoreCase))
					{
						return tmp;
					}
				}

				return null;
			}

			/// <summary>
			/// Splits "Table&lt;DbSeparator&gt;Column&lt;ParamDelim&gt;Params". CheckToken may
			/// strip wrapping StrDbStart/StrDbEnd delimiters from each part; tagLength counts the
			/// characters it removed. Parameters are then cut from the unmodified FullColName, so
			/// tagLength plus both separator positions must line up with the original text.
			/// </summary>
			internal static void GetFlagsValues(TRichString FullColName, out string TableName, out string ColumName, out TRichString Parameters, bool ParametersAllowed)
			{
				string s = FullColName.ToString();

				int tagLength = 0;
				int dbStart = s.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
				CheckToken(ReportTag.DbSeparator, ref s, ref dbStart, ref tagLength);

				// With no separator the whole text is the table name. That is allowed only when
				// the caller accepts parameters; otherwise it is an error.
				if (dbStart < 0)
				{
					if (!ParametersAllowed)
						FlxMessages.ThrowException(FlxErr.ErrMemberNotFound, s);

					TableName = s;
					ColumName = null;
					Parameters = null;
					return;
				}

				TableName = s.Substring(0, dbStart);
				string ColAndParams = s.Substring(dbStart + 1);
				
				int paramStart = ColAndParams.IndexOf(ReportTag.ParamDelim);
				CheckToken(ReportTag.ParamDelim.ToString(), ref ColAndParams, ref paramStart, ref tagLength);
				ColumName = paramStart < 0 ? ColAndParams: ColAndParams.Substring(0, paramStart);
				Parameters = paramStart < 0? null: FullColName.Substring(tagLength + dbStart + 1 + paramStart + 1);
			}

			/// <summary>
			/// Acts only when StrParam begins with StrDbStart. If StrDbEnd is directly followed by
			/// Token, it removes both delimiters and moves parameterPos to the token's new place.
			/// If the text just ends with StrDbEnd, it unwraps it and sets parameterPos to -1 to
			/// mean no token. Either way tagInitialPos grows by the delimiter lengths.
			/// </summary>
			private static void CheckToken(string Token, ref string StrParam, ref int parameterPos, ref int tagInitialPos)
			{
				if (StrParam.StartsWith(ReportTag.StrDbStart))
				{
					int newToken = StrParam.IndexOf(ReportTag.StrDbEnd + Token);
					if (newToken > 0)
					{
						StrParam = StrParam.Remove(newToken, ReportTag.StrDbEnd.Length);
						StrParam = StrParam.Substring(ReportTag.StrDbStart.Length);
						parameterPos = newToken  - ReportTag.StrDbEnd.Length - ReportTag.StrDbStart.Length + 1;
						tagInitialPos = tagInitialPos + (ReportTag.StrDbEnd.Length+ReportTag.StrDbStart.Length);
					}
					else if (StrParam.EndsWith(ReportTag.StrDbEnd))
					{
						StrParam = StrParam.Substring(ReportTag.StrDbStart.Length, StrParam.Length - ReportTag.StrDbStart.Length - ReportTag.StrDbEnd.Length);
						parameterPos = -1;
						tagInitialPos = tagInitialPos + (ReportTag.StrDbEnd.Length+ReportTag.StrDbStart.Length);

					}
				}
			}

			/// <summary>
			/// Parses a data set reference and picks a handler. Captions go to FailFastLogger, the
			/// row count to a -1 index, and the row position and full data set to special indexes.
			/// A real column gets its index. When the table or column cannot be resolved but
			/// parameters exist, the text is parsed as an expression (PosConverter).
			/// CreateIfMissing and the row-count path may add a placeholder group with a 1x1 range
			/// to PreviousGroup's children.
			/// </summary>
			internal static SearchPanel FindWord4(ExcelFile Xls, MainStrings MainStrings, int ParsePos, TOneCellValue FieldScopes, TRichString Expression, MasterWithList PreviousGroup, int RowNumber, FlexCelReport LocalFlexCelReport, bool CreateIfMissing)
			{
				TRichString Content = Expression.DeleteFile(ReportTag.StrQuote);
				string FullName = Content.ToString();

				string TableName;
				string ColumName;
				TRichString Params;
				GetFlagsValues(Content, out TableName, out ColumName, out Params, false);

				if (string.Equals(ColumName, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
					return new FailFastLogger(FullName, FieldScopes, TableName, RowNumber, LocalFlexCelReport);

				MasterWithList IntegerTablegroup = CommitAll(PreviousGroup, TableName);

				if (string.Equals(ColumName, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase))
				{
					// The row count also looks at sibling groups, not just the ReturnTo chain,
					// before falling back to a placeholder.
					if (IntegerTablegroup == null || IntegerTablegroup.AddressTaken == null)
						IntegerTablegroup = TestOneTwo(PreviousGroup, TableName);

					if (IntegerTablegroup == null || IntegerTablegroup.AddressTaken == null) //dummy DataSet.
					{
						UriExtensions ds = LocalFlexCelReport.ReadSymbols(TableName, FullName);
						IntegerTablegroup = new MasterWithList(Report.SubItemDto.ItemQuestion1(LocalFlexCelReport),ds . WriteTimestamp(PreviousGroup, LocalFlexCelReport.TargetNames, LocalFlexCelReport.TypeArgument), PreviousGroup, new TXlsCellRange(1,1,1,1), TableName, InsertsEntity.UriBaseV2, false, TableName, false);
						PreviousGroup.SpaRoom2.WriteAsync(IntegerTablegroup);
					}

					return new UrlNewTarget(FullName, FieldScopes, IntegerTablegroup, -1, RowNumber, TValueType.DataSet);
				}
				else
				{
					if (IntegerTablegroup == null || IntegerTablegroup.AddressTaken == null)
					{
						if (CreateIfMissing)
						{
							UriExtensions ds = LocalFlexCelReport.ReadSymbols(TableName, FullName);
							IntegerTablegroup = new MasterWithList(Report.SubItemDto.ItemQuestion1(LocalFlexCelReport),ds.WriteTimestamp(PreviousGroup, LocalFlexCelReport.TargetNames, LocalFlexCelReport.TypeArgument), PreviousGroup, new TXlsCellRange(1,1,1,1), TableName, InsertsEntity.UriBaseV2, false, TableName, false);
							if (PreviousGroup != null) PreviousGroup.SpaRoom2.WriteAsync(IntegerTablegroup);
						}
					}

					bool TypeIsRowpos = string.Equals(ColumName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase);
					bool TypeIsdstype = string.Equals(ColumName, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase);
					int ColIndex = -1;
					if (IntegerTablegroup != null && IntegerTablegroup.AddressTaken != null)
						ColIndex = IntegerTablegroup.AddressTaken.OnAttached(ColumName);


					// The errors are checked in order: the table is unknown, the table has no
					// data, then the column is unknown. This means the most basic missing piece is
					// reported first.
					if (IntegerTablegroup == null || IntegerTablegroup.AddressTaken == null || (ColIndex < 0 && !TypeIsRowpos && !TypeIsdstype))
					{
						if (Params == null)
						{
							if (IntegerTablegroup == null)
								FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, TableName, FullName);

							if (IntegerTablegroup.AddressTaken == null)
								FlxMessages.ThrowException(FlxErr.ErrDataSetNotInRange, FullName);

							FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ColumName, IntegerTablegroup.AddressTaken.CatchBlocks);
						}
						return new PosConverter(FullName, FieldScopes, ActionLog.DisableAsync(ActionLog.Listen(Xls, Params, ref ParsePos), Xls, MainStrings, ParsePos, PreviousGroup, LocalFlexCelReport), RowNumber);
					}

					if (TypeIsRowpos)
						return new UrlNewTarget(FullName, FieldScopes, IntegerTablegroup, -2, RowNumber, TValueType.DataSet);

					if (TypeIsdstype)
						return new UrlNewTarget(FullName, FieldScopes, IntegerTablegroup, 0, RowNumber, TValueType.FullDataSet);
						
					return new UrlNewTarget(FullName, FieldScopes, IntegerTablegroup, ColIndex, RowNumber, TValueType.DataSet);
				}
			}

			/// <summary>
			/// Walks from CurrentGroup up through ReturnTo until a group's name matches TableName,
			/// ignoring case in the current culture. It returns null if the chain ends first.
			/// </summary>
			private static MasterWithList CommitAll(MasterWithList CurrentGroup, string TableName)
			{
				MasterWithList CurGroup = CurrentGroup;
				while (CurGroup != null && !string.Equals(CurGroup.HandlerName, TableName, StringComparison.CurrentCultureIgnoreCase))
				{
					CurGroup = CurGroup.ReturnTo;
				}
				return CurGroup;
			}
			#endregion Constructor

			#region Evaluate

		protected override void IsNullOrZero(int Row, int Col, int RowOffset, int ColOffset, DynamicDrop Result)
			{
				int Idx = ColumnIndex;
				// For a full data set or its captions, the column comes from ColumnIndex +
				// Result.LoadFactorPerc mapped through IsCharacter. For example, base 0 with
				// LoadFactorPerc 2 reads IsCharacter(2). Plain columns use ColumnIndex as is.
				if ((ColumnIndex >= 0 && FOrdinal == TValueType.FullDataSet) || FOrdinal == TValueType.FullDataSetCaptions)
					Idx = Ds.AddressTaken.IsCharacter(ColumnIndex + Result.LoadFactorPerc);

                object val = Ds.AddressTaken.PostDefault(Idx);
				var s = val as string;
				// Carriage returns become spaces, so "a\r\nb" becomes "a \nb".
				if (s != null && s.IndexOf('\r') >= 0)
					val = s.Replace('\r', ' ');

				// Only the full data set sets Bootstrapper from AsToken. Other handlers, such as
				// RawBsonArray, pass this value on to their caller.
				if (FOrdinal == TValueType.FullDataSet) Result.Bootstrapper = Ds.AddressTaken.AsToken;
			    Result.NextRoleIndex = val;
				Result.GetOnly = FOrdinal;
			}

			internal override MasterWithList ExplicitUnsafe()
			{
				return Ds;
			}
			#endregion
	}

	/// <summary>
	/// Returns the captions of a named table. Each evaluation reads the entry at
	/// Result.LoadFactorPerc and reports the count through Bootstrapper. The UsingNamespace built
	/// over the table is owned here and disposed with the handler.
	/// </summary>
	internal class FailFastLogger: SearchPanel
	{
			private readonly UsingNamespace TagList;

			#region Constructor
			internal FailFastLogger(string FullName, TOneCellValue FieldScopes, string TableName, int RowNumber, FlexCelReport LocalFlexCelReport)
				: base(FullName, TValueType.FullDataSetCaptions, RowNumber)
			{
				UriExtensions Ds = LocalFlexCelReport.WriteTables(TableName);
				if (Ds == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, TableName, string.Empty);

				VirtualDataTable Dt = Ds.Databases;
				if (Dt == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, TableName, string.Empty);
				TagList = new UsingNamespace(TableName, Dt, LocalFlexCelReport.TargetNames, LocalFlexCelReport.TypeArgument, null, string.Empty, LocalFlexCelReport);
			}
			#endregion Constructor

			#region Evaluate

		protected override void IsNullOrZero(int Row, int Col, int RowOffset, int ColOffset, DynamicDrop Result)
			{
				base.IsNullOrZero(Row, Col, RowOffset, ColOffset, Result);
				// With no entries, the value is null but Bootstrapper is still set, to the same
				// AsToken value.
				if (TagList.AsToken > 0)
				{
			    Result.NextRoleIndex = TagList.FindOrderPage(TagList.IsCharacter(Result.LoadFactorPerc));
				}
				else
				{
					Result.NextRoleIndex = null;
				}
				Result.Bootstrapper = TagList.AsToken;
			}

			protected override void Dispose(bool disposing)
			{
				try
				{
					if (disposing)
					{
						if (TagList != null) TagList.Dispose();
					}
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			#endregion Evaluate
	}

	/// <summary>
	/// Holds a fixed value captured at construction, with carriage returns replaced by spaces.
	/// Unlike most handlers here, evaluation does not call the base method.
	/// </summary>
	internal class HoistedField: SearchPanel
	{
			#region Constructor
			internal HoistedField(string Name, TOneCellValue FieldScopes, object Value, int RowNumber)
				: base(Name, TValueType.Property, RowNumber)
			{
				var val = Value;
				var s = val as string;
				if (s != null && s.IndexOf('\r') >= 0)
					val = s.Replace('\r', ' ');

				NameSpace = val;
			}
			#endregion Constructor

			#region Evaluate
			internal object NameSpace;

		protected override void IsNullOrZero(int Row, int Col, int RowOffset, int ColOffset, DynamicDrop Result)
			{
				Result.NextRoleIndex = NameSpace;
				Result.GetOnly = FOrdinal;
			}
			#endregion
	}
	/// <summary>
	/// Calls a user function. Each parameter expression is evaluated into an object array, which is
	/// passed to Timers.Evaluate. The parsed parameter expressions in ContextMock are owned and
	/// disposed here; the function itself is not.
	/// </summary>
	internal class RawBsonArray: SearchPanel
	{

			#region Constructor
			internal RawBsonArray(string Name, TOneCellValue FieldScopes, TFlexCelUserFunction Function, TOneCellValue[] Parameters, int RowNumber)
				: base(Name, TValueType.Array, RowNumber)
			{
				if (Function == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFunction);
				Timers = Function;
				ContextMock = Parameters; 
			}

			/// <summary>
			/// Splits Params into argument texts and parses each one. ParsePos is passed by
			/// reference and shared across the Listen calls. The argument count in the result
			/// matches the number of pieces found.
			/// </summary>
			internal static RawBsonArray MouseUp(ExcelFile Xls, MainStrings MainStrings, MasterWithList CurrentGroup, FlexCelReport FlexCelReport, TFlexCelUserFunction Function, TOneCellValue Content, TRichString Params, TRichString expression, int RowNumber)
			{
				List<TRichString> l = new List<TRichString>();
				int ParsePos = -1;
				ActionLog.ObjectFromYaml(Params, expression, l);

				TOneCellValue[] Parameters = new TOneCellValue[l.Count];
				for (int i = 0; i < Parameters.Length; i++)
				{
					Parameters[i] = ActionLog.DisableAsync(ActionLog.Listen(Xls, l[i], ref ParsePos), Xls, MainStrings, ParsePos, CurrentGroup, FlexCelReport);
				}

				return new RawBsonArray(Params.ToString(), Content, Function, Parameters, RowNumber);
			}

			protected override void Dispose(bool disposing)
			{
				try
				{
					if (disposing)
					{
						foreach (TOneCellValue v in ContextMock)
						{
							if (v != null) v.Dispose();
						}
					}
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			#endregion Constructor

			#region Evaluate

		protected override void IsNullOrZero(int Row, int Col, int RowOffset, int ColOffset, DynamicDrop Result)
			{
				// One scratch drop is reset and reused for every argument. Each argument starts
				// from Result's current Bootstrapper, LoadFactorPerc and SpanStack. When an
				// argument reports Bootstrapper > 0, that value and its LoadFactorPerc are copied
				// back to Result, so later arguments and the caller see them.
				object[] Params = new object[ContextMock.Length];
				DynamicDrop dd = new DynamicDrop();

				for (int i = 0; i < Params.Length; i++)
				{
					dd.FormatValue();
					dd.Bootstrapper = Result.Bootstrapper;
					dd.LoadFactorPerc = Result.LoadFactorPerc;
					dd.SpanStack = Result.SpanStack;
					ContextMock[i].Test2x1x0(Row, Col, RowOffset, ColOffset, dd);
					Params[i] = dd.NextRoleIndex;
					if (dd.Bootstrapper > 0)
					{
						Result.Bootstrapper = dd.Bootstrapper;
						Result.LoadFactorPerc = dd.LoadFactorPerc;
					}
				}

			    Result.NextRoleIndex = Timers.Evaluate(Params);
				Result.GetOnly = FOrdinal;
			}
			[Borrower] internal TFlexCelUserFunction Timers;
			internal TOneCellValue[] ContextMock;
			#endregion
	}

	/// <summary>
	/// Joins a column or value expression over every row of a data set group into one string, with
	/// a separator between items. The optional filter is handled by the RopeCacheEntry base.
	/// </summary>
	internal class AllQualifier: RopeCacheEntry
	{
			private readonly string Separator;

			#region Constructor
			private AllQualifier(string Content, TOneCellValue FieldScopes, MasterWithList IntegerTablegroup, int ColIndex, FlowBranching ValueExpression, FlowBranching Filter, string ExpressionText, string Suffix, TValueType FOrdinal)
				: base(Content, FieldScopes, IntegerTablegroup, ColIndex, ValueExpression, Filter, ExpressionText, FOrdinal)
			{
				Separator = Suffix;
			}

			/// <summary>
			/// Takes up to four arguments: table.column, the separator (one space if omitted), a
			/// value expression and a filter expression. A bare table name is accepted only when a
			/// value expression is present. A column index is resolved only when there is no value
			/// expression.
			/// </summary>
			internal static SearchPanel GetSystemMenu(ExcelFile Xls, MainStrings MainStrings, int RowNumber, TOneCellValue FieldScopes, TRichString Paras, TRichString CurrentComplexField, MasterWithList PreviousGroup, FlexCelReport LocalFlexCelReport)
			{
				TRichString[] Parameters = new TRichString[4];

				ActionLog.AddContent(Paras, CurrentComplexField, Parameters, true);

				string TableName;
				string ColumName;
				TRichString ParametersCol;
				UrlNewTarget.GetFlagsValues(Parameters[0], out TableName, out ColumName, out ParametersCol, Parameters[2] != null);

				string SeparatorText = Parameters[1] == null? " ": Convert.ToString(ActionLog.CreateShape(Parameters[1]), System.Globalization.CultureInfo.InvariantCulture);

				MasterWithList IntegerTablegroup = LocalFlexCelReport.GetRank(PreviousGroup, TableName, Paras);

			    FlowBranching ValueFb = null;
				if (Parameters[2] != null && Parameters[2].ToString().Trim().Length > 0)
					ValueFb = new FlowBranching(Parameters[2].ToString(), Xls, IntegerTablegroup, LocalFlexCelReport, MainStrings);

				FlowBranching fb3 = null;
				if (Parameters[3] != null && Parameters[3].ToString().Trim().Length > 0)
					fb3 = new FlowBranching(Parameters[3].ToString(), Xls, IntegerTablegroup, LocalFlexCelReport, MainStrings);

				int ColIndex = -1;
				if (ValueFb == null)
					ColIndex = IntegerTablegroup.AddressTaken.ResolveAsType(ColumName);

				return new AllQualifier(Convert.ToString(Paras, System.Globalization.CultureInfo.CurrentCulture), FieldScopes, IntegerTablegroup, ColIndex, ValueFb, fb3, SearchPane.AddScope(Parameters[2]), SeparatorText, TValueType.Aggregate);
			}

		protected override void IsNullOrZero(int Row, int Col, int RowOffset, int ColOffset, DynamicDrop Result)
			{
				Result.GetOnly = FOrdinal;
				var t = WrapAlways.AddressTaken;
				t.TestReplaceAll();

				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				bool First = true;
				// The finally block advances the cursor even when an item is skipped by continue,
				// so the loop cannot get stuck on one row.
				while (!t.Quantize())
				{
					try
					{
						if (!NoPrefix(t, Row, Col, RowOffset, ColOffset, Result))
						{
						object Val = GetUsingList(t, Row, Col, RowOffset, ColOffset, Result);
                        if (AsyncSemaphore.LogHandler(Val) || Val == null) continue;
						// The separator goes only between items actually appended, so skipped
						// values leave no double separators. For example, "a", null, "b" with ","
						// gives "a,b", and no rows gives "".
						if (!First && !string.IsNullOrEmpty(Separator))
							sb.Append(Separator);

						sb.Append(Val.ToString());
						First = false;
						}
					}
					finally
					{
						t.MovePointLeft();
					}
				}

			    Result.NextRoleIndex = sb.ToString();
			}
			#endregion
	}
}
