/*
 * Supporting types for the report engine: holders for parsed cell values and hyperlinks, builders
 * of master-detail links, a cursor wrapper around one data table, included sub-reports, and
 * markers that insert or delete ranges in the output sheet. Address follows a band chain to
 * collect master-detail links and at most one split link, then builds the table state that its row
 * and column calls read through. NewsSkill keeps its own copy of an included workbook's bytes and
 * prepares its report once at load. Each call to Run reopens those bytes, and PropertyRule pastes
 * the result into the host sheet after inserting empty rows or columns for it. LightenBlendOp
 * carries the offsets and shifts that PropertyRule and ObjectMaths add to their stored positions.
 */
using System;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Data;
using System.Collections.Generic;
using FlexCel.Core;
using System.Linq;
using System.Linq.Expressions;


#pragma warning disable 1591
namespace FlexCel.Report
{
	/// <summary>
	/// A parser for a data type.
	/// </summary>
	internal class DefTypeParser: IDisposable
	{
		/// <summary>
		/// Exposed only through GetUserAsync, which hands out a clone instead of this instance.
		/// </summary>
		private readonly THyperLink HLink;
		private readonly TXlsCellRange CellRange;
		/// <summary>
		/// These three cell values belong to this parser: Dispose releases each one that is not
		/// null.
		/// </summary>
		internal readonly TOneCellValue Messaging;
		internal readonly TOneCellValue String1;
		internal readonly TOneCellValue GetterCache;
		internal readonly int DbPathJson;

		internal DefTypeParser(THyperLink aHLink, TXlsCellRange aRange, TOneCellValue aFirstValue, TOneCellValue aSecondValue, TOneCellValue aThirdValue, int aIndex)
		{
			this.HLink = aHLink;
			this.CellRange = aRange;
			this.Messaging = aFirstValue;
			this.String1 = aSecondValue;
			this.GetterCache = aThirdValue;
			this.DbPathJson = aIndex;
		}

		internal THyperLink GetUserAsync()
		{
			// Returns null when no hyperlink was given.
			if (HLink == null) return null;
			return (THyperLink)HLink.Clone();
		}

		internal TXlsCellRange FindNodes(int RowOffset, int ColOffset)
		{
			// Offset receives an absolute position: the stored range's own Top and Left plus the
			// offsets. For example, a range at row 4, column 2 with offsets 1 and 3 gives row 5,
			// column 5.
			return CellRange.Offset(CellRange.Top + RowOffset, CellRange.Left + ColOffset);
		}

		private bool Disposed;
		protected virtual void Dispose(bool disposing)
		{
			// The Disposed flag makes repeated calls harmless, so the values are released at most
			// once.
			if (!Disposed)
			{
				if (disposing)
				{
					if (Messaging != null) Messaging.Dispose();
					if (String1 != null) String1.Dispose();
					if (GetterCache != null) GetterCache.Dispose();
				}
				Disposed = true;
			}
		}

		/// <summary>
		/// Releases all resources used by this object.
		/// </summary>
		//note for inheritors: there is no need to implement a destructor in your class.
		//implementing Dispose(bool) is enough.
		public void Dispose()
		{
			Dispose(true);
		}
	}


	/// <summary>
	/// A collection of parsers for a data type
	/// </summary>
	internal class Interface: IDisposable
	{
		/// <summary>
		/// Parsers are kept in the order ReadFieldType added them, so the indexer accepts 0 to
		/// FixedLength - 1.
		/// </summary>
		private readonly List<DefTypeParser> Parsers = new List<DefTypeParser>();


		internal void ReadFieldType(THyperLink aHLink, TXlsCellRange aRange, TOneCellValue aFirstValue, TOneCellValue aSecondValue, TOneCellValue aThirdValue, int aIndex)
		{
			Parsers.Add(new DefTypeParser(aHLink, aRange, aFirstValue, aSecondValue, aThirdValue, aIndex));
		}

		internal int FixedLength
		{
			get
			{
				return Parsers.Count;
			}
		}

		internal DefTypeParser this[int index]
		{
			get
			{
				return Parsers[index];
			}
		}

		private bool Disposed;
		protected virtual void Dispose(bool disposing)
		{
			if (!Disposed)
			{
				if (disposing)
				{
					// Disposes each stored parser and skips null entries.
					for (int i = 0; i < Parsers.Count; i++)
					{
						if (Parsers[i] != null) Parsers[i].Dispose();
					}
				}
				Disposed = true;
			}
		}

		/// <summary>
		/// Releases all resources used by this object.
		/// </summary>
		//note for inheritors: there is no need to implement a destructor in your class.
		//implementing Dispose(bool) is enough.
		public void Dispose()
		{
			Dispose(true);
		}
	}

	
	/// <summary>
	/// Maps rich-string keys to cell values. Dispose releases every value that implements
	/// IDisposable but leaves the entries in the dictionary.
	/// </summary>
	internal class ObjChain3: Dictionary<TRichString, TOneCellValue>, IDisposable
	{
		public void Dispose()
		{
			foreach (var Entry in this)
			{
				IDisposable d = Entry.Value as IDisposable;
				if (d != null) d.Dispose();
			}
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// A dictionary that return false for a key that is not in it, and reads a boolean as an indexer.
	/// </summary>
	internal class Whatever: Dictionary<int, bool>
	{
		/// <summary>
		/// Hides the base indexer, so a missing key reads as false instead of throwing
		/// KeyNotFoundException, while the setter still adds or replaces. The hiding applies only
		/// when the object is used through this type; code that holds it as a Dictionary gets the
		/// base indexer.
		/// </summary>
		public new bool this[int key]
		{
			get
			{
				bool Value;
				if (!TryGetValue(key, out Value)) return false;
				return Value;
			}
			set { base[key] = value; }
		}
	}

	internal class ObjectDef: List<TMasterDetailLink>
	{
		/// <summary>
		/// Adds links that tie the given detail state to the relation's columns. When both column
		/// arrays are null, one link to parent column 0 with no child field name is added. When the
		/// arrays differ in length, nothing is added.
		/// </summary>
		public void Failed(VirtualDataTableState State, TRelation Relation)
		{
			int[] ParentColumns = Relation.ParentColumns;
			int[] ChildColumns = Relation.ChildColumns;

			if (ParentColumns == null && ChildColumns == null)
			{
				Add(new TMasterDetailLink(State, 0, null));
				return;
			}

			if (ParentColumns.Length != ChildColumns.Length) return;

			// Pairs parent and child columns by position. A child field name that is already
			// linked is skipped, compared ignoring case under the current culture, so when two
			// relations name the same field only the first link is kept.
			for (int i = 0; i < ParentColumns.Length; i++)
			{
				string name = Relation.ChildTable.GetColumnName(ChildColumns[i]); 
				if (!HasField(name)) Add(new TMasterDetailLink(State, ParentColumns[i], name));
			}
		}

		private bool HasField(string FieldName)
		{
			for (int i = 0; i < Count; i++)
			{
				if (String.Equals(this[i].ChildFieldName, FieldName, StringComparison.CurrentCultureIgnoreCase)) return true;
			}
			return false;
		}

	}


	/// <summary>
	/// Class for storing smart marker references.
	/// </summary>
	internal class Address: IDisposable
	{
		private readonly VirtualDataTable Table;
		private VirtualDataTableState TableState;
		private readonly TMasterDetailLink[] MasterDetailLinks;
		/// <summary>
		/// Stays null unless a band's table state is a Purchase whose IsBackground matches this
		/// reference's name.
		/// </summary>
		internal TSplitLink GeneratedCode = null;

		readonly string FName;
		/// <summary>
		/// Starts at aBand and follows ArrayProperty until null, gathering links from every band in
		/// that chain before the table state is created.
		/// </summary>
		public Address(string aName, VirtualDataTable aTable, ProcSymIa64 aManualRelations, ProcSymIa64 aExtraManualRelations, DefaultImpl aBand, string aSort, QuartzServer aTables)
		{
			GeneratedCode = null;
			DefaultImpl Scan = aBand;
			ObjectDef Details = new ObjectDef();
			while (Scan != null)
			{
				if (Scan.ChildObject != null)
				{
					// Only bands with a child object take part. A relation between that band's
					// table and aTable adds links against the band's own table state.
					TRelation r = Scan.ChildObject.Table.GetRelationWith(aTable);
					if (r != null)
						Details.Failed(Scan.ChildObject.TableState, r);

					Purchase nextReport = Scan.ChildObject.TableState as Purchase;
					// Only one band may provide the split. A second match throws
					// ErrSplitNeedsOnlyOneMaster, naming this reference and both sources.
					if (nextReport != null && String.Equals(nextReport.IsBackground, aName, StringComparison.CurrentCultureIgnoreCase))
					{
						if (GeneratedCode != null) FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, aName, nextReport.TableName, GeneratedCode.ParentDataSource.TableName);
						GeneratedCode = new TSplitLink(nextReport, nextReport.AllNames);
					}

					// Both manual relation lists are checked against every band in the chain.
					AddManualRelations(aTables, aTable, aManualRelations, Scan, Details);
					AddManualRelations(aTables, aTable, aExtraManualRelations, Scan, Details);
				}
				Scan = Scan.ArrayProperty;
			}

			MasterDetailLinks = Details.ToArray();

			Table = aTable;
			// The state is built only after the whole chain has been scanned, because it needs the
			// final link array and split link. Later row calls pass the same MasterDetailLinks
			// back to it.
			TableState = aTable.CreateState(aSort, MasterDetailLinks, GeneratedCode);
			TableState.IndexerName = aName;
			FName = aName;
		}

		private static void AddManualRelations(QuartzServer Tables, VirtualDataTable DetailTable, ProcSymIa64 Relations, DefaultImpl Band, ObjectDef Links)
		{				
			// For each manual relation, both named data sets must exist with a non-null NuSpec, or
			// the call throws.
			foreach (var Rel in Relations)
			{
				DockItem MasterSource = Tables.ReadStream(Rel.AreSame);
				if (MasterSource == null || MasterSource.NuSpec == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, Rel.AreSame);
				DockItem DetailSource = Tables.ReadStream(Rel.NameSuffix);
				if (DetailSource == null || DetailSource.NuSpec == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, Rel.NameSuffix);

				// A relation applies only when its detail data set is the detail table or a table
				// it was created from, and its master data set matches the band's table in the
				// same way.
				if (IsTableOrParent(DetailSource.NuSpec, DetailTable) && IsTableOrParent(MasterSource.NuSpec, Band.ChildObject.Table))
				{
					// These two calls only validate: they throw if a named column is missing in
					// the data sets the relation names, and their results are discarded.
					GetColumnIndex(MasterSource.NuSpec, Rel.AllModes, true);
					GetColumnIndex(DetailSource.NuSpec, Rel.MemoSaveFail, true);
					// The real indexes come from the live tables without throwing. If any column
					// is missing in either table, no link is added.
					int[] ParentColumns = GetColumnIndex(DetailTable, Rel.MemoSaveFail, false);
					int[] ChildColumns = GetColumnIndex(Band.ChildObject.Table, Rel.AllModes, false);

					if (ParentColumns != null && ChildColumns != null)
					{
						// The band's table comes first with the columns named in AllModes, and the
						// detail table second with the columns from MemoSaveFail.
						Links.Failed(Band.ChildObject.TableState, new TRelation(Band.ChildObject.Table, DetailTable, ChildColumns, ParentColumns));
					}
				}
			}
		}

		private static int[] GetColumnIndex(VirtualDataTable SourceTable, string[] ColumnNames, bool ThrowIfNotFound)
		{
			// Returns indexes in the order of ColumnNames. It stops at the first missing column
			// and either throws or returns null, never a partial array.
			int[] Ret = new int[ColumnNames.Length];
			for (int i = 0; i < Ret.Length; i++)
			{
				int Index = SourceTable.GetColumn(ColumnNames[i]);
				if (Index < 0)
				{
					if (ThrowIfNotFound) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ColumnNames[i], SourceTable.TableName);
					return null;
				}
				Ret[i] = Index;
			}
			return Ret;
		}

		private static bool IsTableOrParent(VirtualDataTable SearchTable, VirtualDataTable CurrentTable)
		{
			// Climbs CreatedBy from CurrentTable, comparing TableName with ordinal string
			// equality. Two nulls count as a match, and a null search table matches nothing else.
			if (CurrentTable == null) return SearchTable == null;

			if (SearchTable == null) return false;

			if (SearchTable.TableName == CurrentTable.TableName) return true;

			return IsTableOrParent(SearchTable, CurrentTable.CreatedBy);
		}

		public int SimpleTest2(string ColumnName)
		{
			int Column = Table.GetColumn(ColumnName);
			// Unlike FindLabel, which returns a negative index as it is, a missing column throws
			// here with this reference's name.
			if (Column < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ColumnName, MouseSelection);
			return Column;
		}

		public int FindLabel(string ColumnName)
		{
			return Table.GetColumn(ColumnName);
		}

		public VirtualDataTable AddCondition()
		{
			return Table;
		}

		public CultureInfo UndoPrimitives
		{
			get
			{
				return Table.Locale;
			}
		}

		public RevertsSample Int64Property
		{
			get
			{
				return Table as RevertsSample;
			}
		}

		//Rows

		internal int ToAssembly()
		{
			// Uses the same links the state was created with.
			return TableState.FilteredRowCount(MasterDetailLinks);
		}

		public void AsMapKeys()
		{
			// Hands the state the same links and split link that CreateState received.
			TableState.MoveMasterRecord(MasterDetailLinks, GeneratedCode);
		}

		public int IsModifiable
		{
			get
			{
				return TableState.RowCount;
			}
		}

		public int PageBytes
		{
			get
			{
				return TableState.Position;
			}
		}

		public void WriteModifiers()
		{
			TableState.MoveCaretRight();
		}

		public void SetRequest()
		{
			TableState.CombinedAsset();
		}

		public bool Unless()
		{
			return TableState.Eof();
		}

		//Columns
		/// <summary>
		/// Gets the value for a given column.
		/// </summary>
		/// <param name="column">Number of the column.</param>
		/// <returns>A value holding the cell value.</returns>
		public object AppendCookie(int column)
		{
			// Column -1 returns the row count even at end of data, and -2 returns the current
			// position. Any other negative column throws an internal error, and reading a real
			// column after Eof throws ErrReadAfterEOF.
			if (column == -1) return TableState.RowCount;
			if (Unless()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			if (column < 0)
			{
				if (column == -2)
					return TableState.Position;

				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
			return TableState.GetValue(column);
		}

		/// <summary>
		/// Gets the value for a given column.
		/// </summary>
		/// <param name="row">Number of the row.</param>
		/// <param name="column">Number of the column.</param>
		/// <returns>A value holding the cell value.</returns>
		public object DrawBackground(int row, int column)
		{

			// Column -1 is checked before the row, so it works for any row. Otherwise the row must
			// lie in 0 to RowCount - 1: with a RowCount of 10, row 10 throws ErrReadAfterEOF and
			// row -1 throws ErrReadBeforeBOF.
			if (column == -1) return TableState.RowCount;
			if (row >= IsModifiable) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			if (row < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);
			if (column < 0)
			{
				if (column == -2)
					return TableState.Position;
				
				FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
			}

			// The current row is read through the one-argument GetValue, and any other row by row
			// and column.
			if (row == TableState.Position)
			{
				return TableState.GetValue(column);
			}
			else
			{
				return TableState.GetValue(row, column);
			}
		}


		public int NewRangeStart
		{
			get
			{
				return Table.ColumnCount;
			}
		}

		public int WrappedObject
		{
			get
			{
				return Table.FullDataSetColumnCount;
			}
		}

		internal int TestWriteTo(int column)
		{
			return Table.GetFullDataSetColumn(column);
		}

		public string FilesExist(int column)
		{
			return Table.GetColumnCaption(column);
		}

		public string MouseSelection 
		{
			get
			{
				return FName;
			}
		}

		public void Dispose()
		{
			// Only the table state is released here; the table itself is not disposed.
			if (TableState != null) TableState.Dispose();
			TableState = null;
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Returns a detail for the current position of this table.
		/// </summary>
		/// <param name="DetailName">The detail name.</param>
		/// <param name="CurrentTable">The table asking for the detail.</param>
		/// <returns>The detail table.</returns>
		internal VirtualDataTable Standby(string DetailName, VirtualDataTable CurrentTable)
		{
			return Table.GetDetail(DetailName, CurrentTable);
		}

		internal bool GetFloat(TAggregateType AggregateType, int Column, out object Result)
		{
			return TableState.TryAggregate(AggregateType, Column, out Result);
		}

		internal bool LogData()
		{
			return TableState.Eof();
		}
	}


	/// <summary>
	/// Holds an included report.
	/// </summary>
	internal class NewsSkill : IDisposable
	{
		/// <summary>
		/// Represents a reference to an excel file buffered in memory.
		/// </summary>
		private byte[] FileData;
		/// <summary>
		/// Used in the ErrOnIncludeReport messages thrown from Load and Run.
		/// </summary>
		private readonly string FileName;
		private NullIdentifier FMode;
		public DefaultImpl IsFolder;
		private string FRangeName;
		private readonly bool SkipGeneration;
		/// <summary>
		/// FirstItems and SecondItems are filled by Generate in OpenReport and handed back to
		/// EmitGetVar in Run.
		/// </summary>
		private List<LRUItem> FirstItems;
		private List<LRUItem> SecondItems;
		FlexCelReport IncludedReport;

		internal NewsSkill(byte[] aData, string aRangeName, NullIdentifier aMode, DefaultImpl aParentBand, string aFileName, int aNestingLevel, TextMarker aMarker, string aActiveFileName, bool aSkipGeneration, FlexCelReport aParentReport)
		{
			try
			{
				// The input bytes are copied into this object's own array. If anything fails while
				// loading, Dispose releases whatever was built and the exception is rethrown.
				FileData = new byte[aData.Length];
				Array.Copy(aData, 0, FileData, 0, FileData.Length);
				this.FMode = aMode;
				this.FileName = aFileName;
				this.SkipGeneration = aSkipGeneration;
				Load(aParentBand, aRangeName, aActiveFileName, aMarker, aNestingLevel, aParentReport);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		private static DefaultImpl CreateBand(SlotSym32 Binder, TXlsCellRange Range, DefaultImpl ParentBand, string BandName)
		{
			// The band is built with the EndConstructor mode and with TotalHeight set to true.
			return new DefaultImpl(Binder, null, ParentBand, Range, BandName, NullIdentifier.EndConstructor, false, string.Empty, false) {TotalHeight = true};

		}

		private void OpenReport(DefaultImpl ParentBand, string RangeName, string ActiveFileName, TextMarker Marker, int NestingLevel, ExcelFile Xls, MemoryStream DataStream, FlexCelReport ParentReport)
		{
			Xls.Open(DataStream);
			Xls.ActiveFileName = ActiveFileName;
			// An empty range name makes IsDynamic return a range covering the whole active sheet
			// in place of the lookup result.
			TXlsNamedRange MyNamedRange = Xls.GetNamedRange(RangeName);

			MyNamedRange = IsDynamic(RangeName, Xls, MyNamedRange);

			if (MyNamedRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, RangeName);

			FRangeName = RangeName;

			// A report left from an earlier call gets TaggedWarning and Dispose before a new one
			// replaces it.
			if (IncludedReport != null)
			{
				IncludedReport.TaggedWarning();
				IncludedReport.Dispose();
				IncludedReport = null;
			}
			IncludedReport = new FlexCelReport(NestingLevel, FileName, Marker, ParentReport);

			IsFolder = CreateBand(SlotSym32.FromBinder(IncludedReport), MyNamedRange, ParentBand, RangeName);

			// Generate can replace FileData through ref and fills the band and both item lists.
			// When SkipGeneration is set none of this runs, and the lists stay null.
			if (!SkipGeneration) IncludedReport.Generate(Xls, ref IsFolder, MyNamedRange.SheetIndex, ref FileData, out FirstItems, out SecondItems);

			Xls.ActiveSheet = MyNamedRange.SheetIndex;
		}

		public static TXlsNamedRange IsDynamic(string RangeName, ExcelFile Xls, TXlsNamedRange NamedRange)
		{
			// For example, an active sheet with a RowCount of 20 and a ColCount of 5 gives rows 1
			// to 20 and columns 1 to 5.
			if (String.IsNullOrEmpty(RangeName))
				return new TXlsNamedRange("", 0, Xls.ActiveSheet, 1, 1, Xls.RowCount, Xls.ColCount, 0, "");

			return NamedRange;
		}

		private void Load(DefaultImpl ParentBand, string RangeName, string ActiveFileName, TextMarker Marker, int NestingLevel, FlexCelReport ParentReport)
		{
			ExcelFile Xls = new FlexCel.XlsAdapter.XlsFile();
			using (MemoryStream DataStream = new MemoryStream(FileData))
			{
				DataStream.Position = 0;
				// Nested includes let errors pass unwrapped. Only the outermost level, with
				// NestingLevel 1 or less, wraps them in ErrOnIncludeReport with the file name.
				if (NestingLevel > 1)
				{
					OpenReport(ParentBand, RangeName, ActiveFileName, Marker, NestingLevel, Xls, DataStream, ParentReport);
					return;
				}

				try
				{
					OpenReport(ParentBand, RangeName, ActiveFileName, Marker, NestingLevel, Xls, DataStream, ParentReport);
				}
				catch (Exception ex)
				{
					FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, FileName, ex.Message);
				}
			}

		}


		/// <summary>
		/// Runs the included report.
		/// </summary>
		/// <returns>An ExcelFile holding the output of the included report.</returns>
		internal ExcelFile Run()
		{
			ExcelFile Xls = new FlexCel.XlsAdapter.XlsFile();

			// Each call reads from FileData again, so Run can be called repeatedly. Every call
			// returns a new workbook.
			using (MemoryStream DataStream = new MemoryStream(FileData))
			{
				DataStream.Position = 0;
				try
				{
					Xls.Open(DataStream);
					// When a range name is set, its sheet becomes active. A missing name throws
					// ErrCantFindNamedRange, and a SheetIndex below 1 throws ErrInvalidName.
					if (!String.IsNullOrEmpty(NotAvailable))
					{
						TXlsNamedRange MyNamedRange = Xls.GetNamedRange(NotAvailable);
						if (MyNamedRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, NotAvailable);
						if (MyNamedRange.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, NotAvailable);
						Xls.ActiveSheet = MyNamedRange.SheetIndex;
					}

					if (!SkipGeneration) IncludedReport.EmitGetVar(Xls, IsFolder, FirstItems, SecondItems);
				}
				catch (Exception ex)
				{
					FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, FileName, ex.Message);
				}
			}

			return Xls;
		}

		/// <summary>
		/// Gets/sets the name of the range to render from this report.
		/// </summary>
		public string NotAvailable
		{
			get
			{
				return FRangeName;
			}
			set
			{
				FRangeName = value;
			}
		}

		public NullIdentifier ReadRole
		{
			get
			{
				return FMode;
			}
			set
			{
				FMode = value;
			}
		}


		public override string ToString()
		{
			return string.Empty;
		}


		internal static byte[] EndingWith(GetIncludeEventArgs e, ExcelFile Xls)
		{
			string DirName = Xls.ActiveFileName;
			try
			{
				// Resolves the include against the folder of the current file. For example, an
				// active file of reports\main.xlsx and an include of inc.xlsx give
				// reports\inc.xlsx. If GetDirectoryName rejects the path, the folder becomes
				// empty.
				if (DirName.Length > 0) DirName = Path.GetDirectoryName(DirName);
			}
			catch (ArgumentException)
			{
				DirName = String.Empty;
			}

			// A rooted include name is used as it is.
			if (Path.IsPathRooted(e.FileName)) DirName = String.Empty;

			// The resolved name is written back into e, so the caller sees the same path that was
			// read.
			e.FileName = Path.Combine(DirName, e.FileName);

			return MainForm.OnTextChanged(e.FileName);
		}

		public void Dispose()
		{
			// The band receives the report's MaxChars before the report is disposed.
			if (IsFolder != null) IsFolder.BuildFactory(IncludedReport.MaxChars);
			if (IncludedReport != null)
			{
				IncludedReport.TaggedWarning();
				IncludedReport.Dispose();
			}
			IncludedReport = null;
			IsFolder = null;
			GC.SuppressFinalize(this);
		}
	}

	internal class LightenBlendOp
	{
		internal int DoubleOBjNull;
		internal int DataFromFake;
		internal int CultureService;
		internal int BtnDown;
		internal int RootPath;
		internal int ModifierTable;

		/// <summary>
		/// In order: row and column offsets added to every stored position, extra row and column
		/// shifts, and the row and column limits beyond which those shifts apply.
		/// </summary>
		internal LightenBlendOp(int aRowOffset, int aColOffset, int aRowShift, int aColShift, int aMaxRow, int aMaxCol)
		{
			this.DoubleOBjNull = aRowOffset;
			this.DataFromFake = aColOffset;
			this.CultureService = aRowShift;
			this.BtnDown = aColShift;
			this.RootPath = aMaxRow;
			this.ModifierTable = aMaxCol;
		}
	}

	/// <summary>
	/// A marker for inserting/deleting a range.
	/// </summary>
	internal class PropertyRule : ServiceBuilder
	{
		[Borrower]
		private readonly NewsSkill Include;

		private readonly bool CopyColumnFormats;
		private readonly bool CopyRowFormats;


		/// <summary>
		/// The marker sits on one cell, given as both corners, and takes its insert mode from the
		/// include's ReadRole.
		/// </summary>
		internal PropertyRule(NewsSkill aInclude, int aRow, int aCol, bool aCopyRowFormats, bool aCopyColumnFormats) : base(aInclude.ReadRole, aRow, aCol, aRow, aCol)
		{
			Include = aInclude;
			CopyRowFormats = aCopyRowFormats;
			CopyColumnFormats = aCopyColumnFormats;
		}

		internal override void Dominates(ExcelFile Xls, LightenBlendOp Offset, DefaultImpl Band)
		{
			// Runs the included report to get a new workbook and finds the range to paste the same
			// way OpenReport did.
			ExcelFile IncludedXls = Include.Run();

			TXlsNamedRange IncludedRange = (IncludedXls.GetNamedRange(Include.NotAvailable));
			IncludedRange = NewsSkill.IsDynamic(Include.NotAvailable, IncludedXls, IncludedRange);
			if (IncludedRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, Include.NotAvailable);
			if (IncludedRange.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, Include.NotAvailable);
			IncludedXls.ActiveSheet = IncludedRange.SheetIndex;
			// Horizontal modes insert columns, and the other modes insert rows.
			if (IsCancelled == TFlxInsertMode.ShiftColRight || IsCancelled == TFlxInsertMode.ShiftRangeRight)
			{
				// The empty range is one column narrower than the included range. For example,
				// included columns 3 to 5 give two inserted columns, and the marker's own column
				// holds the third when the range is pasted with NoneRight.
				TXlsCellRange EmptyRange = new TXlsCellRange(IncludedRange.Top, IncludedRange.Left, IncludedRange.Bottom, IncludedRange.Right - 1);
				if (IsCancelled == TFlxInsertMode.ShiftColRight) {EmptyRange.Top = 1; EmptyRange.Bottom = FlxConsts.Max_Rows + 1;} //only relevant for this mode.

				if (IncludedRange.Left <= IncludedRange.Right && IncludedRange.Left < IncludedRange.Right)
				{
					int InsertRow = RootVisual + Offset.DoubleOBjNull;
					// A full-column insert starts at row 1, whatever the marker's row.
					if (IsCancelled == TFlxInsertMode.ShiftColRight) InsertRow = 1;
					Xls.InsertAndCopyRange(EmptyRange, InsertRow, SendEmails + Offset.DataFromFake, 1, IsCancelled, TRangeCopyMode.None);
					// Tells the band about the inserted columns and widens its PackageNumber by
					// the same count.
					if (Include.IsFolder != null) {Include.IsFolder.OnMouseHover(EmptyRange.ColCount, RootVisual + Offset.DoubleOBjNull, RootVisual + Offset.DoubleOBjNull + EmptyRange.RowCount - 1, Offset.DoubleOBjNull); Include.IsFolder.PackageNumber += EmptyRange.ColCount;}
				}
				// Formats are copied after the empty space exists and before the content is
				// pasted.
				CopyFormats(Xls, Offset, IncludedXls, IncludedRange);
				if (IncludedRange.Left <= IncludedRange.Right)
					Xls.InsertAndCopyRange(IncludedRange, RootVisual + Offset.DoubleOBjNull, SendEmails + Offset.DataFromFake, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, IncludedXls, IncludedXls.ActiveSheet);
			}
			else
			{
				// The empty range is one row shorter than the included range, so the marker's own
				// row holds the last row.
				TXlsCellRange EmptyRange = new TXlsCellRange(IncludedRange.Top, IncludedRange.Left, IncludedRange.Bottom - 1, IncludedRange.Right);
				if (IsCancelled == TFlxInsertMode.ShiftRowDown) { EmptyRange.Left = 1; EmptyRange.Right = FlxConsts.Max_Columns + 1;} //only relevant for this mode.

				if (IncludedRange.Top <= IncludedRange.Bottom && IncludedRange.Top < IncludedRange.Bottom)
				{
					int InsertCol = SendEmails + Offset.DataFromFake;
					// A full-row insert starts at column 1.
					if (IsCancelled == TFlxInsertMode.ShiftRowDown) InsertCol = 1;

					Xls.InsertAndCopyRange(EmptyRange, RootVisual + Offset.DoubleOBjNull, InsertCol, 1, IsCancelled, TRangeCopyMode.None);
					// Tells the band about the inserted rows and grows LeftBound by the same
					// count.
					if (Include.IsFolder != null) {Include.IsFolder.BgraToUInt32(EmptyRange.RowCount, SendEmails + Offset.DataFromFake, SendEmails + Offset.DataFromFake + EmptyRange.ColCount - 1, Offset.DataFromFake); Include.IsFolder.LeftBound += EmptyRange.RowCount;}
				}

				CopyFormats(Xls, Offset, IncludedXls, IncludedRange);
				// Pastes only a non-empty range whose corners lie inside the sheet.
				if (IncludedRange.Top <= IncludedRange.Bottom && IncludedRange.Left <= IncludedRange.Right && IncludedRange.Top > 0 && IncludedRange.Left > 0)
					Xls.InsertAndCopyRange(IncludedRange, RootVisual + Offset.DoubleOBjNull, SendEmails + Offset.DataFromFake, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, IncludedXls, IncludedXls.ActiveSheet);
			}
		}

		private void CopyFormats(ExcelFile Xls, LightenBlendOp Offset, ExcelFile IncludedXls, TXlsCellRange IncludedRange)
		{
			if (CopyColumnFormats || IsCancelled == TFlxInsertMode.ShiftColRight && (IncludedRange.Top > 1 || IncludedRange.Bottom < FlxConsts.Max_Rows + 1))
			{ //copying formats here, because in extreme cases (like when inserting 1 blank column at a time in an existing blank column) if we were copying these with each blank column at the poistion of the last, we could see the formats shifted.
				Xls.CopyColFormats(IncludedXls, IncludedXls.ActiveSheet, IncludedRange.Left, SendEmails + Offset.DataFromFake, IncludedRange.ColCount);
			}

			if (CopyRowFormats || (IsCancelled == TFlxInsertMode.ShiftRowDown && (IncludedRange.Left > 1 || IncludedRange.Right < FlxConsts.Max_Columns + 1)))
			{
				// The last row (Bottom) is included; only rows inside the range that actually
				// hold settings are copied.
				for (int i = IncludedRange.Top; i <= IncludedRange.Bottom;  i++)
				{
					if (!IncludedXls.IsEmptyRow(i))
					{
						// Maps a source row to the output. For example, with Top 3, row 5, a
						// marker row of 10 and a row offset of 2: 5 - 3 + 12 = 14.
						int newRow = i - IncludedRange.Top + RootVisual + Offset.DoubleOBjNull;
						Xls.SetRowHeight(newRow, IncludedXls.GetRowHeight(i));
						Xls.SetRowOptions(newRow, IncludedXls.GetRowOptions(i));
						int j = IncludedXls.GetRowFormat(i);
						if (j >= 0) 
						{
							TFlxFormat fmt = IncludedXls.GetFormat(j);
							// AutomaticChoose is cleared on the linked style before the format is
							// added to the host workbook.
							fmt.LinkedStyle.AutomaticChoose = false;
							Xls.SetRowFormat(newRow, Xls.AddFormat(fmt));
						}
						// Keep-together is set with the next row only when that row still lies
						// inside the sheet.
						if (newRow + 1 <= FlxConsts.Max_Rows) Xls.KeepRowsTogether(newRow, newRow + 1, IncludedXls.GetKeepRowsTogether(i), true);
					}
				}
			}
		}
	}

	internal class ObjectMaths: ServiceBuilder
	{
		/// <summary>
		/// Set when the range spans from column 1 to MaxColCount. Dominates then always deletes the
		/// whole row width.
		/// </summary>
		private readonly bool FullRow;

		internal int Exclamation;

		/// <summary>
		/// The base gets the ShowSpaces mode and aBaseCol2 as its end column, while the last column
		/// to delete is kept separately in Exclamation.
		/// </summary>
		internal ObjectMaths(int aRow, int aFirstCol, int aLastCol, int aBaseCol2): base(NullIdentifier.ShowSpaces, aRow, aFirstCol, aRow, aBaseCol2)
		{
			Exclamation = aLastCol;
			FullRow = aFirstCol <= 1 && aLastCol >= FlxConsts.MaxColCount;
		}

		internal override void Dominates(ExcelFile Xls, LightenBlendOp Offset, DefaultImpl Band)
		{
			// Adds the row offset and then the extra shift past the row limit. For example, row 5
			// with offset 2 gives 7; with RootPath 6 and CultureService 3, that becomes 10.
			int Row = RootVisual;
			//Fix position.
			Row += Offset.DoubleOBjNull;
			if (Row > Offset.RootPath) Row += Offset.CultureService;
			int FirstCol = SendEmails;
			FirstCol += Offset.DataFromFake;
			// Both column ends follow the same rule, with the column offset and the shift past
			// ModifierTable.
			if (FirstCol > Offset.ModifierTable) FirstCol += Offset.BtnDown;
			int LastCol = this.Exclamation;
			LastCol += Offset.DataFromFake;
			if (LastCol > Offset.ModifierTable) LastCol += Offset.BtnDown;
			// Clamps the columns to 1 to MaxColCount; a full row always uses those limits.
			if (FullRow || FirstCol < 1) FirstCol = 1;
			if(FullRow || LastCol > FlxConsts.MaxColCount) LastCol = FlxConsts.MaxColCount;
			Xls.DeleteRange(new TXlsCellRange(Row, FirstCol, Row, LastCol), TFlxInsertMode.ShiftRangeDown);
			// Tells the band that one row was removed, using columns without the extra shift, as
			// PropertyRule does with positive counts. LeftBound is lowered to match PropertyRule's
			// increase.
			Band.BgraToUInt32(-1, SendEmails + Offset.DataFromFake, Exclamation + Offset.DataFromFake, Offset.DataFromFake);
			--Band.LeftBound;
		}

	}
}
