/*
 * Holds a copy of a template workbook that is included into a report, prepares it once, and then
 * produces the filled workbook on demand. The constructor copies the bytes and calls BothWays,
 * which opens them in an XlsFile and passes that file to OnEnter2. OnEnter2 finds the named range,
 * or the used part of the active sheet when no name is given, and builds a child FlexCelReport and
 * a Sprite for it. Unless the unattended flag is set, it also lets the child report prepare the
 * template. Run reopens the stored bytes, selects the range's sheet and runs the prepared report.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.IO;
using System.Collections.Generic;


namespace FlexCel.Report
{
	/// <summary>
	/// Represents a template included in a report.
	/// </summary>
	internal class Anchor: IDisposable
	{
		/// <summary>
		/// Template bytes. The constructor copies them, so later changes to the caller's array do
		/// not reach this instance. OnEnter2 passes them by ref to GetUsage, which can replace them
		/// before Run reads them.
		/// </summary>
		private byte[] ActiveFileName;
		private readonly string DataFormat;
		private GlowBlendOp LeaveImport;
		public Sprite PositiveLimit;
		private string PreDecrement;
		/// <summary>
		/// When true, OnEnter2 skips GetUsage and Run skips MemberFullName, so Run only opens the
		/// workbook and selects the sheet.
		/// </summary>
		private readonly bool JsonEncoded;
		private List<TypeOfField> TotalHeight;
		private List<TypeOfField> VERSIONS;
		private FlexCelReport DoNotAllow;

		internal Anchor(byte[] app, string cacheManager, GlowBlendOp dataType, Sprite embeddedContent, string workbookKey, int childReportLevel, FakeRouteCache watchUnfocusable, string projectInput, bool unattended, FlexCelReport client1)
		{
			// If any step fails, Dispose releases whatever child report and Sprite were already
			// built, and then the exception is rethrown unchanged.
			try
			{
				this.ActiveFileName = new byte[app.Length];
				Array.Copy(app, 0, this.ActiveFileName, 0, this.ActiveFileName.Length);
				LeaveImport = dataType;
				DataFormat = workbookKey;
				this.JsonEncoded = unattended;
				BothWays(embeddedContent, cacheManager, projectInput, watchUnfocusable, childReportLevel, client1);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// Returns a new Sprite created from parameters.
		/// </summary>
		private static Sprite Sentiment(ObjectData data, TXlsCellRange dataTableSchema, Sprite parent, string nameInDataSet)
		{
			return new Sprite(data, null, parent, dataTableSchema, nameInDataSet, GlowBlendOp.HostServer, false, string.Empty, false)
			{OnDispose = true};
		}

		private void OnEnter2(Sprite currEmbedImpl, string mimeType, string versionRange, FakeRouteCache dataSet, int minLevel, ExcelFile xls, MemoryStream ms2, FlexCelReport OtherDirection)
		{
			xls.Open(ms2);
			xls.ActiveFileName = versionRange;
			TXlsNamedRange b = xls.GetNamedRange(mimeType, -1);
			// For an empty name, RenewLease substitutes the used area of the active sheet, so b
			// can only be null for a nonempty name that the workbook does not define.
			b = RenewLease(mimeType, xls, b);

			if (b == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, mimeType);
			PreDecrement = mimeType;
			// An earlier child report is finished with ParseSnippet and disposed before a new one
			// replaces it.
			if (DoNotAllow != null)
			{
				DoNotAllow.ParseSnippet();
				DoNotAllow.Dispose();
				DoNotAllow = null;
			}
			DoNotAllow = new FlexCelReport(minLevel, DataFormat, dataSet, OtherDirection);
			PositiveLimit = Sentiment(ObjectData.GetStaticName(DoNotAllow), b, currEmbedImpl, mimeType);

			// The ref arguments let GetUsage replace both the Sprite and the template bytes. The
			// two lists it fills are the ones Run later hands back to MemberFullName.
			if (!JsonEncoded) DoNotAllow.GetUsage(xls, ref PositiveLimit, b.SheetIndex, ref ActiveFileName, out TotalHeight, out VERSIONS);
			xls.ActiveSheet = b.SheetIndex;
		}

		/// <summary>
		/// Returns a range covering the used part of the active sheet if <b>restUri</b> is empty, or <b>totalFree</b> otherwise.
		/// </summary>
		public static TXlsNamedRange RenewLease(string restUri, ExcelFile AllowCodingErrors, TXlsNamedRange totalFree)
		{
			// Example: for a null or empty name on an active sheet with RowCount 40 and ColCount
			// 6, the result covers rows 1 to 40 and columns 1 to 6, under an empty name.
			if (string.IsNullOrEmpty(restUri))
			{
				return new TXlsNamedRange("", 0, AllowCodingErrors.ActiveSheet, 1, 1, AllowCodingErrors.RowCount, AllowCodingErrors.ColCount, 0, "");
			}
			return totalFree;
		}

        private void BothWays(Sprite err, string imgTypes, string token, FakeRouteCache dataSet, int firstLevel, FlexCelReport OtherDirection)
        {
            ExcelFile xls = new XlsFile();
            using (MemoryStream ms2 = new MemoryStream(ActiveFileName))
            {
                ms2.Position = 0;
                // Above level 1, exceptions from OnEnter2 pass through as they are. Only at level
                // 1 are they wrapped as ErrOnIncludeReport, carrying the template name held in
                // DataFormat and the inner message.
                if (firstLevel > 1)
                {
                    OnEnter2(err, imgTypes, token, dataSet, firstLevel, xls, ms2, OtherDirection);
                }
                else
                {
                    try
                    {
                        OnEnter2(err, imgTypes, token, dataSet, firstLevel, xls, ms2, OtherDirection);
                    }
                    catch (Exception e)
                    {
                        FlxMessages.ThrowException(e, FlxErr.ErrOnIncludeReport, DataFormat, e.Message);
                    }
                }
            }
        }

		internal ExcelFile Run()
		{
			ExcelFile xls = new XlsFile();

			// Each Run reopens the stored bytes in a new XlsFile, so it starts from the prepared
			// template and not from an earlier result.
			using (MemoryStream ms2 = new MemoryStream(ActiveFileName))
			{
				ms2.Position = 0;
				try
				{
                    xls.Open(ms2);

                    if (!string.IsNullOrEmpty(DeleteAllTasks))
                    {
						TXlsNamedRange rg = xls.GetNamedRange(DeleteAllTasks, -1);
						if (rg == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, DeleteAllTasks);
						// A name whose SheetIndex is below 1 gives no sheet to select, so it is
						// rejected as ErrInvalidName.
						if (rg.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, DeleteAllTasks);
                        xls.ActiveSheet = rg.SheetIndex;
                    }

					if(!JsonEncoded) DoNotAllow.MemberFullName(xls, PositiveLimit, TotalHeight, VERSIONS);
				}
				catch (Exception e)
				{
					FlxMessages.ThrowException(e, FlxErr.ErrOnIncludeReport, DataFormat, e.Message);
				}
			}
			return xls;
		}

		/// <summary>
		/// Returns or sets the name of the named range used by this template.
		/// </summary>
		public string DeleteAllTasks
		{
			get
			{
				return PreDecrement;
			}
			set
			{
				PreDecrement = value;
			}
		}

		/// <summary>
		/// Returns or sets how this template is inserted into the report.
		/// </summary>
		public GlowBlendOp ConfigLock
		{
			get
			{
				return LeaveImport;
			}
			set
			{
				LeaveImport = value;
			}
		}

		/// <summary>
		/// Returns an empty string.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return string.Empty;
		}

		/// <summary>
		/// Loads an included file, resolving a relative path against the folder of the current file.
		/// </summary>
		/// <param name="e"></param>
		/// <param name="xls"></param>
		internal static byte[] SetWatermark(GetIncludeEventArgs e, ExcelFile xls)
		{
			string basePath = xls.ActiveFileName;
			try
			{
				if (basePath.Length > 0) basePath = System.IO.Path.GetDirectoryName(basePath);
			}
			catch (ArgumentException)//not valid filename.
			{
				basePath = string.Empty;
			}

			// A rooted include ignores the base folder. Example: with active file
			// "reports/main.xlsx" and include "parts/sub.xlsx", the path becomes
			// "reports/parts/sub.xlsx". With an empty active name, the include is used as given.
			// e.FileName is overwritten with the combined path, so the caller sees the path that
			// was read.
			if (System.IO.Path.IsPathRooted(e.FileName)) basePath = string.Empty;

			e.FileName = System.IO.Path.Combine(basePath, e.FileName);
			return SearchMode.Grouping3(e.FileName);
		}

		/// <summary>
		/// Disposes all resource (such as Formulas) used by this instance.
		/// </summary>
		public void Dispose()
		{
			// GetLines2 reads LastBottom from the child report, so it must run before that report
			// is disposed. Clearing both fields makes a second Dispose do nothing.
			if (PositiveLimit != null) PositiveLimit.GetLines2(DoNotAllow.LastBottom);
			if (DoNotAllow != null)
			{
				DoNotAllow.ParseSnippet();
				DoNotAllow.Dispose();
			}
			DoNotAllow = null;
			PositiveLimit = null;
			GC.SuppressFinalize(this);
		}
	}
}
