/*
 * Holds an included report template and runs it into a workbook. The constructor copies the
 * template bytes and opens them in SetAssemblies. It finds the named range to include, or the
 * whole active sheet when no name is given, and creates a nested FlexCelReport and a band for that
 * range. Unless RpcConnection is set, WriteFlood may then update the bytes and fill two lists. Run
 * later reopens the bytes into a fresh workbook, activates the range's sheet and, again unless
 * RpcConnection is set, calls UpdateUserName with the saved band and lists. Dispose releases the
 * nested report and the band.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Render;
using FlexCel.Core;
using System.Drawing.Printing;

using System.Security.Cryptography;
using System.Security;
using FlexCel.Pdf;
using FlexCel.XlsAdapter;
using FlexCel.Barcode;

namespace FlexCel.Report
{
    internal class PoiInfo: IDisposable
    {
        private byte[] ThreadCount;
        private string DopId;
        public SeatUnassigned VnodeState;
        private ProcSymIa64 PuiPage;
        private readonly bool RpcConnection;
        private readonly string FinalEvent;
        private List<ByteCode> ExternalReferences;
        private List<ByteCode> Breakline;
        private FlexCelReport MethodInfo;

        internal PoiInfo(
            byte [] data, 
            string range, 
            ProcSymIa64 rangeType, 
            SeatUnassigned destRange, 
            string password, 
            int userName, 
            SettingsEvents OwnEvent, 
            string dataEvent, 
            bool structuredDataEvent, 
            FlexCelReport From)
        {
            try
            {
                // The bytes are copied so that this object owns its own array, which WriteFlood
                // may later replace.
                ThreadCount = new byte[data.Length];
                Array.Copy(data, 0, ThreadCount, 0, ThreadCount.Length);
                PuiPage = rangeType;
                FinalEvent = password;
                RpcConnection = structuredDataEvent;
                SetAssemblies(destRange, range, dataEvent, OwnEvent, userName, From);
            }
            catch
            {
                // On any failure the nested report is released before the exception is rethrown
                // unchanged.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Builds the band for the included range with kind FlushLocker and Ldflda set, passing the
        /// outer band and the range name through.
        /// </summary>
        private static SeatUnassigned UpdateString(CommandFactory Resizable, TXlsCellRange OutLineCache, SeatUnassigned Options, string UsList)
        {
            return new SeatUnassigned(Resizable, null, Options, OutLineCache, UsList, ProcSymIa64.FlushLocker, false, string.Empty, false) { Ldflda = true };
        }

        private void ApplyDirectives(SeatUnassigned destOutline, string range, string ReShow, SettingsEvents customEvent, int userName, ExcelFile xls, MemoryStream RpcResult, FlexCelReport From)
        {
            xls.Open(RpcResult);
            xls.ActiveFileName = ReShow;

            // The name is looked up on any sheet (-1). An empty name is replaced by the whole
            // active sheet before the null check.
            TXlsNamedRange nr = xls.GetNamedRange(range, -1);
            nr = GenerateSecret(range, xls, nr);
            if (nr == null)
            {
                FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, range);
            }

            DopId = range;

            // A nested report from an earlier call is finished and disposed before a new one
            // replaces it.
            if (MethodInfo != null)
            {
                MethodInfo.TryReadFirst();
                MethodInfo.Dispose();
                MethodInfo = null;
            }

            MethodInfo = new FlexCelReport(userName, FinalEvent, customEvent, From);
            VnodeState = UpdateString(CommandFactory.CastFromInt(MethodInfo), nr, destOutline, range);

            if (!RpcConnection)
            {
                // ThreadCount is passed by ref, so Run may open different bytes than the
                // constructor copied.
                MethodInfo.WriteFlood(xls, ref VnodeState, nr.SheetIndex, ref ThreadCount, out ExternalReferences, out Breakline);
            }

            xls.ActiveSheet = nr.SheetIndex; ;
        }

        /// <summary>
        /// With an empty or null name, returns a range over the active sheet from row 1, column 1
        /// to its RowCount and ColCount. Otherwise returns modelRange unchanged, which may be null.
        /// </summary>
        public static TXlsNamedRange GenerateSecret(string fallbackName, ExcelFile xls, TXlsNamedRange modelRange)
        {
            if (string.IsNullOrEmpty(fallbackName))
                return new TXlsNamedRange("", 0, xls.ActiveSheet, 1, 1, xls.RowCount, xls.ColCount, 0, "");
            else
                return modelRange;
        }

        private void SetAssemblies(SeatUnassigned OutLineOptions, string OutLinedataModel, string dataAuthProvider, SettingsEvents MaxDepth, int IdentityIssuer, FlexCelReport PassedDebug)
		{
            ExcelFile xls = new XlsFile(); 
            using (MemoryStream m = new MemoryStream(ThreadCount))
            {
                m.Position = 0;
                // With IdentityIssuer above 1, errors propagate as thrown. Otherwise they are
                // rewrapped as ErrOnIncludeReport with FinalEvent and the original message.
                if (IdentityIssuer > 1)
                {
                    ApplyDirectives(OutLineOptions, OutLinedataModel, dataAuthProvider, MaxDepth, IdentityIssuer, xls, m, PassedDebug);
                }
                else
                {
                    try
                    {
                        ApplyDirectives(OutLineOptions, OutLinedataModel, dataAuthProvider, MaxDepth, IdentityIssuer, xls, m, PassedDebug);
                    }
                    catch (Exception ex)
                    {
                        FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, FinalEvent, ex.Message);
                    }
                }
            }
        }

        internal ExcelFile Run()
        {
            ExcelFile xls = new XlsFile();

            using (MemoryStream m = new MemoryStream(ThreadCount))
            {
                m.Position = 0;
                try
                {
                    xls.Open(m);
                    // ActiveDocument holds the name set in ApplyDirectives; when it is empty, the
                    // workbook keeps the sheet it opened on.
                    if (!string.IsNullOrEmpty(ActiveDocument))
                    {
                        TXlsNamedRange nr = xls.GetNamedRange(ActiveDocument, -1);
                        if (nr == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, ActiveDocument);
                        if (nr.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, ActiveDocument);
                        xls.ActiveSheet = nr.SheetIndex;
                    }

                    if (!RpcConnection)
                    {
                        MethodInfo.UpdateUserName(xls, VnodeState, ExternalReferences, Breakline);
                    }
                }
                catch (Exception ex)
                {
                    FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, FinalEvent, ex.Message);    
                }
            }
            return xls;
        }

        public string ActiveDocument
        {
            get { return DopId; }
            set { DopId = value; }
        }

        public ProcSymIa64 AppliesTo
        {
            get { return PuiPage; }
            set { PuiPage = value; }
        }

        public override string ToString()
        {
            return string.Empty;
        }

        /// <summary>
        /// Resolves an include file against the folder of the workbook's ActiveFileName and returns
        /// its bytes. For example, a relative name part.xlsx under a workbook in folder reports
        /// becomes reports combined with part.xlsx, and e.FileName is updated to that path.
        /// </summary>
        internal static byte[] GenerateItems(GetIncludeEventArgs e, ExcelFile xls)
        {
            string wbPath = xls.ActiveFileName;
            try
            {
                if (wbPath.Length > 0) wbPath = Path.GetDirectoryName(wbPath);
            }
            catch (ArgumentException) //can happen if ActiveFileName is a stream or contains / etc
            {
                wbPath = string.Empty;
            }
            if (Path.IsPathRooted(e.FileName))  wbPath = string.Empty; //If the file name in the include statement is rooted, don't try to search for it in the active directory.
            
            e.FileName = Path.Combine(wbPath, e.FileName);
            return StatsStorage.InvalidToken(e.FileName);
        }

        #region IDisposable Members


        public void Dispose()
        {
            // TypesOf reads MethodInfo.GenericParam, so this relies on MethodInfo being set
            // whenever VnodeState is; ApplyDirectives creates the report before it assigns the
            // band.
            if (VnodeState != null) VnodeState.TypesOf(MethodInfo.GenericParam);
            if (MethodInfo != null)
            {
                MethodInfo.TryReadFirst();
                MethodInfo.Dispose();
            }
            MethodInfo = null;

            VnodeState = null;
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
