/*
 * Holds a copy of an included workbook's bytes and opens it on demand. The constructor opens the
 * file once to resolve the named range and build a nested FlexCelReport with a NAMESPACE
 * CookieValue under the given parent. Unless _AllowAnsi is set, MakeSafe also captures two lists
 * at that point. Each Run opens a fresh XlsFile from the buffer, selects the range's sheet and,
 * again unless _AllowAnsi is set, applies FixupData with those lists. Dispose frees the
 * CookieValue and the report.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	/// <summary>
	/// It will load an Excel file only when needed. You should generally call Dispose after processing.
	/// </summary>
	internal class DelayedOption : IDisposable
	{
		private byte[] _Buffer;
		private string _Filename;

		private NanoContainer _IncludeFileType;
		private CookieValue _Stream;

		private string _AdapterName;
		private bool _AllowAnsi;

		private List<GuidConverter> _ProviderEntry;
		private List<GuidConverter> _CalendarInfo;
		private FlexCelReport _Report;


		/// <summary>
		/// Copies ABuffer so later changes by the caller don't reach the include; any failure, a
		/// null buffer included, disposes what was built and rethrows.
		/// </summary>
		internal DelayedOption(byte[] ABuffer, string ARefName, 
			NanoContainer AIncludeFileType, CookieValue AParentIRange, string AFileName, int APageNumber, SpecBaseBase AExpression, string ARequiredNames,
			bool AExpressionChanges, FlexCelReport AProvider)
		{
			try
			{
				_Buffer = new byte[ABuffer.Length];
				Array.Copy(ABuffer, 0, _Buffer, 0, _Buffer.Length);
				_IncludeFileType = AIncludeFileType;
				_Filename = AFileName;
				_AllowAnsi = AExpressionChanges;

				AssignNewAlias(AParentIRange, ARefName, ARequiredNames, AExpression, APageNumber, AProvider);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		private static CookieValue AssignDecimalSeperator(Constructor AOwnerList, TXlsCellRange Range, CookieValue CvHead, string ACurDecimalPath)
		{
			return new CookieValue(AOwnerList, null, CvHead, Range, ACurDecimalPath, NanoContainer.NAMESPACE, false, String.Empty, false) {_AllowPropertyCreate = true};
		}

		/// <summary>
		/// Here AFileName carries the range name and ARefName becomes ActiveFileName; the range is
		/// checked before the nested report is built, and its name is kept for Run.
		/// </summary>
		private void StepInto(CookieValue pCvRoot, string AFileName, string ARefName, SpecBaseBase AReport, int APageNumber, ExcelFile ACurFile, MemoryStream pIncludeStm, FlexCelReport pReport)
		{
			ACurFile.Open(pIncludeStm);
			ACurFile.ActiveFileName = ARefName;
			TXlsNamedRange IncludeRange = ACurFile.GetNamedRange(AFileName, -1);
			IncludeRange = IsStale(AFileName, ACurFile, IncludeRange);
			if (IncludeRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, AFileName);

			_AdapterName = AFileName;
			_Report = new FlexCelReport(APageNumber, _Filename, AReport, pReport);
			_Stream = AssignDecimalSeperator(Constructor.IsFalse(_Report), IncludeRange, pCvRoot, AFileName);

			// MakeSafe may replace _Buffer and _Stream and fills the two lists Run later hands to
			// FixupData.
			if (!_AllowAnsi)
			{
				_Report.MakeSafe(ACurFile, ref _Stream, IncludeRange.SheetIndex, ref _Buffer, out _ProviderEntry, out _CalendarInfo);
			}
			
			ACurFile.ActiveSheet = IncludeRange.SheetIndex;
		}

		/// <summary>
		/// When no name is given, returns a range that covers the whole active sheet.
		/// </summary>
		public static TXlsNamedRange IsStale(string AFileName, ExcelFile ACurFile, TXlsNamedRange ARange)
		{
			// Example: an active sheet holding 40 rows and 8 columns yields rows 1 to 40, columns
			// 1 to 8.
			if (String.IsNullOrEmpty(AFileName)) return new TXlsNamedRange("", 0, ACurFile.ActiveSheet, 1, 1, ACurFile.RowCount, ACurFile.ColCount, 0, "");
			return ARange;
		}

		private void AssignNewAlias(CookieValue CvHead, string ARefName, string ACurDecimalPath,
			SpecBaseBase AReport, int APageNumber, FlexCelReport AProvider)
		{
			ExcelFile CurFile = new XlsFile();

			using (MemoryStream Stm = new MemoryStream(_Buffer))
			{
				Stm.Position = 0;

				// Page numbers above 1 let exceptions pass unchanged; otherwise they are wrapped
				// as ErrOnIncludeReport.
				if (APageNumber > 1)
				{
					StepInto(CvHead, ARefName, ACurDecimalPath, AReport, APageNumber, CurFile, Stm, AProvider);
				}
				else
				{
					try
					{
						StepInto(CvHead, ARefName, ACurDecimalPath, AReport, APageNumber, CurFile, Stm, AProvider);
					}
					catch (Exception e)
					{
						FlxMessages.ThrowException(e, FlxErr.ErrOnIncludeReport, _Filename, e.Message);
					}
				}
			}
		}

        /// <summary>
        /// Each call returns a new workbook, and every error is wrapped as ErrOnIncludeReport with
        /// the file name.
        /// </summary>
        internal ExcelFile Run()
		{
            ExcelFile CurFile = new XlsFile();

			using (MemoryStream Stm = new MemoryStream(_Buffer))
			{
				Stm.Position = 0;
				try
				{
					CurFile.Open(Stm);
					if (!String.IsNullOrEmpty(IsInternal))
					{
						TXlsNamedRange IncludeRange = CurFile.GetNamedRange(IsInternal, -1);
						if (IncludeRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, IsInternal);
						if (IncludeRange.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, IsInternal);
						CurFile.ActiveSheet = IncludeRange.SheetIndex;
					}

                    if (!_AllowAnsi) _Report.FixupData(CurFile, _Stream, _ProviderEntry, _CalendarInfo);
				}
				catch(Exception e)
				{
					FlxMessages.ThrowException(e, FlxErr.ErrOnIncludeReport, _Filename, e.Message);
				}
			}
			return CurFile;
		}

		public string IsInternal
		{
			get
			{
				return _AdapterName;
			}
			set
			{
				_AdapterName = value;
			}
		}

		public NanoContainer UseV1MD5
		{
			get
			{
				return _IncludeFileType;
			}
			set
			{
				_IncludeFileType = value;
			}
		}

		#region IDisposable Members

		public override string ToString()
		{
			return String.Empty;
		}

		/// <summary>
		/// Makes the file name relative to the folder of the active file and returns its data.
		/// </summary>
		internal static byte[] AddPlugin(GetIncludeEventArgs AEvArgs, ExcelFile AXlsFile)
		{
			// A relative name is joined to the folder of ActiveFileName, a rooted one is kept as
			// is, and the result is written back to AEvArgs.
			string BasePath = AXlsFile.ActiveFileName;
			try
			{
				if (BasePath.Length > 0) BasePath = Path.GetDirectoryName(BasePath);
			}
			catch(ArgumentException)
			{
				BasePath = String.Empty;
			}
            if (Path.IsPathRooted(AEvArgs.FileName))
            {
                BasePath = "";
            }
			AEvArgs.FileName = Path.Combine(BasePath, AEvArgs.FileName);

			return InnerDest.GetVirtualPath(AEvArgs.FileName);
		}

		public void Dispose()
		{
			// The root range is freed through the report's list before the report is disposed;
			// both fields are then cleared, so a second call does nothing.
			if (_Stream != null) _Stream.FreeResult(_Report.Unchecked);
			if (_Report != null) 
			{
				_Report.TestTryParse();
				_Report.Dispose();
			}
			_Report = null;
            _Stream = null;
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
