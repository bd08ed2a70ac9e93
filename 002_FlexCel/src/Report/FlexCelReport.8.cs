using System;
using System.IO;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Report
{
#if (!COMMUNITY)
	#region Include

	internal class PageType : IDisposable
	{
		private byte[] data;
		private string fileName;
		private UnaryPixelOps mode;
		
		public FileActions UrlElement;
		private string rangeName;

		private bool noParse;

		private List<ExtraMetaData> firstMetadata;
		private List<ExtraMetaData> secondMetadata;

		private FlexCelReport report;

		internal PageType(byte[] fileData, string rangeName, UnaryPixelOps mode, FileActions parentBand, string fileName, int debugLevel, SystemMetadata metadata, string activeFileName, bool noParse, FlexCelReport parentReport)
		{
			try
			{
				data = new byte[fileData.Length];
				Array.Copy(fileData, 0, data, 0, data.Length);
				this.mode = mode;
				this.fileName = fileName;
				this.noParse = noParse;

				Load(parentBand, rangeName, activeFileName, metadata, debugLevel, parentReport);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		private static FileActions CreateBand(BasicBehavior behavior, TXlsCellRange range, FileActions parentBand, string name)
		{
            return new FileActions(behavior, null, parentBand, range, name, UnaryPixelOps.Scavenged, false, string.Empty, false) { MethodCount = true };
		}
		
		private void Parse(FileActions parentBand, string name, string activeFileName, SystemMetadata metadata, int debugLevel, FlexCel.Core.ExcelFile xls, MemoryStream stream, FlexCelReport parentReport)
		{
			xls.Open(stream);
			xls.ActiveFileName = activeFileName;

			TXlsNamedRange namedRange = xls.GetNamedRange(name, -1);
			namedRange = IListSyncRoot(name, xls, namedRange);

			if (namedRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, name);
			rangeName = name;

			if (report != null)
			{
				report.EmailAddress();
				report.Dispose();
                report = null;
			}

			report = new FlexCelReport(debugLevel, fileName, metadata, parentReport);
			UrlElement = CreateBand(BasicBehavior.BeginDelete(report), namedRange, parentBand, name);
			if (!noParse) 
				report.GetAllUsers(xls, ref UrlElement, namedRange.SheetIndex, ref data, out firstMetadata, out secondMetadata); 
			xls.ActiveSheet = namedRange.SheetIndex;
		}

		public static TXlsNamedRange IListSyncRoot(string name, ExcelFile xls, TXlsNamedRange namedRange)
		{
			if (string.IsNullOrEmpty(name))
				return new TXlsNamedRange("", 0, xls.ActiveSheet, 1, 1, xls.RowCount, xls.ColCount, 0, "");
			return namedRange;
		}

		private void Load(FileActions parentBand, 
			string name, string activeFileName, SystemMetadata metadata, int debugLevel, FlexCelReport parentReport)
		{
			var xls = new FlexCel.XlsAdapter.XlsFile();
			using (MemoryStream stream = new MemoryStream(data))
			{
				stream.Position = 0;
				if (debugLevel > 1) //DebugOnlyParse does not catch any exceptions.
				{
					Parse(parentBand, name, activeFileName, metadata, debugLevel, xls, stream, parentReport);
					return;
				}
				try
				{
					Parse(parentBand, name, activeFileName, metadata, debugLevel, xls, stream, parentReport);
					return;
				}
				catch (Exception e)
				{
					FlxMessages.ThrowException(e, FlxErr.ErrOnIncludeReport, fileName, e.Message);
				}
			}
		}

		internal ExcelFile Run()
		{
			var xls = new FlexCel.XlsAdapter.XlsFile();
			using (MemoryStream stream = new MemoryStream(data))
			{
				stream.Position = 0;
				try
				{
					xls.Open(stream);
					if (!string.IsNullOrEmpty(rangeName))
					{
						TXlsNamedRange namedRange = xls.GetNamedRange(rangeName, -1);
						if (namedRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, rangeName);
						if (namedRange.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, rangeName);
						xls.ActiveSheet = namedRange.SheetIndex;
					}

					if (!noParse) 
						report.BodyDelegate(xls, UrlElement, firstMetadata, secondMetadata);
				}
				catch (Exception e)
				{
					FlxMessages.ThrowException(e, FlxErr.ErrOnIncludeReport, fileName, e.Message);
				}
			}
			return xls;
		}

		public string DateTimeField 
		{
			get {return rangeName;}
			set {rangeName = value;}
		}

		public UnaryPixelOps ResourceHash
		{
			get {return mode;}
			set {mode = value;}
		}

		public override string ToString()
		{
			return string.Empty;
		}

		internal static byte[] Contains(GetIncludeEventArgs args, ExcelFile xls)
		{
			string folder = xls.ActiveFileName;
			try
			{
				if (folder.Length > 0) folder = Path.GetDirectoryName(folder);
			}
			catch (ArgumentException)
			{
				folder = string.Empty;
			}

			if (Path.IsPathRooted(args.FileName)) folder = string.Empty;
            
			args.FileName = Path.Combine(folder, args.FileName);
			return ArglistAccess.GetUnmanaged(args.FileName);
		}

        public void Dispose()
		{
            if (UrlElement != null) UrlElement.ClearRules(report.BaseCommitRev);
            if (report != null)
			{
				report.EmailAddress();
				report.Dispose();
			}
            report = null;
            UrlElement = null;

			GC.SuppressFinalize(this);
		}
	}
	#endregion

	#region FlexCelReport
	
	internal class CompatMixins : FloodTool
	{
		internal int MfcIndex;
		internal CompatMixins(int row, int firstCol, int lastCol, int right) : base(UnaryPixelOps.NextPos, row, firstCol, row, right)
		{
			MfcIndex = lastCol;
		}

		internal override void UpsertMany(ExcelFile xls, ThingTwo offsets, FileActions band)
		{
			xls.DeleteRange(new TXlsCellRange(OutputValues + offsets.NumSizes, LogOnText + offsets.Checksum, 
				OutputValues + offsets.NumSizes, MfcIndex + offsets.Checksum), TFlxInsertMode.ShiftRangeDown);
			band.OnModulesAdded(-1, LogOnText + offsets.Checksum, MfcIndex + offsets.Checksum, offsets.Checksum);

			band.TcpPortEnv--;
		}
	}
	#endregion
#endif
}
