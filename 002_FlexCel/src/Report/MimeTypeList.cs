using System;
using System.IO;

using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Security.Cryptography;
using System.Security;
using System.Collections.Generic;
 
namespace FlexCel.Report
{
    /// <summary>
    /// Contains a copy of a file not yet included in a workbook, and the information needed to include it.
    /// </summary>
    internal class MimeTypeList: IDisposable
    {
        private byte[] Repairs;
        private readonly string __BeginLink;
        private TBandType Greedy;
        
        /// <summary>
        /// TBand where the included file will be placed.
        /// </summary>
        public TBand BaseValue;
        private string Faulty;
        private readonly bool __CanDrawForeground;
        
        private List<TKeepTogetherRange> requestErrMessages;
        private List<TKeepTogetherRange> _extensionsInfo;

        private FlexCelReport CopyData_;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="aData">A byte array containing the ExcelFile to be included inside another file.</param>
        /// <param name="aNamedRange">The named range to be included.</param>
        /// <param name="aActiveSheet">The include type.</param>
        /// <param name="aAssignment">The TBand this ExcelFile will be later included to. Its range will be used to calculate every reference inside the included worksheet.</param>
        /// <param name="aRcName">A name given by the user to identify this object.</param>
        /// <param name="aVisibility">If 1, the worksheet will be included, if greater than 1 new worksheets will be added to accommodate all the data.</param>
        /// <param name="aDataFileName">The file name this data comes from.</param>
        [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("Part of FlexCelReport")]
        [System.Diagnostics.CodeAnalysis.RequiresDynamicCode("Part of FlexCelReport")]
        internal MimeTypeList(byte[] aData, string aNamedRange, TBandType aActiveSheet, TBand aAssignment, string aRcName, int aVisibility, TReportDataSetList aDataSets, string aDataFileName, bool readOnlyRecommended, FlexCelReport aReport)
        {            
            try
            {
                // Takes its own copy so later changes to the caller's array do not affect this
                // include.
                Repairs = new byte[aData.Length];
                Array.Copy(aData, 0, Repairs, 0, Repairs.Length);
                Greedy = aActiveSheet;
                __BeginLink = aRcName;
                __CanDrawForeground = readOnlyRecommended;
                
                Dible(aAssignment, aNamedRange, aDataFileName, aDataSets, aVisibility, aReport);
            }
            catch
            {
                // Releases any report already created before rethrowing, because a failed
                // constructor will never see Dispose called.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Time24Hour is set on every include assignment made here.
        /// </summary>
        private static TBand BaseException(TBandSet aMax, TXlsCellRange aDestRange, TBand aSourceAssignment, string rcNameToUse)
        {
            return new TBand(aMax, null, aSourceAssignment, aDestRange, rcNameToUse, TBandType.UNSUPPORTED, false, string.Empty, false)
            {
                Time24Hour = true,
            };
        }

        [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("Part of FlexCelReport")]
        [System.Diagnostics.CodeAnalysis.RequiresDynamicCode("Part of FlexCelReport")]
        private void GetNextSegment(TBand aCurrentDestRange, string aNamedRange, string aDataFileName, TReportDataSetList aDataSets, int aVisibility, ExcelFile newFile, MemoryStream ms, FlexCelReport aReport)
        {
            newFile.Open(ms);
            newFile.ActiveFileName = aDataFileName;

            TXlsNamedRange dynamicChart; 
            // Sheet index -1 looks up the name at any scope.
            dynamicChart = newFile.GetNamedRange(aNamedRange, -1);
            // An empty name replaces the lookup with the whole active sheet.
            dynamicChart = GetServices(aNamedRange, newFile, dynamicChart); 

            if (dynamicChart == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, aNamedRange);

            Faulty = aNamedRange;
            // Throws away any earlier sub-report so only one is ever alive per include.
            if (CopyData_ != null)
            {
                CopyData_.CreateChange();
                CopyData_.Dispose();
                CopyData_ = null;
            }
            CopyData_ = new FlexCelReport(aVisibility, __BeginLink, aDataSets, aReport);

            BaseValue = BaseException(TBandSet.ListProcesses(CopyData_), dynamicChart, aCurrentDestRange, aNamedRange);

            // With read-only recommended the template is not preprocessed, and Run later skips
            // filling it.
            if (!__CanDrawForeground) CopyData_.ResetLine(newFile, ref BaseValue, dynamicChart.SheetIndex, ref Repairs, out requestErrMessages, out _extensionsInfo);
            newFile.ActiveSheet = dynamicChart.SheetIndex;
        }

        /// <summary>
        /// Returns the full active sheet if the name is empty, or the given named range otherwise.
        /// </summary>
        public static TXlsNamedRange GetServices(string sRangeToImport, ExcelFile aFile, TXlsNamedRange kr)
        {
            if (string.IsNullOrEmpty(sRangeToImport))
                return new TXlsNamedRange(string.Empty, 0, aFile.ActiveSheet, 1, 1,  aFile.RowCount, aFile.ColCount, 0, string.Empty);
            return kr;
        }

        [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("Part of FlexCelReport")]
        [System.Diagnostics.CodeAnalysis.RequiresDynamicCode("Part of FlexCelReport")]
        private void Dible(TBand aCurrentDestRange, string aNamedRange, string aDataFileName, TReportDataSetList aDataSets, int aVisibility, FlexCelReport aReport)
        {       
            ExcelFile newFile = new XlsFile();
            
            using (MemoryStream ms = new MemoryStream(Repairs))
            {
                ms.Position = 0;
                // For multi-sheet includes, errors propagate unwrapped; a single sheet wraps them
                // in an include error naming the include.
                if (aVisibility > 1)
                {
                    GetNextSegment(aCurrentDestRange, aNamedRange, aDataFileName, aDataSets, aVisibility, newFile, ms, aReport);
                    return;
                }

                try
                {
                    GetNextSegment(aCurrentDestRange, aNamedRange, aDataFileName, aDataSets, aVisibility, newFile, ms, aReport);
                }
                catch (Exception ex)
                {
                    FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, __BeginLink, ex.Message);
                }
            }
        }

        internal ExcelFile Run()
        {
            ExcelFile newFile = new XlsFile();

            using (MemoryStream ms = new MemoryStream(Repairs))
            {
                ms.Position = 0;
                try
                {
                    newFile.Open(ms);
                    if (!string.IsNullOrEmpty(StreamName))
                    {
                        TXlsNamedRange kr = newFile.GetNamedRange(StreamName, -1);
                        if (kr == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, StreamName);
                        // A name with sheet index below 1 has no sheet, so it cannot choose the
                        // active sheet.
                        if (kr.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, StreamName);
                        newFile.ActiveSheet = kr.SheetIndex;
                    }

                    if (!__CanDrawForeground) CopyData_.DefineMethod(newFile, BaseValue, requestErrMessages, _extensionsInfo);
                }
                catch (Exception ex)
                {
                    FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, __BeginLink, ex.Message);
                }
            }

            return newFile;
        }

        /// <summary>
        /// The NamedRange to be included. An empty string means the whole sheet.
        /// </summary>
        public string StreamName
        {
            get
            {
                return Faulty;
            }
            set
            {
                Faulty = value;
            }
        }

        public TBandType DefinedName
        {
            get
            {
                return Greedy;
            }
            set
            {
                Greedy = value;
            }
        }

        /// <summary>
        /// String representation of this object.
        /// </summary>
        public override string ToString()
        {
            return string.Empty;
        }

        internal static byte[] TruncateDb(GetIncludeEventArgs e, ExcelFile Workbook)
        {
            string dir = Workbook.ActiveFileName;

            try
            {
                // Path.GetDirectoryName can throw ArgumentException on a malformed path; in that
                // case the relative base is dropped.
                if (dir.Length > 0) dir = System.IO.Path.GetDirectoryName(dir);
            }
            catch (ArgumentException)
            {
                dir = string.Empty;
            }

            // Rooted include paths ignore the workbook's folder; relative ones resolve next to the
            // workbook.
            if (System.IO.Path.IsPathRooted(e.FileName)) dir = string.Empty;

            // The event arguments are updated in place, so the caller sees the resolved path.
            e.FileName = System.IO.Path.Combine(dir, e.FileName);

            return BaseType.CreateSlider(e.FileName);
        }

        public void Dispose()
        {
            // Must run before the report is disposed, because it reads the report's
            // AllBands.
            if (BaseValue != null && CopyData_ != null)
                BaseValue.ShortenThis(CopyData_.AllBands);

            if (CopyData_ != null)
            {
                CopyData_.CreateChange();
                CopyData_.Dispose();
            }
            CopyData_ = null;
            BaseValue = null;
            GC.SuppressFinalize(this);
        }
    }
}
