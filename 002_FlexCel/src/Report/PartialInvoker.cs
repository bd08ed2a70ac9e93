/*
 * Loads an included workbook from bytes and runs it as a nested report. The constructor copies the
 * bytes, opens them, finds the named range (or the whole active sheet when no name is given),
 * builds the child FlexCelReport and its band SZARRAY and, unless static, precomputes Chunks and
 * ExtraChunks. Run then reopens the same bytes on each call, selects the range's sheet and fills
 * it with Repeat. Dispose hands the sub-report's PlusAssign to the band and releases the
 * sub-report; the constructor calls it itself when loading fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Report
{
	internal class PartialInvoker:IDisposable
	{
		private byte[] TemplateData;
		private readonly string IncludeFileName;
		private CommonSteps RangeKind;
		public CorpubPublish SZARRAY;
		private string RangeName;
		private readonly bool StaticInclude;
		private List<TFChunkDb> Chunks;
		private List<TFChunkDb> ExtraChunks;
		private FlexCelReport SubReport;

		[RequiresDynamicCode("Part of FlexCelReport")]
		[RequiresUnreferencedCode("Part of FlexCelReport")]
		internal PartialInvoker(byte[] Bytes, string IncludeRange, CommonSteps Kind, CorpubPublish ParentBand, string FileName, int NestingLevel, AuthDialog Config, string FullPath, bool IsStatic, FlexCelReport Owner)
		{
			try
			{
				// Keeps a private copy; BuildTrie receives TemplateData by ref and may replace it,
				// and Run reopens whatever it holds at that point.
				TemplateData = new byte[Bytes.Length];
				Array.Copy(Bytes, 0, TemplateData, 0, TemplateData.Length);
				RangeKind = Kind;
				IncludeFileName = FileName;
				StaticInclude = IsStatic;

				LoadInclude(ParentBand, IncludeRange, FullPath, Config, NestingLevel, Owner);
			}
			catch
			{
				// Releases any sub-report already built before the exception goes on to the
				// caller.
				Dispose();
				throw;
			}
		}

		private static CorpubPublish CreateBand(HueFunction Function, TXlsCellRange Range, CorpubPublish Parent, string Name)
		{
            return new CorpubPublish(Function, null, Parent, Range, Name, CommonSteps.FHasSetJmp, false, string.Empty, false) { TotalBytes = true };
		}

		[RequiresDynamicCode("Part of FlexCelReport")]
		[RequiresUnreferencedCode("Part of FlexCelReport")]
		private void OpenTemplate(CorpubPublish Xf, string IncludeRange, string FullPath, AuthDialog Config, int NestingLevel, ExcelFile Excel, MemoryStream S, FlexCelReport Owner)
		{
			Excel.Open(S);
			Excel.ActiveFileName = FullPath;

			TXlsNamedRange Range = Excel.GetNamedRange(IncludeRange, -1);
			Range = AddAfterStop(IncludeRange, Excel, Range);
			if (Range == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, IncludeRange);
			RangeName = IncludeRange;
			if (SubReport != null)
			{
				SubReport.BindToType();
				SubReport.Dispose();
				SubReport = null;
			}

			SubReport = new FlexCelReport(NestingLevel, IncludeFileName, Config, Owner);
			SZARRAY = CreateBand(HueFunction.TestQueryNotIn(SubReport), Range, Xf, IncludeRange);
            // Static includes skip BuildTrie, so Chunks and ExtraChunks stay null and Run does not
            // call Repeat.
            if (!StaticInclude)
            {
                SubReport.BuildTrie(Excel, ref SZARRAY, Range.SheetIndex, ref TemplateData, out Chunks, out ExtraChunks);
            }
			Excel.ActiveSheet = Range.SheetIndex;
		}

		public static TXlsNamedRange AddAfterStop(string Name, ExcelFile Excel, TXlsNamedRange Range)
		{
			// A null or empty name selects the active sheet from row 1, column 1 to its RowCount
			// and ColCount; any other name returns Range as given, which may be null.
			if (string.IsNullOrEmpty(Name))
                return new TXlsNamedRange(string.Empty, 0, Excel.ActiveSheet, 1, 1, Excel.RowCount, Excel.ColCount, 0, String.Empty);
			
			return Range;
		}

		[RequiresDynamicCode("Part of FlexCelReport")]
		[RequiresUnreferencedCode("Part of FlexCelReport")]
		private void LoadInclude(CorpubPublish Xf, string IncludeRange, string FullPath, AuthDialog Config, int NestingLevel, FlexCelReport Owner)
		{
			ExcelFile Excel = new XlsAdapter.XlsFile();

			using (MemoryStream S = new MemoryStream(TemplateData)) 
			{
                S.Position = 0;
				// Below the top level exceptions pass through unchanged; at NestingLevel 1 or less
				// they are rethrown as ErrOnIncludeReport carrying the include file name and the
				// original message.
				if (NestingLevel > 1)
				{
                    OpenTemplate(Xf, IncludeRange, FullPath, Config, NestingLevel, Excel, S, Owner);
				}
				else
				{
					try
					{
						OpenTemplate(Xf, IncludeRange, FullPath, Config, NestingLevel, Excel, S, Owner);
					}
					catch (Exception ex)
					{
						FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, IncludeFileName, ex.Message);
					}
				}
			}
		}

		internal ExcelFile Run()
		{
			ExcelFile Excel = new XlsAdapter.XlsFile();

			using (MemoryStream retStr = new MemoryStream(TemplateData))
			{
                retStr.Position = 0;
				try
				{
					Excel.Open(retStr);

					// With no range name the sheet left active by Open is kept.
					if (!string.IsNullOrEmpty(SomeProperty))
					{
						TXlsNamedRange range = Excel.GetNamedRange(SomeProperty, -1);
						if (range == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, SomeProperty);
						if (range.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, SomeProperty);
						Excel.ActiveSheet = range.SheetIndex;
					}

	                if (!StaticInclude)
	                {
		                SubReport.Repeat(Excel, SZARRAY, Chunks, ExtraChunks);

	                }
				}
				catch (Exception ex)
				{
					FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, IncludeFileName, ex.Message);
				}

			}
			return Excel;
		}

		public string SomeProperty
		{
			get
			{
				return RangeName;
			}
			set
			{
				RangeName = value;
			}
		}

		public CommonSteps HasFiles
		{
			get
			{
				return RangeKind;
			}
			set 
			{
				RangeKind = value;
			}
		}

		public override string ToString()
		{
			return string.Empty;
		}

		internal static byte[] SelectMedia(GetIncludeEventArgs IncArg, ExcelFile Excel)
		{
			string RootPath = Excel.ActiveFileName;
			try
			{
				// Relative include names resolve against the folder of the active file, so
				// sub.xlsx named from a report in folder reports becomes reports joined with
				// sub.xlsx by Path.Combine; an invalid path yields an empty root, and an empty
				// ActiveFileName leaves the name as given.
				if (RootPath.Length > 0) RootPath = Path.GetDirectoryName(RootPath);
			}
			catch (ArgumentException)
			{
				RootPath = string.Empty;
			}
			
			// A rooted name is used as is.
			if (Path.IsPathRooted(IncArg.FileName))
			{
				RootPath = string.Empty;
			}

			IncArg.FileName = Path.Combine(RootPath, IncArg.FileName);

			return TypeIcon.HandleRenamed(IncArg.FileName);
		}

		#region IDisposable Members

        public void Dispose()
        {
            // PlusAssign must be read before the sub-report is disposed and cleared below.
            if (SZARRAY != null && SubReport != null)
            {
                SZARRAY.UseHostBuilder(SubReport.PlusAssign);
            }

            if (SubReport != null)
            {
                SubReport.BindToType();
                SubReport.Dispose();
            }

            SubReport = null;
            SZARRAY = null;
            GC.SuppressFinalize(this);
        }

	    #endregion
    }
}
