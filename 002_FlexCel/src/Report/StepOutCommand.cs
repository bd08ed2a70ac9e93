/*
 * Takes a private copy of an included template's bytes and prepares a child FlexCelReport for one
 * named range in it. Run then executes that report on a freshly opened copy of the bytes. The
 * constructor opens the bytes, finds the range (or the whole active sheet when no name is given),
 * and builds the child report and its range settings. Unless MenuVisible is set, it also pre-reads
 * the range through GetSentences3. RegularTimeout and its subclasses are actions placed at a
 * template row and column, shifted by offsets from Validate. MvxMessage pastes the included result
 * into the host sheet after making room for it. UInt16Enum and VisitorPlugin delete a one-row or
 * one-column span and update the counters in a TRelationshipList. WagePerson turns a cell value
 * into range bounds, either through a named range or through an address with absolute flags.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using FlexCel.XlsAdapter;

#endregion

namespace FlexCel.Report
{
    /// <summary>
    /// Holds a snapshot of the file at the time we added (or updated) this report.
    /// </summary>
    internal class StepOutCommand: IDisposable
    {
        #region Private Methods

        private static TRelationshipList CreateRangeSettings(EmptyExpr expressions, TXlsCellRange range, TRelationshipList parentSettings, string rangeName)
        {
            // These settings start the included range with no chunk manager and the EndColor kind,
            // under the given parent settings.
            return new TRelationshipList(expressions, (TFChunkManager)null, parentSettings, range, rangeName, BecomeUnknown.EndColor, false, String.Empty, false);
        }

        private void LoadTemplate(TRelationshipList parentSettings, string rangeName, string fileName, FromUnixTime dataSources, int level, FlexCel.Core.ExcelFile Export, MemoryStream fileContents, FlexCelReport parentReport)
        {
            Export.Open(fileContents);
            // ActiveFileName is set so that IsMinima can later resolve includes nested in this
            // template relative to this file's folder.
            Export.ActiveFileName = fileName;
            TXlsNamedRange nr = Export.GetNamedRange(rangeName, -1);
            // For a blank name, AddModule substitutes the whole active sheet, so the null check
            // below only fails for a named range that is missing.
            nr = AddModule(rangeName, Export, nr);
            if (nr == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, rangeName);

            ColumnNumber = rangeName;
            RequestBuffer = new FlexCelReport(level, InstanceName, dataSources, parentReport);
            Instance = CreateRangeSettings(EmptyExpr.GetSaturation(RequestBuffer), nr, parentSettings, rangeName);
            if (!MenuVisible)
            {
                // MenuVisible skips this pre-read, and Run skips Element for the same flag.
                // DataTables and Names are then never filled.
                RequestBuffer.GetSentences3(Export, ref Instance, nr.SheetIndex, ref NameCodes, out DataTables, out Names);
            }
            Export.ActiveSheet = nr.SheetIndex;
        }

        private void Init(TRelationshipList parentSettings, string rangeName, string fileName, FromUnixTime dataSources, int level, FlexCelReport parentReport)
        {
            ExcelFile Export = new XlsFile();
            using (MemoryStream fileContents = new MemoryStream(NameCodes))
            {
                fileContents.Position = 0;
                // Below the top level, exceptions propagate unchanged. Only at level 1 or less is
                // an exception wrapped in ErrOnIncludeReport with InstanceName and the original
                // message, so nested includes are not wrapped more than once.
                if (level > 1)
                {
                    LoadTemplate(parentSettings, rangeName, fileName, dataSources, level, Export, fileContents, parentReport);
                }
                else
                {
                    try
                    {
                        LoadTemplate(parentSettings, rangeName, fileName, dataSources, level, Export, fileContents, parentReport);
                    }
                    catch (Exception ex)
                    {
                        FlexCel.Core.FlxMessages.ThrowException(ex, FlexCel.Core.FlxErr.ErrOnIncludeReport, InstanceName, ex.Message);
                    }
                }
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Private copy of the template bytes. Every Run reopens it, so earlier runs do not affect
        /// later ones.
        /// </summary>
        private byte[] NameCodes;
        private string InstanceName;
        private BecomeUnknown LiveCheck;
        private TRelationshipList Instance;
        private string ColumnNumber;
        /// <summary>
        /// When true, the included report is neither pre-read nor executed. Run only opens the file
        /// and selects the sheet.
        /// </summary>
        private bool MenuVisible;
        private List<LookupGroup> DataTables;
        private List<LookupGroup> Names;
        private FlexCelReport RequestBuffer;
        #endregion


        #region Constructors

        internal StepOutCommand(byte[] NameCodes, string Operation, BecomeUnknown Debug, TRelationshipList AllCount, string Status, int EmailAudit, FromUnixTime Capacity, string HTTPVerbs, bool Verbose, FlexCelReport BusinessDelegates)
        {
            try 
            {
                // The copy means later changes to the caller's array do not reach Run.
                this.NameCodes = new byte[NameCodes.Length];
                Array.Copy(NameCodes, 0, this.NameCodes, 0, this.NameCodes.Length);
                this.LiveCheck = Debug;
                this.InstanceName = Status;
                this.MenuVisible = Verbose;
                Init(AllCount, Operation, HTTPVerbs, Capacity, EmailAudit, BusinessDelegates);
            }
            catch
            {
                // Releases whatever Init managed to build before the exception is rethrown
                // unchanged.
                Dispose();
                throw;
            }
        }

        #endregion

        #region Properties
        public string TheInt2
        {
            get{return ColumnNumber;}
            set{ColumnNumber = value;}
        }

        public BecomeUnknown LinkMetaData
        {
            get{return LiveCheck;}
            set{LiveCheck = value;}
        }
        #endregion

        #region Public Methods

        public override string ToString()
        {
            return string.Empty;
        }

        public static TXlsNamedRange AddModule(string rangeName, ExcelFile xls, TXlsNamedRange range)
        {
            if (String.IsNullOrEmpty(rangeName))
            {
                // Example: with no name, the range covers row 1, column 1 to RowCount, ColCount of
                // the active sheet, with sheet index ActiveSheet.
                return new TXlsNamedRange(String.Empty, 0, xls.ActiveSheet, 1, 1, xls.RowCount, xls.ColCount, 0, String.Empty);
            }
            return range;
        }

        /// <summary>
        /// Each call builds a new XlsFile from the stored bytes, selects the range's sheet, and
        /// runs the child report into it. The filled workbook is returned to the caller.
        /// </summary>
        internal ExcelFile Run()
        {
            ExcelFile Export = new XlsFile();
            using (MemoryStream fileContents = new MemoryStream(NameCodes))
            {
                fileContents.Position = 0;
                try
                {
                    Export.Open(fileContents);
                    if (!String.IsNullOrEmpty(TheInt2))
                    {
                        TXlsNamedRange nr = Export.GetNamedRange(TheInt2, -1);
                        if (nr == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, TheInt2);
                        // A sheet index below 1 is rejected with ErrInvalidName.
                        if (nr.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, TheInt2);
                        Export.ActiveSheet = nr.SheetIndex;
                    }
                    if (!MenuVisible) RequestBuffer.Element(Export, Instance, DataTables, Names);
                }
                catch (Exception ex)
                {
                    // Any failure, including the two checks above, is rethrown wrapped in
                    // ErrOnIncludeReport with the include's InstanceName.
                    FlexCel.Core.FlxMessages.ThrowException(ex, FlexCel.Core.FlxErr.ErrOnIncludeReport, InstanceName, ex.Message);
                }
            }

            return Export;
        }

        /// <summary>
        /// Resolves the include file name relative to the folder of the host workbook, writes the
        /// resolved path back into the event args, and reads that file.
        /// </summary>
        static internal byte[] IsMinima(GetIncludeEventArgs DirectDelegate, ExcelFile CompletionText)
        {
            string directory = CompletionText.ActiveFileName;
            try
            {
                if (directory.Length > 0)
                {
                    directory = Path.GetDirectoryName(directory);
                }
            }
            catch(ArgumentException)
            {
                directory = String.Empty;
                //no problem, we don't mind.. we'll just open the template from the working directory, now that the base path is null or empty.
            }

            // Example: host "C:\r\main.xlsx" with "sub.xlsx" gives "C:\r\sub.xlsx". A rooted
            // include name is kept as it is.
            if (Path.IsPathRooted(DirectDelegate.FileName)) directory = String.Empty;

            DirectDelegate.FileName = Path.Combine(directory, DirectDelegate.FileName);

            return FeatureData.ReadUInt16(DirectDelegate.FileName);
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Instance receives the child report's Clipboard before the report runs PostJson and
            // is disposed. The fields are then cleared, so a second Dispose call does nothing.
            if (Instance != null) Instance.ReadStream(RequestBuffer.Clipboard);
            if (RequestBuffer != null) {RequestBuffer.PostJson(); RequestBuffer.Dispose();}
            RequestBuffer = null;
            Instance = null;
            GC.SuppressFinalize(this);
        }
        #endregion
    }

    #region InternalClass

    /// <summary>
    /// Base for deferred actions anchored at a template row (TextName) and column (ActualMailSent).
    /// Subclasses apply them in ParseBoolean, where Validate.DotNet4List is added to rows and
    /// Filter1 to columns.
    /// </summary>
    internal abstract class RegularTimeout : ViewModel4
    {
        #region Fields
        internal BecomeUnknown Forwarded;
        protected int TextName;
        protected int ActualMailSent;

        #endregion

        #region Abstract Methods
        internal abstract void ParseBoolean(FlexCel.Core.ExcelFile OnErrorHook, Validate RealMethodName, TRelationshipList Decimal2);
        #endregion

        #region Constructors
        internal RegularTimeout(BecomeUnknown ILRange, int Permissions, int TextMarkers)
        {
            this.Forwarded = ILRange;
            this.TextName = Permissions;
            this.ActualMailSent = TextMarkers;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Maps the action kind to how space is made. Any kind not listed, EndColor included,
        /// inserts whole rows (ShiftRowDown).
        /// </summary>
        internal TFlxInsertMode ILRanges
        {
            get
            {
                switch (Forwarded)
                {
                    case BecomeUnknown.WrapperLogger: return TFlxInsertMode.ShiftColRight;
                    case BecomeUnknown.PostTitleBox: return TFlxInsertMode.ShiftRangeDown;
                    case BecomeUnknown.RequestUri: return TFlxInsertMode.ShiftRangeRight;
                    case BecomeUnknown.LoadFileSymbol: return TFlxInsertMode.NoneRight;
                    case BecomeUnknown.PrefixAlias: return TFlxInsertMode.NoneDown;
                    default: return TFlxInsertMode.ShiftRowDown;
                }
            }
        }

        public int BuildingEngine
        {
            get
            {
                return TextName;
            }
        }
        public int CloseCount
        {
            get
            {
                return ActualMailSent;
            }
        }

        #endregion

    }

    /// <summary>
    /// Places the result of an included report into the host sheet. The two flags force column
    /// formats (SearchMode) or row formats (IndentXml) to be copied even when FillType's range
    /// checks alone would not copy them.
    /// </summary>
    internal class MvxMessage : RegularTimeout
    {
        #region Fields
        private StepOutCommand SnapshotData;
        private bool NeverVerify;
        private bool AskArguments;
        #endregion

        #region Constructors
        internal MvxMessage(StepOutCommand VariableName, int CorObjectValue, int RequiredText, bool IndentXml,   bool SearchMode): base (VariableName.LinkMetaData,CorObjectValue, RequiredText)
        {
            this.SnapshotData = VariableName;
            this.AskArguments = IndentXml;
            this.NeverVerify = SearchMode;
        }
        #endregion

        #region Virtual Methods
        internal override void ParseBoolean(FlexCel.Core.ExcelFile SubSomething, Validate MediaPath, TRelationshipList IsAmbiguous)
        {
            // Each call runs the included report again from its stored bytes.
            ExcelFile pdf = SnapshotData.Run();

            TXlsNamedRange nr = pdf.GetNamedRange(SnapshotData.TheInt2, -1);
            nr = StepOutCommand.AddModule(SnapshotData.TheInt2, pdf, nr);

            if (nr == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, SnapshotData.TheInt2);
            if (nr.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, SnapshotData.TheInt2);
            pdf.ActiveSheet = nr.SheetIndex;

            if (ILRanges == TFlxInsertMode.ShiftColRight || ILRanges == TFlxInsertMode.ShiftRangeRight)
            {
                //Insert range.
                TXlsCellRange rangoIns = new TXlsCellRange(nr.Top, nr.Left, nr.Bottom, nr.Right - 1);
                if (ILRanges == TFlxInsertMode.ShiftColRight)
                {
                    rangoIns.Top =  1;
                    // In ShiftColRight mode, rows 1 to Max_Rows+1 make the insert span entire
                    // columns.
                    rangoIns.Bottom = FlxConsts.Max_Rows + 1;
                }

                if (nr.Left > nr.Right) //empty selections
                {

                }
                else if (nr.Left < nr.Right) //just 1 column selections must be handled separatedly.
                {
                    int rangestartrow = BuildingEngine + MediaPath.DotNet4List;
                    if (ILRanges == TFlxInsertMode.ShiftColRight) 
                    {
                        // Whole-column inserts start at row 1 instead of the anchor row.
                        rangestartrow = 1;
                    }

                    SubSomething.InsertAndCopyRange(rangoIns, rangestartrow, CloseCount + MediaPath.Filter1, 1, ILRanges, TRangeCopyMode.None);

                    if (IsAmbiguous != null)
                    {
                        // Tells the relationship list that columns were inserted across these
                        // rows, so that tracked ranges shift. MultipleStatus counts the inserted
                        // columns.
                        IsAmbiguous.NoRulesTest(rangoIns.ColCount, BuildingEngine + MediaPath.DotNet4List, BuildingEngine + MediaPath.DotNet4List + rangoIns.RowCount, MediaPath.DotNet4List);
                        IsAmbiguous.MultipleStatus += rangoIns.ColCount;
                    }
                }
                FillType(SubSomething, MediaPath, pdf, nr);

                if (nr.Left <= nr.Right)
                {
               
                    // Space is already made, so NoneRight copies without shifting again. All cell
                    // content, formats and objects are taken from the included workbook's active
                    // sheet.
                    SubSomething.InsertAndCopyRange(nr, BuildingEngine + MediaPath.DotNet4List, CloseCount + MediaPath.Filter1, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, pdf, pdf.ActiveSheet);
                }
            }
            else
            {
                //Insert range.
                TXlsCellRange rangoIns = new TXlsCellRange(nr.Top, nr.Left, nr.Bottom - 1, nr.Right);
                if (ILRanges == TFlxInsertMode.ShiftRowDown)
                {
                    rangoIns.Left = 1;
                    rangoIns.Right = FlxConsts.Max_Columns + 1;
                }
                if (nr.Top > nr.Bottom) //empty selections
                {

                }
                else if (nr.Top < nr.Bottom) //just 1 row selections must be handled separatedly.
                {

                    int rangestartCol = CloseCount + MediaPath.Filter1;
                    if (ILRanges == TFlxInsertMode.ShiftRowDown) 
                    {
                        rangestartCol = 1;
                    }

                    SubSomething.InsertAndCopyRange(rangoIns, BuildingEngine + MediaPath.DotNet4List, rangestartCol, 1, ILRanges, TRangeCopyMode.None);

                    if (IsAmbiguous != null)
                    {
                        // Reports the inserted rows across these columns to the relationship list.
                        // Pending counts the inserted rows.
                        IsAmbiguous.PrintDecimal(rangoIns.RowCount, CloseCount + MediaPath.Filter1, CloseCount + MediaPath.Filter1 + rangoIns.ColCount, MediaPath.Filter1);
                        IsAmbiguous.Pending += rangoIns.RowCount;
                    }
                }
                FillType(SubSomething, MediaPath, pdf, nr);

                if (nr.Top <= nr.Bottom)
                {
                    SubSomething.InsertAndCopyRange(nr, BuildingEngine + MediaPath.DotNet4List, CloseCount + MediaPath.Filter1, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects,  pdf, pdf.ActiveSheet);
                }
            }
        }

        private void FillType(ExcelFile ReadAs, Validate LogsDir, ExcelFile AllModes, TXlsCellRange Inches)
        {
            // Column formats are copied when forced, or when ShiftColRight is paired with a result
            // that does not cover the whole column height.
            if (NeverVerify || ((ILRanges == TFlxInsertMode.ShiftColRight)&&(Inches.Top > 1 || Inches.Bottom < FlxConsts.Max_Rows + 1)))
            {

                ReadAs.CopyColFormats(AllModes, AllModes.ActiveSheet, Inches.Left, CloseCount + LogsDir.Filter1, Inches.ColCount);
            }

            if (AskArguments || (ILRanges == TFlxInsertMode.ShiftRowDown && (Inches.Left > 1 || Inches.Right < FlxConsts.Max_Columns + 1)))
            {
                // The loop includes Bottom, so the last row of the range gets its row formatting
                // too.
                for (int i = Inches.Top; i <= Inches.Bottom; i++)
                {
                    if (!AllModes.IsEmptyRow(i))
                    {
                        // Example: range Top 5, anchor row 10, row offset 2: source row 5 goes to
                        // row 12, row 6 to row 13.
                        int dstRow = i - Inches.Top + BuildingEngine + LogsDir.DotNet4List;
                        ReadAs.SetRowHeight(dstRow, AllModes.GetRowHeight(i));
                        ReadAs.SetRowOptions(dstRow, AllModes.GetRowOptions(i));
                        TFlxFormat f = AllModes.GetFormat(AllModes.GetRowFormat(i));
                        f.LinkedStyle.AutomaticChoose = false; //if selection includes 1000's columns we don't want to add 1000's cellxfs
                        ReadAs.SetRowFormat(dstRow, ReadAs.AddFormat(f));
                        // Keep-together links a row to the next one, so it is skipped for the last
                        // sheet row.
                        if (dstRow + 1 <= FlxConsts.Max_Rows)
                        {
                            ReadAs.KeepRowsTogether(dstRow, dstRow + 1, AllModes.GetKeepRowsTogether(i), true);
                        }
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Deletes one row of cells at the anchor, from the anchor column to column DayOfMonth,
    /// shifting the cells below up. It then tells the relationship list that one row was removed
    /// across those columns and decrements Pending.
    /// </summary>
    internal class UInt16Enum : RegularTimeout
    {
        #region Fields
        internal int DayOfMonth;
        #endregion
        #region Constructors
        internal UInt16Enum(int EventStreamId, int TextContent, int KeyString): base(BecomeUnknown.PostTitleBox, EventStreamId, TextContent)
        {
            this.DayOfMonth = KeyString;
        }
        #endregion
        #region Overrides

        internal override void ParseBoolean(ExcelFile ForeignKeys, Validate ModelBinders, TRelationshipList DummyDataTable)
        {
             ForeignKeys.DeleteRange(new TXlsCellRange(BuildingEngine + ModelBinders.DotNet4List, CloseCount + ModelBinders.Filter1, BuildingEngine + ModelBinders.DotNet4List, DayOfMonth + ModelBinders.Filter1), TFlxInsertMode.ShiftRangeDown);
             DummyDataTable.PrintDecimal(-1, CloseCount + ModelBinders.Filter1, DayOfMonth + ModelBinders.Filter1, ModelBinders.Filter1);
             DummyDataTable.Pending--;
        }
        #endregion
    }

    internal class VisitorPlugin : RegularTimeout
    {
        #region Fields
        internal int Media;
        #endregion
        #region Constructors
        /// <summary>
        /// The arguments are reordered: StartKey becomes the row and MarkerType the column.
        /// </summary>
        internal VisitorPlugin(int MarkerType, int StartKey, int ReflectedType) : base (BecomeUnknown.RequestUri, StartKey, MarkerType)
        {
            this.Media = ReflectedType;
        }
        #endregion
        #region Overrides

        /// <summary>
        /// Deletes one column of cells from the anchor row to row Media, shifting the cells at the
        /// right to the left. It then reports one removed column over those rows and decrements
        /// MultipleStatus.
        /// </summary>
        internal override void ParseBoolean(ExcelFile AverageRating, Validate RequiredList, TRelationshipList SchemaSet)
        {
            AverageRating.DeleteRange(new TXlsCellRange(BuildingEngine + RequiredList.DotNet4List, CloseCount + RequiredList.Filter1, Media + RequiredList.DotNet4List, CloseCount + RequiredList.Filter1), TFlxInsertMode.ShiftRangeRight);
            SchemaSet.NoRulesTest( -1, BuildingEngine + RequiredList.DotNet4List, Media + RequiredList.DotNet4List, RequiredList.DotNet4List);
            SchemaSet.MultipleStatus--;
        }
        #endregion
    }

    /// <summary>
    /// Range bounds taken from a cell value: LastLeft and TypeIdentity are the last row and column,
    /// CodeEditor and LocalMarkD the sheets of the two corners (-1 for the current one), and the
    /// four flags mark absolute first row, first column, last row and last column.
    /// </summary>
    internal abstract class WagePerson : RegularTimeout, IDisposable
    {
        #region Protected fields
        protected TOneCellValue OutputBus;
        protected int LastLeft;
        protected int TypeIdentity;
        protected int CodeEditor;
        protected int LocalMarkD;
        protected bool ActionIds;
        protected bool IsBlocked;
        protected bool CallFilters;
        protected bool RunCount;
        #endregion
        #region Constructors
        internal WagePerson(TOneCellValue FromAssetPath, BecomeUnknown CreatedOnUtc)
            : base(CreatedOnUtc, 0, 0)
        {
            if (FromAssetPath != null)
            {
                // A single-part value with ClassMeta 0 is resolved once here. Any other value is
                // kept in OutputBus and resolved again on each SaveCompleted.
                if (FromAssetPath.OtherMethods == 1 && FromAssetPath[0].ClassMeta == 0)
                {
                    GoAfter(FromAssetPath);
                }
                else OutputBus = FromAssetPath;
            }
        }
        #endregion

        #region Protected Methods

        protected void GoAfter(TOneCellValue SourceTypeID)
        {
            StubAdapter app = new StubAdapter();
            app.WhiteSpace = SourceTypeID.NullStatement;
            SourceTypeID.TestNullValue(0, 0, 0, 0, app);

            var WhiteSpace = app.WhiteSpace;

            // The text is tried as a named range local to the active sheet, then with sheet 0.
            // Named-range bounds are all treated as relative, as the flags set below show.
            TXlsNamedRange nr = WhiteSpace.GetNamedRange(FooWriter.DefaultFor(app.TransStart), -1, WhiteSpace.ActiveSheet);
            if (nr == null) nr = WhiteSpace.GetNamedRange(FooWriter.DefaultFor(app.TransStart), -1, 0);
            if (nr != null)
            {
                this.TextName = nr.Top;
                this.ActualMailSent = nr.Left;
                this.LastLeft = nr.Bottom;
                this.TypeIdentity = nr.Right;
                if (nr.SheetIndex != WhiteSpace.ActiveSheet)
                {
                    this.CodeEditor = nr.SheetIndex;
                    this.LocalMarkD = nr.SheetIndex;
                }
                else
                {
                    this.CodeEditor = -1;
                    this.LocalMarkD = -1;
                }
                this.ActionIds = false; this.IsBlocked = false; this.CallFilters = false; this.RunCount = false;
            }
            else
            {
                string[] rangeAddress = FooWriter.DefaultFor(app.TransStart).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
                // The text must be one address or two addresses joined by the range separator.
                // Anything else throws ErrInvalidRef.
                if (rangeAddress == null || (rangeAddress.Length != 2 && rangeAddress.Length != 1))
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRef, FooWriter.DefaultFor(app.TransStart));
                }

                TCellAddress address = new TCellAddress(rangeAddress[0]);

                if (address.Sheet == null || address.Sheet.Length == 0) this.CodeEditor = -1;
                else
                    this.CodeEditor = SourceTypeID.NullStatement.GetSheetIndex(address.Sheet);
                this.TextName = address.Row;
                this.ActualMailSent = address.Col;
                this.ActionIds = address.RowAbsolute;
                this.IsBlocked = address.ColAbsolute;

                // For a single address, the second corner reuses the first address, so both
                // corners are the same cell.
                if (rangeAddress.Length > 1)
                {
                    address = new TCellAddress(rangeAddress[1]);
                }

                // A second corner without a sheet inherits the first corner's sheet.
                if (address.Sheet == null || address.Sheet.Length == 0) this.LocalMarkD = this.CodeEditor;
                else
                    this.LocalMarkD = SourceTypeID.NullStatement.GetSheetIndex(address.Sheet);

                this.LastLeft = address.Row;
                this.TypeIdentity = address.Col;
                this.CallFilters = address.RowAbsolute;
                this.RunCount = address.ColAbsolute;
            }
        }

        /// <summary>
        /// Outputs, in order: first row, first column, last row, last column. Relative coordinates
        /// get the Validate offsets. Example: row 4 with DotNet4List 3 gives 7, and ReturnTo is
        /// added as well when 7 exceeds SecondPage. Absolute coordinates are returned unchanged.
        /// </summary>
        protected void SaveCompleted(Validate Timezone, out int SourceTypes, out int Int32Value, out int SourceFilePath, out int RequestQueue)
        {
            if (OutputBus != null)
            {
                GoAfter(OutputBus);
            }

           SourceTypes = BuildingEngine;
            if (!ActionIds)
            {
                SourceTypes += Timezone.DotNet4List;
                if (SourceTypes > Timezone.SecondPage)
                    SourceTypes += Timezone.ReturnTo;
            }

            SourceFilePath = LastLeft;
            if (!CallFilters)
            {
                SourceFilePath += Timezone.DotNet4List;
                if (SourceFilePath > Timezone.SecondPage)
                    SourceFilePath += Timezone.ReturnTo;
            }

            Int32Value = CloseCount;
            if (!IsBlocked)
            {
                Int32Value += Timezone.Filter1;
                if (Int32Value > Timezone.StreamDeleted)
                    Int32Value += Timezone.MonitorExitSym;
            }

            RequestQueue = TypeIdentity;
            if (!RunCount)
            {
                RequestQueue += Timezone.Filter1;
                if (RequestQueue > Timezone.StreamDeleted)
                    RequestQueue += Timezone.MonitorExitSym;
            }
        }
        #endregion

		
		#region IDisposable Members
		/// <summary>
        /// Calling this function prevents subsequent calls to WagePerson to mess with this cell range.
        /// </summary>
        protected virtual void Dispose(bool FunctionToken)
        {
			// Only the managed path disposes OutputBus. Clearing it stops SaveCompleted from
			// resolving it again.
			if (FunctionToken)
			{
				if (OutputBus != null) OutputBus.Dispose();
                OutputBus = null;
			}
        }


        public void Dispose()
        {
			Dispose (true);
            GC.SuppressFinalize(this);

        }
		#endregion

    }
    #endregion
}
