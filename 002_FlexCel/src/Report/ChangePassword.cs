/*
 * Keeps a private copy of a template workbook's bytes and uses it twice: once while constructing,
 * to find a named range and set up a nested FlexCelReport for it, and again in Run, to build the
 * result workbook. The constructor calls MediaBubbling2, which opens the bytes in a fresh XlsFile
 * and calls RaiseError. RaiseError finds the range (or the whole active sheet when the name is
 * empty) and creates NameLabel and SendAs. Unless ChainStack is set, it also lets
 * NameLabel.AddToUri fill Boundary and Event5 and possibly replace MasterBook. Run reopens
 * MasterBook, activates the range's sheet and passes Boundary and Event5 back to
 * NameLabel.InitEntities. Dispose releases SendAs and NameLabel.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.Common;
using System.Drawing.Imaging;
using System.IO;

using FlexCel.Core;
using FlexCel.XlsAdapter;

// ReSharper disable once CheckNamespace
namespace FlexCel.Report
{
    internal class ChangePassword : IDisposable
    {
        /// <summary>
        /// Template bytes that both MediaBubbling2 and Run open; AddToUri receives the field by
        /// ref, so Run may open a replaced array.
        /// </summary>
        private byte[] MasterBook;
        private string RootElement;
        private Model9 ReferenceId;
        public UnaryPixelOp SendAs;
        /// <summary>
        /// Backing field of ShouldValidate, set by RaiseError to the range name that was looked up.
        /// </summary>
        private string StoredContext;
        /// <summary>
        /// When true, RaiseError skips AddToUri and Run skips InitEntities, so Boundary and Event5
        /// stay null.
        /// </summary>
        private bool ChainStack;


        /// <summary>
        /// Filled as an out argument of AddToUri and handed back unchanged to InitEntities in Run.
        /// </summary>
        private List<MetaReader> Boundary;
        private List<MetaReader> Event5;
        private FlexCelReport NameLabel;

        internal ChangePassword(byte[] editedReport, string reportFileName, Model9 variableProviderMode, UnaryPixelOp selectedSheet, string idForException, int level, FilterInput allowOverwrite, string cellValue, bool setNames, FlexCelReport owner)
        {
            try
            {
                // Array.Copy makes a separate array, so later changes to the caller's editedReport
                // do not reach this object.
                MasterBook = new byte[editedReport.Length];
                Array.Copy(editedReport, 0, MasterBook, 0, MasterBook.Length);

                ReferenceId = variableProviderMode;
                RootElement = idForException;
                ChainStack = setNames;


                // Arguments pass through by position: reportFileName becomes the named range
                // RaiseError looks up, and cellValue becomes the workbook's ActiveFileName.
                MediaBubbling2(selectedSheet, reportFileName, cellValue, allowOverwrite, level, owner);
            }
            catch
            {
                // Releases whatever NameLabel and SendAs were already built, then rethrows the
                // original exception unchanged.
                Dispose();
                throw;
            }
        }

        private static UnaryPixelOp Resize(QueryLetClause value, TXlsCellRange indirectRange, UnaryPixelOp parentVar, string documentPath)
        {
            // Builds the range wrapper with fixed settings (Model9.UInteger, false, an empty
            // string, false) and Endfilter set to true.
            return new UnaryPixelOp(value, null, parentVar, indirectRange, documentPath,  Model9.UInteger, false,string.Empty, false) {Endfilter = true};
        }

        private void RaiseError(UnaryPixelOp owner, string elementId, string fileName, FilterInput allowOverwrite, int level, ExcelFile workbook, MemoryStream stream, FlexCelReport aOwner)
        {
            // The order matters: the stream must be opened before the name lookup, and
            // ActiveFileName is set before the nested report is created.
            workbook.Open(stream);
            workbook.ActiveFileName = fileName;
            TXlsNamedRange namedRange = workbook.GetNamedRange(elementId, -1);
            // An empty name is replaced by a whole-sheet range here, so the null check that
            // follows only fails for a non-empty name that does not exist.
            namedRange = ListEvents(elementId, workbook, namedRange);
            if (namedRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, elementId);
            StoredContext = elementId;
            NameLabel = new FlexCelReport(level, RootElement, allowOverwrite, aOwner);
            SendAs = Resize(QueryLetClause.ToBgraColor(NameLabel), namedRange, owner, elementId);
            if (!ChainStack)
            {
                NameLabel.AddToUri(workbook, ref SendAs, namedRange.SheetIndex, ref MasterBook,out Boundary,out Event5);

            }
            
            // The active sheet is switched only after AddToUri has run against the opened
            // workbook.
            workbook.ActiveSheet = namedRange.SheetIndex;
        }

        public static TXlsNamedRange ListEvents(string cPath, ExcelFile workbook, TXlsNamedRange currentName)
        {
            // For a null or empty name, this returns a nameless range on the active sheet from row
            // 1, column 1 to RowCount and ColCount. For example, 50 rows and 10 columns give 1,1
            // to 50,10. Any other name returns currentName unchanged, even when it is null.
            if (string.IsNullOrEmpty(cPath)) return new TXlsNamedRange(string.Empty, 0, workbook.ActiveSheet, 1, 1, workbook.RowCount, workbook.ColCount,0, string.Empty);

            return currentName;
        }

        // ReSharper disable once RedundantAssignment
        private void MediaBubbling2(UnaryPixelOp selectedSheet, string reportFileName, string fileFormat, FilterInput allowOverwrite, int level, FlexCelReport pOwner)
        {
            ExcelFile workbook = new XlsFile();
            using (MemoryStream stream = new MemoryStream(MasterBook))
            {
                stream.Position = 0;

                // Above level 1, errors from RaiseError propagate as they are. At level 1 or
                // below, they are rethrown as ErrOnIncludeReport carrying RootElement and the
                // original message.
                if (level > 1)
                {
                    RaiseError(selectedSheet, reportFileName, fileFormat, allowOverwrite, level, workbook, stream, pOwner);
                    return;
                }
                try
                {
                    RaiseError(selectedSheet, reportFileName, fileFormat, allowOverwrite, level, workbook, stream, pOwner);
                }
                catch (Exception e)
                {
                    FlxMessages.ThrowException(e, FlxErr.ErrOnIncludeReport, RootElement, e.Message);
                }
            }
        }

        internal ExcelFile Run()
        {
            // A new XlsFile is opened on every call; the one MediaBubbling2 opened during
            // construction is not kept.
            ExcelFile workbook = new XlsFile();
            using (MemoryStream stream = new MemoryStream(MasterBook))
            {
                stream.Position = 0;

                try
                {
                    workbook.Open(stream);

                    if (!string.IsNullOrEmpty(ShouldValidate))
                    {
                        TXlsNamedRange sheetRange = workbook.GetNamedRange(ShouldValidate, -1);
                        if (sheetRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, ShouldValidate);
                        // A name found in the workbook but with a SheetIndex below 1 is rejected
                        // as ErrInvalidName, because Run needs a sheet to activate. An empty name
                        // leaves the file's own active sheet.
                        if (sheetRange.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, ShouldValidate);
                        workbook.ActiveSheet = sheetRange.SheetIndex;
                    }


                    if (!ChainStack) NameLabel.InitEntities(workbook, SendAs, Boundary, Event5);
                    return workbook;
                }
                catch (Exception e)
                {
                    FlxMessages.ThrowException(e, FlxErr.ErrOnIncludeReport, RootElement, e.Message);
                }
            }
            return workbook;
        }


        /// <summary>
        /// Name of the range the report is based on. It is empty when the whole active sheet was
        /// used, and Run skips sheet selection in that case.
        /// </summary>
        public string ShouldValidate
        {
            get
            {
                return StoredContext;
            }
            set
            {
                StoredContext = value;
            }
        }

        public Model9 IsOperator
        {
            get
            {
                return ReferenceId;
            }
            set
            {
                ReferenceId = value;
            }
        }


        public override string ToString()
        {
            return string.Empty;
        }


        internal static byte[] IsCongruent(GetIncludeEventArgs includeArgs, ExcelFile workbook)
        {
			// Resolves includeArgs.FileName against the directory of the workbook's
			// ActiveFileName, writes the resolved path back into includeArgs, and reads the bytes
			// through RequireJs.CreateRequests. For example, an active file "reports/main.xlsx"
			// with FileName "sub.xlsx" gives "sub.xlsx" inside "reports".
			string pathName = workbook.ActiveFileName;
            try
            {
				if (pathName.Length > 0) pathName = Path.GetDirectoryName(pathName);
			}
			catch (ArgumentException)
			{
				// When GetDirectoryName rejects the active file name, the include name is used
				// relative to nothing.
				pathName = string.Empty;
            }
            // A rooted include name is used as given, ignoring the active file's directory.
            if (Path.IsPathRooted(includeArgs.FileName))
                pathName = string.Empty;
			includeArgs.FileName = Path.Combine(pathName, includeArgs.FileName);
			return RequireJs.CreateRequests(includeArgs.FileName);
        }


        public void Dispose()
        {
            // This must run before NameLabel is released, because it reads NameLabel.SpeedOrders.
            if (SendAs != null) SendAs.DeleteClient(NameLabel.SpeedOrders);

            if (NameLabel != null)
            {
                NameLabel.TestNotExists();
                ((IDisposable)NameLabel).Dispose();
            }
            // Both fields are nulled, so a second Dispose call finds nothing to release and
            // returns without doing anything.
            NameLabel = null;

            SendAs = null;
            GC.SuppressFinalize(this);
        }
    }
}
