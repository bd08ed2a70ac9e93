/*
 * Loads and runs workbooks pulled in by INCLUDE tags, and holds the small helper types that report
 * processing uses: value holders, case-insensitive lookup tables, a string splitter, a row-offset
 * map, and cell values for tags, formats and image sizes. A WordList copies the included file's
 * bytes, opens them, finds the named range (or the whole active sheet), and builds a child
 * FlexCelReport with a ModuleTable for that range. It then runs the child's first pass,
 * VisitValue, and keeps the output ranges it returns. Run must come later: it reopens the bytes as
 * they stand after that first pass and hands the same table and ranges to Assert404 for the second
 * pass. Dispose then releases the child report.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Globalization;

#pragma warning disable 1591


namespace FlexCel.Report
{
    /// <summary>
    /// Use internally by FlexCelReport to process INCLUDE statements.
    /// </summary>
    internal class WordList: IDisposable
    {
    #region Variables
        /// <summary>
        /// Xls data to embed in the report.
        /// </summary>
        private byte[] FileData;
        /// <summary>
        /// Original include statement.
        /// </summary>
        private string IncludeText;

        /// <summary>
        /// Property provider given to the constructor; IsBoundary reads and replaces it.
        /// </summary>
        private SeqEnumerator Provider;
        #endregion

        #region Properties
        /// <summary>
        /// Child report built by LoadInclude; before it is replaced or dropped, AddFilter is called
        /// on it and then Dispose.
        /// </summary>
        private FlexCelReport IncludedReport;

        /// <summary>
        /// Table for the include range, made by CreateIncludeTable and passed by ref to VisitValue,
        /// which may swap it; Run passes the resulting table to Assert404.
        /// </summary>
        public ModuleTable CurrentTab;

        /// <summary>
        /// Name of the named range to use.
        /// </summary>
        private string FRangeName;

        /// <summary>
        /// Name of the named range to use. If null or empty, a range with the size of the file will be used.
        /// </summary>
        public string SpriteImage
        {
            // Stored as given; LoadInclude later overwrites it with the name it actually used.
            set {FRangeName = value;}
            get {return FRangeName;}
        }
        
        /// <summary>
        /// Plain accessor over Provider, with no checks either way.
        /// </summary>
        public SeqEnumerator IsBoundary
        {
            get
            {
                return Provider;
            }
            set
            {
                Provider = value;
            }
        }

        #endregion

        /// <summary>
        /// When true, both VisitValue and Assert404 are skipped, so Run returns the workbook as
        /// opened, with only the active sheet changed.
        /// </summary>
        private bool NoProcessing;

        /// <summary>
        /// Filled as out parameters by VisitValue in LoadInclude and read only in Run's call to
        /// Assert404; they stay null when NoProcessing is set.
        /// </summary>
        private List<Launchpad3> OutRanges1;
        private List<Launchpad3> OutRanges2;

        #region Constructors

        /// <summary>
        /// FileData is a private copy of data, so later changes to the caller's array don't reach
        /// the include. VisitValue gets FileData by ref and may replace it; Run opens whatever
        /// array FileData then holds.
        /// </summary>
        internal WordList(byte[] data, string rangeName, SeqEnumerator propertyProvider, ModuleTable parentTable, string includeText, int level, ThingService service, string fileName, bool noProcessing, FlexCelReport parentReport)
        {
            try
            {
                FileData = new byte[data.Length];
                System.Array.Copy(data, 0, FileData, 0, FileData.Length);
            
                Provider = propertyProvider;
                IncludeText = includeText;
                NoProcessing = noProcessing;
                // Must run after the fields above are set, since LoadInclude reads IncludeText and
                // NoProcessing.
                Load(parentTable, rangeName, fileName, service , level, parentReport);
            }
            catch
            {
                // Releases any child report created before the failure, then rethrows the original
                // exception unchanged.
                Dispose();
                throw;
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// The table has no data source (null), hangs under parentTable, covers range and is marked
        /// EnumMember.
        /// </summary>
        private static ModuleTable CreateIncludeTable(AddSeats seats, TXlsCellRange range, ModuleTable parentTable, string rangeName)
        {
            return new ModuleTable(seats, null, parentTable, range, rangeName, SeqEnumerator.ColonRole, false, string.Empty, false)
            {
                EnumMember = true,
            };
        }

        /// <summary>
        /// Order matters: open the data, resolve the range, replace any earlier child report, build
        /// the table, run the first pass, then pick the range's sheet.
        /// </summary>
        private void LoadInclude(ModuleTable parentTable, String rangeName, string fileName, ThingService service, int level, ExcelFile xls, MemoryStream dataStream, FlexCelReport parentReport)
        {
                xls.Open(dataStream);
                xls.ActiveFileName = fileName;
                TXlsNamedRange nr = xls.GetNamedRange(rangeName, -1);
                // With an empty rangeName the lookup result is swapped for a range covering the
                // whole active sheet, so only a missing non-empty name can leave nr null.
                nr = TestOneMinKey(rangeName, xls, nr);
                
                if (nr == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, rangeName);
                FRangeName = rangeName;

                // A repeated load disposes the previous child report in the same
                // AddFilter-then-Dispose order that Dispose uses.
                if (IncludedReport != null)
                {
                    IncludedReport.AddFilter();
                    IncludedReport.Dispose(); 
                    IncludedReport = null;
                }
                
                // The child report gets the nesting level, the include text and the parent report.
                IncludedReport = new FlexCelReport(level, IncludeText, service, parentReport);

                CurrentTab = CreateIncludeTable(AddSeats.AsUnmapKeys(IncludedReport), nr, parentTable, rangeName);
                // First pass: may rewrite CurrentTab and FileData and yields the two output range
                // lists that Run needs.
                if (!NoProcessing) IncludedReport.VisitValue(xls, ref CurrentTab, nr.SheetIndex, ref FileData, out OutRanges1, out OutRanges2);
                // Set after processing, so the opened workbook ends up showing the sheet that
                // holds the range.
                xls.ActiveSheet = nr.SheetIndex;
        }

        /// <summary>
        /// Returns a range covering the active sheet when no range name is given.
        /// </summary>
        /// <param name="dsName">Range name.</param>
        /// <param name="xls">ExcelFile.</param>
        /// <param name="nr">Named Range.</param>
        /// <returns>The named range to use.</returns>
        public static TXlsNamedRange TestOneMinKey(string dsName, ExcelFile xls, TXlsNamedRange nr)
        {
            // Example: with active sheet 2 holding 40 rows and 10 columns, an empty name yields
            // rows 1 to 40, columns 1 to 10 on sheet 2. Any non-empty name returns nr untouched,
            // even when it is null.
            if (string.IsNullOrEmpty(dsName))
            {
                return new TXlsNamedRange("", 0, xls.ActiveSheet,1,1,xls.RowCount, xls.ColCount, 0, "");
            }
            else
            {
                return nr;
            }
}

        /// <summary>
        /// Opens a fresh XlsFile over FileData. At level above 1 exceptions pass through unchanged;
        /// at level 1 or below they are rethrown as ErrOnIncludeReport carrying IncludeText and the
        /// inner message.
        /// </summary>
        private void Load(ModuleTable parentTable, string rangeName, string fileName, ThingService service, int level, FlexCelReport parentReport)
        {
            ExcelFile xls = new XlsFile();
            using (MemoryStream dataStream = new MemoryStream(FileData))
            {
                dataStream.Position = 0;  
                if (level > 1)
                {
                    LoadInclude(parentTable, rangeName, fileName, service, level, xls, dataStream, parentReport);
                }
                else
                {
                    try
                    {
                        LoadInclude(parentTable, rangeName, fileName, service, level, xls, dataStream, parentReport);
                    }
                    catch (Exception ex) 
                    {
                        FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, IncludeText, ex.Message);
                    }
                }
            }
        }

        #endregion

        #region Internal Methods
        /// <summary>
        /// Second pass over a fresh XlsFile built from the current FileData, using the CurrentTab
        /// and range lists left by the constructor's load. Unlike Load, every failure here is
        /// wrapped in ErrOnIncludeReport. The caller gets the opened workbook.
        /// </summary>
        internal ExcelFile Run()
        {
            ExcelFile xls = new XlsFile();
            using (MemoryStream dataStream = new MemoryStream(FileData))
            {
                dataStream.Position = 0;
                try
                {
                    xls.Open(dataStream);

                    // With no range name the active sheet stays as stored in the file.
                    if (!string.IsNullOrEmpty(SpriteImage))
                    {
                        TXlsNamedRange nr = xls.GetNamedRange(SpriteImage, -1);
                        if (nr == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, SpriteImage);
                        // A name found with SheetIndex below 1 can't select a sheet, so it is
                        // reported as an invalid name.
                        if (nr.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, SpriteImage);

                        xls.ActiveSheet = nr.SheetIndex;
                    }
                    // Relies on IncludedReport having been created by the constructor.
                    if (!NoProcessing) IncludedReport.Assert404(xls, CurrentTab, OutRanges1, OutRanges2);
                }
                catch (Exception ex)
                {
                    FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, IncludeText, ex.Message);
                }
            }
            return xls;
        }
        #endregion

        #region Overrides

        public override string ToString()
        {
            return "";
        }
        #endregion

        /// <summary>
        /// Resolves e.FileName against the folder of the parent's ActiveFileName, writes the
        /// combined path back into e, and returns what ArgumentHelper.PropertyTests gives for it.
        /// Example: parent C:\Reports\main.xlsx with FileName inc\part.xlsx gives
        /// C:\Reports\inc\part.xlsx.
        /// </summary>
        internal static byte[] ReadMeta(GetIncludeEventArgs e, ExcelFile parentFile)
        {
            string BaseDir = parentFile.ActiveFileName;
            try
            {
                // An empty ActiveFileName leaves BaseDir empty, so the file name is used as given;
                // a path that GetDirectoryName rejects falls back to empty as well.
                if (BaseDir.Length > 0) BaseDir = System.IO.Path.GetDirectoryName(BaseDir);            
            }
            catch (ArgumentException)
            {
                BaseDir = "";
            }

            // A rooted include name ignores the parent's folder.
            if (System.IO.Path.IsPathRooted(e.FileName)) BaseDir = "";
            e.FileName = System.IO.Path.Combine(BaseDir, e.FileName);

            return ArgumentHelper.PropertyTests(e.FileName);
        }

        #region IDisposable Members

        /// <summary>
        /// Hands the child report's NewIn20 to the table, then releases the child report. Both
        /// references are null afterwards, so a second call does nothing to either.
        /// </summary>
        public void Dispose()
        {
            if (CurrentTab != null) CurrentTab.GetParamProps(IncludedReport.NewIn20);

            if (IncludedReport != null)
            {
                IncludedReport.AddFilter();
                IncludedReport.Dispose();
            }
            IncludedReport = null;
            CurrentTab = null;
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    /// <summary>
    /// Append-only list of CastEnumerable items: BitwiseOrTest appends, FullNames is the count and
    /// the indexer reads by insertion position.
    /// </summary>
    internal class PushOperation
    {
        List<CastEnumerable> Items = new List<CastEnumerable>();
        internal PushOperation()
        {
        }
        internal void BitwiseOrTest(CastEnumerable op)
        {
            Items.Add(op);
        }
        internal int FullNames
        {
            get
            {
                return Items.Count;
            }
        }
        internal CastEnumerable this[int Index]
        {
            get
            {
                return Items[Index];
            }
        }
    }

    /// <summary>
    /// Width, height and autofit flag for an image size.
    /// </summary>
    internal class Router1
    {
 
        double FWidth;
        double FHeight;
        bool FAutofit;

        /// <summary>
        /// Goes through the property setters, so the width clamp applies at construction too.
        /// </summary>
        internal Router1(double width, double height, bool autofit)
        {
            Diagnostics = width;
            Pooled = height;
            AXFormats = autofit;            
        }

        public double Diagnostics
        {
            get
            {
                return FWidth;
            }
            set
            {
                // Negative widths become 0, e.g. -5 is stored as 0; height has no such clamp.
                if (value < 0)
                {
                    FWidth = 0;
                }
                else
                {
                    FWidth = value;
                }
            }
        }

        public double Pooled
        {
            get
            {
                return FHeight;
            }
            set
            {
                FHeight = value;
            }
        }

        public bool AXFormats
        {
            get
            {
                return FAutofit;
            }
            set
            {
                FAutofit = value;
            }
        }
    }

    /// <summary>
    /// Holds a DotClass, an AlwaysTrue and two cell values as given.
    /// </summary>
    internal class FakeChrome
    {
        internal DotClass Log4netLogger;
        internal AlwaysTrue Executed;
        internal TOneCellValue InOptions;
        internal TOneCellValue ByValueDict;
        internal FakeChrome(DotClass dot, AlwaysTrue condition, TOneCellValue value1, TOneCellValue value2)
        {
            Log4netLogger = dot;
            Executed = condition;
            InOptions = value1;
            ByValueDict = value2;
        }
        /// <summary>
        /// Delegates to ClusterInfoDto.FetchDBRefAs.
        /// </summary>
        internal static double ConstantAnswer(ExcelFile xls, TOneCellValue value)
        {
            return ClusterInfoDto.FetchDBRefAs(xls, value);
        }
    }

    /// <summary>
    /// Holds two operators and two cell values as given.
    /// </summary>
    internal class ClusterInfoDto
    {
        internal OperatorInfo DwResetPeriod;
        internal OperatorInfo Readable;
        internal TOneCellValue Value3;
        internal TOneCellValue Position2;
        internal ClusterInfoDto(OperatorInfo operator1, OperatorInfo operator2, TOneCellValue value1, TOneCellValue value2)
        {
            DwResetPeriod = operator1;
            Readable = operator2;
            Value3 = value1;
            Position2 = value2;
        }

        /// <summary>
        /// A null value gives 0. Otherwise the value is evaluated at row, column, workbook and
        /// sheet 0 against xls, and its result is converted with the current culture; a result
        /// Convert can't handle throws.
        /// </summary>
        internal static double FetchDBRefAs(ExcelFile xls, TOneCellValue value)
        {
            if (value == null) return 0;
            TextMarker data = new TextMarker();
            data.DefaultRadius2 = xls;

            value.ReceiveMessage(0, 0, 0,0, data);
            return Convert.ToDouble(data.WriteLong, CultureInfo.CurrentCulture);
        }
    }

    internal static class WriteResult
    {
        /// <summary>
        /// Splits pattern at every ordinal match of pat. Null input or an empty pat gives an empty
        /// array. Example: "a,,b" on "," gives "a", "" and "b"; "a," gives only "a", because the
        /// loop stops once i reaches the end; "" gives one empty string.
        /// </summary>
        internal static string[] TimeFind(string pattern, string pat)
        {
            if (pattern == null || pat == null || pat.Length == 0) return new string[0];

            List<string> Result = new List<string>();
            int i = 0;

            do
            {
                // No further match means the rest of the string is the last piece.
                int i2 = pattern.IndexOf(pat, i, StringComparison.Ordinal);
                if (i2 < 0) i2 = pattern.Length;

                Result.Add(pattern.Substring(i, i2 - i));
                // Skips past the separator; the loop ends when this lands at or past the end.
                i = i2 + pat.Length;
            }
            while (i < pattern.Length);

            return Result.ToArray();
        }
    }

    /// <summary>
    /// Only the constructor creates the list; a default instance has DesiredSize null.
    /// </summary>
    internal struct MongoDBRef
    {
        internal int Deserializers;
        internal TExcelObjectList DesiredSize;

        internal MongoDBRef(int count)
        {
            Deserializers = 0;
            DesiredSize = new TExcelObjectList(true);
        }

        /// <summary>
        /// Returns what the list's ReadAllTags gives for the current Deserializers value.
        /// </summary>
        internal long[] RoundInPlace()
        {
            return DesiredSize.ReadAllTags(Deserializers);
        }
    }

    /// <summary>
    /// Settings bundle whose constructor sets the defaults below; FnDo18 stays 0.
    /// </summary>
    internal class MethodRefSig
    {
        internal MyControl SomeUtcTime;
        internal double DarkColor;
        internal int FnDo18;
        internal bool NFileIndexHigh;
        internal TAutofitMerged ImplicitRole;

        internal MethodRefSig()
        {
            SomeUtcTime = MyControl.IntoAttribute;
            DarkColor = 1;
            NFileIndexHigh = true;
            ImplicitRole = TAutofitMerged.OnLastCell;
        }
    }

    /// <summary>
    /// Three integers; WordList keeps lists of these from VisitValue and passes them to Assert404.
    /// </summary>
    internal class Launchpad3
    {
        internal int Pushr4;
        internal int NotSet;
        internal int DarkMagenta;

        internal Launchpad3(int value1, int value2, int value3)
        {
            Pushr4 = value1;
            NotSet = value2;
            DarkMagenta = value3;
        }
    }

    /// <summary>
    /// Both integers start at -1, and each instance gets its own MethodRefSig with default values.
    /// </summary>
    internal class InPlaceControl
    {
        internal int ConfigsDefault;
        internal int Biography;
        internal MethodRefSig RealmLabel;

        internal InPlaceControl()
        {
            ConfigsDefault = -1;
            Biography = -1;
            RealmLabel = new MethodRefSig();
        }
    }

    /// <summary>
    /// Used as HomogenizeEx.FalseValue, so user format lookups there ignore case.
    /// </summary>
    internal sealed class AssemblyInfo : Dictionary<string, TFlexCelUserFormat>
    {
        public AssemblyInfo()
            : base(StringComparer.OrdinalIgnoreCase)
        {
            //This class is only to make symbols like CELLFORMAT case insensitives.      
        }
    }

    /// <summary>
    /// Looks up formats by name in two optional tables, either of which may be null.
    /// </summary>
    internal struct HomogenizeEx
    {
        /// <summary>
        /// Stores aux formats for xlsx, xlsm, xlsb generation. Case insensitive.
        /// </summary>
        public DockBar TextContent;

        /// <summary>
        /// Stores aux user formats for gen. Case insensitive.
        /// </summary>
        public AssemblyInfo FalseValue;

        public HomogenizeEx(DockBar Formats, AssemblyInfo UserFormats2)
        {
            TextContent = Formats;
            FalseValue = UserFormats2;
        }

        /// <summary>
        /// True when either table holds the name; a null table counts as not holding it.
        /// </summary>
        internal bool GetBit(string format)
        {
            if (TextContent != null && TextContent.ContainsKey(format)) return true;
            if (FalseValue != null && FalseValue.ContainsKey(format)) return true;
            return false;
        }

        /// <summary>
        /// Returns the format for a format name, or null if it doesn't exist.
        /// </summary>
        /// <returns>The format, or null if it doesn't exist.</returns>
        internal FlexCel.Core.FilterConfig PutDefault(string format, ExcelFile workbook, TXlsCellRange cell, object[] args)
        {
            // A name in TextContent returns the stored config, so TextContent wins when both
            // tables hold the name.
            FlexCel.Core.FilterConfig rto;
            if (TextContent != null && TextContent.TryGetValue(format, out rto)) return rto;

            //user defined formats are later so they override xlsx ones.
            TFlexCelUserFormat uf;
            // A user format is evaluated for this workbook, cell and args and turned into a new
            // FilterConfig with false as its last argument.
            if (FalseValue != null && FalseValue.TryGetValue(format, out uf))
            {
                // A key present with a null entry is reported as an undefined user format.
                if (uf == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFormat, format);
                TFlxPartialFormat PartialF = uf.Evaluate(workbook, cell, args);
                return new FlexCel.Core.FilterConfig(PartialF.Format, PartialF.Apply, PartialF.ExternalBorders, false);
            }
            else if (TextContent != null)
            {
                // Unknown names throw only when TextContent exists; with it null, the method
                // returns null.
                FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, format);
            }
            return null;
        }

        /// <summary>
        /// Evaluates each argument at the given position with its own TextMarker bound to xls. The
        /// results come back in an array of the same length and order; null args give an empty
        /// array.
        /// </summary>
        internal static object[] RegisterAction(ExcelFile xls, int PositionRow, int PositionCol, int PositionWorkbook, int PositionSheet, TOneCellValue[] args)
        {
            if (args == null) return new object[0];
            
            object[] ret = new object[args.Length];

            for (int i = 0; i < args.Length; i++)
            {
                TextMarker CallbackData = new TextMarker();
                CallbackData.DefaultRadius2 = xls;
                args[i].ReceiveMessage(PositionRow, PositionCol, PositionWorkbook, PositionSheet, CallbackData); ;                
                ret[i] = CallbackData.WriteLong;
            }
            return ret;
        }
    }

    /// <summary>
    /// Case-insensitive name table for TFlexCelUserFunction entries.
    /// </summary>
    internal sealed class TypeTuple : Dictionary<string, TFlexCelUserFunction>
    {
        public TypeTuple()
            : base(StringComparer.OrdinalIgnoreCase)
        {
            //This class is only to make symbols like CELLFORMAT case insensitives.      
        }
    }

    /// <summary>
    /// Case-insensitive name table for CircleBrush entries.
    /// </summary>
    internal sealed class MyEnum2 : Dictionary<string, CircleBrush>
    {
        public MyEnum2()
            : base(StringComparer.OrdinalIgnoreCase)
        {
            //This class is only to make symbols like BAR case insensitives.         
        }
    }
    /// <summary>
    /// Pairs an identity with a behavior; GenInterface and SimpleConstant pass it to
    /// MvxViewModel.DoSend as sheet info.
    /// </summary>
    internal class OPWrapper2
    {
        internal  AuthIdentity Alignment3;
        internal BasicBehavior CUShort;

        internal OPWrapper2(AuthIdentity identity, BasicBehavior behavior)
        {
            Alignment3 = identity;
            CUShort = behavior;
        }
    }

    /// <summary>
    /// Case-insensitive map from tag name to FixedField; enumeration yields the keys only.
    /// </summary>
    internal class CharRope : IEnumerable<string>
    {
        Dictionary<string, FixedField> Tags;
        internal CharRope()
        {
            Tags = new Dictionary<string,FixedField>(StringComparer.OrdinalIgnoreCase);
        }
        internal void RemoveChunks()
        {
            Tags.Clear();
        }

        /// <summary>
        /// Adds or replaces, so the last item stored under a name wins whatever its case.
        /// </summary>
        internal void GetDropTarget(string key, FixedField item)
        {
            Tags[key] = item;
        }
        /// <summary>
        /// A missing name returns null instead of throwing.
        /// </summary>
        internal FixedField this[string Index]
        {
            get
            {
                FixedField item = null;
                if (Tags.TryGetValue(Index, out item)) return item;
                return null;
            }
        }

        internal int OfType
        {
            get
            {
                return Tags.Count;
            }
        }
        #region IEnumerable<string> Members

        IEnumerator<string> IEnumerable<string>.GetEnumerator()
        {
            return Tags.Keys.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Tags.Keys.GetEnumerator();
        }

        #endregion
    }

    internal class RectangleTool
    {
        /// <summary>
        /// Sorted breakpoints from position to offset. The constructor adds the first one, and
        /// nothing removes entries, so the count is at least 1.
        /// </summary>
        readonly SortedList<int, int> FieldMap;

        /// <summary>
        /// Creates an empty list that can map rows or cols.
        /// </summary>
        /// <param name="first">Initial position of the list. This position will start with 0 inserted.</param>
        public RectangleTool(int first)
        {
            FieldMap = new SortedList<int, int>();
            FieldMap.Add(first, 0);
        }

        /// <summary>
        /// Moves the rows from fromRow to toRow by numRows.
        /// </summary>
        /// <param name="fromRow">First row to start moving.</param>
        /// <param name="toRow">Last row to move. toRow included.</param>
        /// <param name="numRows">Rows to add (if positive) or remove (if negative). If 0, this method will do nothing.</param>
        public void DefineMethods(int fromRow, int toRow, int numRows)
        {
            // Example: starting from {1:0}, calling with 5, 10, 3 adds 11:0 and 5:0, then raises 5
            // to 3, giving {1:0, 5:3, 11:0}.
            if (numRows == 0) return;

            // A breakpoint just after toRow takes the value of the breakpoint before it, so
            // positions past the range keep their old offset.
            if (!FieldMap.ContainsKey(toRow + 1))
            {
                FieldMap.Add(toRow + 1, 0);

                int idx = FieldMap.IndexOfKey(toRow + 1);
                if (idx > 0) FieldMap[toRow + 1] = FieldMap.Values[idx - 1];
            }

            int val = 0;

            // A missing fromRow breakpoint also copies its predecessor's value, or 0 when it
            // becomes the first key.
            if (!FieldMap.TryGetValue(fromRow, out val))
            {
                FieldMap[fromRow] = 0;
                int idx = FieldMap.IndexOfKey(fromRow);
                if (idx > 0) FieldMap[fromRow] = FieldMap.Values[idx - 1];
            }

            FieldMap[fromRow] += numRows;

            // Every breakpoint after fromRow and up to toRow is shifted by numRows as well; the
            // loop stops at the first key beyond toRow.
            for (int i = FieldMap.IndexOfKey(fromRow) + 1; i < FieldMap.Count; i++)
            {
                if (FieldMap.Keys[i] > toRow) break;
                FieldMap[FieldMap.Keys[i]] += numRows;
            }
        }

        /// <summary>
        /// Gets the Scroll Position of a given row.
        /// </summary>
        /// <param name="row">Row #.</param>
        /// <returns>Scroll position of row.</returns>
        public int BinaryOperator(int row)
        {
            if (FieldMap.Count == 0) return 0;

            // Rows before the first breakpoint have offset 0.
            if (FieldMap.Keys[0] > row) return 0;

            int ret = FieldMap.Values[0];

            // Takes the largest value among breakpoints at or before row, not just the nearest
            // one: with {1:0, 5:3, 11:0}, row 7 and row 12 both give 3, and row 3 gives 0.
            for (int i = 1; i < FieldMap.Count; i++)
            {
                if (FieldMap.Values[i] > ret && FieldMap.Keys[i] <= row) ret = FieldMap.Values[i];
            }

            return ret;
        }

        /// <summary>
        /// Gets the key at the given index.
        /// </summary>
        public int MarshalParamTo(int index)
        {
            return FieldMap.Keys[index];
        }

        /// <summary>
        /// Value at index in ascending key order; MarshalParamTo gives the matching key.
        /// </summary>
        public int Int128Mul(int index)
        {
            return FieldMap.Values[index];
        }

        /// <summary>
        /// Number of breakpoints, usable as the bound for the two index methods.
        /// </summary>
        public int CanSplit
        {
            get
            {
                return FieldMap.Count;
            }
        }
    }

    /// <summary>
    /// Wraps a parsed cell value so it can sit inside an expression result.
    /// </summary>
    internal class LoggingFeature : GetResult
    {
        TOneCellValue Value;
        internal LoggingFeature(TOneCellValue aValue)
            : base(0)
        {
            Value = aValue;
        }         

        /// <summary>
        /// Always reports StoreData.
        /// </summary>
        internal override SubClassMap SkipFrames
        {
            get
            {
                return SubClassMap.StoreData;
            }
        }

        /// <summary>
        /// Evaluates the wrapped value with a TextMarker filled from the context, then hands the
        /// result and the context's VERSION to GetResult.RestartService.
        /// </summary>
        internal override object RenderScripts(ColorPair colors, LeafBitfield context, PpidGeneration generation, Entity3 entity, TrampolineSym trampoline)
        {
            TextMarker CallbackData = new TextMarker();
            CallbackData.Token = context.FlagStatic;
            CallbackData.DefaultRadius2 = context.Implementation;
            CallbackData.SpinInLow = context.TimerMessages;
            Value.ReceiveMessage(context.LPWStr, context.AddHandlerRole, context.Dropdown, context.Latest, CallbackData);
            return GetResult.RestartService(CallbackData.WriteLong, context.VERSION);
        }

        /// <summary>
        /// Always false for any other result.
        /// </summary>
        internal override bool IsAsync(GetResult Other)
        {
            return false;
        }

        /// <summary>
        /// Returns the wrapped value unchanged.
        /// </summary>
        internal TOneCellValue RangeChanged()
        {
            return Value;
        }
    }

    /// <summary>
    /// Parser over the active sheet's text that also accepts report tags embedded in it.
    /// </summary>
    internal class GenInterface : SortedTable
    {
        ModuleTable ParentTable;
        FlexCelReport ParentReport;
        OPWrapper2 SheetInfo;
        internal GenInterface(ExcelFile xls, string text, ModuleTable table, FlexCelReport report, OPWrapper2 sheetInfo)
            : base(xls, xls.ActiveSheet, false, text, true)
        {
            // Set after the base constructor has run.
            base.InternalHttp = 65535;
            ParentTable = table;
            ParentReport = report;
            SheetInfo = sheetInfo;
        }


        /// <summary>
        /// The base parser gets the first chance; only text it rejects is tried as a tag.
        /// </summary>
        override protected bool NestedLambda2(char ch)
        {
            if (base.NestedLambda2(ch)) 
                return true;

            string s = TypeParsers;
            int i = 0;
            // Text must start with the open marker and be longer than the open and close markers
            // together, so a bare marker pair isn't taken as a tag.
            if (s.Length > ReportTag.StrOpen.Length + ReportTag.StrClose.Length && s.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
            {
                // Moves i to the index of the tag's last character.
                MvxViewModel.GetChunkName(s, ref i, true);
                TOneCellValue d1 = MvxViewModel.DoSend(s.Substring(0, i + 1), ParentFactory, SheetInfo, -1, ParentTable, ParentReport);
                // Consumes the tag's characters one by one; e.g. a tag ending at index 4 takes 5
                // calls.
                for (int k = 0; k < i + 1; k++)
                    IsBranch();

                // The parsed tag enters the expression as a single LoggingFeature item.
                ReadSerString(new LoggingFeature(d1));

                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Format-range value that carries a table along.
    /// </summary>
    internal class WithClause : GeoJsonObject            
    {
        internal TableResult CallConvWinapi;

        internal WithClause(string text, TOneCellValue format, TableResult table) : base(text, TValueType.FormatRange, -1)
        {
            CallConvWinapi = table;
        }

        override protected void FutureDate(int row, int col, int workbook, int sheet, TextMarker data)
        {
            // Queues the table only when the marker has a Selected queue, before the base
            // handling.
            if (data.Selected != null) data.Selected.Enqueue(CallConvWinapi);
            base.FutureDate(row, col, workbook, sheet, data);
        }
    }

    /// <summary>
    /// Image-size value built from a tag's size parameters.
    /// </summary>
    internal class SimpleConstant : GeoJsonObject
    {
        internal Router1 ClusterDnsJson;
        TOneCellValue SizeValue;
        private SimpleConstant(string text, TOneCellValue source, double width, double height, bool autofit, TOneCellValue widthValue)
            : base(text, TValueType.ImgSize, -1)
        {
            ClusterDnsJson = new Router1(width, height, autofit);
            SizeValue = widthValue; 
        }
        internal static SimpleConstant ToPercent(ExcelFile xlsFile, OPWrapper2 parentSheet, ModuleTable report, FlexCelReport fcr, TOneCellValue refToWidthOrHeightOrManual, TRichString text, TRichString sizeParams)
        {
            bool autofit = false;
            TOneCellValue ws = null;
            double WW = 0;
            double HH = 0;
            // Missing or blank size parameters mean autofit, with width and height left at 0 and
            // no width expression.
            if (sizeParams == null || sizeParams.ToString().Trim().Length == 0)
            {
                autofit = true;
            }
            else
            {
                TRichString[] ss = new TRichString[2];
                MvxViewModel.GetPrevious(text, sizeParams, ss);

                int intWidth;
                // An integer first part is a fixed width; anything else is parsed as an expression
                // and evaluated per cell in FutureDate.
                if (ArgumentHelper.AdjustBy(ss[0].ToString(), out intWidth))
                {
                    WW = intWidth;
                }
                else
                {
                    int pos = -1;
                    ws = MvxViewModel.DoSend(MvxViewModel.ComRelease(xlsFile, ss[0], ref pos), xlsFile, parentSheet, pos, report, fcr);
                }

                // Height is always a number parsed with the invariant culture; text that is not a
                // number throws.
                HH = Convert.ToDouble(ss[1].ToString(), CultureInfo.InvariantCulture);
            }
            return new SimpleConstant(text.ToString(), refToWidthOrHeightOrManual, WW, HH, autofit, ws);
        }

        /// <summary>
        /// Sets the size on the result before the base handling runs.
        /// </summary>
        override protected void FutureDate(int row, int col, int workbook, int sheet, TextMarker result)
        {
            if (SizeValue != null)
            {
                TextMarker data = new TextMarker();
                SizeValue.ReceiveMessage(row, col, workbook, sheet, data);
                // Width comes from evaluating the expression for this cell; if it yields a double,
                // Convert.ToInt32 rounds to even, e.g. 12.5 becomes 12. A negative width is
                // clamped to 0 by Router1.
                result.ConferenceCode = new Router1(Convert.ToInt32(data.WriteLong, CultureInfo.CurrentCulture), ClusterDnsJson.Pooled, ClusterDnsJson.AXFormats);
            }
            else
            {
                // With a fixed width, every evaluation gets this same Router1 instance.
                result.ConferenceCode = ClusterDnsJson;
            }
            base.FutureDate(row, col, workbook, sheet, result);
        }

    }
}
