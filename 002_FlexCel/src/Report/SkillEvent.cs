/*
 * Keeps a copy of a template workbook for an included report. At construction it opens the
 * template, finds the named range (or the whole active sheet when the name is empty), and prepares
 * a nested FlexCelReport with its ConstantCast scope. Run reopens the stored bytes into a new
 * workbook, activates the range's sheet and, unless Predecessors is set, lets the nested report
 * fill it with the lists captured during preparation. Dispose hands the nested report's CodeOnly
 * value to the scope and releases the nested report.
 */
using System;
using System.IO;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Report
{


	#region SkillEvent
	internal class SkillEvent : IDisposable
	{
		internal SkillEvent(byte[] ToolWindow, string ShowExpander, ParserState OrderBy, ConstantCast EraseSelection, string DefaultLocator, int FormattingMode, FormHelper AccelGroup, string TestString, bool PrefSize, FlexCelReport CallMethod)
		{
			// If setup fails, the partly built object is disposed before the exception is
			// rethrown, since the caller never gets a reference to it.
			try
			{
				// The bytes are copied, so later changes to the caller's array do not affect the
				// stored template.
				Captured = new byte[ToolWindow.Length];
				Array.Copy(ToolWindow, 0, Captured, 0, Captured.Length);
				BodyResult = OrderBy;
				Pack2 = DefaultLocator;
				Predecessors = PrefSize;
				CountDown(EraseSelection, ShowExpander, TestString, AccelGroup, FormattingMode, CallMethod);
			}
			catch
			{
				Dispose();
				throw;
			}

		}

		private static ConstantCast SetPrinter(LayerActions SeatName, TXlsCellRange NotAvailable, ConstantCast ResizePalette, string Typeface)
		{
			return new ConstantCast(SeatName, null, ResizePalette, NotAvailable, Typeface, ParserState.OffParent, false, string.Empty, false) {FirstUpper = true};
		}

		/// <summary>
		/// Any previous nested report is released before a new one and its scope are built.
		/// OverloadName runs only when Predecessors is false; it may replace AadInstance and
		/// Captured by ref and fills the two lists that Run later passes to GetSet.
		/// </summary>
		private void CreateDirsTest(ConstantCast Screen, string Subdomain, string ShowEventIndex, FormHelper Thumbnail, int Channels, ExcelFile Template, MemoryStream SubNarf, FlexCelReport ResetPalette)
		{
			Template.Open(SubNarf);
			Template.ActiveFileName = ShowEventIndex;
			TXlsNamedRange XlsRange = Template.GetNamedRange(Subdomain, -1);
			XlsRange = GetPeopleXDoc(Subdomain, Template, XlsRange);
			if (XlsRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, Subdomain);

            SqlInsertLock = Subdomain;

			if (this.Qubitization != null)
			{
				Qubitization.CommonMethods();
				Qubitization.Dispose();
				Qubitization = null;
			}
			Qubitization = new FlexCelReport(Channels, this.Pack2, Thumbnail, ResetPalette);
			AadInstance = SetPrinter(LayerActions.OnResponse(Qubitization), XlsRange, Screen, Subdomain);
			if (!Predecessors) Qubitization.OverloadName(Template, ref AadInstance, XlsRange.SheetIndex, ref Captured,
				out HttpEndpoint, out NoEvent);
            
			Template.ActiveSheet = XlsRange.SheetIndex;
		}

		/// <summary>
		/// An empty or null name yields a range covering the whole active sheet from (1,1) to
		/// (RowCount, ColCount); otherwise the looked-up range is returned as given, which may be
		/// null.
		/// </summary>
		public static TXlsNamedRange GetPeopleXDoc(string Headliner, ExcelFile EntityType, TXlsNamedRange Extrainfo)
		{
			if (string.IsNullOrEmpty(Headliner))
			{
				return new TXlsNamedRange("", 0, EntityType.ActiveSheet, 1, 1, EntityType.RowCount, EntityType.ColCount, 0, "");
			}
			return Extrainfo;
		}

		private void CountDown(ConstantCast MaxTimeToLive, string OutputCount, string IsGenericTask, FormHelper MainQueue, int Capacity, FlexCelReport AllowsAmount)
		{
			ExcelFile Template = new XlsAdapter.XlsFile();
			using (MemoryStream Narf = new MemoryStream(Captured))
			{
				Narf.Position = 0;

				// With Capacity above 1, exceptions pass through unchanged; otherwise they are
				// wrapped as ErrOnIncludeReport with Pack2 and the original message.
				if (Capacity > 1)
				{
					CreateDirsTest(MaxTimeToLive, OutputCount, IsGenericTask, MainQueue, Capacity, Template, Narf, AllowsAmount);
				}
				else
				{
					try
					{
						CreateDirsTest(MaxTimeToLive, OutputCount, IsGenericTask, MainQueue, Capacity, Template, Narf, AllowsAmount);
					}
					catch(Exception ex)
					{
						FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, Pack2, ex.Message);
					}
				}
			}
		}


		/// <summary>
		/// Each call opens Captured into a new workbook, so repeated calls yield independent
		/// copies.
		/// </summary>
		internal ExcelFile Run()
		{
			ExcelFile WorkBook = new XlsAdapter.XlsFile();
			using (MemoryStream Narf = new MemoryStream(Captured))
			{
				Narf.Position = 0;
				try
				{
					WorkBook.Open(Narf);
					if (!String.IsNullOrEmpty(this.Metrics))
					{
						TXlsNamedRange m = WorkBook.GetNamedRange(this.Metrics, -1);
						if (m == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, this.Metrics);
						if (m.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, this.Metrics);
						WorkBook.ActiveSheet = m.SheetIndex;
					}

					if (!Predecessors) Qubitization.GetSet(WorkBook, AadInstance, HttpEndpoint, NoEvent);
				}
				catch(Exception ex)
				{
					FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, Pack2, ex.Message);
				}
			}

			return WorkBook;

		}

        public string Metrics { get { return SqlInsertLock; } set { SqlInsertLock = value; } }

		public ParserState OrderbyToken { get { return BodyResult; } set { BodyResult = value; } }


		public override string ToString()
		{
			return string.Empty;
		}


		#region Static Methods

		/// <summary>
		/// Resolves e.FileName against the folder of the template's ActiveFileName unless the name
		/// is rooted, writes the result back into e, and returns what UrlNewTarget.Quoted gives for
		/// it. For example, "reports/main.xlsx" with "sub.xlsx" becomes "reports/sub.xlsx". An
		/// empty ActiveFileName or an ArgumentException leaves the name relative as given.
		/// </summary>
		internal static byte[] ShouldBeOfType(GetIncludeEventArgs e, ExcelFile Template)
		{
			string Dir = Template.ActiveFileName;
			try
			{
				if (Dir.Length > 0) {Dir = Path.GetDirectoryName(Dir);}
			}
			catch(ArgumentException) {Dir = string.Empty;}
			if (Path.IsPathRooted(e.FileName)) Dir = string.Empty;
			e.FileName = Path.Combine(Dir, e.FileName);

			return UrlNewTarget.Quoted(e.FileName);
		}

		#endregion


	
		
		#region IDisposable Members

		/// <summary>
		/// ParseWith must run while the nested report still exists. Because both fields are then
		/// set to null, a second call does nothing beyond SuppressFinalize.
		/// </summary>
		public void Dispose()
		{
			if (this.AadInstance != null && Qubitization != null)
			{
				AadInstance.ParseWith(Qubitization.CodeOnly);
			}
			if (this.Qubitization != null)
			{
				Qubitization.CommonMethods();
				Qubitization.Dispose();
			}
			Qubitization = null;
			AadInstance = null;
			GC.SuppressFinalize(this);
		}
		#endregion

		#region Private Fields
		private byte[] Captured;
		private readonly string Pack2;
        private ParserState BodyResult;
		/// <summary>
		/// Public because NoOpJob updates its counters directly; OverloadName can also replace it
		/// by ref.
		/// </summary>
		public ConstantCast AadInstance;
        private string SqlInsertLock;
        private readonly bool Predecessors;
		private List<MatchUtil> HttpEndpoint;
        private List<MatchUtil> NoEvent;
        private FlexCelReport Qubitization;
		#endregion
		}
		#endregion

}
