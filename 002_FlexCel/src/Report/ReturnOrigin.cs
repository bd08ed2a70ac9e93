/*
 * Holds an included template as a private byte copy. Construction opens a copy of the bytes and
 * finds the named range, or the whole active sheet when no name is given. It then creates a child
 * FlexCelReport and a loop for that range. Unless bypassExt is set, it also lets the child report
 * preprocess the workbook, which may replace the bytes and fills the slot lists. Run reopens the
 * bytes into a new XlsFile, selects the range's sheet and lets the child report fill it. Dispose
 * releases the loop state and the child report.
 */
#region Using directives

using System;
using System.IO;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Render;
using System.Collections.Generic;

#endregion

namespace FlexCel.Report
{
	/// <summary>
	/// Handles a template.
	/// </summary>
	internal class ReturnOrigin : IDisposable
	{
		#region Constructors
        internal ReturnOrigin(byte[] data, string reportName, AnalysisMode ad, LastfmBase loopRoot, string includeName, int passes, MyArray subReports, string subTemplateName, bool bypassExt, FlexCelReport parentReport)
		{
			try
			{
                // The caller's array is copied, so the bytes kept here are separate from it.
                // NullSubstitute later receives this field by ref and may replace it.
                this.data = new byte[data.Length];
                Array.Copy(data, 0, this.data, 0, this.data.Length);
                this.ad = ad;
                this.includeName = includeName;
                this.bypassExt = bypassExt;
                Load(loopRoot, reportName, subTemplateName, subReports, passes, parentReport);
			}
			catch
			{
				// Releases whatever child report and loop were created before the failure, then
				// rethrows the original exception.
				Dispose();
				throw;
			}
		}

        private static LastfmBase CreateTemplateLoop(GenericItem item, TXlsCellRange range, LastfmBase parent, string name)
        {
            return new LastfmBase(item, null, parent, range, name, AnalysisMode.FeedPageSize, false, string.Empty, false) { Effects = true };
        }
		#endregion
		
		#region Privates
        /// <summary>
        /// ANSIBStr must exist before NullSubstitute runs, because it is passed by ref and may be
        /// replaced. Any earlier child report is flushed and disposed before a new one is made.
        /// </summary>
        private void LoadTemplate(LastfmBase parentLoop, string rangeName, string fileName, MyArray subReports, int passes, ExcelFile xls, MemoryStream rwstream, FlexCelReport parentReport)
		{
			xls.Open(rwstream);
            xls.ActiveFileName = fileName;
            TXlsNamedRange mainRange = xls.GetNamedRange(rangeName, -1);
            mainRange = DoOneTimeSetUp(rangeName, xls, mainRange);
            if (mainRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, rangeName);
            TemplateName = rangeName;

            if (ReportExporter != null)
            {
                ReportExporter.SendPackage();
                ReportExporter.Dispose();
                ReportExporter = null;
            }

            ReportExporter = new FlexCelReport(passes, includeName, subReports, parentReport);
            ANSIBStr = CreateTemplateLoop(GenericItem.InAnyState(ReportExporter), mainRange, parentLoop, rangeName);

			// When bypassExt is set, the slot lists stay null, and Run skips ToStartup for the
			// same reason.
			if (!bypassExt) ReportExporter.NullSubstitute(xls, ref ANSIBStr, mainRange.SheetIndex, ref data, out slots, out otherSlots);

            xls.ActiveSheet = mainRange.SheetIndex;
         }

        /// <summary>
        /// A null or empty name yields a range covering the active sheet from cell 1,1 to RowCount
        /// and ColCount. Otherwise the lookup result is returned, which may be null.
        /// </summary>
        public static TXlsNamedRange DoOneTimeSetUp(string rangeName, ExcelFile xls, TXlsNamedRange mainRange)
        {
            if (string.IsNullOrEmpty(rangeName)) return new TXlsNamedRange("", 0, xls.ActiveSheet, 1, 1, xls.RowCount, xls.ColCount, 0, "");
            return mainRange;
        }

		
        private void Load(LastfmBase parentLoop, string rangeName, string fileName, MyArray subReports, int passes, FlexCelReport parentReport)
		{
            ExcelFile templateExcelFile = new XlsFile();
            using (MemoryStream rwstream = new MemoryStream(data))
            {
                rwstream.Position = 0;
                // With more than one pass, errors propagate unchanged. A single pass wraps any
                // error as ErrOnIncludeReport with the include name.
                if (passes > 1)
                {
                    LoadTemplate(parentLoop, rangeName, fileName, subReports, passes, templateExcelFile, rwstream, parentReport);
                }
                else
                {
                    try
                    {
                        LoadTemplate(parentLoop, rangeName, fileName, subReports, passes, templateExcelFile, rwstream, parentReport);
                    }
                    catch (Exception e)
                    {
                        FlxMessages.ThrowException(e, FlxErr.ErrOnIncludeReport, includeName, e.Message);
                    }
                }
            }
		}

        /// <summary>
        /// Each call opens a fresh workbook from the stored bytes, so repeated runs do not see each
        /// other's output. A name on a sheet index below 1 is rejected. Any error is wrapped as
        /// ErrOnIncludeReport.
        /// </summary>
        internal ExcelFile Run()
		{
            ExcelFile ret = new XlsFile();
            using (MemoryStream rwstream = new MemoryStream(data))
			{
				rwstream.Position = 0;
                try
                {
                    ret.Open(rwstream);

                    if (!string.IsNullOrEmpty(AuthorAge))
                    {
                        TXlsNamedRange mainRange = ret.GetNamedRange(AuthorAge, -1);
                        if (mainRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, AuthorAge);
                        if (mainRange.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, AuthorAge);
                        ret.ActiveSheet = mainRange.SheetIndex;
                    }

                    if (!bypassExt) ReportExporter.ToStartup(ret, ANSIBStr, slots, otherSlots);
                }
                catch (Exception e)
                {
                    FlxMessages.ThrowException(e, FlxErr.ErrOnIncludeReport, includeName, e.Message);
                }                

            }
        return ret;
		}
		#endregion
        
		#region Properties
		/// <summary>
		/// The range name containing the report to be exported from the template. This name should be previously defined in the template.
		/// </summary>
        public string AuthorAge
        {
            get { return TemplateName; }
            set { TemplateName = value; }
        }

        /// <summary>
        /// Sets or gets what part of the template will be exported.
        /// </summary>
        public AnalysisMode Processes
        {
            get { return ad; }
            set { ad = value; }
        }

        #region Members
        private byte[] data;
        private String TemplateName;
        private AnalysisMode ad;
        public LastfmBase ANSIBStr;
        private String includeName;
		private bool bypassExt;
        private FlexCelReport ReportExporter;
        private List<PdbSlot> slots;
        private List<PdbSlot> otherSlots;
        #endregion

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns the name of the template file. This method will always return String.Empty.
		/// </summary>
		/// <returns>Returns String.Empty.</returns>
		public override string ToString()
		{
			return string.Empty;
		}


        /// <summary>
        /// Resolves e.FileName against the folder of the current workbook and writes the combined
        /// path back into e. A rooted name is kept as it is. If Path.GetDirectoryName throws
        /// ArgumentException, an empty folder is used. Example: active file C:\r\main.xls and
        /// FileName inc.xls give C:\r\inc.xls.
        /// </summary>
        internal static byte[] FindBaseMember(GetIncludeEventArgs e, ExcelFile xls)
		{
            string fileDir = xls.ActiveFileName;

			try
			{
                if (fileDir.Length > 0) fileDir = Path.GetDirectoryName(fileDir);
			}
			catch (System.ArgumentException)
			{
                fileDir = string.Empty;
			}

			if (Path.IsPathRooted(e.FileName))
			{
                fileDir = string.Empty;
			}

            e.FileName = Path.Combine(fileDir, e.FileName);
            return SimpleObject.ExceptionTest3(e.FileName);
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// This method releases all resources used by the object.
		/// </summary>
		public void Dispose()
		{
			// The loop receives the child report's StateInEquals before that report is flushed and
			// disposed.
			if (ANSIBStr != null) ANSIBStr.Display(ReportExporter.StateInEquals);
			if (ReportExporter != null)
			{
				ReportExporter.SendPackage();
				ReportExporter.Dispose();
			}
			ReportExporter = null;
			ANSIBStr = null;
			GC.SuppressFinalize(this);
		}
		#endregion

	}
}
