using System;
using System.IO;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Report;

namespace FlexCel.Report
{
	internal class TableBehaviors: IDisposable
	{
		/// <summary>
		/// All the contents of the included report.
		/// </summary>
		private byte[] FReport;


		/// <summary>
		/// Name of range to print.
		/// </summary>
		private string CurrentDescription;

		private Authorize Editor;

		private People IncludedResult;

		private string FLogGlobal;

		private bool FDebugPath;

		private List<Invocation> FirstInvocations;

		private List<Invocation> SecondInvocations;

		private FlexCelReport EmitBoxes;
	
		internal TableBehaviors(byte[] DataToInclude, string DatatPath, Authorize ParentReportGuid, People LinqRun,  
			string IncludedFileName, int depth, WriteDelete Log, string IndentUsing, bool DebugPath, FlexCelReport ServiceProperties)
		{
			try
			{
				// Keeps a private copy of the workbook bytes, which are reopened later and may be
				// replaced by GetMatches.
				FReport = new byte[DataToInclude.Length];
				Array.Copy(DataToInclude, 0, FReport, 0, FReport.Length);
				Editor = ParentReportGuid;
			
				FLogGlobal = IncludedFileName;
				FDebugPath = DebugPath;
				Run(LinqRun, DatatPath, IndentUsing, Log, depth, ServiceProperties);
			}
			catch
			{
				// On failure, releases whatever Run had created before rethrowing, since the
				// caller never gets the object to dispose.
				Dispose();
				throw;
			}		
			
		}


		/// <summary>
		/// Creates the result holder for the included report.
		/// </summary>
		private static People GetCommitPoint(LeafCmplx64 DefaultRunner, FlexCel.Core.TXlsCellRange CreationData, People ResultIndex, string ResultRepository)
		{
			People result = new People(DefaultRunner, null, ResultIndex, CreationData, ResultRepository, Authorize.UIntLogTable, false, String.Empty, false);

			// Marks the result as the top scope of the included report.
			result.CurrentScope = true; 
			return result;
		}

		/// <summary>
		/// Opens and runs the included report.
		/// </summary>
		private void Run(People TechToolsLive, string FirstRangeToPrint,  string Indentation, WriteDelete Log, int FIncludeDepth, FlexCelReport ServiceProperties)
		{
			ExcelFile report = new FlexCel.XlsAdapter.XlsFile();
			using (MemoryStream ms = new MemoryStream(FReport))
			{
				ms.Position = 0;
				// Only the outermost include wraps errors, so nested includes do not wrap the same
				// message several times.
				if (FIncludeDepth > 1)
				{
					//Open and run the included report.
					MakeReport(TechToolsLive, FirstRangeToPrint, Indentation, Log, FIncludeDepth, report, ms, ServiceProperties);
				}
				else
				{
					//Open and run the included report. We will wrap error messages in this case, so the user can tell the outer report was the cause of the error.
					try
					{
						MakeReport(TechToolsLive, FirstRangeToPrint, Indentation, Log, FIncludeDepth, report, ms, ServiceProperties);

					}
					catch (Exception exI)
					{
						FlxMessages.ThrowException(exI, FlxErr.ErrOnIncludeReport, FLogGlobal, exI.Message);
					}
				}
			}				
		}

		private void MakeReport(People OperationList, string WildcardProtocol, string SchemeUID, WriteDelete Log, int FDepth, FlexCel.Core.ExcelFile HideLabelWhenEmpty, MemoryStream Scripting, FlexCelReport ServiceProperties)
		{
			HideLabelWhenEmpty.Open(Scripting);
  			HideLabelWhenEmpty.ActiveFileName = SchemeUID;			
			TXlsNamedRange LocalUrl = HideLabelWhenEmpty.GetNamedRange(WildcardProtocol, -1);
			// An empty range name replaces the lookup with the used area of the active sheet.
			LocalUrl = TableBehaviors.FromRgbColor(WildcardProtocol, HideLabelWhenEmpty, LocalUrl);

			if (LocalUrl == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, WildcardProtocol);
			CurrentDescription = WildcardProtocol;

			EmitBoxes = new FlexCelReport(FDepth, FLogGlobal, Log, ServiceProperties);
			IncludedResult = GetCommitPoint(LeafCmplx64.ExecuteAction(EmitBoxes), LocalUrl, OperationList, WildcardProtocol); 
						
			// In debug mode the first pass is skipped, and the second Run then returns the
			// workbook without running the report.
			if (!FDebugPath) EmitBoxes.GetMatches(HideLabelWhenEmpty, ref IncludedResult, LocalUrl.SheetIndex, ref FReport, out FirstInvocations, out SecondInvocations);
			
			HideLabelWhenEmpty.ActiveSheet = LocalUrl.SheetIndex;
		}

		/// <summary>
		/// When no range name is given, returns a range covering the used part of the active sheet.
		/// </summary>
		public static TXlsNamedRange FromRgbColor(string RangeName, FlexCel.Core.ExcelFile Workbook, TXlsNamedRange NamedRange)
		{
			if (string.IsNullOrEmpty(RangeName))
				return new TXlsNamedRange(string.Empty, 0, Workbook.ActiveSheet, 1, 1, Workbook.RowCount, Workbook.ColCount, 0, string.Empty);

			return NamedRange;
		}

		/// <summary>
		/// Opens the included report again and finishes running it.
		/// </summary>
		internal FlexCel.Core.ExcelFile Run()
		{
			ExcelFile report = new FlexCel.XlsAdapter.XlsFile();
			// Reopens the saved bytes rather than reusing the first workbook, so this pass starts
			// from the stored template.
			using (MemoryStream ms = new MemoryStream(FReport))
			{
				ms.Position = 0;
				try
				{
					report.Open(ms);
					if (!string.IsNullOrEmpty(ProfileValues))
					{
						TXlsNamedRange PrintRange = report.GetNamedRange(ProfileValues, -1);
						if (PrintRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, ProfileValues);
						// A sheet index below 1 means the name is not bound to a single sheet.
						if (PrintRange.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, ProfileValues);
						report.ActiveSheet = PrintRange.SheetIndex;
					}

					if (!FDebugPath) EmitBoxes.IgnoreMethods(report, IncludedResult, FirstInvocations, SecondInvocations);
				}
				catch (Exception exI)
				{
					FlxMessages.ThrowException(exI, FlxErr.ErrOnIncludeReport, FLogGlobal, exI.Message);
				}
			}

			return report;
		}

		/// <summary>
		/// Gets or sets the name of the range to print from the included report.
		/// </summary>
		public string ProfileValues
		{
			get {return CurrentDescription;}
			set {CurrentDescription = value;}
		}

		/// <summary>
		/// A dummy destination for this jump. Used to prevent cycles in reports.
		/// </summary>
		public Authorize DomainWildcard
		{
			get {return Editor;}
			set{Editor = value;}
		}


		public override string ToString()
		{
			return string.Empty;
		}

		/// <summary>
		/// Returns the included file, reading it from a path relative to the current workbook.
		/// </summary>
		internal static byte[] AppendMethod(GetIncludeEventArgs Args, FlexCel.Core.ExcelFile GettingSock)
		{
			string path = GettingSock.ActiveFileName;
			try
			{
				// A workbook with no file name leaves the path empty, so the include name is
				// resolved against the current directory.
				if (path.Length > 0)
					path = Path.GetDirectoryName(path);
			}
			catch (ArgumentException) //if the current workbook has no path, it might contain invalid chars.
			{
				path = string.Empty;
			}

			// Rooted include names are used as given.
			if (Path.IsPathRooted(Args.FileName)) path = string.Empty;

			Args.FileName = Path.Combine(path, Args.FileName);
            return TextLayer.GetObjectsSize(Args.FileName);
		}

		public void Dispose()
		{
			// The included result is closed before the report it was built with is disposed.
			if (IncludedResult != null) IncludedResult.TestClose(EmitBoxes.DynInitHelper);
			if (EmitBoxes != null) 
			{
				EmitBoxes.WithinCircle();
				((IDisposable)EmitBoxes).Dispose();
			}
			EmitBoxes = null;
			IncludedResult = null;
			GC.SuppressFinalize(this);
		}
	}

}
