using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Fills an Excel template with data: the data sets, values, expressions, formats and user functions that the
	/// template's tags name are registered here, and the report writes them into the workbook.
	/// </summary>
	/// <remarks>
	/// This part holds the state of a report (what is registered from code and what the config sheet adds while it
	/// runs), its options and its events; the other parts read the template and fill it.
	/// </remarks>
	public partial class FlexCelReport : Component, IReportDataSets
	{
		#region Privates
		/// <summary>
		/// The workbook being filled.
		/// </summary>
		internal ExcelFile OldOffset;

		/// <summary>
		/// Every band that exists while a report runs, so that all of them are released at the end.
		/// </summary>
		internal TBandSet AllBands;

		/// <summary>
		/// Data sets defined in the config sheet of the report that runs.
		/// </summary>
		internal TReportDataSetList Label6;

		/// <summary>
		/// Data sets registered from code.
		/// </summary>
		internal TReportDataSetList LessEqual;

		/// <summary>
		/// Relationships defined in the config sheet.
		/// </summary>
		internal readonly TRelationshipList Event1;

		/// <summary>
		/// Relationships added from code.
		/// </summary>
		internal readonly TRelationshipList Stdout;

		/// <summary>
		/// Expressions in use: those set from code and those of the config sheet.
		/// </summary>
		internal readonly TDataPathDictionary CommitTimeout;

		/// <summary>
		/// Expressions set from code.
		/// </summary>
		internal readonly TDataPathDictionary VerMinor;

		/// <summary>
		/// Formats defined in the config sheet.
		/// </summary>
		internal readonly TConfigFormatDictionary ContainsKey;

		/// <summary>
		/// Formats computed by user code.
		/// </summary>
		internal readonly TUserFormatDictionary AsyncMoveNext;

		/// <summary>
		/// Values set from code.
		/// </summary>
		internal readonly SomeResult Portable;

		/// <summary>
		/// User functions.
		/// </summary>
		internal readonly TUserFunctionDictionary NodeStartIndex;

		/// <summary>
		/// Data adapters and commands that the SQL tables of the config sheet run on, by name.
		/// </summary>
		internal readonly TDataAdapterDictionary StreamNotFound;

		/// <summary>
		/// Parameters that the SQL of the config sheet names.
		/// </summary>
		internal readonly CrudReport LazyColumns;

		/// <summary>
		/// Progress of the report that runs.
		/// </summary>
		internal readonly FlexCelReportProgress SelfId;

		/// <summary>
		/// True when the config sheet asks for debug output (the tags are written beside their values).
		/// </summary>
		internal bool ReplicaSet;

		/// <summary>
		/// True when errors are written into the cells that cause them instead of stopping the report.
		/// </summary>
		internal bool Prepares3;

		/// <summary>
		/// True when the config sheet asks to show where the automatic page breaks go.
		/// </summary>
		internal bool BondLengths;

		/// <summary>
		/// Built-in number format of a date without time.
		/// </summary>
		private const int NativeInt = 14;

		/// <summary>
		/// How deep includes may include other files before the report stops (a file that includes itself).
		/// </summary>
		private const int MaxNestedIncludes = 100;

		/// <summary>
		/// How deep this report is inside includes: 0 for a report run from code.
		/// </summary>
		internal readonly int NestingLevel;

		/// <summary>
		/// The report that includes this one, or null.
		/// </summary>
		private readonly FlexCelReport FParent;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new report.
		/// </summary>
		public FlexCelReport()
		{
			LessEqual = new TReportDataSetList(true, this);
			Event1 = new TRelationshipList();
			Stdout = new TRelationshipList();
			CommitTimeout = new TDataPathDictionary();
			VerMinor = new TDataPathDictionary();
			ContainsKey = new TConfigFormatDictionary();
			AsyncMoveNext = new TUserFormatDictionary();
			Portable = new SomeResult();
			NodeStartIndex = new TUserFunctionDictionary();
			StreamNotFound = new TDataAdapterDictionary();
			LazyColumns = new CrudReport();
			SelfId = new FlexCelReportProgress();

			ExpressionRecursionLimit = 100;
			DeleteEmptyBands = TDeleteEmptyBands.MoveRangeUp;
			DeleteEmptyBandsFixed = TDeleteEmptyBands.ClearDataOnly;
		}

		/// <summary>
		/// Creates the report of an included file: it reads the data sets it is given and shares the relationships,
		/// expressions, values, functions, formats, connections, options and events of the report that includes it.
		/// </summary>
		/// <param name="nestingLevel">How deep the include is (1 for an include of a report run from code).</param>
		/// <param name="includeName">Name of the include, for the error message when includes nest too deep.</param>
		/// <param name="dataSets">The data sets that the included file can use.</param>
		/// <param name="parent">The report that includes this one.</param>
		internal FlexCelReport(int nestingLevel, string includeName, TReportDataSetList dataSets, FlexCelReport parent)
		{
			if (nestingLevel > MaxNestedIncludes) FlxMessages.ThrowException(FlxErr.ErrTooManyNestedIncludes, includeName);
			NestingLevel = nestingLevel;
			FParent = parent;

			LessEqual = dataSets;
			Event1 = parent.Event1;
			Stdout = parent.Stdout;
			CommitTimeout = new TDataPathDictionary();
			VerMinor = parent.VerMinor;
			ContainsKey = new TConfigFormatDictionary();
			AsyncMoveNext = parent.AsyncMoveNext;
			Portable = parent.Portable;
			NodeStartIndex = parent.NodeStartIndex;
			StreamNotFound = parent.StreamNotFound;
			LazyColumns = parent.LazyColumns;
			SelfId = new FlexCelReportProgress();

			HtmlMode = parent.HtmlMode;
			EnterFormulas = parent.EnterFormulas;
			LastToken = parent.LastToken;
			DeleteEmptyBands = parent.DeleteEmptyBands;
			DeleteEmptyBandsFixed = parent.DeleteEmptyBandsFixed;
			UseExcelTablesAsBands = parent.UseExcelTablesAsBands;
			RenameExcelTablesUsedAsBands = parent.RenameExcelTablesUsedAsBands;
			ExpressionRecursionLimit = parent.ExpressionRecursionLimit;
			SqlParameterReplace = parent.SqlParameterReplace;
			SqlParametersType = parent.SqlParametersType;
		}

		/// <summary>
		/// The data sets that an included file can use: those of the config sheet and those registered from code. The
		/// list only refers to them; the data sets stay this report's.
		/// </summary>
		internal TReportDataSetList IsAssetFile()
		{
			TReportDataSetList result = new TReportDataSetList(false, this);
			foreach (TReportDataSet entity in LessEqual.EntityChildren) result.TestHint(entity.DataName, entity);
			if (Label6 != null)
			{
				foreach (TReportDataSet entity in Label6.EntityChildren) result.TestHint(entity.DataName, entity);
			}
			return result;
		}
		#endregion

		#region Options
		/// <summary>
		/// When true, text values are read as HTML and their tags become the font of the cell (unless the html tag of
		/// the expression says otherwise). Default is false.
		/// </summary>
		[Category("Behavior"), DefaultValue(false)]
		public bool HtmlMode { get; set; }

		/// <summary>
		/// When true, a text value that starts with the formula start token is entered as a formula. Default is false.
		/// </summary>
		[Category("Behavior"), DefaultValue(false)]
		public bool EnterFormulas { get; set; }

		/// <summary>
		/// When true, values are entered as if typed in Excel: numbers, dates and booleans written as text become
		/// numbers, dates and booleans. Default is false.
		/// </summary>
		[Category("Behavior"), DefaultValue(false)]
		public bool LastToken { get; set; }

		/// <summary>
		/// What happens to a band that has no records. Default is to delete its range, moving the cells below up.
		/// </summary>
		[Category("Behavior"), DefaultValue(TDeleteEmptyBands.MoveRangeUp)]
		public TDeleteEmptyBands DeleteEmptyBands { get; set; }

		/// <summary>
		/// What happens to a band that doesn't insert rows or columns when it has no records. Default is to clear its
		/// data.
		/// </summary>
		[Category("Behavior"), DefaultValue(TDeleteEmptyBands.ClearDataOnly)]
		public TDeleteEmptyBands DeleteEmptyBandsFixed { get; set; }

		/// <summary>
		/// When true, the tables of the template (Excel tables) whose names are band names are bands too. Default is false.
		/// </summary>
		[Category("Behavior"), DefaultValue(false)]
		public bool UseExcelTablesAsBands { get; set; }

		/// <summary>
		/// When true, an Excel table used as a band is renamed to the name of the band's data set. Default is false.
		/// </summary>
		[Category("Behavior"), DefaultValue(false)]
		public bool RenameExcelTablesUsedAsBands { get; set; }

		/// <summary>
		/// How deep expressions may call other expressions before the report stops with a circular reference error.
		/// Default is 100.
		/// </summary>
		[Category("Behavior"), DefaultValue(100)]
		public int ExpressionRecursionLimit { get; set; }

		/// <summary>
		/// How a parameter of the SQL in the config sheet is written for the database: a format string where {0} is
		/// the name of the parameter (for example "@{0}" or ":{0}"). When empty, the parameter is written as "?" or by
		/// name, as <see cref="SqlParametersType"/> says.
		/// </summary>
		[Category("Data"), DefaultValue(null)]
		public string SqlParameterReplace { get; set; }

		/// <summary>
		/// Whether the database takes the parameters of the SQL by name or by position.
		/// </summary>
		[Category("Data"), DefaultValue(TSqlParametersType.Automatic)]
		public TSqlParametersType SqlParametersType { get; set; }

		/// <summary>
		/// When true, the SQL in the config sheet is run as written. By default it must be a single SELECT without
		/// special characters, so that a template can't run other commands on the database. It applies to every report.
		/// </summary>
		public static bool DisableSQLValidation { get; set; }

		/// <summary>
		/// Set to true to stop a report that runs (for example from another thread); the report stops at the next
		/// band and leaves the workbook as it is.
		/// </summary>
		[Browsable(false)]
		public bool Canceled { get; set; }

		/// <summary>
		/// Progress of the report that runs.
		/// </summary>
		[Browsable(false)]
		public FlexCelReportProgress Progress
		{
			get { return SelfId; }
		}
		#endregion

		#region Events
		/// <summary>
		/// Occurs when the config sheet has a user table, so that code can register its data set.
		/// </summary>
		[Category("Data")]
		public event UserTableEventHandler UserTable;

		/// <summary>
		/// Raises <see cref="UserTable"/>. Without a handler, a user table in the config sheet is an error.
		/// </summary>
		protected virtual void OnUserTable(UserTableEventArgs e)
		{
			if (FParent != null)
			{
				FParent.OnUserTable(e);
				return;
			}
			if (UserTable == null) FlxMessages.ThrowException(FlxErr.ErrUserTableEventNotAssigned);
			UserTable(this, e);
		}

		/// <summary>
		/// Occurs when an image is written into the template, so that code can change it or its size.
		/// </summary>
		[Category("Data")]
		public event GetImageDataEventHandler GetImageData;

		/// <summary>
		/// Raises <see cref="GetImageData"/>.
		/// </summary>
		protected virtual void OnGetImageData(GetImageDataEventArgs e)
		{
			if (FParent != null) FParent.OnGetImageData(e);
			else if (GetImageData != null) GetImageData(this, e);
		}

		/// <summary>
		/// Occurs when the template includes another file, so that code can give the file's data instead of the report
		/// reading it from disk.
		/// </summary>
		[Category("Data")]
		public event GetIncludeEventHandler GetInclude;

		/// <summary>
		/// Raises <see cref="GetInclude"/>.
		/// </summary>
		protected internal virtual void OnGetInclude(GetIncludeEventArgs e)
		{
			if (FParent != null) FParent.OnGetInclude(e);
			else if (GetInclude != null) GetInclude(this, e);
		}
		#endregion

		#region Registering data
		/// <summary>
		/// Registers a DataTable as a data set of the report. The report doesn't dispose it.
		/// </summary>
		/// <param name="tableName">Name of the data set, as the template names it.</param>
		/// <param name="table">The data.</param>
		public void AddTable(string tableName, DataTable table)
		{
			AddTable(tableName, table, false);
		}

		/// <summary>
		/// Registers a DataTable as a data set of the report.
		/// </summary>
		/// <param name="tableName">Name of the data set, as the template names it.</param>
		/// <param name="table">The data.</param>
		/// <param name="disposeTable">True if the report disposes the table when it is disposed or the data set is replaced.</param>
		public void AddTable(string tableName, DataTable table, bool disposeTable)
		{
			if (table == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNull);
			LessEqual.GetNextSegment(tableName, table, disposeTable);
		}

		/// <summary>
		/// Registers a DataView as a data set of the report: its table, filtered and sorted as the view is.
		/// </summary>
		/// <param name="tableName">Name of the data set, as the template names it.</param>
		/// <param name="view">The data.</param>
		public void AddTable(string tableName, DataView view)
		{
			if (view == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNull);
			LessEqual.RepeatNoMagic(tableName, view, false);
		}

		/// <summary>
		/// Registers any source of data as a data set of the report.
		/// </summary>
		/// <param name="tableName">Name of the data set, as the template names it.</param>
		/// <param name="table">The data.</param>
		/// <param name="disposeTable">True if the report disposes the table when it is disposed or the data set is replaced.</param>
		public void AddTable(string tableName, VirtualDataTable table, bool disposeTable)
		{
			if (table == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNull);
			LessEqual.TestMinBson(tableName, table, disposeTable);
		}

		/// <summary>
		/// Relates two data sets: a band of the detail inside a band of the master shows the detail records whose
		/// fields equal the master's.
		/// </summary>
		/// <param name="masterTable">Name of the master data set.</param>
		/// <param name="detailTable">Name of the detail data set.</param>
		/// <param name="masterKeyFields">Fields of the master.</param>
		/// <param name="detailKeyFields">Fields of the detail, in the same order.</param>
		public void AddRelationship(string masterTable, string detailTable, string[] masterKeyFields, string[] detailKeyFields)
		{
			Stdout.Add(new TRelationship(masterTable, detailTable, masterKeyFields, detailKeyFields));
		}

		/// <summary>
		/// Gives a value to a name; the template reads it with a tag of that name.
		/// </summary>
		public void SetValue(string name, object value)
		{
			Portable[name] = value;
		}

		/// <summary>
		/// Defines an expression: the template reads its value with a tag of that name.
		/// </summary>
		/// <param name="name">Name of the expression.</param>
		/// <param name="expression">Text of the expression, with tags as the template writes them.</param>
		public void SetExpression(string name, object expression)
		{
			VerMinor[name] = new TDataPath(null, expression, true);
		}

		/// <summary>
		/// Defines a function that the template can call by name.
		/// </summary>
		public void SetUserFunction(string name, TFlexCelUserFunction function)
		{
			NodeStartIndex[name] = function;
		}

		/// <summary>
		/// Defines a format that the template can apply by name, computed by code for each cell.
		/// </summary>
		public void SetUserFormat(string name, TFlexCelUserFormat format)
		{
			AsyncMoveNext[name] = format;
		}

		/// <summary>
		/// Registers a data adapter that the SQL tables of the config sheet can run on.
		/// </summary>
		/// <param name="name">Name of the connection, as the config sheet names it.</param>
		/// <param name="adapter">Adapter whose select command runs the SQL.</param>
		/// <param name="locale">Culture of the data that the adapter returns.</param>
		/// <param name="disposeAdapter">True if the report disposes the adapter.</param>
		public void AddConnection(string name, IDbDataAdapter adapter, CultureInfo locale, bool disposeAdapter)
		{
			StreamNotFound.Add(name, new TDataAdapterInfo(adapter, locale, disposeAdapter));
		}

		/// <summary>
		/// Registers a command that the SQL tables of the config sheet can run on.
		/// </summary>
		/// <param name="name">Name of the connection, as the config sheet names it.</param>
		/// <param name="command">Command whose text becomes the SQL.</param>
		/// <param name="locale">Culture of the data that the command returns.</param>
		/// <param name="disposeCommand">True if the report disposes the command.</param>
		public void AddConnection(string name, IDbCommand command, CultureInfo locale, bool disposeCommand)
		{
			StreamNotFound.Add(name, new TDataAdapterInfo(command, locale, disposeCommand));
		}

		/// <summary>
		/// Registers a parameter that the SQL of the config sheet can name.
		/// </summary>
		public void AddSqlParameter(string name, IDbDataParameter parameter)
		{
			LazyColumns.AddSchema(name, parameter);
		}
		#endregion

		#region Data sets
		/// <summary>
		/// The data set registered with this name: first those of the config sheet, then those registered from code.
		/// </summary>
		/// <param name="dataSetName">Name of the data set.</param>
		/// <param name="mustExist">When true, a name that is not registered throws.</param>
		/// <param name="location">Where the name is used, for the error message.</param>
		/// <param name="found">True if the name is registered.</param>
		internal TReportDataSet OnLoggingIn(string dataSetName, bool mustExist, string location, out bool found)
		{
			TReportDataSet result = Label6 == null ? null : Label6[dataSetName];
			if (result == null) result = LessEqual[dataSetName];
			found = result != null;
			if (!found && mustExist) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInConfig, dataSetName, location);
			return result;
		}

		/// <summary>
		/// The data set registered with this name; see <see cref="OnLoggingIn"/>.
		/// </summary>
		internal TReportDataSet Destroy(string dataSetName, bool mustExist, string location)
		{
			bool found;
			return OnLoggingIn(dataSetName, mustExist, location, out found);
		}

		/// <summary>
		/// The data set registered with this name, or null if there is none.
		/// </summary>
		internal TReportDataSet SetReplayData(string dataSetName)
		{
			bool found;
			return OnLoggingIn(dataSetName, false, null, out found);
		}

		/// <summary>
		/// The data set that an expression names; a name that is not registered throws, naming the expression.
		/// </summary>
		internal TReportDataSet GetContext(string dataSetName, string expression)
		{
			TReportDataSet result = SetReplayData(dataSetName);
			if (result == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dataSetName, expression);
			return result;
		}

		/// <summary>
		/// The table of a registered data set, as the Columns table of the config sheet lists its columns.
		/// </summary>
		private VirtualDataTable GetTable(string dataSetName)
		{
			return Destroy(dataSetName, true, string.Empty).Table;
		}

		TReportDataSet IReportDataSets.SetReplayData(string dataSetName)
		{
			return SetReplayData(dataSetName);
		}
		#endregion

		#region Sheets and bands
		/// <summary>
		/// Removes a template sheet that produces no output. The last sheet of a workbook can't be removed, so it is
		/// cleared instead.
		/// </summary>
		/// <returns>True if the sheet was removed (and the sheets after it moved one place back).</returns>
		private bool AddLocation(int sheet)
		{
			if (OldOffset.SheetCount <= 1)
			{
				OldOffset.ClearSheet();
				return false;
			}

			OldOffset.DeleteSheet(sheet, 1);
			return true;
		}

		/// <summary>
		/// Marks the rows and columns of the template that the keep-together named ranges name, before the bands are
		/// filled, so that the marks are copied with the rows and columns of each record.
		/// </summary>
		/// <param name="keepRowsTogether">Rows to keep together on a page: first row, last row and level of each range.</param>
		/// <param name="keepColsTogether">Columns to keep together on a page: first column, last column and level of each range.</param>
		private void CharSpecBasics(System.Collections.Generic.List<TKeepTogetherRange> keepRowsTogether, System.Collections.Generic.List<TKeepTogetherRange> keepColsTogether)
		{
			foreach (TKeepTogetherRange rows in keepRowsTogether)
			{
				OldOffset.KeepRowsTogether(rows.First, rows.Last, rows.Level, true);
			}

			foreach (TKeepTogetherRange cols in keepColsTogether)
			{
				OldOffset.KeepColsTogether(cols.First, cols.Last, cols.Level, true);
			}
		}

		/// <summary>
		/// Creates the root band of a sheet: it covers the named range, or the whole sheet when there is none, and its
		/// masters are the bands of every registered data set.
		/// </summary>
		private TBand GetJobKeys(TXlsCellRange range, TBand dataSetsBand, string rangeName)
		{
			if (range == null) range = TXlsCellRange.FullRange();
			return new TBand(AllBands, null, dataSetsBand, range, rangeName, TBandType.UNSUPPORTED, false, string.Empty, false);
		}
		#endregion
	}
}
