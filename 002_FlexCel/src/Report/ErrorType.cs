/*
 * Loads an included report fragment from a private copy of a workbook's bytes, finds its named
 * range, and later builds a finished workbook from it. The constructor copies the bytes and calls
 * Load, which opens them in an XlsFile and creates a FlexCelReport and a DataBag tied to the
 * range. Unless NoReport is set, the report then pre-processes the file and may replace ExcelData.
 * Run reopens whatever bytes are stored and, unless NoReport is set, runs the report with the same
 * DataBag and include and exclude lists. Dispose releases the report and clears the DataBag link.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	#region ErrorType
	internal class ErrorType : IDisposable
	{
		/// <summary>
		/// The workbook bytes this object works from. OpenAndPrepare may swap them for
		/// pre-processed bytes, and Run opens whatever is stored here at that point.
		/// </summary>
		private byte[] ExcelData;
		private string ReportFileName;
		private ExceptionData IncludeType;
		private DataBag Parent;
		private string Name;
		private bool NoReport;
		private List<HslFixture> Include;
		private List<HslFixture> Exclude;

		private FlexCelReport flexCelReport;

		internal ErrorType(byte[] data, string rangeName, ExceptionData includeType, DataBag parent, string fileName, int level, SparkleKeys options, string activeFileName, bool noReport, FlexCelReport parentReport)
		{
			try
			{
				// Copying means later edits to the caller's array do not reach this object.
				ExcelData = new byte[data.Length];
				Array.Copy(data, 0, ExcelData, 0, ExcelData.Length);
				IncludeType = includeType;
				ReportFileName = fileName;
				NoReport = noReport;
				
				Load(parent, rangeName, activeFileName, options, level, parentReport);
			}
			catch
			{
				// If loading fails partway, Dispose releases any report already created, and then
				// the exception is rethrown unchanged.
				Dispose();
				throw;
			}
		}

		private static DataBag CreateDataBag(ITemplateItem values, TXlsCellRange range, DataBag parent, string name)
		{
			return new DataBag(values, null, parent, range, name, ExceptionData.FileExtension, false, string.Empty, false);
		}


		private void OpenAndPrepare(DataBag parent, string rangeName, string activeFileName, SparkleKeys options, int level, ExcelFile xls, MemoryStream data, FlexCelReport parentReport)
		{
			xls.Open(data);
			xls.ActiveFileName = activeFileName;


			TXlsNamedRange rg = xls.GetNamedRange(rangeName, -1);
			if (rg == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, rangeName);

			Name = rangeName;
			flexCelReport = new FlexCelReport(level, ReportFileName, options, parentReport);
			Parent = CreateDataBag(ITemplateItem.AppendPolygon(flexCelReport), rg, parent, rangeName);

			// With NoReport the file is only opened. Otherwise the report may rewrite Parent and
			// ExcelData, and it fills the Include and Exclude lists that Run passes back later.
			if (!NoReport)
			    flexCelReport.GetPdbFileName(xls, ref Parent, rg.SheetIndex, ref ExcelData, out Include, out Exclude);

			xls.ActiveSheet = rg.SheetIndex;
		}

		private void Load(DataBag parent, string rangeName, string activeFileName, SparkleKeys options, int level, FlexCelReport parentReport)
		{
			ExcelFile xls = new XlsFile();
			using (MemoryStream ms = new MemoryStream(ExcelData))
			{
				ms.Position = 0;

				// At level 1 or below, a failure is rewrapped as ErrOnIncludeReport with the
				// include file name. At deeper levels the inner exception passes through
				// unchanged.
				if (level > 1)//to provide detailed exceptions
				{
					OpenAndPrepare(parent, rangeName, activeFileName, options, level, xls, ms, parentReport);
				}
				else
				{
					try
					{
						OpenAndPrepare(parent, rangeName, activeFileName, options, level, xls, ms, parentReport);
					}
					catch (Exception e)
					{
						FlxMessages.ThrowException(e, FlxErr.ErrOnIncludeReport, ReportFileName, e.Message);
					}
				}
			}
			
		}

		internal ExcelFile Run()
		{
			// A new XlsFile is opened from the stored bytes on each call, so each call returns a
			// separate workbook object.
			ExcelFile ret = new XlsFile();
			using (MemoryStream ms = new MemoryStream(ExcelData))
			{
				ms.Position = 0;
				try
				{
					ret.Open(ms);

					TXlsNamedRange rg = ret.GetNamedRange(IsValueType, -1);
					if (rg == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, IsValueType);
					// The range must sit on a sheet, so a sheet index below 1 is rejected as an
					// invalid name.
					if (rg.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, IsValueType);
					ret.ActiveSheet = rg.SheetIndex;

					if (!NoReport)
						flexCelReport.WaitForResult(ret, Parent, Include, Exclude);
				}
				catch (Exception ex)
				{
					// Any failure here, including the range checks above, is rewrapped with the
					// include file name and the original message.
					FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, ReportFileName, ex.Message);
				}
			}
			return ret;
		}

		public string IsValueType
		{
			get
			{
				return Name;
			}
			set
			{
				Name = value;
			}
		}


		public ExceptionData Member
		{
			get
			{
				return IncludeType;
			}
			set
			{
				IncludeType = value;
			}
		}

		public override string ToString()
		{
			return string.Empty;
		}

		/// <summary>
		/// Reads an included file from disk.
		/// </summary>
		/// <param name="e">Information about the current request, including file names.</param>
		/// <param name="xls">Used to open relative file names.</param>
		internal static byte[] CreateSocket(GetIncludeEventArgs e, ExcelFile xls)
		{
			// Relative include names resolve against the folder of the active file. For example,
			// active file "reports/main.xlsx" with "parts/a.xlsx" gives "reports/parts/a.xlsx".
			string path = xls.ActiveFileName;
			try
			{
				if (path.Length > 0) path = Path.GetDirectoryName(path);
			}
			catch (ArgumentException)
			{
				// If the active path cannot be split, the folder falls back to empty and the name
				// is used as given.
				path = string.Empty;
			}


			// A rooted name ignores the active folder, because Path.Combine with an empty first
			// part returns the name unchanged.
			if (Path.IsPathRooted(e.FileName))
				path = string.Empty;

			// The resolved name is written back into the event arguments before the file is read.
			e.FileName = Path.Combine(path, e.FileName);

			return ArrayRangeNode.ReadX86Image(e.FileName);
		}

		#region IDisposable Members
		public void Dispose()
		{
			if (Parent != null)
			{
				Parent.GetConfigFile(flexCelReport.DefAttribute);
			}
			if (flexCelReport != null)
			{
				flexCelReport.GetPermissions();
                flexCelReport.Dispose();
			}
			// Both fields are cleared so that a second Dispose skips both branches.
			flexCelReport = null;
			Parent = null;

			GC.SuppressFinalize(this);
		}
		#endregion
	}
	#endregion
}
