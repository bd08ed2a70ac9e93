/*
 * Includes another workbook by keeping a private copy of its bytes. The constructor opens the
 * copy, finds the named range (or the whole active sheet when no name is given), creates a
 * FlexCelReport and a MyResources for that range, and, unless Limitation is set, lets
 * GetConverters rewrite Package and fill the adapter lists. Run later opens Package again into a
 * new workbook, activates the range's sheet and, unless Limitation is set, runs the report.
 * Dispose releases the report and resources, and the constructor calls it on any failure.
 */
using System;
using System.IO;
using FlexCel.Core;
#pragma warning disable 1591

namespace FlexCel.Report
{
    internal class LongPair : IDisposable
    {
        private byte[] Package;
        private readonly string ExtendedType;
        private SortHelpers FError;
        public MyResources NoActivate;
        private string FCellRange;
        private readonly bool Limitation;
        private System.Collections.Generic.List<TDataAdapterInfo> TypeMatch;
        private System.Collections.Generic.List<TDataAdapterInfo> FColumnName;
        private FlexCelReport FRER;

        internal LongPair(byte[] pack, string getRequest, SortHelpers aErrorMode, MyResources aGetData, string aDesigner, int aCaptionsVersioning, TypeVisitor aNotifyCacheResult, string aCurrentUserName, bool aNewOnly, FlexCelReport aGetResult)
        {
            try
            {
                Package = new byte[pack.Length];
                System.Array.Copy(pack, 0, Package, 0, Package.Length);
                FError = aErrorMode;
                ExtendedType = aDesigner;
                Limitation = aNewOnly;
                ExportAll(aGetData, getRequest, aCurrentUserName, aNotifyCacheResult, aCaptionsVersioning, aGetResult);

            }
            catch
            {
                // Releases any report created before the failure, then rethrows the original
                // exception.
                Dispose();
                throw;
            }
        }

        private static MyResources ResolveHttpAddress(HtmlClipboard aConfig, TXlsCellRange aStrippedWord, MyResources aStrip, string aReflects)
        {
            return new MyResources(aConfig, null, aStrip, aStrippedWord, aReflects, SortHelpers.SubDelimeters, false, string.Empty, false) { ProjectWrite = true };
        }

        private void MarkEndNode(MyResources aProperties, string aArea, string aAnalyzed, TypeVisitor aNotify, int aStage, ExcelFile aFile, MemoryStream aMemoryStream, FlexCelReport aREP)
        {
            aFile.Open(aMemoryStream);
            aFile.ActiveFileName = aAnalyzed;


            var nr = aFile.GetNamedRange(aArea, -1);
            // An empty area name is replaced by a range that covers the whole active sheet;
            // otherwise a missing name leaves null and throws below.
            nr = AddProperty(aArea, aFile, nr);
            if (nr == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, aArea);

            FCellRange = aArea;
            // A report from an earlier call is released before the new one replaces it.
            if (FRER != null)
            {
                FRER.ShowVars();
                FRER.Dispose();
                FRER = null;
            }
            FRER = new FlexCelReport(aStage, ExtendedType, aNotify, aREP);

            // NoActivate is assigned only after FRER exists, so Dispose can read FRER.Warning
            // whenever NoActivate is set.
            NoActivate = ResolveHttpAddress(HtmlClipboard.LastSearch1(FRER), nr, aProperties, aArea);

            if (!Limitation)
            {
                // Package is passed by ref and may be replaced here, so Run opens the updated
                // bytes rather than the ones copied in the constructor.
                FRER.GetConverters(aFile, ref NoActivate, nr.SheetIndex, ref Package, out TypeMatch, out FColumnName);
            }

            aFile.ActiveSheet = nr.SheetIndex;
        }

        /// <summary>
        /// Creates the default objects for a named range when needed.
        /// </summary>
        public static TXlsNamedRange AddProperty(string aTArea, ExcelFile AFile, TXlsNamedRange aNr)
        {
            if (string.IsNullOrEmpty(aTArea))
            {
                // The range starts at row 1, column 1 of the active sheet and ends at RowCount and
                // ColCount, so it covers the sheet's used size.
                return new TXlsNamedRange(string.Empty, 0, AFile.ActiveSheet, 1, 1, AFile.RowCount, AFile.ColCount, 0, string.Empty);
            }

            return aNr;
        }

        private void ExportAll(MyResources aParams, string aArea, string aDataset, TypeVisitor aCurrentParameters, int aStage, FlexCelReport aREP)
        {
            ExcelFile XLS = new FlexCel.XlsAdapter.XlsFile();
            using (MemoryStream MemoryStream = new MemoryStream(Package))
            {
                MemoryStream.Position = 0;
                // Above stage 1, exceptions pass through as they are; at stage 1 or below they are
                // wrapped in an include-report error that names the designer.
                if (aStage > 1)
                {
                    MarkEndNode(aParams, aArea, aDataset, aCurrentParameters, aStage, XLS, MemoryStream, aREP);
                    return;
                }

                try
                {
                    MarkEndNode(aParams, aArea, aDataset, aCurrentParameters, aStage, XLS, MemoryStream, aREP);
                }
                catch (Exception ex)
                {
                    FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, ExtendedType, ex.Message);
                }
            }
        }

        /// <summary>
        /// Each call opens a fresh workbook from Package. HasIntent was set to the area name in
        /// MarkEndNode; an empty name leaves the active sheet as it was saved, and a name whose
        /// sheet index is below 1 throws.
        /// </summary>
        internal ExcelFile Run()
        {
            ExcelFile XLS = new FlexCel.XlsAdapter.XlsFile();
            using (MemoryStream MemoryStream = new MemoryStream(Package))
            {
                MemoryStream.Position = 0;
                try
                {
                    XLS.Open(MemoryStream);

                    if (!string.IsNullOrEmpty(HasIntent))
                    {
                        TXlsNamedRange NR = XLS.GetNamedRange(HasIntent, -1);
                        if (NR == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, HasIntent);
                        if (NR.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, HasIntent);
                        XLS.ActiveSheet = NR.SheetIndex;
                    }
                    if (!Limitation)
                    {
                        FRER.NewObject(XLS, NoActivate, TypeMatch, FColumnName);
                    }
                }
                catch (Exception ex)
                {
                    FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, ExtendedType, ex.Message);
                }
            }

            return XLS;
        }

        public string HasIntent
        {
            get { return FCellRange; }
            set { FCellRange = value; }
        }

        public SortHelpers AutoHideDelay
        {
            get { return FError; }
            set { FError = value; }
        }

        public override string ToString()
        {
            return string.Empty;
        }

        /// <summary>
        /// Resolves the include file name against the folder of the current workbook and reads the
        /// file. A rooted name is used as it is, and an ArgumentException from the folder lookup
        /// falls back to no folder. The resolved name is written back into the event args; for
        /// example "inc.xlsx" with active file "reports/main.xlsx" becomes "reports/inc.xlsx".
        /// </summary>
        internal static byte[] ScrollUp(GetIncludeEventArgs aFileName, ExcelFile aXls)
        {
            string Path = aXls.ActiveFileName;
            try { if (Path.Length > 0) Path = System.IO.Path.GetDirectoryName(Path); }
            catch (ArgumentException) { Path = string.Empty; }
            if (System.IO.Path.IsPathRooted(aFileName.FileName)) Path = string.Empty;
            aFileName.FileName = System.IO.Path.Combine(Path, aFileName.FileName);

            return ULongLiteral.AlterSettings(aFileName.FileName);
        }



        #region IDisposable Miembros

        public void Dispose()
        {
            if (NoActivate != null)
            {
                // Passes the report's warning handler to the resources before the report is
                // disposed below.
                NoActivate.LoadSymbols(FRER.Warning);
            }
            if (FRER != null)
            {
                FRER.ShowVars();
                FRER.Dispose();
            }
            FRER = null;
            NoActivate = null;
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
