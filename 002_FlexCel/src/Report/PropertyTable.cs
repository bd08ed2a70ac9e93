/*
 * Loads an included report template from a byte array and runs it into a workbook. The constructor
 * copies the bytes and, through TestAggregate and TestAnd, opens them, resolves the named range
 * and builds the FlexCelReport and its band chain. Unless the include is static, GetRawPosition
 * may replace fileBytes and fills FFlags and Permission. Run then reopens the bytes into a fresh
 * XlsFile, selects the range's sheet and hands it to SetNextNode with that same state. Dispose
 * releases the chain and the report.
 */
#region Using directives

using System;

using System.Web;
using System.IO;
using System.Runtime;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Collections.Generic;
#endregion

namespace FlexCel.Report
{
    /// <summary>
    /// All code in this file is for internal use of FlexCel,
    /// and subject to change without prior notice.
    /// </summary>
    internal class PropertyTable : IDisposable 
    {
        private byte[] fileBytes;
        private string fileName;
        private TimeReporter GetOptions;
        private MockRealm api;

        private string _option;
        private bool staticInclude;

        private List<Associative> FFlags;
        private List<Associative> Permission;

        private FlexCelReport result;

        internal PropertyTable(byte[] byteData, string Texts, TimeReporter InstanceProps, MockRealm Scenarios, string FieldCardinality, int Position, 
            MyObject Init, string UrlPath, bool HasPLSM, FlexCelReport cachedJob)
        {
            // Any failure while loading releases what was already built before the exception
            // continues.
            try
            {
                // The bytes are copied, so later changes to the caller's array do not reach this
                // include.
                fileBytes = new byte[byteData.Length];
                Array.Copy(byteData, 0, fileBytes, 0, fileBytes.Length);
                GetOptions = InstanceProps;
                this.fileName = FieldCardinality;
                staticInclude = HasPLSM;

                TestAggregate(Scenarios, Texts, UrlPath, Init, Position, cachedJob);
            }
            catch
            {
                Dispose();
                throw;
            }

        }


        private static MockRealm CreateMainMenu(GuidController db, TXlsCellRange configNode, MockRealm items, string localize)
        {
            return new MockRealm(db, null, items, configNode, localize, TimeReporter.Hseparator2, false, "", false) { SetterRole = true };
        }


        private void TestAnd(MockRealm Discard, string RewriteHtml, string Available, MyObject AggregateId, int Values5, ExcelFile UsedNamespaces, MemoryStream ScopeVariables, FlexCelReport Assistant)
        {

            UsedNamespaces.Open(ScopeVariables);
            UsedNamespaces.ActiveFileName = Available;
            TXlsNamedRange srcRange = UsedNamespaces.GetNamedRange(RewriteHtml, -1);
            // With an empty name the whole used area of the active sheet replaces the named range;
            // otherwise a missing named range is an error.
            srcRange = ParseBuffer(RewriteHtml, UsedNamespaces, srcRange);
            if (srcRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, RewriteHtml);

            _option = RewriteHtml;
            
            result = new FlexCelReport(Values5, fileName, AggregateId, Assistant);
            // api is set only after result exists, which Dispose relies on when it reads
            // result.TfPos.
            api = CreateMainMenu(GuidController.TestCredential(result), srcRange, Discard, RewriteHtml);
            // fileBytes goes by reference, so Run later opens whatever bytes GetRawPosition leaves
            // there.
            if (!staticInclude)
                result.GetRawPosition(UsedNamespaces, ref api, srcRange.SheetIndex, ref fileBytes, out FFlags, out Permission);

            UsedNamespaces.ActiveSheet = srcRange.SheetIndex;    
        }

        /// <summary>
        /// Example: an empty name on an active sheet with 20 rows and 5 columns gives rows 1..20
        /// and columns 1..5.
        /// </summary>
        public static TXlsNamedRange ParseBuffer(string CronExpression, ExcelFile Visitor, TXlsNamedRange EnumProperty)
        {
            if (string.IsNullOrEmpty(CronExpression))
                return new TXlsNamedRange("", 0, Visitor.ActiveSheet, 1, 1, Visitor.RowCount, Visitor.ColCount, 0, "");
            return EnumProperty;
        }

        private void TestAggregate(MockRealm GlobalChunk, string QueryCompleted, string DoubleValue, MyObject ActiveElements, int CurrentPath, FlexCelReport ExitFlag)
        {
            ExcelFile IterFile = new XlsFile();

            using (MemoryStream ms = new MemoryStream(fileBytes))
            {
                ms.Position = 0;

                // When CurrentPath is above 1, errors propagate unchanged; otherwise they are
                // wrapped in an include error that names fileName.
                if (CurrentPath > 1)
                    TestAnd(GlobalChunk, QueryCompleted, DoubleValue, ActiveElements, CurrentPath, IterFile, ms, ExitFlag);
                else try
                    {
                        TestAnd(GlobalChunk, QueryCompleted, DoubleValue, ActiveElements, CurrentPath, IterFile, ms, ExitFlag);
                    }
                    catch (Exception e)
                    {
                        FlxMessages.ThrowException(e, FlxErr.ErrOnIncludeReport, fileName, e.Message);
                    }
            }

        }

        internal ExcelFile Run()
        {
            ExcelFile IterFile = new XlsFile();

            using (MemoryStream ms = new MemoryStream(fileBytes))
            {
                ms.Position = 0;
                try
                {
                    IterFile.Open(ms);

                    // An empty AsyncState keeps whichever sheet the file opened on. A named range
                    // must exist and lie on a sheet numbered 1 or above.
                    if (!string.IsNullOrEmpty(AsyncState))
                    {
                        TXlsNamedRange region = IterFile.GetNamedRange(AsyncState, -1);
                        if (region == null)
                            FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, AsyncState);
                        if (region.SheetIndex < 1)
                            FlxMessages.ThrowException(FlxErr.ErrInvalidName, AsyncState);

                        IterFile.ActiveSheet = region.SheetIndex;
                    }

                    if (!staticInclude)
                       result.SetNextNode(IterFile, api, FFlags, Permission);

                }
                catch (Exception e)
                {
                    FlxMessages.ThrowException(e, FlxErr.ErrOnIncludeReport, fileName, e.Message);
                }
            }

            return IterFile;
        }


        #region Public methods and properties

        /// <summary>
        /// Indicates the named range used in the report. If empty, the active sheet is used.
        /// </summary>
        /// <seealso cref="InternalHttpIp"/>
        public string AsyncState
        {
            get { return _option; }
            set
            {
                _option = value;
            }
        }
        /// <summary>
        /// Indicates the type of the report.
        /// </summary>
        /// <seealso cref="AsyncState"/>
        public TimeReporter InternalHttpIp
        {
            get { return GetOptions; }
            set
            {
                GetOptions = value;
            }
        }


        /// <summary>
        /// Returns empty string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Empty;
        }

        #endregion

        /// <summary>
        /// Resolves the include's FileName against the folder of the workbook asking for it and
        /// writes the combined path back into account. It returns what BlowUpModule.IsMissingType
        /// gives for that path.
        /// </summary>
        internal static byte[] ReadEvent(GetIncludeEventArgs account, ExcelFile Behaviors)
        {
            string RootFolder = Behaviors.ActiveFileName;
            try
            {
                if (RootFolder.Length > 0) RootFolder = Path.GetDirectoryName(RootFolder); //This is a full file path, or a blank string probably.
            }
            catch (ArgumentException) //RootFolder contains chars no allowed in path.
            {
                RootFolder = string.Empty;
            }
            // Example: an active file in folder R with FileName inc.xlsx gives R combined with
            // inc.xlsx; a rooted FileName is used as given.
            if (Path.IsPathRooted(account.FileName)) RootFolder = string.Empty; //the file is already absolute.
            account.FileName = Path.Combine(RootFolder, account.FileName);


            return BlowUpModule.IsMissingType(account.FileName);
        }

        #region IDisposable Members

        /// <summary>
        /// Also runs from the constructor's catch on a partly built object, so each step checks its
        /// field first. Both fields are nulled, so a repeat call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (api != null) api.ErrorInImport2(result.TfPos);

            if (result != null)
            {
                result.CsvHeaderTest();
                ((IDisposable)result).Dispose();
            }
            result = null;
            api = null;

            GC.SuppressFinalize(this);
        }


        #endregion
    }
}
