/*
 * Holds an included workbook as a private copy of its bytes and prepares it for repeated use. The
 * constructor opens the bytes once and locates the named range, or the whole active sheet when no
 * name is given. It then creates a fresh FlexCelReport and root node and, unless setOnly is set,
 * lets the report process the file, which can replace the stored bytes and fill two lists. Each
 * later Run opens a new XlsFile from those bytes, selects the range's sheet and, unless setOnly is
 * set, has the report write into it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.XlsAdapter;


#nullable disable
namespace FlexCel.Report
{
	internal class UShortConstant: IDisposable
	{
		private byte[] data;
		private readonly string fileName;
		private CorDebugClass sqlServer;
		public PullOperation TypeConverter;
		private string includeNamedRange;
		private readonly bool setOnly;
		private List<ProxyMode> authRequest;
		private List<ProxyMode> painting;
		private FlexCelReport report;


		/// <summary>
		/// Any failure while preparing disposes the partly built report and rethrows the exception.
		/// </summary>
		internal UShortConstant(byte[] data, string fileName, CorDebugClass sqlServer, PullOperation parentNode, string includeNamedRange, int traceLevel, AMB_Settings errorLevel, string projectId , bool setOnly, FlexCelReport caller)
		{
			try
			{
				// The bytes are copied into a new array, so later changes to the caller's array
				// don't reach this object.
				this.data = new byte[data.Length];
				Array.Copy(data, 0, this.data, 0, this.data.Length);
				this.sqlServer = sqlServer;
				// Note that the fileName field receives the fileName argument; includeNamedRange
				// goes on to doRoundTrip.
				this.fileName = fileName;
				this.setOnly = setOnly;
				doRoundTrip(parentNode, includeNamedRange, projectId, errorLevel, traceLevel, caller);
			}
			catch
			{
				Dispose();
				throw;
			}

		}

		private static PullOperation getFile(RouterDialog report, TXlsCellRange namedRange, PullOperation parentNode, string id)
		{
			return new PullOperation(report, null, parentNode, namedRange, id, CorDebugClass.Vendor, false, string.Empty, false) { RightParen = true };
		}

		private void onCommit(PullOperation parentNode, string excelFileName, string fileName, AMB_Settings errorLevel, int traceLevel, ExcelFile file, MemoryStream _data, FlexCelReport caller)
		{
			file.Open(_data);
			file.ActiveFileName = fileName;

			TXlsNamedRange namedRange = file.GetNamedRange(excelFileName, -1);
			namedRange = ReducedFrom(excelFileName, file, namedRange);
			if (namedRange == null)
			{
				FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, excelFileName);
			}

			includeNamedRange = excelFileName; //Save name for future references.
			
			if (report != null)
			{
				//One report can reuse the same UShortConstant in different table blocks, but we need a new masterReport for each UShortConstant
				report.EmptyUrl();
				report.Dispose();
				report = null;
			}

			report = new FlexCelReport(traceLevel, this.fileName, errorLevel, caller);
			// The root node spans the named range on the new report and is marked with RightParen;
			// AggregatePaths may replace it through its ref parameter.
			TypeConverter = getFile(RouterDialog.GetFile(report), namedRange, parentNode, excelFileName);

			if (!setOnly)
			{
				// data is passed by ref, so the bytes Run opens later are the ones AggregatePaths
				// leaves behind.
				report.AggregatePaths(file, ref TypeConverter, namedRange.SheetIndex, ref data, out authRequest, out painting);
			}
			
			file.ActiveSheet = namedRange.SheetIndex;
		}

		/// <summary>
		/// An empty name stands for the entire active sheet, from cell (1,1) to file.RowCount and
		/// file.ColCount; any other name returns nr unchanged, even when it is null.
		/// </summary>
		static public TXlsNamedRange ReducedFrom(string includeRegion, ExcelFile file, TXlsNamedRange nr)
		{
			if (string.IsNullOrEmpty(includeRegion))
			{
				return new TXlsNamedRange("", 0, file.ActiveSheet, 1,1, file.RowCount, file.ColCount, 0, "");
			}

			return nr;
		}

		private void doRoundTrip(PullOperation parentNode, string excelFileName, string fileName, AMB_Settings errorLevel, int traceLevel, FlexCelReport caller)
		{
			ExcelFile file = new XlsFile();
			using (MemoryStream copyData = new MemoryStream(data))
			{
				copyData.Position = 0;
				// Above trace level 1, exceptions propagate as they are; otherwise they are
				// rethrown as an include error carrying the file name and the original message.
				if (traceLevel > 1)
				{
					onCommit(parentNode, excelFileName, fileName, errorLevel, traceLevel, file, copyData, caller);
				}
				else
				{
					try
					{
						onCommit(parentNode, excelFileName, fileName, errorLevel, traceLevel, file, copyData, caller);
					}
					catch (Exception ex)
					{
						FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, this.fileName, ex.Message);
					}
				}
			}
	}

		/// <summary>
		/// Each call yields a new workbook, so several blocks can use the same include without
		/// sharing a sheet.
		/// </summary>
		internal ExcelFile Run()
		{
			ExcelFile file = new XlsFile();
			using (MemoryStream copyData = new MemoryStream(data))
			{
				copyData.Position = 0;
				try
				{
					file.Open(copyData);

					if (!string.IsNullOrEmpty(this.includeNamedRange))
					{

						TXlsNamedRange namedRange = file.GetNamedRange(this.includeNamedRange, -1);
						if (namedRange == null)
						{
							FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, this.includeNamedRange);
						}

						if (namedRange.SheetIndex < 1)
						{
							FlxMessages.ThrowException(FlxErr.ErrInvalidName, this.includeNamedRange);
						}

						file.ActiveSheet = namedRange.SheetIndex;
					}

					if (!setOnly)
					{
						report.WriteCompleted(file, TypeConverter, authRequest, painting);
					}
				}
				catch (Exception ex)
				{
					FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, fileName, ex.Message);
				}
			}

			return file;
		}

		public string NamespaceURI
		{
			get { return includeNamedRange; }
			set { includeNamedRange = value; }
		}

		public CorDebugClass SqlServer
		{
			get { return sqlServer; }
			set { sqlServer = value; }
		}

		public override string ToString()
		{
			return string.Empty;
		}

		/// <summary>
		/// Resolves e.FileName against the folder of the active file unless it is rooted, writes
		/// the combined path back to e.FileName and returns HandleProvider's result for it. For
		/// example, active file reports/main.xlsx and include inc.xlsx give reports/inc.xlsx. An
		/// ArgumentException from GetDirectoryName leaves the folder empty.
		/// </summary>
		internal static byte[] PrepareRequest(GetIncludeEventArgs e, ExcelFile controller)
		{
			string directory = controller.ActiveFileName;
			try
			{
				if (directory.Length > 0) directory = Path.GetDirectoryName(directory);
			}
			catch (ArgumentException)
			{
				directory = string.Empty;
			}

			if (Path.IsPathRooted(e.FileName)) directory = string.Empty;

			e.FileName = Path.Combine(directory, e.FileName);
			return FlexCel.Core.Address.HandleProvider(e.FileName);
		}

		public void Dispose()
		{
			// The node is handed the report's InvertedList before the report is disposed.
			if (TypeConverter != null && report != null)
			{
				TypeConverter.TestLength8(report.InvertedList);
			}

			if (report != null)
			{
				report.EmptyUrl();
				report.Dispose();
			}

			// Because both fields are cleared, a second Dispose call does nothing more than
			// SuppressFinalize.
			report = null;
			TypeConverter = null;
			GC.SuppressFinalize(this);
		}
	}
}
