/*
 * Keeps a private copy of an included workbook's bytes and prepares a nested FlexCelReport for it.
 * The constructor opens the bytes, resolves the named range, builds a child context, and unless
 * IsInExpandableFolder is set runs EndMethod, which may replace Data and which records orphan
 * pictures and defined names. Run later reopens Data as a fresh workbook and calls ReloadLoaded
 * with that saved state, which gives the workbook LeafFriendCls copies from. ReadBlocking resolves
 * an include file name against the active file's folder, and Dispose releases the nested report.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.IO;
using System.Collections.Generic;


namespace FlexCel.Report
{
    internal class SpecialPath : IDisposable
    {
        private byte[] Data;
        private readonly string FInclude;
        private PdbFunction FSincludePageBreaks;
        public PowerSetting FCtx;
        private string FIncludeRange;

        private readonly bool IsInExpandableFolder;
        List<EFCollections> fcOrphanPictures;
        List<EFCollections> fcDefinedNames;
        FlexCelReport FReport;

        [RequiresUnreferencedCode("Part of FlexCelReport")]
        [RequiresDynamicCode("Part of FlexCelReport")]
        internal SpecialPath(byte[] data, string eSqlType, PdbFunction fIncludePageBreaks, PowerSetting fCtx, string fInclude, int depth, _Instance cashedCursors, string fSqlType, bool IsInReportSummary, FlexCelReport fReport)
        {
            try //Construtor may fail and no one will own this object, so unless we try..catch it will never be disposed.
            {
                // Copies the caller's array, so later changes to that array do not reach Data.
                Data = new byte[data.Length];
                System.Array.Copy(data, 0, Data, 0, Data.Length);

                FSincludePageBreaks = fIncludePageBreaks;
                FInclude = fInclude;
                IsInExpandableFolder = IsInReportSummary;

                // The arguments are positional: eSqlType fills RunCommand's fIncludeRange and
                // fSqlType fills its eSqlType. So the constructor's eSqlType is the range name,
                // and fSqlType becomes the workbook's ActiveFileName.
                RunCommand(fCtx, eSqlType, fSqlType, cashedCursors, depth, fReport);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        private static PowerSetting ToEventInfo(MvcApplication a, TXlsCellRange pageArea, PowerSetting parent, string incName)
        {
            // The child context links to the parent context and the range area, uses
            // PdbFunction.SearchInfo, and sets CharSetTypeRef.
            return new PowerSetting(a, null, parent, pageArea, incName, PdbFunction.SearchInfo, false, string.Empty, false) { CharSetTypeRef = true };
        }

        [RequiresUnreferencedCode("Part of FlexCelReport")]
        [RequiresDynamicCode("Part of FlexCelReport")]
        private void RunCommandAs(PowerSetting fCtx, string fIncludeRange, string eSqlType, _Instance cashedCursors, int depth, ExcelFile fXls, MemoryStream ms, FlexCelReport fReport)
        {
            fXls.Open(ms);
            fXls.ActiveFileName = eSqlType;
            var r = fXls.GetNamedRange(fIncludeRange, -1);
            r = ResolveFileNames(fIncludeRange, fXls, r);

            if (r == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, fIncludeRange);

            FIncludeRange = fIncludeRange;
            // A previous nested report is released before it is replaced, so a second call does
            // not leave one undisposed.
            if (FReport != null)
            {
                FReport.ReadX86Image();
                FReport.Dispose();
                FReport = null;
            }
            FReport = new FlexCelReport(depth, FInclude, cashedCursors, fReport);
            FCtx = ToEventInfo(MvcApplication.GetLambda(FReport), r, fCtx, fIncludeRange);
            
            // When IsInExpandableFolder is set, EndMethod is skipped here and Run skips
            // ReloadLoaded, so the saved state is neither produced nor used.
            if (!IsInExpandableFolder)
            {
                FReport.EndMethod(fXls, ref FCtx, r.SheetIndex, ref Data, out fcOrphanPictures, out fcDefinedNames);
            }
            fXls.ActiveSheet = r.SheetIndex;
        }

        /// <summary>
        /// An empty or null name stands for the whole used area of the active sheet, from (1,1) to
        /// (RowCount, ColCount). Otherwise r is returned unchanged, and it may be null.
        /// </summary>
        public static TXlsNamedRange ResolveFileNames(string fIncludeRange, ExcelFile fXls, TXlsNamedRange r)
        {
            if (string.IsNullOrEmpty(fIncludeRange)) return new TXlsNamedRange("", 0, fXls.ActiveSheet, 1, 1, fXls.RowCount, fXls.ColCount, 0, "");
            return r;
        }

        [RequiresUnreferencedCode("Part of FlexCelReport")]
        [RequiresDynamicCode("Part of FlexCelReport")]
        private void RunCommand(PowerSetting fCtx, string fIncludeRange, string eSqlType, _Instance cashedCursors, int depth, FlexCelReport fReport)
        {
            ExcelFile fXls = new XlsFile();

            using (MemoryStream ms = new MemoryStream(Data))
            {
                ms.Position = 0;
                if (depth > 1) //if not on the top of the stack, then we don't want to handle the exception, because this will be handled in executing report;
                                //and catch the exception makes debug more difficult.
                {
                    RunCommandAs(fCtx, fIncludeRange, eSqlType, cashedCursors, depth, fXls, ms, fReport);
                }
                else
                {
                    try
                    {
                        RunCommandAs(fCtx, fIncludeRange, eSqlType, cashedCursors, depth, fXls, ms, fReport);
                    }
                    catch (Exception ex)
                    {
                        // Wraps any failure in ErrOnIncludeReport with the include name and the
                        // original message.
                        FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, FInclude, ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Each call builds a new XlsFile from Data. An empty IncludeRange leaves whichever sheet
        /// was active on open.
        /// </summary>
        internal ExcelFile Run()
        {
            ExcelFile fXls = new XlsFile();

            using (MemoryStream ms = new MemoryStream(Data))
            {
                ms.Position = 0;
                try
                {
                    fXls.Open(ms);
                    if (!string.IsNullOrEmpty(IncludeRange))
                    {
                        var r = fXls.GetNamedRange(IncludeRange, -1);
                        if (r == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, IncludeRange);
                        if (r.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, IncludeRange);
                        fXls.ActiveSheet = r.SheetIndex;
                    }

                    if (!IsInExpandableFolder)
                    {
                        FReport.ReloadLoaded(fXls, FCtx, fcOrphanPictures, fcDefinedNames);
                    }
                }
                catch (Exception ex)
                {
                    FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, FInclude, ex.Message);
                }
            }

            return fXls;
        }

        public string IncludeRange
        {
            get { return FIncludeRange; }
            set { FIncludeRange = value; }
        }

        public PdbFunction IncludePageBreaks
        {
            get { return FSincludePageBreaks; }
            set { FSincludePageBreaks = value; }
        }

        public override string ToString()
        {
            return string.Empty;
        }

        /// <summary>
        /// Relative names are resolved against the active file's folder. With an active file of
        /// C:\r\main.xlsx, sub\inc.xlsx becomes C:\r\sub\inc.xlsx, while a rooted name keeps no
        /// prefix. The resolved name is written back to e.FileName, and the bytes come from
        /// KVPair.EnsureNoHoles on that path.
        /// </summary>
        internal static byte[] ReadBlocking(GetIncludeEventArgs e, ExcelFile xls)
        {
            var actualName = xls.ActiveFileName;
            try
            {
                if (actualName.Length > 0) actualName = Path.GetDirectoryName(actualName);
            }
            catch (ArgumentException)
            {
                actualName = string.Empty; //if actualName has invalid characters. i.e. char 0.
            }

            if (Path.IsPathRooted(e.FileName)) actualName = string.Empty;
            e.FileName = Path.Combine(actualName, e.FileName);

            return FlexCel.Core.KVPair.EnsureNoHoles(e.FileName);
        }

        public void Dispose()
        {
            // Hands FReport.Standard to the context before the report is disposed. The fields are
            // then nulled, so a second call only suppresses finalization.
            if (FCtx != null && FReport != null) FCtx.GetFiles(FReport.Standard);
            if (FReport != null)
            {
                FReport.ReadX86Image();
                FReport.Dispose();
            }
            FReport = null;
            FCtx = null;
            GC.SuppressFinalize(this);
        }
    }

}
