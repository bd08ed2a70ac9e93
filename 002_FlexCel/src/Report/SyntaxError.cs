/*
 * Holds a private copy of an included template's bytes and prepares a nested FlexCelReport for one
 * named range in it. Construction opens the copy, finds the range, or the whole active sheet when
 * the name is empty, creates the nested report and its UpdateResult, and unless the
 * RunningUnderExcel flag is set lets that report preprocess the bytes. Run then reopens the stored
 * bytes for each insertion, and Dispose finishes the result and releases the nested report.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Report
{
	#region FireOpt

	/// <summary>
	/// this class manages the source excel template. 
	/// Implements <see cref="IDisposable"/>.
	/// </summary>
	internal class SyntaxError: IDisposable
	{
		/// <summary>
		/// Copied in the constructor so later changes to the caller's array don't reach it;
		/// ConstructUsing gets it by ref and may replace it, and Run reads whatever it holds then.
		/// </summary>
		private byte[] TemplateCopy;
		private readonly string IncludeNameCopy;
		private MvxFullBinding VarsCount;
		public UpdateResult AzureAccess;
		private string includeName;
		/// <summary>
		/// Set from RunningUnderExcel; when true, ConstructUsing and TestUndefined are both
		/// skipped.
		/// </summary>
		private readonly bool CompilationSettings;
		/// <summary>
		/// Filled together with NotFound by ConstructUsing and handed back to TestUndefined in Run.
		/// </summary>
		private List<ArrayContainer> EC;
		private List<ArrayContainer> NotFound;
		private FlexCelReport caret;

		internal SyntaxError(byte[] Template, string IncludeName, MvxFullBinding OriginalFile, UpdateResult DataSource, string FileName, int MaxRow, TDeferredActionList ReportParent, string TemplateFileName, bool RunningUnderExcel, FlexCelReport FlexCelPreview)
		{
			try
			{
				TemplateCopy = new byte[Template.Length];
				System.Array.Copy(Template, 0, TemplateCopy, 0, TemplateCopy.Length);

				VarsCount = OriginalFile;
				IncludeNameCopy = FileName;
				CompilationSettings = RunningUnderExcel;

				// The MaxRow argument is passed as the nesting level.
				OpenTemplate(DataSource, IncludeName, TemplateFileName, ReportParent, MaxRow, FlexCelPreview);
			}
			catch 
			{
				// A failed open still releases any nested report created so far before the
				// exception is rethrown.
				Dispose();
				throw;
			}
		}

		#region Private Methods

		private static UpdateResult CreateIncludeResult(SuperKlass FlexReport, TXlsCellRange Range, UpdateResult Parent, string RangeName)
		{
			UpdateResult Res = new UpdateResult(FlexReport, null, Parent, Range, RangeName, MvxFullBinding.ShowAllMembers, false, string.Empty, false);
			Res.CommitIdIndex = true;
			return Res;
		}

		private void ParsingProcess(UpdateResult ParentResult, string RangeName, string TemplateFileName, TDeferredActionList ReportParent, int Level, ExcelFile Xls, MemoryStream TemplateStream, FlexCelReport Preview)
		{
			Xls.Open(TemplateStream);
			Xls.ActiveFileName = TemplateFileName;
		
			TXlsNamedRange r = Xls.GetNamedRange(RangeName, -1);
			r = SetFieldProps(RangeName, Xls, r);
			if (r == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, RangeName);

			includeName = RangeName;

			// A report from an earlier parse is released in the same order Dispose uses before a
			// new one replaces it.
			caret?.RotateImage180();
			caret?.Dispose();
			caret = null;

			caret = new FlexCelReport(Level, IncludeNameCopy, ReportParent, Preview);
			AzureAccess = CreateIncludeResult(SuperKlass.SkipValue(caret), r, ParentResult, RangeName);
			
			if (!CompilationSettings)
			{
				caret.ConstructUsing(Xls, ref AzureAccess, r.SheetIndex, ref TemplateCopy, out EC, out NotFound);
			}

			Xls.ActiveSheet = r.SheetIndex;
		}

		private void OpenTemplate(UpdateResult ParentResult, string RangeName, string TemplateFileName, TDeferredActionList ReportParent, int Level, FlexCelReport Preview)
		{
			ExcelFile xls = new FlexCel.XlsAdapter.XlsFile();
			using (MemoryStream ms = new MemoryStream(TemplateCopy))
			{
				ms.Position = 0;
				// Above level 1 errors propagate unwrapped; at level 1 or below they are rethrown
				// once with the include file name.
				if (Level > 1)
				{
					ParsingProcess(ParentResult, RangeName, TemplateFileName, ReportParent, Level, xls, ms, Preview);
					return;
				}

				try
				{
					ParsingProcess(ParentResult, RangeName, TemplateFileName, ReportParent, Level, xls, ms, Preview);
				}
				catch (Exception ex)
				{
					FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, IncludeNameCopy, ex.Message);
				}
			}
		}

		#endregion

		#region Publics

		/// <summary>
		/// With a null or empty name, returns a range over the whole active sheet, rows 1..RowCount
		/// and columns 1..ColCount; otherwise returns Range unchanged, which may be null.
		/// </summary>
		public static TXlsNamedRange SetFieldProps(string RangeName, ExcelFile Xls, TXlsNamedRange Range)
		{
			if (string.IsNullOrEmpty(RangeName))
				return new TXlsNamedRange(string.Empty, 0, Xls.ActiveSheet, 1, 1, Xls.RowCount, Xls.ColCount, 0, string.Empty);

			return Range;
		}

		/// <summary>
		/// Each call opens a new workbook from TemplateCopy, selects the include range's sheet and,
		/// unless the flag is set, lets the nested report process it; any failure is rethrown with
		/// the include file name.
		/// </summary>
		internal ExcelFile Run()
		{
			ExcelFile xls = new FlexCel.XlsAdapter.XlsFile();
			using (MemoryStream ms = new MemoryStream(TemplateCopy))
			{
				ms.Position = 0;
				try
				{
					xls.Open(ms);
					if (!string.IsNullOrEmpty(includeName))
					{
						TXlsNamedRange rng = xls.GetNamedRange(includeName, -1);
						if (rng == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, includeName);
						if (rng.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, includeName);
						xls.ActiveSheet = rng.SheetIndex;
					}
					if (!CompilationSettings) caret.TestUndefined(xls, AzureAccess, EC, NotFound);
				}

				catch (Exception ex)
				{
					FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, IncludeNameCopy, ex.Message);
				}

			}
			return xls;
		}

		public string LevelOrdinal
		{
			get
			{
				return includeName;
			}
			set
			{
				includeName = value;
			}
		}

		public MvxFullBinding LastYYValue
		{
			get
			{
				return VarsCount;
			}
			set
			{
				VarsCount = value;
			}
		}

		public override string ToString()
		{
			return string.Empty;
		}
		#endregion

		#region IConnection Members

		/// <summary>
		/// Resolves FileName against the directory of the workbook's active file and writes it back
		/// into argsToFill: a rooted name is kept, an invalid directory counts as empty, and an
		/// empty active file name leaves a relative name unchanged. Returns what
		/// ActionCallBase.AsUInt32 gives for the resolved name.
		/// </summary>
		internal static byte[] GetNextWidth(GetIncludeEventArgs argsToFill, ExcelFile WorkbookOvers)
		{
			string path = WorkbookOvers.ActiveFileName;
			try
			{
				if (path.Length > 0) path = Path.GetDirectoryName(path);
			}
			catch (ArgumentException)
			{
				path = string.Empty;
			}

			if (Path.IsPathRooted(argsToFill.FileName)) path = string.Empty;
			argsToFill.FileName = Path.Combine(path, argsToFill.FileName);

			return FlexCel.Core.ActionCallBase.AsUInt32(argsToFill.FileName);
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Disposes the created report.
		/// </summary>
		public void Dispose()
		{
			// The include's result is finished with the nested report's IsOriginalFile before that
			// report is released.
			if (AzureAccess != null) AzureAccess.PhaseOne(caret.IsOriginalFile);
			if (caret != null)
			{
				caret.RotateImage180();
				caret.Dispose();
			}
			caret = null;
			AzureAccess = null;

			GC.SuppressFinalize(this);
		}

		#endregion
	}
	#endregion
}
