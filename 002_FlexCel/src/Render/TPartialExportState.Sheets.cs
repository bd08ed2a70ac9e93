using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
	public partial class TPartialExportState
	{
		#region Sheet
		private sealed class TPartialSheet
		{
			internal readonly THtmlEngine Engine;
			internal readonly FlexCelHtmlExport Export;
			internal readonly UpdateHelper Job;
			internal readonly string ImagePath;
			internal readonly string ClassPrefix;

			internal TPartialSheet(THtmlEngine aEngine, FlexCelHtmlExport aExport, UpdateHelper aJob, string aImagePath)
			{
				Engine = aEngine;
				Export = aExport;
				Job = aJob;
				ImagePath = aImagePath;
				ClassPrefix = aExport.ClassPrefix;
			}
		}
		#endregion

		private readonly List<TPartialSheet> FSheets = new List<TPartialSheet>();
		private bool FHasImages;

		/// <summary>
		/// CSS classes of every sheet added, written inside the head of the page.
		/// </summary>
		internal readonly TCssInformation CssInfo = new TCssInformation((TextWriter)null, null);

		/// <summary>
		/// Number of sheets added.
		/// </summary>
		public int BodyCount { get { return FSheets.Count; } }

		internal void Add(THtmlEngine engine, FlexCelHtmlExport export, UpdateHelper job, string imagePath, bool hasImages)
		{
			FSheets.Add(new TPartialSheet(engine, export, job, imagePath));
			FHasImages |= hasImages;
		}

		partial void WriteHeaders(TextWriter writer)
		{
			if (FSheets.Count == 0) return;
			THtmlEngine engine = FSheets[0].Engine;
			// The classes are numbered once for all sheets; each engine names them with its own prefix.
			HashSet<string> prefixes = new HashSet<string>();
			foreach (TPartialSheet sheet in FSheets)
				if (prefixes.Add(sheet.ClassPrefix)) sheet.Engine.IsObject(writer, CssInfo, null, true);
			if (engine.Undefined.IE6TransparentPngSupport) engine.WriteIE6ImageStyle(writer, FHasImages);
		}

		/// <summary>
		/// Writes the cells (tables, images, headers and footers) of one sheet added.
		/// </summary>
		/// <param name="writer">Writer of the body of the page.</param>
		/// <param name="index">Position of the sheet among those added, from 0.</param>
		/// <param name="extraInfo">Text to add between print areas, or null.</param>
		public void SaveBody(TextWriter writer, int index, THtmlExtraInfo extraInfo)
		{
			if (index < 0 || index >= FSheets.Count) throw new ArgumentOutOfRangeException(nameof(index));
			TPartialSheet sheet = FSheets[index];
			UpdateHelper job = sheet.Job;
			ExcelFile xls = job.ReceiveQueue;

			int oldSheet = xls.ActiveSheet;
			try
			{
				xls.ActiveSheet = job.Varpop;
				sheet.Export.StartProgress(xls, job.Nothing, index + 1, FSheets.Count);
				sheet.Engine.WriteSheet(xls, job.RecordLogging(writer), job.Nothing, job.WindowBounds, sheet.Export.Progress, sheet.ImagePath, job.LatestTasks, extraInfo);
			}
			finally
			{
				xls.ActiveSheet = oldSheet;
			}
			writer.Flush();
		}
	}
}
